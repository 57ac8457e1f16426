/*
 * Developer dialog for uploading a data file from the local PDP folder and recording it in build
 * manifests. SetData lists one selectable row per data type in the DEV manifest. Choosing a type
 * fetches that type's highest server version, and CheckFormatting then validates the file name,
 * the file and its version, setting mReady and the upload button. HandleConfirm builds one
 * manifest transfer per chosen build and hands them to the MultiManifest dialog, whose success
 * callback uploads the file and checks it in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class GenericUploaderController : DialogController
{
    /**
     *  Fields
     *
     */

    private Action mOnFinished;
    public Button BeginUpload;
    private DataType mCurrentGenericUploadType;
    public InputField GenericUploadField;
    public GameObject GenericUploadTypesArea;
    public GameObject ProcessingMessage;
    public Text ProcessingText;

    private DataFile mFile;
    public Text Message;
    public List<Image> ManifestChecks;
    private List<S3_ManifestOptionModule> mManifestTypeList = new List<S3_ManifestOptionModule>();
    /// <summary>
    /// A value of -1 means the highest server version is not known yet; CheckFormatting waits for
    /// it before passing a mainline file.
    /// </summary>
    private int mHighestVersion = -1;
    /// <summary>
    /// True when the current file passed as a branch file, which leaves DEV out of the transfers.
    /// </summary>
    private bool mBranch;
    /// <summary>
    /// Set only by a passing CheckFormatting; HandleConfirm does nothing while it is false.
    /// </summary>
    private bool mReady;
    private string mFileName;
    private bool mTest;
    private bool mStaging;

    /**
     *  Methods
     *
     */

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    /// <returns></returns>
    public override bool Initialize(string name)
    {
        base.Initialize(name);

        BeginUpload.interactable = false;
        ProcessingMessage.SetActive(false);

        CheckFormatting();
        // Both flags start false, so these calls switch TEST and STAGING on and show their check
        // marks.
        HandleToggleStaging();
        HandleToggleTest();

        return true;
    }

    /// <summary>
    /// Terminate this instance.
    /// </summary>
    /// <returns></returns>
    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();
        Entered();
    }
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    /// <summary>
    /// Sets the data.
    /// </summary>
    public void SetData(ManifestData mDevManifest, Action onFinished)
    {
        // Resetting to None means no type is selected until a row calls SelectDataType.
        mCurrentGenericUploadType = DataType.None;
        mOnFinished = onFinished;

        // For each data type in the manifest, add a line
        mManifestTypeList = new List<S3_ManifestOptionModule>();
        float yOffset = 0;
        // Each key is parsed to a DataType, ignoring case. Rows sit 40 units apart, so three keys
        // give rows at 0, -40 and -80 and an area 120 tall.
        foreach (string k in mDevManifest.DataPaths.Keys)
        {
            DataType type = Utils.ParseEnum<DataType>(k, true);
            var opt = AddModule<S3_ManifestOptionModule>("S3ManifestOptionModule", GenericUploadTypesArea);
            opt.SetModuleData(type);
            opt.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -yOffset);
            yOffset += 40;
            mManifestTypeList.Add(opt);
        }

        GenericUploadTypesArea.GetComponent<RectTransform>().sizeDelta = new Vector2(0, yOffset);
    }

    public void HandleConfirm()
    {
        // Confirming has no effect before CheckFormatting has passed.
        if (!mReady) { return; }
        ProcessingMessage.SetActive(true);
        ProcessingText.text = "Gathering Manifests...";

        // We want to pass the appropriate manifest for each type to Multi-Manifest dialog
        var transfers = new List<TransferConfirmObject>();
        // A branch file never updates DEV, and TEST and STAGING follow their toggles, so a branch
        // file with both toggles off yields no transfers.
        if (!mBranch) { transfers.Add(SetupManifestTransfer(BuildType.DEV));}
        if (mTest) { transfers.Add(SetupManifestTransfer(BuildType.TEST));}
        if (mStaging) { transfers.Add(SetupManifestTransfer(BuildType.STAGING));}
        // The lambda below captures this array and runs after this dialog has been removed.
        TransferConfirmObject[] t = transfers.ToArray();

        DialogManager.Instance.Remove("GenericUploaderDialog");
        DialogManager.Instance.Show<MultiManifestController>("MultiManifestDialog", (MultiManifestController mmd) =>
        {
            mmd.SetData(HandleManifestUploadSuccess, mOnFinished, t);
        });
    }

    private void HandleManifestUploadSuccess()
    {
        // Upload the file to DEV
        AmazonManager.Instance.PostToDevFromPDP(mFileName, global::Globals.ServerDataFolder + mCurrentGenericUploadType + "/", () =>
        {
            // If it's staging, also put it in PROD
            if (mStaging)
            {
                // With STAGING chosen, the uploaded object at the same path is also moved to PROD,
                // and mOnFinished runs on either outcome.
                string s = global::Globals.ServerDataFolder + mCurrentGenericUploadType + "/" + mFileName;
                AmazonManager.Instance.MoveObjectToProd(s, mOnFinished, mOnFinished);
            }

            string reason;
            // The file is checked in after the upload, whether or not STAGING applies.
            DataManager.Instance.CheckInFile(mCurrentGenericUploadType, out reason);
        });
    }

    // Return all manifests we are commiting to
    // For each commit, order is: Server, PDP
    TransferConfirmObject SetupManifestTransfer(BuildType type)
    {
        // The current manifests for the build are fetched, and a second set is made from them with
        // Utils.CopySerializableObject. Only the new set gets this type's path pointed at the file
        // name, and the two go into the transfer as new and old.
        ManifestsData oldMan = ManifestManager.Instance.InLineGetHottestManifests(type);
        ManifestsData newMan = Utils.CopySerializableObject(oldMan);
        newMan.Manifests[Globals.DataKey].DataPaths[mCurrentGenericUploadType.ToString()] = mFileName;
        return new TransferConfirmObject(type, newMan, oldMan);

    }

    public void HandleCancel()
    {
        // Cancel reports finishing before removing the dialog; a null callback is skipped.
        if (mOnFinished != null) { mOnFinished(); }

        DialogManager.Instance.Remove("GenericUploaderDialog");
    }

    public void SelectDataType(DataType type)
    {
        // Update the display
        if (mCurrentGenericUploadType == type) { return; }
        mCurrentGenericUploadType = type;
        for (int i = 0; i < mManifestTypeList.Count; i++)
        {
            // The selected row is left alone and every other row is deselected.
            if (mManifestTypeList[i].Type == type) { continue; }
            mManifestTypeList[i].Deselect();
        }
        // Clearing the known version makes CheckFormatting show "Checking Highest version..." for
        // a mainline file until HandleHighestVersion answers.
        mHighestVersion = -1;
        // Issue an a new fetch
        CheckFormatting();
        AmazonManager.Instance.GetHighestVersionOnServer(mCurrentGenericUploadType, HandleHighestVersion);
    }
    private void HandleHighestVersion(bool success, DataType type, int highest)
    {
        if (success)
        {
            // A reply for a type other than the current one means the selection has changed since
            // the request, so it is only logged.
            if (type == mCurrentGenericUploadType)
            {
                mHighestVersion = highest;
                CheckFormatting();
            }
            else
            {
                Logger.Log("Received expired HighestVersionCall.", LogType.Dev, LogTag.Amazon);
            }
        }
        else
        {
            Logger.Log("Something went wrong while trying to fetch the highest version.", LogType.Error, LogTag.Amazon);
        }
    }

    public void HandleToggleStaging()
    {
        // Each call flips the flag; ManifestChecks index 2 marks STAGING and index 1 marks TEST.
        mStaging = !mStaging;
        ManifestChecks[2].gameObject.SetActive(mStaging);
    }

    public void HandleToggleTest()
    {
        mTest = !mTest;
        ManifestChecks[1].gameObject.SetActive(mTest);
    }

    public void NoChangingDevError()
    {
        Message.text = mBranch ? 
            "You cannot commit a branch file to the primary DEV line, but you can upload it to TEST or STAGING instead." :
            "This is a normally versioned file. You must update the DEV Manifest while uploading it.";
        Message.color = Color.red;
    }
    public void NoChangingProdError()
    {
        Message.text = "You cannot push directly to production. Push from the STAGING Manifest instead.";
        Message.color = Color.red;
    }

    public void CheckFormatting()
    {
        // Reset, in case we've enabled it
        BeginUpload.interactable = false;
        // Every run starts with the upload locked; only the final success branches re-enable the
        // button and set mReady.
        mReady = false;

        Message.color = Color.red;

        // Assume this is called after the user input has changed
        mFileName = GenericUploadField.text;
        
        // Check that there is a data type
        if (mCurrentGenericUploadType == DataType.None)
        {
            Message.text = "Please choose an upload type.";
            return;
        }

        // Check the name's formatting. Make sure that it has the form <Name>_<Ver>,  and the format is <Name>.<X1>.<X2>.<X3>, 
        var nameParts = mFileName.Split('_');

        // Make sure there are only two parts
        if (nameParts.Length != 2)
        {
            // A base name with its own underscore, such as My_Levels_1.1.1.txt, splits into three
            // parts and ends up here.
            Message.text = "Improperly formatted file name! Use \"FileName_#.#.#.txt\"";
            return;
        }

        // For "Levels_1.1.12.txt" the underscore split gives "Levels" and "1.1.12.txt", and this
        // split gives 1, 1, 12 and txt.
        var extendedParts = nameParts[1].Split('.');
        // Make sure that the extension formatting is in the form of X1.X2.X3.
        if (extendedParts.Length != 4)
        {
            Message.text = "Improperly formatted file name! Use \"FileName_#.#.#.txt\"";
            return;
        }

        // Binary data types need the "bytes" suffix; all other types need "txt".
        string extension = DataManager.Instance.IsBinary(mCurrentGenericUploadType) ? "bytes" : "txt";
        if (extension != extendedParts[3])
        {
            Message.text = "Your file suffix is \"." + extendedParts[3] + "\" when it should be \"." + extension + "\"!";
            return;
        }

        // The file must exist directly under the PDP path.
        if (!File.Exists(DataManager.Instance.PDP_PATH + mFileName))
        {
            Message.color = Color.red;
            Message.text = "The file " + mFileName + " is not found in your PDP!";
            return;
        }


        // The third dotted part is the version. When the first two parts are both "1" the file is
        // a mainline DEV file; any other pair, for example 1.7, makes it a branch file tagged by
        // the second part.
        int version = Utils.StringToInt(extendedParts[2]);
        if (extendedParts[1] == "1" && extendedParts[0] == "1")
        {
            // If this is dev, we want to make sure that the commit version is greater than the HighestVersion, and parseable.
            mBranch = false;
            // Mainline checks wait until the server's highest version has arrived.
            if (mHighestVersion < 0)
            {
                Message.color = Color.white;
                Message.text = "Checking Highest version...";
                return;
            }
            Message.color = Color.red;

            string toWhomItBelongs = DataManager.Instance.CheckedOutBy(mCurrentGenericUploadType);
            // Upload is blocked when the type is not checked out here but an owner name is
            // recorded for it.
            if (!DataManager.Instance.FileCheckedOut(mCurrentGenericUploadType) && !String.IsNullOrEmpty(toWhomItBelongs))
            {
                Message.text = mCurrentGenericUploadType + " is currently locked by " + toWhomItBelongs;
            }
            else if (version <= mHighestVersion )
            {
                // With a highest version of 11, version 11 is refused here and 12 moves on.
                Message.text = "You are trying to upload version " + extendedParts[2] + " to the server, but the highest version found is " + mHighestVersion;
            }
            else if (!LoadDataFile())
            {
                Message.text = mFileName + " is not a " + mCurrentGenericUploadType + " data file!";
            }
            else if (!ValidateNumber(version))
            {
                Message.text = mFileName + " indicates version " + version + " but the internal version number indicates the file is version " + mFile.Version;
            }
            else
            {
                ManifestChecks[0].gameObject.SetActive(true);
                Message.color = Color.white;
                Message.text = "The DEV manifest will be updated on upload.";
                BeginUpload.interactable = true;
                mReady = true;
            }
        }
        else
        {
            // Check that the file can read and is the right version
            if (!LoadDataFile())
            {
                Message.text = mFileName + " is not a " + mCurrentGenericUploadType + " data file!";
            }
            else if (!ValidateNumber(version))
            {
                Message.text = mFileName + " indicates version " + version + " but the internal version number indicates the file is version " + mFile.Version;
            }
            else
            {
                // mBranch becomes true only here, for a passing branch file. The DEV check mark is
                // hidden because DEV is skipped.
                mBranch = true;
                Message.color = Color.white;
                Message.text = "You are uploading a branch file with branch tag \"" + extendedParts[1] + "\". The DEV Manifest will not be updated.";
                ManifestChecks[0].gameObject.SetActive(false);
                BeginUpload.interactable = true;
                mReady = true;
            }
        }
    }

    private bool LoadDataFile()
    {
        // The file is read from the PDP into mFile, which ValidateNumber reads afterwards, so
        // LoadDataFile must run first.
        mFile = DataManager.Instance.GetByNameFromPDP(mCurrentGenericUploadType, mFileName);
        return ValidateType(mCurrentGenericUploadType);
    }

    // Make sure the file can be read as with Data.___Data
    private bool ValidateType(DataType type)
    {
        // The type is checked by casting: the loaded object must be the data class that matches
        // the chosen type. Types not listed log an error and fail.
        switch (type)
        {
            case DataType.Levels: return mFile as LevelsData != null;
            case DataType.Phrases: return mFile as PhrasesData != null;
            case DataType.Store: return mFile as StoreData != null;
            case DataType.Tutorials: return mFile as TutorialsData != null;
            case DataType.Notifications: return mFile as NotificationsData != null;
            case DataType.Tuning: return mFile as TuningData != null;
            case DataType.Assets: return mFile as AssetsData != null;
            case DataType.Rate: return mFile as RateData != null;
            case DataType.Content: return mFile as ContentData != null;
            case DataType.Rewards: return mFile as RewardsData != null;
            case DataType.Likes: return mFile as LikesData != null;
            case DataType.Retention: return mFile as RetentionData != null;
            case DataType.Shop: return mFile as ShopData != null;
            case DataType.Episodes: return mFile as EpisodesData != null;
        }
        Logger.Log(type + " is not set up for type validation.", LogType.Error, LogTag.Amazon);
        return false;
    }
    // Make sure the file number matches the stuff you loaded
    private bool ValidateNumber(int number)
    {
        // Compares the version stored inside the loaded file with the one in its name, for example
        // Version 12 for "Levels_1.1.12.txt".
        return mFile.Version == number;
    }

    public void TryGenericUpload()
    {
    }

    private void UploadGenericFiles(ManifestData m)
    {
    }
    private void SetupMessage()
    {
    }

    private void Process()
    {
    }
}
