using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Security.Cryptography;
using Pathfinding.Serialization.JsonFx;
using System.Linq;

#region DELEGATES

public delegate void SpecificDataDownloadCallback(DataType type, string fileName, DataFile data, bool success);
public delegate void DownloadRequestCallback(bool success, DataType dataType);

#endregion // DELEGATES

/// <summary>
/// Central Manager for Saving and Loading Save Data. Files custom from server, are auto placed in folder defined as const in Globals class.
/// For Instantiated custom data, they are accessed by a type and a tag and are held in JSON files in the In game folder /Instantiated
/// </summary>
public class DataManager
{
	#region PRIVATE_MEMBERS


	private static DataManager _instance;
    private static string _path;

	//== DownloadUtil ==
	private DownloadUtil mDownloader;

	//== Data ==
	private Dictionary<DataType, string> mDataTypeNames = new Dictionary<DataType, string>();
	private Dictionary<DataType, DataFile> mData = new Dictionary<DataType, DataFile>();

	// update when we need to keep up with real versions...
	private const BuildType mBuildType = BuildType.CONSUMER;

	private RedirectData mRedirect;
    private bool mHasRedirect = false;

    //== Branching ==
    private HashSet<DataType> mHasBranch = new HashSet<DataType>();

    //== Development ==
    private HashSet<DataType> mCheckedOut = new HashSet<DataType>();
    private HashSet<DataType> mWorkingBranch = new HashSet<DataType>();
    private static string mUser;

	//== Changes ==
	private DataChangeLog mDataChanges;
	private bool mReadyForChanges;


    #endregion // PRIVATE_MEMBERS

    //=================================================================//


    #region PUBLIC_MEMBERS

    public string PDP_PATH { get { return _path; } }

    private ManifestData mManifestData { get { return ManifestManager.Instance.Manifest; } }

    private bool mInitialized;

    public HashSet<DataType> Branches { get { return mHasBranch; } }

    public DownloadUtil DownloadUtil { get { return mDownloader; } }

    public static DataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _path = Application.persistentDataPath + Path.DirectorySeparatorChar + "GameData" + Path.DirectorySeparatorChar;
                _instance = new DataManager();
            }
            
            return _instance;
        }
    }
    #endregion // PUBLIC_MEMBERS

    //==================================================================//
    public DataSource ManifestSource { get { return mManifestData.Source; } }


	public void InitializeForUnityEditor()
	{
		SaveLoadManager.Instance.Parse();
		SaveLoadManager.Instance.EditorMode();	
        

		if(mInitialized)
		     return;

    	Initialize();
		ManifestManager.Instance.InitializeForEditor();
	}

    public bool Initialize()
    {
        Logger.Log("Data Manager Init.", DebugUtil.DebugLevel.VERBOSE, LogTag.Default);
        if (!CreateDownloader())
        {
            Debug.LogError("[DataManager]: Unable to create downloader");
            return false;
        }

        try
        {
            SetUpDataTypes();
			SetUpHasBranch();
            mInitialized = true;
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("[DataManager]: Init error\n" + e);
            return false;
        }
             
    }

     //===================================================================//

    #region DOWNLOADER

    /// <summary>
    /// Creates the downloader object as well as sets the download settings.
    /// </summary>
    /// <returns><c>true</c> upon success</returns>
    private bool CreateDownloader()
    {
        if (mDownloader != null) { return true; }

        GameObject go = new GameObject("DownloadUtil");
        mDownloader = go.AddComponent<DownloadUtil>();
        ManifestManager.Instance.Downloader = mDownloader;

        if (mDownloader == null)
        {
            return false;
        }

        return true;
    }

    #endregion // DOWNLOADER
    //=================================================================//

    #region SETUP

    /// <summary>
    /// Returns the file name for the data associated with the enum type
    /// </summary>
    private string GetDataKey(DataType type)
    {
        string fileName = type.ToString();
        return fileName;
    }

    /// <summary>
    /// Associates the enum type to a file name.
    /// </summary>
    private void SetUpDataTypes()
    {
        mDataTypeNames.Clear();

        DataType[] types = Utils.GetEnumArray<DataType>();
        for (int i = 0; i < types.Length; ++i)
        {
            mDataTypeNames.Add(types[i], types[i].ToString() + "Data");
        }
    }

	/// <summary>
	/// Sets up the hash table of branch/working info.
	/// </summary>
	private void SetUpHasBranch()
	{
		mHasBranch.Clear();

        DataType[] types = Utils.GetEnumArray<DataType>();
        for (int i = 0; i < types.Length; ++i)
        {
            if (SaveUtils.GetHasLocalBranch(types[i]))
            {
                mHasBranch.Add(types[i]);
            }
        }

	}
	/// <summary>
	/// Marks that a type was recently saved to its working branch.
	/// </summary>
	/// <param name="type">Type.</param>
	public void SetWorkingBranch(DataType type)
	{
		mWorkingBranch.Add(type);
	}

    /// <summary>
    /// Was the type recently saved to its working branch?
    /// </summary>
    /// <returns><c>true</c>, if working branch was gotten, <c>false</c> otherwise.</returns>
    /// <param name="type">Type.</param>
	public bool GetWorkingBranch(DataType type)
	{
		return mWorkingBranch.Contains(type);
	}
    #endregion // SETUP

    //=======================================================================//

    #region DOWNLOAD

	private Stream DownloadFile ( string fileName )
	{
		using ( WebClient client = new WebClient() )
		{
			try
			{
				string path = Globals.URL + fileName;

				Stream fileContents = client.OpenRead( path );
				return fileContents;
			}
			catch ( Exception e )
			{
				Logger.Log( "Warning: Error downlaoding [" + fileName
					+ "] exception: " + e.Message + "\n" + e.ToString(), DebugUtil.DebugLevel.ERROR, LogTag.Data );

				return null;
			}
		}
	}
    #endregion // DOWNLOAD

    //=================================================================//

    #region GETTERS

    /// <summary>
    /// Is there currently data for the type.
    /// </summary>
    /// <param name="t">data type</param>
    /// <returns>true if the file has been loaded</returns>
    public bool HasData(DataType t)
    {
        return mData.ContainsKey(t);
    }

    /// <summary>
    /// Gets the version number of the loaded data
    /// </summary>
    /// <returns></returns>
    /// <param name="t">DataType</param>
    public int GetDataVersion(DataType t)
    {
        if (mData.ContainsKey(t))
        {
            return mData[t].Version;
        }

        return -1;
    }

    public DataSource GetDataSource(DataType t)
    {
        if (mData.ContainsKey(t))
        {
            return mData[t].Source;
        }

        return DataSource.None;
    }
    #endregion // GETTERS

    //=======================================================//

    #region INSTANCE_DATA

    /// <summary>
    /// This one function lets you get instantiated data by an order of preference of access.
    /// </summary>
    /// <typeparam name="T">The type of data object to return</typeparam>
    /// <param name="i_type">The type of file to retrieve (Same as how they are retrieved for internal data)</param>
    /// <param name="tag">The tag that is used to describe just one of type of data</param>
    /// <param name="version">The version of the file to get, used to compare to version in folders</param>
    /// <param name="access">How do you want to get the data prioritized?</param>
    /// <returns>The instantiated data required or null if you only used PDP access and it wasn't there.</returns>
    public T GetInstanceData<T>(DataType i_type, string tag, int version, AccessLevel access = AccessLevel.StartAtServer) where T : DataFile
    {
        T data = null;
        switch (access)
        {
            case AccessLevel.ServerOnly : // There no reason to keep local copies of data, so just go to the server every time
                data = GetInstanceFromServer<T>(GetVersionedFileName(i_type, tag, version), i_type, tag);
                break;

            case AccessLevel.PDPOnly : // Here we only care about current local data, no internet is used
                data = GetFromLocal<T>(GetUnversionedInstanceName(i_type, tag));
                break;

            default: // Here we ensure we are up to date, using the local files if it is current
            {
                bool isCurrent = IsInstanceDataCurrent(i_type, tag, version);
                if (!isCurrent && access == AccessLevel.StartAtServer)
                {
                    data = GetInstanceFromServer<T>(GetVersionedFileName(i_type, tag, version), i_type, tag);
                }
                if (data == null && access >= AccessLevel.StartAtLocal)
                {
                    data = GetFromLocal<T>(GetUnversionedInstanceName(i_type, tag));
                }
            }
                break;
        }
        
        return data;
    }

    /// <summary>
    /// Gets instanced data from the DataPool (or from the server if its not found).
    /// </summary>
    /// <typeparam name="T">DataFile</typeparam>
    /// <param name="i_type">I type.</param>
    /// <param name="fileName">File name.</param>
    public T GetInstanceData<T>(DataType i_type, string fileName, AccessLevel access) where T : DataFile
    {
        string tag = string.Empty;
        string branch = string.Empty;
        int version = 0;
        DeconstructDataFileName(fileName, out tag, out branch, out version);

        if (i_type == DataType.Language)
        {
            tag = CSVManager.Language;
        }

        T data = null;
        switch (access)
        {
            case AccessLevel.ServerOnly: // There no reason to keep local copies of data, so just go to the server every time
                data = GetInstanceFromServer<T>(fileName, i_type, tag);
                break;

            case AccessLevel.PDPOnly: // Here we only care about current local data, no internet is used
                data = GetFromLocal<T>(GetUnversionedInstanceName(i_type, tag));
                break;

            default: // Here we ensure we are up to date, using the local files if it is current
                {
                    bool isCurrent = IsInstanceDataCurrent(i_type, tag, version);
                    if (!isCurrent && access == AccessLevel.StartAtServer)
                    {
                        data = GetInstanceFromServer<T>(fileName, i_type, tag);
                    }
                    if (data == null && access >= AccessLevel.StartAtLocal)
                    {
                        data = GetFromLocal<T>(GetUnversionedInstanceName(i_type, tag));
                    }
                }
                break;
        }

        return data;
    }

    private void DeconstructDataFileName(string name, out string tag, out string branch, out int version)
    {
        tag = "1";
        branch = "1";
        version = 1;

        string[] parts = name.Split(new char[] { '_', '.' });

        if (parts.Length >= 2)
        {
            tag = parts[1];
        }

        if (parts.Length >= 3)
        {
            branch = parts[2];
        }

        if (parts.Length >= 4)
        {
            version = Utils.StringToInt(parts[3], 1);
        }
    }

    #endregion // INSTANCE_DATA

    //=================================================================//

    //== LOADING FILES ===============================================//
    /// <summary>
    /// Load file from disk, fills in mData
    /// </summary>
    /// <returns><c>true</c>, upon success <c>false otherwise</c>.</returns>
    public bool LoadLocalData<T>(DataType type) where T : DataFile
    {
        Logger.Log( "Loading Data Type: " + type + " from Local.", DebugUtil.DebugLevel.VERBOSE, LogTag.Data );

        T lData = GetFromLocal<T>( type );

        try
        {

			// If we can't get from local, get it from Resources
			if(lData == null) {
		        lData = GetFromResources<T>(type);

				if ( lData == null ) {
					Logger.Log( "Cannot Find of Load Data Type: " + type, DebugUtil.DebugLevel.WARNING, LogTag.Default );
					return false;
				}
			}
        }
        catch
        {
            Logger.Log( "Error Loading or Parsing Data Type: " + type, DebugUtil.DebugLevel.WARNING, LogTag.Default );
            return false;
        }

        if ( mData.ContainsKey( type ) )
        {
            mData[ type ] = lData;
        }
        else
        {
            mData.Add( type, lData );
        }

        return true;

    }

    public void GetHottestDataAsync<T>( DataType type, DownloadRequestCallback callback ) where T : DataFile
    {
        ManifestManager.Instance.GetHottestAsync( BuildType.CONSUMER, delegate ( bool success, ManifestData manifest )
        {
            if ( success && manifest != null && manifest.DataPaths.ContainsKey( type.ToString() ) )
            {
                string path = Globals.ServerDataFolder + type.ToString() + "/" + manifest.DataPaths[type.ToString()];
				mDownloader.Download<T>(type, path, callback, false, true);
            }
            else if ( callback != null )
            {
                callback.Invoke( false, type );
            }
        } );
    }

    #region EDITOR

    public T GetDataForEditor<T>( DataType type ) where T : DataFile
    {
        if ( !mInitialized ) { InitializeForUnityEditor(); }

        if ( mManifestData != null && mManifestData.DataPaths.ContainsKey( type.ToString() ) )
        {
            string localVersionName = SaveUtils.GetLocalVersionName( type );
            string latestVersionName = mManifestData.DataPaths[ type.ToString() ];

            if ( localVersionName != latestVersionName )
            {
                T lData = InLineGetFromServer< T >( Globals.ServerDataFolder + type.ToString() + "/" + mManifestData.DataPaths[ type.ToString() ] );
                SaveDownloadedFileToPDP< T >( type, lData, mManifestData.DataPaths[ type.ToString() ] );

                return lData;
            }
        }

        return GetFromLocal< T >( GetUnversionedFileName( type ) );
    }
    #endregion

    //===================================================================//

    #region DEFAULT_DATA

    /// <summary>
    /// Gets the data for the appropriate type from the pool of currently downloaded data, local files, or Resource files 
    /// </summary>
    /// <returns>The data.</returns>
    /// <param name="type">DataType</param>
    public T GetData<T>( DataType type, AccessLevel access = AccessLevel.StartAtServer ) where T : DataFile
    {
        //If Data has already been downloaded, return it.
        if ( mData.ContainsKey( type ) )
        {
            return ( T )( object )mData[ type ];
        }

        T data = GetFromLocal< T >( type );
        if ( data == null )
        {
            if ( access == AccessLevel.PDPOnly ) { return null; }

            data = GetFromResources< T >( type );
        }

        if( data != null && !mData.ContainsKey( type ) )
        {
            mData.Add( type, data );
        }
        
        return data;
    }

    /// <summary>
    /// Gets data for the type flagged as "Branch", or the current data if there is no branch file.
    /// </summary>
    /// <returns>The branch data.</returns>
    /// <param name="type">DataType</param>
    public T GetBranchData<T>(DataType type) where T : DataFile
    {
        T data = GetFromLocal< T >( GetUnversionedFileName( type, true ) );
        if ( data == null )
        {
            data = GetData< T >( type );
        }

        return data;
    }

	/// <summary>
	/// Forceable see if we can download the file. This bypasses manifest data.
	/// I use it when its a file we know is new but I didn;t want t write a custom download script for a special file. I like having the death info file downlaod for whoever hitting the repository, not just us with dev builds.
	/// </summary>
	public void SpecificDownload(DataType type, SpecificDataDownloadCallback callback)
    {
        switch ( type )
        {
            case DataType.Assets :
                SpecificDownload< AssetsData >( type, callback );
                break;

            case DataType.Episodes :
                SpecificDownload< EpisodesData >( type, callback );
                break;

            case DataType.Phrases :
                SpecificDownload< PhrasesData >( type, callback );
                break;

            case DataType.Levels :
                SpecificDownload< LevelsData >( type, callback );
                break;

            case DataType.Content :
                SpecificDownload< ContentData >( type, callback );
                break;

            default :
                Logger.Log( "Typeless Download data is not set up for this data type: " + type.ToString(), DebugUtil.DebugLevel.ERROR, LogTag.Data );
                break;
        }        
    }


    public void SpecificDownload< T >( DataType type, SpecificDataDownloadCallback callback ) where T : DataFile
    {
		string fileName = mManifestData.DataPaths[type.ToString()];

		string url = Globals.URL;
		
        string folder       = url + Globals.ServerDataFolder + type.ToString() + "/";

		Downloader.Instance.Download( folder, fileName, delegate( bool s, byte[] d )
        {
            if ( !s )
            {
                callback.Invoke( type, fileName, null, false );
                return;
            }

            T data = Data.DeserializeData< T >( d, IsBinary( type ) );
            if ( data == null )
            {
                callback.Invoke( type, fileName, null, false );
                return;
            }

            callback.Invoke( type, fileName, data, s );
        }, GetTimeOutForType( type ) );
    }

    /// <summary>
    /// Gets a specific file name from a dev path
    /// </summary>
    /// <typeparam name="T">type of data</typeparam>
    /// <param name="type">type label</param>
    /// <param name="fileName"></param>
    /// <param name="callback"></param>
    public void SpecificDownloadByName< T >( DataType type, string fileName, SpecificDataDownloadCallback callback ) where T : DataFile
    {
        if( callback == null )
        {
            Debug.LogError( "[DataManager]: Attempting to download specific file but callback is null." );
            return;
        }
        string url          = Globals.DEV_URL;
        string folder = url + Globals.ServerDataFolder + type.ToString() + "/";

        // Download the item from the path and if it succeeds, deseralize the data.
        Downloader.Instance.Download( folder, fileName, delegate( bool s, byte[] d )
        {
            if( !s )
            {
                Debug.LogError( "[Download]: Failed: " + folder );
				callback.Invoke(type, fileName, null, false );
                return;
            }

            T data = Data.DeserializeData< T >( d, IsBinary( type ) );
            if ( data == null )
            {
                Debug.LogError( "[Download]: deserialize failed: " + type.ToString() );
                callback.Invoke(type, fileName, null, false );
                return;
            }

            callback.Invoke(type, fileName, data, s );
        }, GetTimeOutForType( type ) );

    }

    public float GetTimeOutForType( DataType type )
    {
        switch ( type )
        {
            case DataType.Tuning :
                return 3.0f;

            default :
            return 3.0f;
        }

    }

    /// <summary>
    /// Uses the local file if the manifest says it is current, otherwise attempts to retrieve an up to date file from the server.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="type">type.</param>
    /// <param name="callback">Callback.</param>
    public void DownloadData< T >( DataType type, DownloadRequestCallback callback ) where T : DataFile
    {
		string unversionedFileName = GetUnversionedFileName( type );
		string unversionedFilePath = PDP_PATH + unversionedFileName;

		try
		{
			if ( ManifestManager.Instance.IsCurrent( type ) )
			{
				Logger.Log( type.ToString() + " - Manifest Manager says Data is Current.", DebugUtil.DebugLevel.VERBOSE, LogTag.Data );

				if ( !mData.ContainsKey( type ) && File.Exists( unversionedFilePath ) )
				{
					Logger.Log( "Try getting Data from Local PDP...", DebugUtil.DebugLevel.VERBOSE, LogTag.Data );

					T localData = GetFromLocal<T>( type );

					if ( localData != null )
					{
						string special = string.Empty;
						int branch = 0;
						int version = 0;
						ManifestManager.Instance.DeconstructFileNameForType( type, out special, out branch, out version );

						string localSpecial = string.IsNullOrEmpty( localData.Special ) ? "1" : localData.Special;
						int localBranch = localData.Branch <= 0 ? 1 : localData.Branch;

						if ( localSpecial == special && localBranch == branch && localData.Version == version )
						{
							Logger.Log( type.ToString() + " Data is Current and In PDP. No need to download.", DebugUtil.DebugLevel.VERBOSE, LogTag.Data );
							mData.Add( type, localData );
							mData[ type ].Source = DataSource.Internet;

							GameControl.Instance.Init.mUpToDateTypes.Add( type );
							callback.Invoke( true, type );
							return;
						}

						Logger.Log( "Save Data was wrong about Data in PDP. " + type.ToString() + " is not actually current."
							+ "\nManifest Wants : Special: " + special + " Branch: " + branch + " Version: " + version
							+ "\nLocal Has : Special: " + localSpecial + " Branch: " + localBranch + " Version: " + localData.Version, DebugUtil.DebugLevel.INFO, LogTag.Default );
					}
				}
			}
		}
		catch ( Exception e )
		{
			Logger.Log( type.ToString() + " Encountered an Error while attempting to get data from local: " + e, DebugUtil.DebugLevel.ERROR, LogTag.Data );
		}

        if( !mManifestData.DataPaths.ContainsKey( type.ToString() ) )
        {
            Logger.Log( type.ToString() + " Does not exist in the Manifest.", DebugUtil.DebugLevel.ERROR, LogTag.Data );
            callback.Invoke( false, type );
            return;
        }

		string path = null;
		if( type == DataType.Language )
        {
            // This is a special case.
            // we are passed to the data type, but the manifest only stores a name with a default tag
            // so we have to rename it to match the local tag if applicable.
            string filePath = mManifestData.DataPaths[ type.ToString() ];
            filePath = filePath.Replace( "_1", "_" + CSVManager.Language );
			path = Globals.ServerDataFolder + type.ToString() + "/" + filePath;
        }
        else
        {
			path = Globals.ServerDataFolder + type.ToString() + "/" + mManifestData.DataPaths[ type.ToString() ];
        }

        mDownloader.Download< T >( type, path, callback, false, false );
    }

    /// <summary>
    /// Kills the data downloads.
    /// </summary>
    public void KillDataDownloads()
    {
        mDownloader.CancelAllDownloads();
    }

	#endregion // DEFAULT_DATA
	//========================================================================================//

	#region SAVE_METHODS // SERIALIZATION

	/// <summary>
	/// Saves the downloaded file (of any the accepted kinds) to appropriate data location in the PDP (android/ios/etc) with no versioning or defined path.
	/// </summary>
	/// <param name="type">DataType</param>
	/// <param name="data">Data file.</param>
	public void SaveDownloadedFileToPDP(DataType type, DataFile data, string versionedName)
    {
        switch ( type )
        {
            case DataType.Episodes :
                SaveDownloadedFileToPDP< EpisodesData >( type, data as EpisodesData, versionedName );
                break;

            case DataType.Phrases :
                SaveDownloadedFileToPDP< PhrasesData >( type, data as PhrasesData, versionedName );
                break;

            case DataType.Assets :
                SaveDownloadedFileToPDP< AssetsData >( type, data as AssetsData, versionedName );
                break;

            case DataType.Levels:
                SaveDownloadedFileToPDP<LevelsData>(type, data as LevelsData, versionedName);
                break;

            case DataType.Content:
                SaveDownloadedFileToPDP<ContentData>(type, data as ContentData, versionedName);
                break;

            case DataType.Language :
                SaveDownloadedFileToPDP<LanguageDataFile>(type, data as LanguageDataFile, versionedName);
                break;

            default:
                Logger.Log(type.ToString() + " data is not set up for versionless PDP saving!", DebugUtil.DebugLevel.ERROR, LogTag.Data);
                break;
        }
    }

    /// <summary>
    /// Saves the downloaded file (of any the accepted kinds) to appropriate data location in the PDP (android/ios/etc) with no versioning or defined path.
    /// </summary>
    /// <typeparam name="T">The type of file you are saving.</typeparam>
    /// <param name="type">The enum type of the data object.</param>
    /// <param name="data">The object of the data.</param>
    public void SaveDownloadedFileToPDP<T>(DataType type, T data, string versionedName) where T : DataFile
    {
        if (type == DataType.Manifests) { ManifestManager.Instance.SaveManifests(data); return; }

        try
        {
            SaveUtils.SetLocalVersionName( type, versionedName );
            SaveUtils.SetDownloadedDataVersion( type );

            SaveUnversionedData< T >( type, data );
        }
        catch
        {
            Logger.Log( "Error saving Data File " + type.ToString() + " to local", DebugUtil.DebugLevel.ERROR, LogTag.Data );
        }

        ManifestManager.Instance.SetCurrent( type );

        if ( mData.ContainsKey( type ) )
        {
            mData[ type ] = data;
        }
        else
        {
            mData.Add( type, data );
        }
    }

    public bool AddCurrentDataFileFromPDP<T>(DataType type) where T : DataFile
    {
        T data = GetFromLocal<T>(type);
        if (data != null && data.Source == DataSource.PDP)
        {
            data.Source = DataSource.Internet;
            mData.Add(type, data);

            return true;
        }

        return false;
    }

    public void DownloadTextFiles(string url, string[] files, System.Action<string, string, bool> callback)
    {
        mDownloader.DownloadTextFiles(url, files, callback);
    }

    public void DownloadTextFile(string url, string file, System.Action<string, string, bool> callback)
    {
        mDownloader.DownloadTextFile(url, file, callback);
    }

    #endregion // SAVE_METHODS

    //======================================================================//

    #region INSTANCE_DATA

    private bool IsInstanceDataCurrent(DataType type, string tag, int version)
    {
        //First make sure that we have the file.
        if ( !File.Exists( PDP_PATH + GetUnversionedInstanceName( type, tag ) ) ) { return false; }

        //Then check the version number for that tag.
        if( SaveUtils.GetLocalInstanceVersion( type, tag ) != version ) { return false; }

        return true;
    }

    private string GetUnversionedInstanceName(DataType i_type, string tag)
    {
        return mDataTypeNames[i_type] + "_" + tag + ( IsBinary( i_type ) ? ".bytes" : ".txt" );
    }

    private T GetInstanceFromServer<T>(string fileName, DataType type, string tag) where T : DataFile
    {
        fileName = Globals.ServerDataFolder + type.ToString() + "/" + tag + "/" + fileName;

        Logger.Log( "Downloading Instance Data from Server at: " + fileName, DebugUtil.DebugLevel.VERBOSE, LogTag.Default );

        T data = InLineGetFromServer< T >( fileName );
        if( data != null)
        {
            SaveUnversionedInstanceData<T>( type, tag, data );
            SaveUtils.SetLocalInstanceVersion( type, tag, data.Version );
        }

        return data;
    }

    /// <summary>
    /// Downloads and deserializes a file from the server, blocking until it is done.
    /// </summary>
    public T InLineGetFromServer<T>(string fileName) where T : DataFile
    {
        T data = null;
        using (Stream stream = DownloadFile(fileName))
        {
            if (stream != null)
            {
                data = DeserializeData<T>(fileName, stream);
            }
        }
        if (data != null && data is DataFile) { data.Source = DataSource.Internet; }

        return data;
    }
	#endregion // INSTANCED DATA

	//============================================================================//

	#region GET_FROM_LOCAL

	/// <summary>
	/// Retrieves the appropriate data type from a local file.
	/// </summary>
	/// <returns>The from local.</returns>
	/// <param name="i_type">DataType</param>
    public T GetFromLocal<T>(DataType i_type) where T : DataFile
    {
        //Check to see if the URL has been updated but we haven't done the latest download yet.
        // if so, like, don't get the old version as it may not work.
        if ( mManifestData.DataPaths.ContainsKey( i_type.ToString() ) )
        {
            int downloadVersion = SaveUtils.GetDownloadedDataVersion( i_type );
            if ( downloadVersion != 19 ) { return null; }
        }

        string fileName = GetUnversionedFileName(i_type);
        return GetFromLocal<T>(fileName);
	}

    public T GetFromLocal<T>(string fileName) where T : DataFile
    {
        T data = null;
        try
        {
            string path = PDP_PATH + fileName;
			if ( File.Exists( path ) )
            {
                using (FileStream stream = File.Open( path, FileMode.Open, FileAccess.Read ) )
                {
                    data = DeserializeData<T>( fileName, stream );
                }
            }
        }
        catch( Exception e )
        {
            Logger.Log( "Warning: Error from getting local [" + fileName + "] exception: " + e.Message, DebugUtil.DebugLevel.ERROR, LogTag.Data );
        }
        if ( data != null && data is DataFile ) { data.Source = DataSource.PDP; }

        return data;
    }

    public T GetByNameFromPDP<T>(string name) where T : DataFile
    {
        T data = null;
        try
        {
            string path = PDP_PATH + name;

            if (File.Exists(path))
            {
                using (FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read))
                {
                    data = DeserializeData<T>(name, stream);
                }
            }
        }
        catch (Exception e)
        {
            Logger.Log("Warning: Error from getting local [" + name + "] exception: " + e.Message, DebugUtil.DebugLevel.ERROR, LogTag.Data);
        }
        if (data != null && data is DataFile) { data.Source = DataSource.PDP; }

        return data;
    }

    public DataFile GetByNameFromPDP(DataType type, string name)
    {
        switch ( type )
        {
            case DataType.Levels :
                return GetByNameFromPDP<LevelsData>( name );
            
            case DataType.Phrases :
                return GetByNameFromPDP<PhrasesData>( name );

            case DataType.Store :
                return GetByNameFromPDP<StoreData>( name );

            case DataType.Tutorials :
                return GetByNameFromPDP<TutorialsData>( name );
            
            case DataType.Notifications :
                return GetByNameFromPDP<NotificationsData>( name );

            case DataType.Tuning :
                return GetByNameFromPDP<TuningData>( name );

            case DataType.Assets :
                return GetByNameFromPDP<AssetsData>( name );

            case DataType.Rate :
                return GetByNameFromPDP<RateData>( name );

            case DataType.Content:
                return GetByNameFromPDP<ContentData>( name );

            case DataType.Rewards:
                return GetByNameFromPDP<RewardsData>( name );

            case DataType.Likes:
                return GetByNameFromPDP<LikesData>(name);

            case DataType.Retention: 
                return GetByNameFromPDP<RetentionData>(name);

            case DataType.Shop:
                return GetByNameFromPDP<ShopData>(name);

            case DataType.Episodes:
                return GetByNameFromPDP<EpisodesData>(name);

            case DataType.Language:
                return GetByNameFromPDP<LanguageDataFile>(name);

            default:
                Logger.Log("GetByNameFromPDP is not set up for " + type.ToString() + " data!", DebugUtil.DebugLevel.ERROR, LogTag.Data);
                return null;
        }
    }
    #endregion // GET_FROM_LOCAL

    //===============================================================//

    #region GET_FROM_RESOURCES

    public T GetFromResources<T>(DataType i_type) where T : DataFile
    {
        string fileName = mDataTypeNames[i_type];
        return GetFromResources<T>(fileName);
	}

    private T GetFromResources<T>(string fileName)  where T : DataFile
    {
        T data = null;

        try
        {
            TextAsset textAsset = Resources.Load("Data/" + fileName) as TextAsset;

            if (textAsset == null)
            {
                Logger.Log("Warning: Error textasset [" + fileName + "] is null", DebugUtil.DebugLevel.ERROR, LogTag.Data);
                return data;
            }

            using ( Stream stream = new MemoryStream( textAsset.bytes ) )
            {
                data = DeserializeData< T >( fileName + ".txt", stream ); // Resources data ships as JSON text
            }
        }
        catch ( Exception e )
        {
            Logger.Log( "Warning: Error from getting resrouce [" + fileName + "] exception: " + e.Message, DebugUtil.DebugLevel.ERROR, LogTag.Data );
        }
		if( data != null && data is DataFile ) { data.Source = DataSource.Resources; }

        return data;
    }
    #endregion // GET_FROM_RESOURCES

    //==============================================================//

    #region DESERIALIZE

    public T DeserializeData<T>(string fileName, Stream stream)
	{
		bool isBinary = true;
		//Get Binary out of file by name.  Can also do by type but this works
		//Binary files end with ".bytes"
		if (!fileName.Contains(".bytes"))
		{
			//JSON files end with ".txt"
			if (!fileName.Contains(".txt"))
			{
				DataType type = Utils.ParseEnum<DataType>(fileName.Remove(fileName.IndexOf("Data")), true);
				isBinary = IsBinary(type);
			}
			else
			{
				isBinary = false;
			}
		}

		//Generic type allocation
		T data = default(T);

		try
		{
			using (stream)
			{
				//Check to see if file is binary format or not and deserialize appropriately.
				if (isBinary)
				{
					//Get bytes from file
					byte[] fileBytes = null;
					fileBytes = ReadStreamFullyToBytes(stream);

					//Decompress bytes into Object
					data = DecompressObject<T>(fileBytes, fileName);
				}
				else
				{
					//Read text from file
					string fileText = null;
					using (StreamReader reader = new StreamReader(stream))
					{
						fileText = reader.ReadToEnd();
					}

					//Parse text into Object
					data = JsonReader.Deserialize<T>(fileText);
				}
			}
		}
		catch (Exception e)
		{
			Logger.Log("Warning: Error deserializing data [" + fileName + "] exception: " + e.Message, DebugUtil.DebugLevel.ERROR, LogTag.Data);
			return default(T);
		}

		return data;
	}


	public bool Deserialize<T>(string fileName, Stream stream, out T data)
    {
        bool isBinary = true;
		//Get Binary out of file by name.  Can also do by type but this works
		//Binary files end with ".bytes"
		if ( !fileName.Contains( ".bytes" ) )
        {
			//JSON files end with ".txt"
			if( !fileName.Contains( ".txt" ) )
			{
				DataType type = Utils.ParseEnum< DataType >( fileName.Remove( fileName.IndexOf( "Data" ) ), true );
				isBinary = IsBinary( type );
			}
			else
			{
				isBinary = false;
			}
        }

        try
        {
            using ( stream )
            {
                //Check to see if file is binary format or not and deserialize appropriately.
                if ( isBinary )
                {
                    //Get bytes from file
                    byte[] fileBytes = null;
                    fileBytes = ReadStreamFullyToBytes( stream );

                    //Decompress bytes into Object
                    data = DecompressObject< T >( fileBytes, fileName );
                }
                else
                {
                    //Read text from file
                    string fileText = null;
                    using ( StreamReader reader = new StreamReader( stream ) )
                    {
                        fileText = reader.ReadToEnd();
                    }

                    //Parse text into Object
                    data = JsonReader.Deserialize< T >( fileText );
                }
            }
        }
        catch ( Exception e )
        {
			Logger.Log("Warning: Error deserializing data [" + fileName + "] exception: " + e.Message, DebugUtil.DebugLevel.ERROR, LogTag.Data);
            data = default( T );
            return false;
        }

        return true;
    }


    #endregion // DESERIALIZE

    //================================================================//

    #region COMPRESSION

    public byte[] ReadStreamFullyToBytes( Stream input )
    {
        byte[] buffer = new byte[ 16 * 1024 ];
        using ( MemoryStream ms = new MemoryStream() )
        {
            int read;
            while ( ( read = input.Read( buffer, 0, buffer.Length ) ) > 0 )
            {
                ms.Write( buffer, 0, read );
            }
            return ms.ToArray();
        }
    }

    public byte[] CompressObject<T>(T i_data)
    {
        byte[] data = null;

        try
        {
            //Serialize data.
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            using (MemoryStream ms = new MemoryStream())
            {
                bf.Serialize(ms, i_data);
                data = ms.ToArray();
            }

            //Compress data.
            data = CLZF2.Compress(data);
        }
        catch (Exception e)
        {
            Logger.Log("Warning: Error compressing object exception: " + e.Message, DebugUtil.DebugLevel.ERROR, LogTag.Data);
        }

        return data;
    }

    public T DecompressObject<T>(byte[] i_bytes, string fileName)
    {
        T data = default(T);

        try
        {
            //Decompress data.
            byte[] bytes = CLZF2.Decompress(i_bytes);

            //Deserialize data.
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            bf.Binder = new DataBinder();

            using (MemoryStream ms = new MemoryStream(bytes))
            {
                data = (T)bf.Deserialize(ms);
            }
        }
        catch (Exception e)
        {
            Logger.Log("Warning: Error decompressing " + fileName + " object exception: " + e.Message + "\n" + e.ToString(), DebugUtil.DebugLevel.ERROR, LogTag.Data);
        }

        return data;
    }

    /// <summary>
    /// Lets a data file name only the game's own types, and primitives, strings, arrays and generic collections of them.
    /// </summary>
    private sealed class DataBinder : System.Runtime.Serialization.SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsDataType(type))
            {
                throw new System.Runtime.Serialization.SerializationException("Unexpected type in data file: " + typeName);
            }
            return type;
        }

        private static bool IsDataType(Type type)
        {
            if (type.IsArray)
            {
                return IsDataType(type.GetElementType());
            }
            if (type.Assembly == typeof(DataManager).Assembly || type.IsPrimitive || type == typeof(string))
            {
                return true;
            }
            return type.IsGenericType && type.Namespace == "System.Collections.Generic" && Array.TrueForAll(type.GetGenericArguments(), IsDataType);
        }
    }

    #endregion // COMPRESSION

    //==================================================================//

    #region SERIALIZATION

    /// <summary>
    /// Saves an object to a data folder in the PDP, Instantiated with a custom tag.
    /// These objects are saved with a unique ID
    /// </summary>
    /// <typeparam name="T">Type of object to serialize</typeparam>
    /// <param name="type">DataType</param>
    /// <param name="dataObject">the object.</param>
    /// <param name="tag">The type of package to save... if these objects are one size fits all, use "1" as the default as a label.</param>
    /// <param name="version">The version number of the data to save to.</param>
    /// <param name="uploadToServer">Upload immediately to amazon? I know this is typically not the goal, but I'm leaving a bypass in development.</param>
    public void SerializeAndSaveInstance<T> ( DataType type, DataFile dataObject, string tag, int version, bool uploadToServer ) where T : class
    {
        string versionedName = GetVersionedFileName( type, tag, version, false );
        dataObject.Version = version;              // Set instanced data object version number in data file object.
        string fileName = PDP_PATH + versionedName;

        Logger.Log( "Saving " + type + " Data at " + fileName, DebugUtil.DebugLevel.VERBOSE, LogTag.Default );

        T data = dataObject as T;

        SaveBinary< T >( type, data, fileName + ".bytes" );
        if( type != DataType.LevelsPack && type != DataType.Levels ) { SaveJson< T >( type, data, fileName + ".txt" ); }

        if ( uploadToServer )
        {
            string serverPath = Globals.ServerDataFolder + type.ToString() + "/" + tag + "/";
            AmazonManager.Instance.PostToDevFromPDP( GetVersionedFileName( type, tag, version, true ), serverPath );
        }
    }

	/// <summary>
	/// Hey world. Use this to save files to a location that you will immediately be uploading to s3. This function MUST be mirroring normal directory structure. The way this works is 1. I create backups that mirror what s3 is in the PDP. 2. I get the PDP Path. 3. N) I sometime have to pop off the front of the path and put on new front
	/// </summary>
	public bool SerializeAndSaveToPath< T >( DataType type, DataFile dataObject, string path ) where T : class
	{
		if ( !mDataTypeNames.ContainsKey( type ) ) 
		{
			Debug.LogWarning( "[DataManager]: Type is not in DataTypeNames: " + type.ToString() );
			return false; 
		}
		
		string fileName = GetVersionedFileName( type, "1", dataObject.Version, false, string.IsNullOrEmpty( dataObject.Special ) ? "1" : dataObject.Special );
		Debug.Log( "Saving S3 file @ " + path + fileName );
		
		if( !Directory.Exists( path ) ) { Directory.CreateDirectory( path ); }
		
		T data = dataObject as T;
		
		SaveJson< T >( type, data, path + fileName + ".txt" ); 

		return true;
	}


    /// <summary>
    /// Serializes and saves data that is to be updated ot be on the server, OR.... this is the fastest way to save to PDP.
    /// SaveToServer is default to true since you should really never use the method if you don't want to save to server.
    /// If you don't want to save to server, you should be saving using SaveUnversionedData as that creates a less cumbersome file and is just better.
    /// The problem is that that is old code that we have since created more ways to save with versions 
    /// </summary>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    /// <param name="type">Type.</param>
    /// <param name="dataObject">Data object.</param>
    /// <param name="tag">Tag.</param>
    /// <param name="saveToServer">If set to <c>true</c> save to server.</param>
    public bool SerializeAndSave<T>( DataType type, T dataObject, string tag = "1", bool saveToServer = true, System.Action onSuccess = null ) where T : DataFile
    {
        int version = SerializeAndSaveNewVersion< T >( type, tag, dataObject, !saveToServer ); // this returns version to save to
		SaveUnversionedData< DataFile >( type, dataObject, !saveToServer );

        if( !saveToServer )
        {
            SaveUtils.SetHasLocalBranch( type, true );
            mWorkingBranch.Add( type );
            mHasBranch.Add( type );

            if ( onSuccess != null )
            {
                onSuccess();
            }
            return true;
        }
        else
        {
            Logger.Log( "Saving to server is only for DEV_MODE!!", DebugUtil.DebugLevel.ERROR, LogTag.Data );

            return false;
        }
    }

    public void AssignNewVersion( DataFile sourceData, BuildType buildSource )
    {
        sourceData.BuildSource = buildSource;

        switch( buildSource )
        {
			case BuildType.DEV:
                {
                    sourceData.Branch = 1;
                    sourceData.Version += 1;
                }
                break;

            case BuildType.TEST:
                {
                    if( sourceData.Branch <= 0)
                    {
                        sourceData.Branch = 1;
                    }
                    sourceData.Branch += 1;
                }
                break;

            case BuildType.CONSUMER:
                {
                    if( sourceData.Branch <= 0)
                    {
                        sourceData.Branch = 1;
                    }
                    sourceData.Branch += 1;
                }
                break;
        }

        if( string.IsNullOrEmpty( sourceData.Special ) )
        {
            sourceData.Special = "1";
        }
    }

    public void SaveEditorChangeToPDP<T>( DataType type, T dataObject, bool logChange ) where T : DataFile
    {
        string versionedFileName = GetVersionedFileName( type, dataObject );
        string filePath = PDP_PATH + "Changes/";

        Data.Instance.WriteData<T>( dataObject, filePath, versionedFileName, IsBinary( type ) );

        if( logChange )
        {
            ChangeDetails details = new ChangeDetails( type, dataObject.Version, dataObject.Branch, dataObject.Special, versionedFileName, dataObject.BuildSource );

            if( !mReadyForChanges )
            {
                Logger.Log( "You cannont save changes to PDP. You must first Load the Change Log by calling 'DataManager.Instance.StartChanges().'", DebugUtil.DebugLevel.ERROR, LogTag.Default );
            }
            UpdateChangeLog( details );
        }
    }
    #endregion // SERIALIZATION

    //=================================================================//

    #region CHANGE_LOG

    public void StartChangLog()
    {
        if (File.Exists(PDP_PATH + "Changes/ChangeLog.txt"))
        {
            mDataChanges = Data.Instance.LoadData<DataChangeLog>(PDP_PATH + "Changes/", "ChangeLog.txt");
        }
        else
        {
            if ( !Directory.Exists( PDP_PATH + "Changes/" ) )
            {
                Directory.CreateDirectory( PDP_PATH + "Changes/" );
            }

            mDataChanges = mDataChanges = new DataChangeLog();
        }
        mReadyForChanges = true;
    }

    public DataChangeLog LoadChangeLogFromPDP()
    {
        if (File.Exists(PDP_PATH + "Changes/ChangeLog.txt"))
        {
            return Data.Instance.LoadData<DataChangeLog>(PDP_PATH + "Changes/", "ChangeLog.txt");
        }
        else
        {
            Debug.LogWarning("[DataManager]: Could not find existing change log.");
            Directory.CreateDirectory(PDP_PATH + "Changes");
            return new DataChangeLog();
        }
    }

    public void SaveChangeLog()
    {
        Data.Instance.WriteData<DataChangeLog>(mDataChanges, PDP_PATH, "Changes/ChangeLog.txt");
        mDataChanges = null;
    }

    public void UpdateChangeLog(ChangeDetails details)
    {
        mDataChanges.LogChange(details);
    }

    private void ClearChangeLog()
    {
        DataChangeLog empty = new DataChangeLog();
        Data.Instance.WriteData<DataChangeLog>(empty, PDP_PATH, "ChangeLog.txt");
    }

    public bool IsCurrentChange(DataType type, int version, int branch, string special)
    {
        if (mDataChanges == null)
            mDataChanges = LoadChangeLogFromPDP();

        return mDataChanges.Contains(type, version, branch, special);
    }

    public bool IsCurrentChange(DataType type, string fileName)
    {
        if (mDataChanges == null)
            mDataChanges = LoadChangeLogFromPDP();

        return mDataChanges.Contains(type, fileName);
    }

    #endregion // CHANGE_LOG

    //================================================================//

    #region VERSION_CONTROL

    /// Creates a versioned file name that we can keep a versionless file name for.
	/// Format: Type_Special.Branch.Version.extension
    public string GetVersionedFileName(DataType type, DataFile data)
    {
        string sourceLabel = "1";
        if ( data.BuildSource != BuildType.CONSUMER && data.BuildSource != BuildType.DEV )
        {
            sourceLabel = data.BuildSource.ToString().Substring( 0, 1 ) + data.Branch;
        }
		string versionedName = mDataTypeNames[type] + "_" + data.Special + "." + sourceLabel + "." + data.Version.ToString() + ( IsBinary( type ) ? ".bytes" : ".txt" );

        return versionedName;
    }

	/// It does the following important things in order: increments version number of data thats passed in, gets file name of the data source, saves a json file for all your keeping, and finally returns the new version number
	private int SerializeAndSaveNewVersion<T>(DataType type, string tag, DataFile dataObject, bool branch = false) where T : class
    {
        if ( !mDataTypeNames.ContainsKey( type ) ) { Logger.Log( "Why you wanna save a data type thats not registerd bro?", DebugUtil.DebugLevel.ERROR, LogTag.Default ); return -1; }

        if ( !branch ) { dataObject.Version++; }

        int version = dataObject.Version;
        string versionedName = GetVersionedFileName( type, tag, version, false, string.IsNullOrEmpty( dataObject.Special ) ? "1" : dataObject.Special ); 
        string fileName = PDP_PATH + versionedName;

        Logger.Log( "Saving " + type + " Data at " + fileName, DebugUtil.DebugLevel.VERBOSE, LogTag.Default );

        T data = dataObject as T;
        if ( IsBinary( type ) ) { SaveBinary< T >( type, data, fileName + ".bytes" ); }
        if ( type != DataType.LevelsPack && type != DataType.Levels ) { SaveJson< T >( type, data, fileName + ".txt" ); }

        if ( !branch ) { dataObject.Version--; }

        return version;
    }

    public string GetVersionedFileName(DataType type, string branch, int version, bool addExtension = true, string special = "1")
    {
        string versionedName = mDataTypeNames[ type ] + "_" + special + "." + branch + "." + version.ToString();
        if ( addExtension ) { versionedName += ( IsBinary( type ) ? ".bytes" : ".txt" ); }

        return versionedName;
    }
    #endregion // VERSION_CONTROL

    //===========================================================//

    #region VERSIONLESS_SAVES

    public void SaveUnversionedData<T>( DataType type, T dataObject, bool branch = false )
    {
        string fileName = PDP_PATH + GetUnversionedFileName( type, branch );
        Logger.Log( "Saving " + type +" Data at: " + fileName, DebugUtil.DebugLevel.WARNING, LogTag.Default );
        SaveData< T >( type, dataObject, fileName );
    }


    public void SaveUnversionedInstanceData<T>( DataType type, string tag, T dataObject )
    {
        string fileName = PDP_PATH + GetUnversionedInstanceName( type, tag );
        Logger.Log( "Saving " + type + " Data at: " + fileName, DebugUtil.DebugLevel.WARNING, LogTag.Default );
        SaveData< T >( type, dataObject, fileName );
    }

    public void SaveCustomNamedData<T>( DataType type, T dataObject, string name )
    {
        string fileName = PDP_PATH + name;
        Logger.Log( "Saving " +type.ToString() + " data at: " + fileName, DebugUtil.DebugLevel.VERBOSE, LogTag.Data );
        SaveData< T >( type, dataObject, fileName );
    }
    #endregion // VERSIONLESS_SAVES

    //=============================================================//

    private void SaveData<T>( DataType type, T dataObject, string path )
    {
        if ( !mDataTypeNames.ContainsKey( type ) ) { return; }

        if ( !Directory.Exists( PDP_PATH ) ) { Directory.CreateDirectory( PDP_PATH ); }

        if ( IsBinary( type ) )
        {
            SaveBinary< T >( type, dataObject, path );
        }
        else
        {
            SaveJson< T >( type, dataObject, path );
        }
    }

    private void SaveBinary<T>(DataType i_type, T i_data, string i_path)
    {
        if (!mDataTypeNames.ContainsKey(i_type))
        {
            Logger.Log("Warning trying to save binary when " + i_type.ToString() + " is not in DataTypes list", DebugUtil.DebugLevel.ERROR, LogTag.Data);
            return;
        }

        try
        {
            byte[] data = CompressObject<T>(i_data);
            File.WriteAllBytes(i_path, data);
        }
        catch (Exception e)
        {
            Logger.Log("Warning: Error saving [" + i_type.ToString() + "] to binary.  Exception: " + e.Message, DebugUtil.DebugLevel.ERROR, LogTag.Data);
        }
    }

    private void SaveJson<T>(DataType i_type, T i_data, string i_path)
    {
        if (!mDataTypeNames.ContainsKey(i_type))
        {
            Logger.Log("Warning trying to save json when " + i_type.ToString() + " is not in DataTypes list", DebugUtil.DebugLevel.ERROR, LogTag.Data);
            return;
        }

        try
        {
            string json = JsonWriter.Serialize(i_data);

			if(BeautifyJSON(i_type))
			{
				json = Utils.FormatJSON(json);
			}

            File.WriteAllText(i_path, json);
        }
        catch (Exception e)
        {
            Logger.Log("Warning: Error saving [" + i_type.ToString() + "] to json.  Exception: " + e.Message, DebugUtil.DebugLevel.ERROR, LogTag.Data);
        }

    }

	#region VERSION_CONTROL

	/// <summary>
	/// Checks the out a file so no one else can edit it.
	/// Returns true only if the file is already checked out; locking is only available in dev mode.
	/// </summary>
	/// <param name="type">Type.</param>
	public bool CheckOutFile( DataType type, out string lockedBy )
    {
        lockedBy = "ERROR";

		if(FileCheckedOut(type))
		{
			return true;
		}

		Logger.Log("You must be in DEV MODE to lock files!", DebugUtil.DebugLevel.ERROR, LogTag.Data);
		return false;
    }

	public string CheckedOutBy(DataType type)
	{
		if(FileCheckedOut(type))
		{
			return mUser;
		}

		FileLockData fileLock = GetFileLockData();
		if ( fileLock == null || !fileLock.Locks.ContainsKey( type.ToString() ) ) { return string.Empty; }
		return fileLock.Locks[type.ToString()];
	}

	/// <summary>
	/// Check to see if currently checked out.
	/// </summary>
	/// <returns><c>true</c>, if the file is checked out, <c>false</c> otherwise.</returns>
	/// <param name="type">Data Type</param>
	public bool FileCheckedOut(DataType type)
	{
		if(mCheckedOut == null)
		{
			return false;
		}

		return (mCheckedOut.Contains(type));
	}

	/// <summary>
	/// Checks in the file. Unlocking is only available in dev mode, so this always returns false.
	/// </summary>
	/// <returns><c>true</c>, if file was unlocked, <c>false</c> otherwise.</returns>
	/// <param name="type">Data Type</param>
	public bool CheckInFile( DataType type, out string lockedBy )
    {
        lockedBy = "ERROR";
        Logger.Log("You must be in DEV MODE to unlock files!", DebugUtil.DebugLevel.ERROR, LogTag.Data);
        return false;
    }

	/// <summary>
	/// Updates the checked out files by clearing and downloading the lock manifest from server,
	/// parsing out any non-data types, and any types locked to another user,
	/// then adding the file to checked out.
	/// </summary>
	private void UpdateCheckedOut()
	{
		mCheckedOut = new HashSet<DataType>();

		// Get Lock List
		string fileName = FileLockDataName();
		string url = Globals.URL;
		Downloader.Instance.Download(url, fileName, FinishFileLockDownload, 2.0f);
	}

	/// <summary>
	/// Gets the file lock data from server.
	/// </summary>
	/// <returns>The file lock data.</returns>
	private FileLockData GetFileLockData()
	{
		string fileName = FileLockDataName();

		FileLockData lockData = null;
		using (Stream stream = DownloadFile(fileName)){
			if (stream != null)
			{
				lockData = DeserializeData< FileLockData >( fileName, stream );
			}
		}
		return lockData;
	}

	/// <summary>
	/// Finishes the file lock download, Parses the data and updates the current checked
	/// out list with any that belong to the logged on user.
	/// </summary>
	/// <param name="success">Was op successful.</param>
	/// <param name="data">Lock list data.</param>
	private void FinishFileLockDownload( bool success, byte[] data )
	{
		try
		{
			Logger.Log("Parsing File Lock Data...", DebugUtil.DebugLevel.VERBOSE, LogTag.Default);
			FileLockData lockedFiles =  Data.DeserializeData< FileLockData >( data, false );

			//Go through each locked file and parse into enum datatype
			//Add to checked out list if locked to this user
			Dictionary< string, string >.KeyCollection keys = lockedFiles.Locks.Keys;
			foreach(string key in keys)
			{
				DataType lockedFile = Utils.ParseEnum< DataType >(key, true);

				//Data type none is filler type to avoid json deserialize errors with jsonObject load.
				if(lockedFile != DataType.None)
				{
					if(lockedFiles.Locks[key] == mUser)
					{
						mCheckedOut.Add(lockedFile);
					}
				}
			}
		} catch (Exception e) {
			Logger.Log("Exception Caught while Parsing File Lock Data: " + e.Message, DebugUtil.DebugLevel.VERBOSE, LogTag.Default);
		}
	}

    /// <summary>
    /// Saves new file lock data then pushes it to the server.
    /// </summary>
    /// <returns><c>true</c>, if file lock data was pushed, <c>false</c> otherwise.</returns>
    /// <param name="data">Data.</param>
    private bool PushFileLockData(FileLockData data)
    {
        // save it local
        string json = Utils.FormatSerializableObject(data);
        File.WriteAllText(PDP_PATH + FileLockDataName(), json);

        // send it to s3 from the typical location
        if ( AmazonManager.Instance.PostToDevFromPDP( FileLockDataName(), string.Empty ) ) { return true; }

        return false;
    }

	/// <summary>
	/// Returns the name of the file name for the playerprefs lock manifest.
	/// </summary>
	/// <returns>The lock manifest name.</returns>
	private string FileLockDataName()
	{
		string name = "FileLockData.txt";

		return name;
	}
    #endregion // VERSION_CONTROL

    //======================================================//

    #region BRANCHING
    /// <summary>
    /// Does the data type have a branch that we are using?
    /// </summary>
    /// <param name="type">The DataType being queried.</param>
    public bool HasBranch( DataType type )
    {
        return mHasBranch.Contains( type );
    }

    private T CopyDataFile< T >( T file )
    {
        string file_json = JsonWriter.Serialize( file );
        return JsonReader.Deserialize< T >( file_json );
    }

    //==================== TESTING =========================//

    /// <summary>
    /// Saves the file as json to a test folder and reads it back.
    /// </summary>
    /// <returns>The test.</returns>
    /// <param name="type">Type.</param>
    /// <param name="file">File.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public T JsonTest< T >(DataType type, T file)
    {
        if (!mDataTypeNames.ContainsKey(type))
        {
            return default(T);
        }

        string fileName = PDP_PATH + "test/";

        if (!Directory.Exists(fileName))
        {
            Directory.CreateDirectory(fileName);
        }

        fileName = fileName + mDataTypeNames[type] + ".txt";

        SaveJson< T >(type, file, fileName);

        T data = default( T );
        if (File.Exists(fileName))
        {
            using (FileStream stream = File.Open(fileName, FileMode.Open, FileAccess.Read))
            {
				string fileText = null;
				using (StreamReader reader = new StreamReader(stream))
				{
					fileText = reader.ReadToEnd();
				}

				data = JsonReader.Deserialize<T>(fileText);
            }
        }

        return data;
    }
    #endregion // BRANCHING

    //================================================================//

    #region UTIL

    private string GetUnversionedFileName(DataType i_type, bool branch = false)
    {
        string fileName = mDataTypeNames[i_type] + ( branch ? "_branch" : string.Empty );

        if ( i_type == DataType.Language )
        {
            fileName += "_" + CSVManager.Language;
        }
        if ( IsBinary( i_type ) ) { fileName += ".bytes"; }
        else { fileName += ".txt"; }

        return fileName;
    }

    /// <summary>
    /// Transfers all the test manifest data to resources as part of the build process.
    /// </summary>
    public void TransferAllTESTManifestDataToResources()
    {
        Logger.Log( "Hey! Back off! This is a dev function only!!", DebugUtil.DebugLevel.ERROR, LogTag.Data );
    }

    #region OLD_CODE

    private void ServerToResources<T>(DataType type, string filename) where T : DataFile
    {
        T data = InLineGetFromServer<T>(filename);

        if (data == null)
        {
            Logger.Log("Could not save " + type.ToString() + " data to resources from test data!!", DebugUtil.DebugLevel.ERROR, LogTag.Data);
            return;
        }

        SerializeAndSaveToResources(type, data);
        Logger.Log("Moved " + type.ToString() + " data from test to resources.", DebugUtil.DebugLevel.VERBOSE, LogTag.Data);
    }

    public void SerializeAndSaveToResources<T>(DataType type, T dataObject)
    {
    }

    #endregion // OLD_CODE

    //============================== V2 additions ===============================//

    /// <summary>
    /// Manaully saves files to a specified folder or default data folder
    /// </summary>
    /// <param name="text">Text to save</param>
    /// <param name="name">file name</param>
    /// <param name="folderName">sub folder of the data folder; default is the data folder itself</param>
    public void ManualFileSave(string text, string name, string folderName = "")
    {
        string fileName;
        if(folderName != string.Empty)
        {
            fileName = PDP_PATH + folderName + Path.DirectorySeparatorChar;
        }
        else
        {
            fileName = PDP_PATH;
        }

        if ( !Directory.Exists( fileName ) ) { Directory.CreateDirectory( fileName ); }
        var fileStream = new StreamWriter(fileName + name);
        fileStream.Write(text);
        fileStream.Close();
    }
		
    #endregion // UTIL

    //================================================================//

    #region EDITOR

    /// <summary>
    /// Converts the json file to binary, no questions asked
    /// </summary>
    public void ConvertJSONFileToBinary<T>(DataType type, string fileName) where T : class
    {
        if ( !mInitialized ) { Initialize(); }

        try
        {

            string json = null;
            using ( StreamReader reader = new StreamReader( PDP_PATH + fileName ) )
            {
                json = reader.ReadToEnd();
                if ( json.Length < 3 )
                {
                    json = File.ReadAllText( PDP_PATH + fileName );
                }
            }

            T fromData = JsonReader.Deserialize<T>(json);

            DataFile data = fromData as DataFile;
            data.Version += 1;

            string versionedFileName = mDataTypeNames[type] + "_" + 1 + ".1." + data.Version.ToString() + ".bytes";
            SaveBinary< DataFile >( type, data, PDP_PATH + versionedFileName );
        }
        catch(Exception e)
        {
            Logger.Log("Warning: Unable to convert json file to binary [" + type.ToString() + "] at " + PDP_PATH + fileName + "\nException: " + e.Message, DebugUtil.DebugLevel.ERROR, LogTag.Data);
        }
    }

    /// <summary>
    /// Converts the binary file to JS on.
    /// </summary>
    public void ConvertBinaryFileToJSON<T>(DataType type, string fileName) where T : class
    {
        if ( !mInitialized ) { Initialize(); }

        try
        {
            byte[] bytes = File.ReadAllBytes(PDP_PATH + fileName);
            T fromData = DecompressObject<T>(bytes, fileName);

            DataFile data = fromData as DataFile;
            data.Version += 1;

            string versionedFileName = mDataTypeNames[type] + "_" + 1 + ".1." + data.Version.ToString() + ".json";
            SaveJson< DataFile >( type, data, PDP_PATH + versionedFileName );
       }
        catch(Exception e)
        {
            Logger.Log("Warning: Unable to convert binary file to json [" + type.ToString() + "] at " + PDP_PATH + fileName + "\nException: " + e.Message, DebugUtil.DebugLevel.ERROR, LogTag.Data);
        }
    }
    #endregion

    //==================================================================//

    #region DATA_ATTRIBUTES

    /// <summary>
    /// Used to indicate that a given data type is going to be serialize into a binary file. All the other ones are going to be pretty text strings or json files.
    /// </summary>
    /// <returns><c>true</c>, if binary was ised, <c>false</c> otherwise.</returns>
    /// <param name="type">Type.</param>
    public bool IsBinary( DataType type )
    {
        switch( type )
        {
            case DataType.Levels:
            case DataType.NewLevels:
            case DataType.LevelsPack:
            case DataType.Phrases:
            case DataType.Assets:
            case DataType.Rewards:
            case DataType.Content:
            case DataType.Facebook:
            {
                return true;
            }

            default:
            {
                return false;
            }
        }
    }

	/// <summary>
	/// Gets a value indicating whether we should write pretty JSON to disk.
	/// Mostly used for files starting with the manifest that may need to be viewed.
	/// </summary>
	/// <param name="type">Type.</param>
	public bool BeautifyJSON ( DataType type )
	{
		switch(type)
		{
			case DataType.Manifest:
			case DataType.Manifests:
			case DataType.Redirect:
			case DataType.Redirects:
			{
				return true;
			}

			default:
			{
				break;
			}
		}
		return false;
	}
    
    /// <summary>
	/// Determines if this data type uses a singleton instance of Phrases, Tuning, etc
	/// Or an instantiated instance like Facebook
    /// </summary>
	public static bool IsTypeInstantiated( DataType type )
    {
        switch( type )
        {
            //T : data object template
            case DataType.EpisodeDetails:
            case DataType.LevelsPack:
            {
                return true;
            }

            default:
            {
                return false;
            }
        }
    }
    #endregion DATA
}
