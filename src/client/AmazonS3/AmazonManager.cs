/*
 * Moves game data between two S3 buckets from inside Unity. One client talks to the dev bucket
 * (USWest2) and the other to the prod bucket (USEast1). UploadAllPendingObjects replays a
 * persisted schedule in order: at most one manifest, then at most one redirect, then data files
 * and asset bundles posted to dev, and objects copied from dev to prod. Each successful operation
 * removes its entry through AmazonOpSuccess, which saves the schedule and fires the caller's
 * callback once every list is empty. When the game is not playing, or EditorActivated is false,
 * ReadyForOp queues work into that schedule instead of running it.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

using Amazon;
using Amazon.Runtime;
using Amazon.S3; 
using Amazon.S3.Model;

using UnityEngine;

/// <summary>
/// Singleton reached through Instance; the login data and the upload schedule are static, so every
/// caller shares them.
/// </summary>
public class AmazonManager {
	/// <summary>
	/// Compared against by UpgradeManifest for STAGING and by CheckPassword.
	/// </summary>
	private const string PASSWORD = "i understand the consequences of messing this up";

	private static AmazonManager s_Instance;

	/// <summary>
	/// True only once the Instance getter has loaded login data from DataManager.
	/// </summary>
	public bool HasCredentials { get { return mLoginData != null; } }

	/// <summary>
	/// Creates the instance lazily, reusing a GameObject named "AmazonS3" or making one, and
	/// attaches the SDK's Unity initializer to it. Login data is looked up again on each access
	/// while it is still null, so the error repeats on every access until credentials exist.
	/// </summary>
	public static AmazonManager Instance
	{
		get
		{
			if (s_Instance == null)
			{
				GameObject obj = GameObject.Find("AmazonS3");
				if (obj == null)
				{
					obj = new GameObject("AmazonS3");
				}
				Amazon.UnityInitializer.AttachToGameObject(obj);

				s_Instance = new AmazonManager();
				AWSConfigs.HttpClient = AWSConfigs.HttpClientOption.UnityWWW;
			}

			if (mLoginData == null)
			{
				mLoginData = DataManager.Instance.GetDataForEditor<AmazonLoginData>(DataType.AmazonLogin);
				if(mLoginData == null)
				{
					Logger.Log("ERROR! You do not have proper credentials to access the S3 Server!", 
						Logger.Level.ERROR, 
						LogTag.Amazon);
				}
			}

			return s_Instance;
		}
	}

	/// <summary>
	/// Client and ProdClient read keys from this, so building either client while it is null throws
	/// a NullReferenceException.
	/// </summary>
	private static AmazonLoginData mLoginData;
	/// <summary>
	/// Pending work: set by UploadAllPendingObjects and GetMissingProdObjects, or loaded lazily
	/// through GetRecord when still null.
	/// </summary>
	private static AmazonUploadData mToUpload;

	/// <summary>
	/// Keys gathered across listing pages; these sets are only grown by UnionWith here, so repeated
	/// listings merge with earlier ones.
	/// </summary>
	private HashSet<string> mDevObjects = new HashSet<string>();
	private HashSet<string> mProdObjects = new HashSet<string>();

	/// <summary>
	/// Set only when a listing reaches its last page; ProcessLists needs both flags.
	/// </summary>
	private bool mFetchedDev;
	private bool mFetchedProd;

	private bool mDoneUploading;

	private List<string> mProdToUpload = new List<string>();
	/// <summary>
	/// Invoked at most once by FinishedUploading, which then clears it.
	/// </summary>
	private System.Action mOnUploadSuccess;

	/// <summary>
	/// Invoked once by VerifyObjects, then set to null.
	/// </summary>
	private ListCopyDelegate mOnListsGenerated;
	private System.Action mOnListGenerationFail;

	private string mStartDevListAtThisObject;
	private string mStartProdListAtThisObject;

	/// <summary>
	/// Gate read by ReadyForOp. UploadAllPendingObjects sets it to true; ReadyForOp and
	/// AmazonOpSuccess set it to false. Once false, every later op is queued rather than sent.
	/// </summary>
	public bool EditorActivated = true;
	public string S3Region = RegionEndpoint.USWest2.SystemName;
	private RegionEndpoint _S3Region { get { return RegionEndpoint.GetBySystemName(S3Region); } }

	/// <summary>
	/// Built on first use with fixed regions: dev uses USWest2 and prod uses USEast1.
	/// </summary>
	private IAmazonS3 _s3Client, _prodClient;
	private IAmazonS3 Client
	{
		get
		{
			if ( _s3Client == null )
			{
				_s3Client = new AmazonS3Client( mLoginData.AccessKey, mLoginData.SecretKey, RegionEndpoint.USWest2);
			}
			return _s3Client;
		}
	}

	private IAmazonS3 ProdClient
	{
		get
		{
			if ( _prodClient == null )
			{
				_prodClient = new AmazonS3Client( mLoginData.AccessKey, mLoginData.SecretKey, RegionEndpoint.USEast1);
			}
			return _prodClient;
		}
	}

	/// <summary>
	/// Sends a server-side copy through the prod or dev client chosen by prod, then logs and calls
	/// onSuccess or onFail from the async callback. Either callback may be null.
	/// </summary>
	private void GenericCopy( string name, bool prod, CopyObjectRequest request, System.Action onSuccess, System.Action onFail)
	{
		AWSConfigs.HttpClient = AWSConfigs.HttpClientOption.UnityWWW;

		if ( prod )
		{
			ProdClient.CopyObjectAsync( request, ( AmazonServiceResult<CopyObjectRequest, CopyObjectResponse> responseObj ) =>
			{
				if ( responseObj.Exception == null )
				{
					Logger.Log( "Made a copy of " + name + ".", Logger.Level.INFO, LogTag.Amazon );
					if ( onSuccess != null )
					{
						onSuccess();
					}
				}
				else
				{
					Logger.Log ( "Got Exception in prod client while making a copy of " + name + ": " + responseObj.Exception.ToString(),
						Logger.Level.ERROR,
						LogTag.Amazon);
					if ( onFail != null )
					{
						onFail();
					}
				}
			});
		}
		else
		{
			Client.CopyObjectAsync( request, ( AmazonServiceResult<CopyObjectRequest, CopyObjectResponse> responseObj ) =>
		    {
				if ( responseObj.Exception == null )
				{
					Logger.Log( "Made a copy of " + name + ".", Logger.Level.INFO, LogTag.Amazon );
					if ( onSuccess != null )
					{
						onSuccess();
					}
				}
				else
				{
					Logger.Log ( "Got Exception in dev client while making a copy of " + name + ": " + responseObj.Exception.ToString(), 
						Logger.Level.ERROR, 
						LogTag.Amazon);
					if ( onFail != null )
					{
						onFail();
					}
				}
			});
		}
	}

	/// <summary>
	/// Like GenericCopy, but for uploads. The caller's callback runs before the log line, and the
	/// success log reads the key and bucket back from the request.
	/// </summary>
	private void GenericPost( string name, bool prod, PostObjectRequest request, System.Action onSuccess, System.Action onFail)
	{
		if ( prod )
		{
			ProdClient.PostObjectAsync( request, ( AmazonServiceResult<PostObjectRequest, PostObjectResponse> responseObj ) =>
			{
				if ( responseObj.Exception == null )
				{
					if ( onSuccess != null )
						onSuccess();
					Logger.Log ( string.Format( "\nobject {0} posted to bucket {1}", responseObj.Request.Key, responseObj.Request.Bucket), Logger.Level.INFO, LogTag.Amazon);
				}
				else
				{
					if ( onFail != null )
						onFail();
					Logger.Log ( "Exception while posting the result object: " + string.Format( "\n receieved error {0}", responseObj.Exception.ToString()), Logger.Level.ERROR, LogTag.Amazon);
				}
			});
		}
		else
		{
			Client.PostObjectAsync( request, ( AmazonServiceResult<PostObjectRequest, PostObjectResponse> responseObj ) =>
		    {
				if ( responseObj.Exception == null )
				{
					if ( onSuccess != null )
						onSuccess();
					Logger.Log ( string.Format( "\nobject {0} posted to bucket {1}", responseObj.Request.Key, responseObj.Request.Bucket), Logger.Level.INFO, LogTag.Amazon);
				}
				else
				{
					if ( onFail != null )
						onFail();
					Logger.Log ( "Exception while posting the result object: " + string.Format( "\n receieved error {0}", responseObj.Exception.ToString()), Logger.Level.ERROR, LogTag.Amazon);
				}
			});
		}
	}

	/// <summary>
	/// Entry point for replaying a schedule. The steps are chained: manifest, then TryRedirects,
	/// then UploadAfterCopy. A null schedule logs and returns without ever calling onUploadSuccess.
	/// </summary>
	public void UploadAllPendingObjects( System.Action onUploadSuccess, AmazonUploadData data )
	{
		mOnUploadSuccess = onUploadSuccess;
		EditorActivated = true;

		mToUpload = data;

		if ( mToUpload == null )
		{
			Logger.Log ("Error! Could not find copy schedule!", Logger.Level.ERROR, LogTag.Amazon);
			return;
		}

		switch( mToUpload.ManifestsToPush.Count )
		{
		case 0: // no manifests, do we have redirects?
			TryRedirects();
			break;
		case 1: // expected, do one push operation now, then do others later
			// Manifest entries are stored by ReadyForOp as file names, so the text before the
			// first underscore is the build type; for example, "DEV_ManifestData.txt" gives "DEV".
			string[] bunches = mToUpload.ManifestsToPush[0].Split( '_' );
			BuildType bType = Utils.ParseEnum< BuildType >( bunches[0], true );
			// Success and failure both continue to redirects. If PushManifest returns false early,
			// neither callback runs and the chain stops here.
			PushManifest( bType, TryRedirects, TryRedirects, false );
			break;
		// With two or more manifests nothing is sent, so onUploadSuccess never fires.
		default: // not yet supported
			Logger.Log ( "Error! Currently cannot handle uploading more than one manifest at a time!!", Logger.Level.ERROR, LogTag.Data );
			break;
		}
	}

	/// <summary>
	/// Same pattern as the manifest step. The one-argument PushRedirect targets DEV, and either
	/// outcome moves on to UploadAfterCopy.
	/// </summary>
	private void TryRedirects()
	{
		switch( mToUpload.RedirectsToPush.Count )
		{
		case 0: // no redirects, go on with the rest of the schedule
			UploadAfterCopy();
			break;
		case 1: // expected, do one push operation now, then do others later
			string redirect = mToUpload.RedirectsToPush[0];
			PushRedirect( redirect, UploadAfterCopy, UploadAfterCopy );
			break;
		default: // not yet supported
			Logger.Log ( "Error! Currently cannot handle uploading more than one manifest at a time!!", Logger.Level.ERROR, LogTag.Data );
			break;
		}
	}


	/// <summary>
	/// Issues every request without waiting for any of them. Completions arrive later through
	/// AmazonOpSuccess, so the final log marks when the requests were sent, not when they finished.
	/// </summary>
	private void UploadAfterCopy()
	{
		foreach( string fileName in mToUpload.DataToUpload.Keys )
		{
			PostToDevFromPDP( fileName, mToUpload.DataToUpload[ fileName ] );
		}

		for( int i = 0; i < mToUpload.ObjectsToCopy.Count; i++ )
		{
			MoveObjectToProd( mToUpload.ObjectsToCopy[ i ] );
		}

		for ( int i = 0; i < mToUpload.AssetBundlesToUpload.Count; i++ )
		{
			PostAssetBundleToDev( mToUpload.AssetBundlesToUpload[ i ] );
		}
		Logger.Log ( "All items uploaded from the schedule.", Logger.Level.INFO, LogTag.Amazon);
	}


	// if you can't verify the user, comment this or Amazon will get mad at you
	public bool PostToDevFromPDP( string fileName, string subfolder, System.Action onSuccess = null )
	{
		// Returns true once the request is issued, not when the upload completes. It returns false
		// if the file is absent under PDP_PATH or the op was deferred. The key is subfolder +
		// fileName, so subfolder needs its own trailing slash: "Data/" + "a.txt" gives
		// "Data/a.txt".
		Logger.Log ( "Starting Post " + fileName + " to DEV from PDP", Logger.Level.INFO, LogTag.Default );

		if ( !File.Exists( DataManager.Instance.PDP_PATH + fileName ) )
		{
			Logger.Log ( "Error! " + fileName + " is not in the PDP!", 
				 Logger.Level.ERROR, 
				 LogTag.Data );
			return false;
		}

		if ( !ReadyForOp( UploadType.Data, fileName, subfolder ) )
		{
			Logger.Log ("[AmazonManager]: not ready for op", Logger.Level.ERROR, LogTag.Data);
			return false;
		}

		Logger.Log ("Making HTTP post call", Logger.Level.INFO, LogTag.Amazon);
		// The stream opens the local file for reading and is handed to the request; the object is
		// stored with a private ACL.
		PostObjectRequest request = new PostObjectRequest
		{
			Bucket = mLoginData.DevBucket,
			Key = subfolder + fileName,
			InputStream = new FileStream( DataManager.Instance.PDP_PATH + fileName, FileMode.Open, FileAccess.Read, FileShare.Read),
			CannedACL = S3CannedACL.Private,
		};

		// On success the caller's callback runs first, then AmazonOpSuccess removes fileName from
		// DataToUpload. Failure only logs.
		GenericPost( fileName, false, request, 
			() => { 
				if ( onSuccess != null )
				{
					onSuccess();
				}
				AmazonOpSuccess( UploadType.Data, fileName);
			}, ThrowError );

		return true;
	}

	/// <summary>
	/// Copies a key from the dev bucket to the same key in the prod bucket, through the prod
	/// client. This path skips ReadyForOp, so it runs even outside play mode. On success the
	/// schedule entry is removed before the caller's callback runs; on failure the caller's
	/// callback runs before the log.
	/// </summary>
	public void MoveObjectToProd( string fileName, System.Action onSuccess = null, System.Action onFail = null )
	{
		Logger.Log ( string.Format( "MTP: fetching {0} from bucket {1}", fileName, mLoginData.DevBucket ), 
					 Logger.Level.INFO, 
					 LogTag.Amazon );

		CopyObjectRequest request = new CopyObjectRequest
		{
			SourceBucket = mLoginData.DevBucket,
			SourceKey = fileName,
			DestinationBucket = mLoginData.ProdBucket,
			DestinationKey = fileName
		};

		GenericCopy( fileName, true, request, 
			() => { 
				AmazonOpSuccess( UploadType.Copy, fileName );
				if ( onSuccess != null )
				{
					onSuccess();
				}
			}, () =>
			{
				if (  onFail != null )
				{
					onFail();
				}
				ThrowError();
			});
	}

	/// <summary>
	/// Uploads a local file to "AssetBundles/" plus its last '/'-separated segment; for example,
	/// "Assets/Bundles/ui.bundle" becomes "AssetBundles/ui.bundle". Paths split only on '/'. The
	/// schedule entry is the full filePath, which matches what AmazonOpSuccess removes.
	/// </summary>
	public bool PostAssetBundleToDev( string filePath )
	{
		Logger.Log ( "Starting Post " + filePath + " to DEV from Assets", Logger.Level.WARNING, LogTag.Default );

		if ( !File.Exists( filePath ) )
		{
			Logger.Log ( "Error! " + filePath + " is not in the Assets!", 
				 Logger.Level.ERROR, 
				 LogTag.Data );
			return false;
		}

		// ReadyForOp has already logged and queued the path when it returns false.
		if ( !ReadyForOp( UploadType.AssetBundles, filePath ) )
		{
			return false;
		}

		string[] split = filePath.Split('/');
		string fileName = split[ split.Length - 1];

		Logger.Log ("Making HTTP post call", Logger.Level.INFO, LogTag.Amazon);
		PostObjectRequest request = new PostObjectRequest
		{
			Bucket = mLoginData.DevBucket,
			Key = "AssetBundles/" + fileName,
			InputStream = new FileStream( filePath, FileMode.Open, FileAccess.Read, FileShare.Read),
			CannedACL = S3CannedACL.Private,
		};

		GenericPost( fileName, false, request, () => {
			AmazonOpSuccess( UploadType.AssetBundles, filePath );
		}, ThrowError);

		return true;
	}

	/// <summary>
	/// Marks one completed item: it removes key from the list that matches type, then saves the
	/// schedule. Manifest and Redirect reach the default case and change nothing. When the data,
	/// copy and asset-bundle lists are all empty, it deactivates the gate and reports completion.
	/// </summary>
	private void AmazonOpSuccess( UploadType type, string key )
	{
		if ( mToUpload == null ) { mToUpload = GetRecord(); }
		bool uploadSuccess = false;
		switch( type )
		{
		case UploadType.Data:
			if ( mToUpload.DataToUpload.ContainsKey( key ) )
			{
				mToUpload.DataToUpload.Remove( key );
			}
			
			if ( mToUpload.DataToUpload.Count == 0 )
			{
				uploadSuccess = true;
			}
			break;

		case UploadType.Copy:
			if ( mToUpload.ObjectsToCopy.Contains( key ) )
			{
				mToUpload.ObjectsToCopy.Remove( key );
			} 

			if ( mToUpload.ObjectsToCopy.Count == 0 )
			{
				uploadSuccess = true;
			}
			break;

		case UploadType.AssetBundles:
			if ( mToUpload.AssetBundlesToUpload.Contains( key ) )
			{
				mToUpload.AssetBundlesToUpload.Remove( key );
			}
			
			if ( mToUpload.AssetBundlesToUpload.Count == 0 )
			{
				uploadSuccess = true;
			}
			break;

		default:
			break;
		}

		// Saved after every single completion, so the stored schedule lists only the items still
		// pending.
		DataManager.Instance.SaveUnversionedData<AmazonUploadData>( DataType.AmazonUpload, mToUpload, false );

		if ( mToUpload.AssetBundlesToUpload.Count == 0 && 
			 mToUpload.ObjectsToCopy.Count == 0 && 
			 mToUpload.DataToUpload.Count == 0 )
		{
			Logger.Log ( "Uploaded all Data.", Logger.Level.INFO, LogTag.Amazon );
			EditorActivated = false;
			FinishedUploading();
		}
	}

	/// <summary>
	/// Checks again that all three lists are empty, then fires the callback and clears it so later
	/// completions can't fire it again.
	/// </summary>
	private void FinishedUploading()
	{
		if ( mToUpload == null )
		{
			return;
		}

		if ( mToUpload.DataToUpload.Count == 0 && 
			 mToUpload.ObjectsToCopy.Count == 0 &&
			 mToUpload.AssetBundlesToUpload.Count == 0)
		{
			if ( mOnUploadSuccess != null )
			{
				mOnUploadSuccess();
			}
			mOnUploadSuccess = null;
		}
	}

	/// <summary>
	/// Loads the stored schedule with AccessLevel.StartAtServer, or returns an empty record if none
	/// exists.
	/// </summary>
	private AmazonUploadData GetRecord()
	{
		AmazonUploadData record = DataManager.Instance.GetData<AmazonUploadData>( DataType.AmazonUpload, AccessLevel.StartAtServer );
		if ( record == null )
		{
			record = new AmazonUploadData();
		}

		return record;
	}

	/// <summary>
	/// Copies the current remote manifest to a timestamped key in the same bucket. For DEV the
	/// source is "DEV_ManifestData.txt" and the destination is
	/// "Backups/DEV_Manifests/DEV_ManifestData_&lt;stamp&gt;.txt". A NONE type or missing login
	/// returns without calling either callback.
	/// </summary>
	public void BackupManifest( BuildType type, System.Action onSuccess, System.Action onFail )
	{
		if ( type == BuildType.NONE )
		{
			Logger.Log ( "Set a build type!!", Logger.Level.ERROR, LogTag.Amazon );
			return;
		}

		if ( mLoginData == null )
		{
			return;
		}

		// Relies on BuildType ordering: STAGING and every later value live in the prod bucket and
		// use the prod client.
		string bucket = type >= BuildType.STAGING ? mLoginData.ProdBucket : mLoginData.DevBucket;
		bool prod = type >= BuildType.STAGING;

		// Types below PRODUCTION get a "TYPE_" prefix; PRODUCTION and above use a bare
		// "ManifestData".
		string manifestName = ( ( type < BuildType.PRODUCTION ) ? type.ToString() + "_" : string.Empty ) + "ManifestData";

		CopyObjectRequest request = new CopyObjectRequest
		{
			SourceBucket = bucket,
			SourceKey = manifestName + ".txt",
			DestinationBucket = bucket,
			DestinationKey = "Backups/" + type.ToString() + "_Manifests/" + manifestName + "_" + Utils.FileSafeTimeStamp(System.DateTime.Now) + ".txt"
		};
		 
		AWSConfigs.HttpClient = AWSConfigs.HttpClientOption.UnityWWW;

		GenericCopy( manifestName, prod, request, onSuccess, onFail );
	}

	/// <summary>
	/// Backs up the redirect file from the folder ManifestManager supplies to
	/// "Backups/Redirects/RedirectData_&lt;tag&gt;_&lt;stamp&gt;.txt" in the bucket that matches
	/// type.
	/// </summary>
	private void BackupRedirect( BuildType type, string testTag, System.Action onSuccess, System.Action onFail )
	{
		string redirectName = "RedirectData_" + testTag;
		string bucket = type >= BuildType.STAGING ? mLoginData.ProdBucket : mLoginData.DevBucket;
		bool prod = type >= BuildType.STAGING;

		CopyObjectRequest request = new CopyObjectRequest
		{
			SourceBucket = bucket,
			SourceKey = ManifestManager.Instance.GetRedirectFolder() + redirectName + ".txt",
			DestinationBucket = bucket,
			DestinationKey = "Backups/Redirects/" + redirectName + "_" + Utils.FileSafeTimeStamp(System.DateTime.Now) + ".txt"
		};
		
		AWSConfigs.HttpClient = AWSConfigs.HttpClientOption.UnityWWW;
		
		GenericCopy( redirectName, prod, request, onSuccess, onFail );
	}

	/// <summary>
	/// Promotes the manifest of toUpdate to the next BuildType. CONSUMER is rejected, and STAGING
	/// needs the password. The copy runs only after the backup succeeds; a failed backup calls
	/// onFail. It returns true once started, even when BackupManifest returns early without calling
	/// either callback.
	/// </summary>
	public bool UpgradeManifest( BuildType toUpdate, System.Action onSuccess, System.Action onFail, string password = "" )
	{
		if ( toUpdate == BuildType.CONSUMER )
		{
			Logger.Log ( "Error! Consumer cannot be upgraded further!", Logger.Level.ERROR, LogTag.Amazon );
			return false;
		}

		if ( toUpdate == BuildType.STAGING && 
			 password != PASSWORD)
		{
			Logger.Log ( "You fool! Don't upload things to the Live Manifest unless you know what you're doing!!!", 
				 Logger.Level.ERROR, 
				 LogTag.Amazon );
			return false;
		}

		BackupManifest( toUpdate, () =>
		{
			UpgradeManifestInternal( toUpdate, onSuccess, onFail );
		}, onFail );

		return true;
	}

	/// <summary>
	/// The destination is sourceBuild + 1, so this depends on consecutive enum values. The source
	/// key always carries the type prefix; the destination drops it at PRODUCTION and above. The
	/// bucket and client follow the destination, so a source below STAGING with a destination at or
	/// above it copies across buckets.
	/// </summary>
	private void UpgradeManifestInternal( BuildType sourceBuild, System.Action onSuccess, System.Action onFail )
	{
		BuildType destBuild = sourceBuild + 1;
		
		string originBucket = sourceBuild >= BuildType.STAGING ? mLoginData.ProdBucket : mLoginData.DevBucket;
		string destBucket = destBuild >= BuildType.STAGING ? mLoginData.ProdBucket : mLoginData.DevBucket;
		bool prod = destBuild >= BuildType.STAGING;

		CopyObjectRequest request = new CopyObjectRequest
		{
			SourceBucket = originBucket,
			SourceKey = sourceBuild.ToString() + "_ManifestData.txt",
			DestinationBucket = destBucket,
			DestinationKey = ( ( destBuild < BuildType.PRODUCTION ) ? destBuild.ToString() + "_" : string.Empty ) + "ManifestData.txt"
		};
		 
		AWSConfigs.HttpClient = AWSConfigs.HttpClientOption.UnityWWW;

		GenericCopy(  sourceBuild.ToString() + "_ManifestData.txt", prod, request, onSuccess, onFail );
	}

	/// <summary>
	/// Uploads the local PDP manifest for type after backing up the remote one. Types above STAGING
	/// are refused; STAGING passes whether or not hotfix is set, and the flag only adds the info
	/// log.
	/// </summary>
	public bool PushManifest( BuildType type, System.Action onSuccess, System.Action onFail, bool hotfix = false )
	{
		if ( mLoginData == null )
		{
			Logger.Log ( "NO LOGIN DATA", Logger.Level.ERROR, LogTag.Amazon );
			return false;
		}

		if ( type == BuildType.STAGING && hotfix )
		{
			Logger.Log ( "Allowing hotfix of staging data", Logger.Level.INFO, LogTag.Amazon );
		}
		else if ( type > BuildType.STAGING )
		{
			BuildType dest = type - 1;
			Logger.Log ( "I can't let you do that, Dave. Upgrade " + dest.ToString() + " manifest instead.", 
				 Logger.Level.ERROR, 
				 LogTag.Amazon );
			return false;
		}

		// For DEV this is "DEV_ManifestData.txt", which is the form the manifest step of
		// UploadAllPendingObjects splits apart.
		string manifestName = ( ( type < BuildType.PRODUCTION ) ? type.ToString() + "_" : string.Empty ) + "ManifestData.txt";

		// check there is the file to push
		if ( !File.Exists( DataManager.Instance.PDP_PATH + manifestName ) )
		{
			Logger.Log ( "Error! " + manifestName + " is not in the PDP!", 
				 Logger.Level.ERROR, 
				 LogTag.Data );
			return false;
		}

		if ( !ReadyForOp( UploadType.Manifest, manifestName ) )
		{
			return false;
		}

		// The post happens only inside the backup's success callback; a failed backup calls onFail
		// and nothing is uploaded.
		BackupManifest( type, () =>
		                {
			PushManifestInternal( type, onSuccess, onFail );
		}, onFail );

		return true;
	}

	/// <summary>
	/// Always targets DEV, meaning the dev bucket and dev client.
	/// </summary>
	public bool PushRedirect( string tag, System.Action onSuccess, System.Action onFail )
	{
		return PushRedirect( BuildType.DEV, tag, onSuccess, onFail );
	}

	/// <summary>
	/// Unlike PushManifest, this calls onFail when the local file is missing or the op is deferred,
	/// though missing login returns false without it. The schedule stores the tag, not the file
	/// name. The remote file is backed up only if it already exists.
	/// </summary>
	public bool PushRedirect( BuildType type , string tag, System.Action onSuccess, System.Action onFail )
	{
		string redirectName = "RedirectData_" + tag + ".txt";

		if ( mLoginData == null )
		{
			Logger.Log ( "NO LOGIN DATA", Logger.Level.ERROR, LogTag.Amazon );
			return false;
		}

		// check there is the file to push
		if ( !File.Exists( DataManager.Instance.PDP_PATH + redirectName ) )
		{
			Logger.Log ( "Error! " + redirectName + " is not in the PDP!", 
				 Logger.Level.ERROR, 
				 LogTag.Data );

			if ( onFail != null )
				onFail();
			return false;
		}

		if ( !ReadyForOp( UploadType.Redirect, tag ) )
		{
			if ( onFail != null )
				onFail();
			return false;
		}

		// The existence check always queries the dev bucket, even when type routes the upload to
		// prod.
		FileExistsOnDevServer( ManifestManager.Instance.GetRedirectFolder() + redirectName, (bool exists ) =>
		{
			if ( exists )
			{
				BackupRedirect( type, tag, () =>
				               {
					PushRedirectsInternal( type, redirectName, onSuccess, onFail );
				}, onFail );
			}
			else
			{
				PushRedirectsInternal( type, redirectName, onSuccess, onFail );
			}
		});
		return true;
	}

	/// <summary>
	/// Builds the same name as PushManifest, so the local file and the remote key match.
	/// </summary>
	private void PushManifestInternal( BuildType type, System.Action onSuccess, System.Action onFail )
	{
		string manifestName = ( ( type < BuildType.PRODUCTION ) ? type.ToString() + "_" : string.Empty )+ "ManifestData.txt";
		string bucket = type >= BuildType.STAGING ? mLoginData.ProdBucket : mLoginData.DevBucket;
		bool prod = type >= BuildType.STAGING;

		PostObjectRequest request = new PostObjectRequest
		{
			Bucket = bucket,
			Key = manifestName,
			InputStream = new FileStream( DataManager.Instance.PDP_PATH + manifestName, FileMode.Open, FileAccess.Read, FileShare.Read),
			CannedACL = S3CannedACL.Private,
		};

		GenericPost( manifestName, prod, request, onSuccess, onFail );
	}

	/// <summary>
	/// name already includes ".txt"; the key adds the redirect folder in front of it.
	/// </summary>
	private void PushRedirectsInternal( BuildType type, string name, System.Action onSuccess, System.Action onFail )
	{
		string bucket = type >= BuildType.STAGING ? mLoginData.ProdBucket : mLoginData.DevBucket;
		bool prod = type >= BuildType.STAGING;

		PostObjectRequest request = new PostObjectRequest
		{
			Bucket = bucket,
			Key = ManifestManager.Instance.GetRedirectFolder() + name,
			InputStream = new FileStream( DataManager.Instance.PDP_PATH + name, FileMode.Open, FileAccess.Read, FileShare.Read),
			CannedACL = S3CannedACL.Private,
		};

		GenericPost( name, prod, request, onSuccess, onFail );
	}

	/// <summary>
	/// Starts paging with no marker and no accumulated set.
	/// </summary>
	public void GetDevObjectsFromFolder( string folder, ListReturnDelegate onComplete, System.Action onFail )
	{
		GetDevObjectsFromFolderInternal( folder, onComplete, onFail );
	}

	/// <summary>
	/// Lists keys under folder one page at a time. A page of exactly 1000 keys triggers another
	/// request with Marker set to the last key, and S3 returns only the keys after it. foundNames
	/// carries the deduplicated keys across pages. A failure on any page calls onFail and drops the
	/// partial results.
	/// </summary>
	private void GetDevObjectsFromFolderInternal( string folder, ListReturnDelegate onComplete, System.Action onFail, string startAt = "", HashSet< string > foundNames = null)
	{
		Logger.Log ( "Fetching all the Objects from " + mLoginData.DevBucket, Logger.Level.INFO, LogTag.Amazon );

		ListObjectsRequest request = new ListObjectsRequest
		{
			BucketName = mLoginData.DevBucket,
			Prefix = folder
		};

		if ( !string.IsNullOrEmpty( startAt ) )
		{
			request.Marker = startAt;
		}

		Client.ListObjectsAsync( request, ( AmazonServiceResult<ListObjectsRequest, ListObjectsResponse> responseObject ) =>
		{
			if ( responseObject.Exception == null )
			{
				StringBuilder sb = new StringBuilder();
				sb.Append( "Got Response - Listing all objects: " );
				List< string > objectNames = new List<string>();

				responseObject.Response.S3Objects.ForEach( ( S3Object o ) => 
				{ 
					objectNames.Add ( o.Key ); 
					sb.AppendLine( o.Key );
				});

				Logger.Log( sb.ToString(), Logger.Level.INFO, LogTag.Amazon );

				if ( foundNames == null )
				{
					foundNames = new HashSet<string>();
				}
				
				foundNames.UnionWith( objectNames );
				
				// Example: 2350 keys come back as pages of 1000, 1000 and 350, and the short page
				// ends the loop. With exactly 2000 keys, a third request returns 0 keys and ends
				// it.
				if ( objectNames.Count == 1000 )
				{
					Logger.Log ( "Dev list was exactly 1000! Trying again starting at the last object in this list: " + mStartDevListAtThisObject,
						Logger.Level.INFO,
						LogTag.Amazon );
					GetDevObjectsFromFolderInternal( folder, onComplete, onFail, objectNames[ 999 ], foundNames );
				}
				else
				{
					if ( onComplete != null )
					{
						List< string > results = new List<string>();

						// The results follow HashSet enumeration, not key order.
						foreach( string name in foundNames )
						{
							results.Add( name );
						}

						onComplete( results );
					}
				}
			}
			else
			{
				Logger.Log ( "Got Exception while fetching dev: " + responseObject.Exception.ToString(), Logger.Level.INFO, LogTag.Amazon );
				if ( onFail != null )
				{
					onFail();
				}
			}
		});
	}

	/// <summary>
	/// itIs runs only when version is strictly greater than the server's highest. With a highest of
	/// 12, version 12 calls itIsNot and 13 calls itIs.
	/// </summary>
	public void IsThisTheHighestVersion( DataType type, int version, System.Action itIs, System.Action itIsNot)
	{
		GetHighestVersionOnServer( type, ( bool success, DataType toSatisfy, int highest ) =>
		{
			if ( !success && itIsNot != null )
			{
				itIsNot();
			}

			if ( version > highest && itIs != null )
			{
				itIs();
				return;
			}

			if ( itIsNot != null )
			{ 
				itIsNot();
			}
		});
	}

	/// <summary>
	/// Lists the dev bucket under Globals.ServerDataFolder + type + "/" and parses version numbers
	/// from the keys. A failed listing reports false and -1.
	/// </summary>
	public void GetHighestVersionOnServer( DataType type, HighestVersionDelegate onComplete )
	{
		if ( onComplete == null )
		{
			Logger.Log ( "Cannot get Highest Version of " + type.ToString() + " if the callback is null.", Logger.Level.ERROR, LogTag.Amazon );
			return;
		}

		GetDevObjectsFromFolder( Globals.ServerDataFolder + type.ToString() + "/", ( List< string > results ) =>
        {
			SortThroughHighVersionResults( results, type, onComplete );
		}, () =>
		{
			if ( onComplete != null )
			{
				onComplete( false, type, -1 );
			}
		});
	}

	/// <summary>
	/// A key counts only if splitting on '_' gives exactly 2 parts, and splitting the second part
	/// on '.' gives exactly 4, the second of which is "1". The third piece is the version.
	/// "Data/Items_3.1.42.txt" gives ["3","1","42","txt"], so its version is 42. Any other
	/// underscore in the path drops the key.
	/// </summary>
	private void SortThroughHighVersionResults( List< string > results, DataType type, HighestVersionDelegate onComplete )
	{
		if ( onComplete == null ) 
		{
			return;
		}

		int highest = -1;
		for ( int i = 0, iMax = results.Count; i != iMax; ++i )
		{
			string[] nameSplit = results[i].Split('_');
			if ( nameSplit.Length != 2 )
			{
					continue;
			}
			string[] versionSplit = nameSplit[1].Split('.');
			
			if ( versionSplit.Length != 4 )
			{
				Logger.Log ( "Unexpected formatting for filename " + results[i], Logger.Level.WARNING, LogTag.Amazon);
				continue;
			}

			if ( versionSplit[1] != "1" ) // skip things like qa or pat
			{
				Logger.Log ( "Found branch file with name: <<" + results[i] + ">>. Moving on.", Logger.Level.INFO, LogTag.Amazon );
				continue;
			}

			int version = Utils.StringToInt( versionSplit[2], -1 );

			if ( version < 0 )
			{
				Logger.Log ( "Unexpected formatting for filename " + results[i], Logger.Level.WARNING, LogTag.Amazon);
				continue;
			}
			else if ( version > highest )
			{
				highest = version;
			}
		}
		
		// When no key parses, this reports failure with -1, not a version of 0.
		if ( highest < 0)
		{
			onComplete( false, type, -1 );
		}
		else
		{
			onComplete( true, type, highest );
		}
	}
	
	


	/// <summary>
	/// Works only in play mode. It lists the whole dev bucket and then the whole prod bucket, one
	/// after the other, and compares them against the schedule's ObjectsToCopy. A failure in either
	/// listing calls the stored fail callback and stops the chain.
	/// </summary>
	public void GetMissingProdObjects( AmazonUploadData uploadData, ListCopyDelegate onListsGenerated, System.Action onFail = null )
    {
        if (!UnityEngine.Application.isPlaying)
        {
			Logger.Log ( "Error! Start the S3Loader scene to properly transfer to Prod!", Logger.Level.ERROR, LogTag.Amazon );
            return;
        }

        mToUpload = uploadData;
        mOnListsGenerated = onListsGenerated;
		mOnListGenerationFail = onFail;

        GetDevObjects( "", () => 
        {
			GetProdObjects("", () => 
            { 
				ProcessLists(); 
			});
		});
	}

	/// <summary>
	/// Pages through the whole dev bucket in the same 1000-key way as
	/// GetDevObjectsFromFolderInternal, collecting into mDevObjects, and sets mFetchedDev on the
	/// last page.
	/// </summary>
	private void GetDevObjects( string starthere = "", System.Action onComplete = null )
    {
		Logger.Log ( "Fetching all the Objects from " + mLoginData.DevBucket, Logger.Level.INFO, LogTag.Amazon );

		var request = new ListObjectsRequest
        {
			BucketName = mLoginData.DevBucket
		};

		if ( !string.IsNullOrEmpty( starthere ) )
		{
			request.Marker = starthere;
		}

		Client.ListObjectsAsync( request, (AmazonServiceResult<ListObjectsRequest, ListObjectsResponse> responseObject) =>
		{
			if ( responseObject.Exception == null )
			{
				StringBuilder sb = new StringBuilder();
				sb.Append( "Got Response - Listing all objects: " );
				List< string > objectNames = new List<string>();

				responseObject.Response.S3Objects.ForEach( (S3Object o) => 
				{ 
					objectNames.Add ( o.Key ); 
					sb.AppendLine( o.Key );
				});

				Logger.Log( sb.ToString(), Logger.Level.INFO, LogTag.Amazon );

				mDevObjects.UnionWith( objectNames );


				if ( objectNames.Count == 1000 )
				{
					Logger.Log ( "Dev list was exactly 1000! Trying again starting at the last object in this list: " + mStartDevListAtThisObject,
						Logger.Level.INFO,
						LogTag.Amazon );
					GetDevObjects( objectNames[ 999 ], onComplete );
				}
				else
				{
		
					mFetchedDev = true;
					if ( onComplete != null )
					{
						onComplete();
					}
				}
			}
			else
			{
				Logger.Log ( "Got Exception while fetching dev: " + responseObject.Exception.ToString(), Logger.Level.INFO, LogTag.Amazon );
				if ( mOnListGenerationFail != null )
				{
					mOnListGenerationFail();
				}
			}
		});
	}

	/// <summary>
	/// Same as GetDevObjects, but for the prod bucket through the prod client.
	/// </summary>
	private void GetProdObjects( string startHere = "", System.Action onComplete = null )
	{
		Logger.Log ( "Fetching all the Objects from " + mLoginData.ProdBucket, Logger.Level.INFO, LogTag.Amazon );

		var request = new ListObjectsRequest
		{
			BucketName = mLoginData.ProdBucket
		};

		if ( !string.IsNullOrEmpty( startHere ) )
		{
			request.Marker = startHere;
		}

		ProdClient.ListObjectsAsync( request, ( AmazonServiceResult< ListObjectsRequest, ListObjectsResponse > responseObject ) =>
		     {
			if ( responseObject.Exception == null )
			{
				List< string > objectNames = new List<string>();
				StringBuilder sb = new StringBuilder();
				sb.Append( "Got Response - Listing all objects: " );
				responseObject.Response.S3Objects.ForEach( ( S3Object o ) => 
				                                         { 
					objectNames.Add ( o.Key ); 
					sb.AppendLine( o.Key );
				});

				Logger.Log( sb.ToString(), Logger.Level.INFO, LogTag.Amazon );
			
				mProdObjects.UnionWith( objectNames );

				if ( objectNames.Count == 1000 )
				{
					Logger.Log ( "Prod List was exactly 1000! Trying again starting at the last object in this list: " + mStartProdListAtThisObject,
					            Logger.Level.INFO,
					            LogTag.Amazon );
					GetProdObjects( objectNames[ 999 ], onComplete );
				}
				else
				{
					mFetchedProd = true;
					if ( onComplete != null )
					{
						onComplete();
					}
				}
					
			}
			else
			{
				Logger.Log ( "Got Exception while fetching prod: " + responseObject.Exception.ToString(), Logger.Level.INFO, LogTag.Amazon );
				if ( mOnListGenerationFail != null )
				{
					mOnListGenerationFail();
				}
				
			}
		});
	}

	/// <summary>
	/// Returns silently until both listings have reached their last page.
	/// </summary>
	public void ProcessLists()
    {
        if (!mFetchedDev || !mFetchedProd)
        {
            return;
        }

        VerifyObjects( mDevObjects, mProdObjects );
    }

    /// <summary>
    /// For each key in ObjectsToCopy, records whether it is absent from dev and whether it is
    /// absent from prod, skipping duplicates. The callback gets a flag (true when any key is absent
    /// from dev), then the prod-missing list, then the dev-missing list. A key absent from dev has
    /// no source to copy from, because MoveObjectToProd copies out of the dev bucket.
    /// </summary>
    private void VerifyObjects( HashSet< string > devObjects, HashSet< string > prodObjects )
    {
		List< string > toCopy = mToUpload.ObjectsToCopy;
		List< string > missingDev = new List<string>();
        List< string > missingProd = new List<string>();

        StringBuilder sbDev = new StringBuilder();
        StringBuilder sbProd = new StringBuilder();
        sbDev.Append( "Items Missing from Dev Server: ");
        sbProd.Append( "Items Missing from Production Server: ");

		for( int i = 0; i < toCopy.Count; i++ )
        {
            if ( !devObjects.Contains( toCopy[ i ] ) && !missingDev.Contains( toCopy[ i ] ) )
            {
                missingDev.Add( toCopy[ i ] );
                sbDev.AppendLine( toCopy[ i ] );
            }

            if ( !prodObjects.Contains( toCopy[ i ] ) && !missingProd.Contains( toCopy[ i ] ) )
            {
                missingProd.Add( toCopy[ i ] );
                sbProd.AppendLine( toCopy[ i ] );
            }
        }

		Logger.Log ( sbProd.ToString(), Logger.Level.INFO, LogTag.Amazon );
		if ( missingDev.Count > 0 )
		{
	        Logger.Log ( "Missing DEV items: " + sbDev.ToString(), Logger.Level.ERROR, LogTag.Amazon );
		}

		if ( mOnListsGenerated != null )
		{
			mOnListsGenerated( missingDev.Count > 0, missingProd, missingDev );
		}

		mOnListsGenerated = null;
    }

    /// <summary>
    /// Only logs; nothing is thrown.
    /// </summary>
    private void ThrowError()
    {
		Logger.Log ( "An error occurred in the Amazon Manager.", Logger.Level.ERROR, LogTag.Amazon );
	}

	public bool CheckPassword( string password )
	{
		return password == PASSWORD;
	}

	/// <summary>
	/// Selects which schedule list ReadyForOp adds to and AmazonOpSuccess removes from.
	/// </summary>
	private enum UploadType
	{
		Manifest,
		Redirect,
		Data,
		Copy,
		AssetBundles
	}

	/// <summary>
	/// Returns true when the gate is open and the game is playing. Otherwise it closes the gate,
	/// adds name to the list for type unless it is already there, saves the schedule and returns
	/// false. Data entries keep folder as their value, so UploadAfterCopy later replays them with
	/// the same subfolder. Copy has no case here, so it adds nothing and takes the "already
	/// scheduled" warning path.
	/// </summary>
	private bool ReadyForOp( UploadType type, string name, string folder = "" )
	{
		if ( !EditorActivated || !UnityEngine.Application.isPlaying )
		{
			EditorActivated = false;

			if ( mToUpload == null )
			{
				mToUpload = GetRecord();
			}

			bool added = false;
			Logger.Log ( "Game was not running when " + name + " was scheduled to make a backup. Storing for later.",
				Logger.Level.INFO,
				LogTag.Amazon );
			switch( type )
			{
			case UploadType.Manifest:
				if ( !mToUpload.ManifestsToPush.Contains( name ) )
				{
					added = true;
					mToUpload.ManifestsToPush.Add( name );
				}
				break;
			case UploadType.Redirect:
				if ( !mToUpload.RedirectsToPush.Contains( name ) )
				{
					added = true;
					mToUpload.RedirectsToPush.Add( name );
				}
				break;
			case UploadType.Data:
				if ( !mToUpload.DataToUpload.ContainsKey( name ) )
				{
					added = true;
					mToUpload.DataToUpload.Add( name, folder );
				}
				break;
			case UploadType.AssetBundles:
				if ( !mToUpload.AssetBundlesToUpload.Contains( name ) )
				{
					added = true;
					mToUpload.AssetBundlesToUpload.Add( name );
				}
				break;
			}

			if ( !added )
			{
				Logger.Log ( "Warning! " + name + " is already scheduled to be processed in the " + type.ToString() + " list!", 
					Logger.Level.WARNING,
					LogTag.Amazon );
			}
			DataManager.Instance.SaveUnversionedData<AmazonUploadData>( DataType.AmazonUpload, mToUpload, false );
			
			if ( mLoginData != null )
			{
				StartScene();
			}
			else
			{
				Logger.Log ( "You are lacking credentials to upload! Place AmazonLoginData in your PDP and start the S3Loader Scene.",
					Logger.Level.ERROR,
					LogTag.Amazon );
			}

			return false;
		}

		return true;
	}

    private void StartScene()
    {
		if ( !UnityEngine.Application.isPlaying )
        {
		}
	}

	private void ScheduleToCopy( string fileName )
	{
		if ( !mToUpload.ObjectsToCopy.Contains( fileName ) )
		{
			mToUpload.ObjectsToCopy.Add( fileName );
		}
		else
		{
			Logger.Log ( "Warning! " + fileName + " is already scheduled to be copied from prod to dev!", 
				 Logger.Level.WARNING, 
				 LogTag.Amazon );
		}
	}

	/// <summary>
	/// Fetches the whole object to test that it exists. The answer is true only when a response
	/// with a stream arrives; any other outcome, error included, reports false, since the exception
	/// is not inspected.
	/// </summary>
	public void FileExistsOnDevServer( string fileName, AmazonFileCheckDelegate onComplete )
	{
		Client.GetObjectAsync( mLoginData.DevBucket, fileName,  ( AmazonServiceResult< GetObjectRequest,GetObjectResponse> responseObj ) =>
		{
			var response = responseObj.Response;
			if ( response != null && response.ResponseStream != null )
			{
				if ( onComplete != null )
				{
					onComplete( true );
				}
			}
			else
			{
				if ( onComplete != null )
				{
					onComplete( false );
				}
			}
		});
	}
}
