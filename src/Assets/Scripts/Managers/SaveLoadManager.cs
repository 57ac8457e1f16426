/*
 * Keeps two binary save files under the app's persistent data folder, a normal save and a static
 * one, and loads each into an in-memory tree of records that hold named byte fields. Game code
 * registers save handlers that copy state into the normal tree. RequestSave only sets a flag; the
 * next Update runs every handler and then queues a background write of each tree that reports
 * dirty. No further save starts until a Wait.For callback clears the in-progress flag. Dirty flags
 * rise from fields to records to files and are cleared when a tree is serialized, whether to disk
 * or to a byte array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Reached only through Instance, since the constructor is private. Its Update must be called
/// regularly for requested saves to reach disk.
/// </summary>
public class SaveLoadManager
{
    private static SaveLoadManager s_Instance;
    private const float k_TimeBetweenAutoSaves = 30f;
    private const bool k_EnableAutoSaves = false;
    /// <summary>
    /// Together these build the file paths, e.g. &lt;persistentDataPath&gt;/GameSave/Save01.rbd and
    /// &lt;persistentDataPath&gt;/GameSave/StaticSaveData.rbd.
    /// </summary>
    private const string k_SaveFolder = "GameSave";
    private const string k_SaveFileName = "Save01";
    private const string k_StaticSaveFileName = "StaticSaveData";
    private const string k_SaveFileExtension = ".rbd";
    private const string k_BackupPrefix = "Backup_";

    /// <summary>
    /// Full path of the normal save, set by ParseSaveLoadData; BackupSaveData treats null or empty
    /// as not yet known.
    /// </summary>
    private string mSaveFileName;
    /// <summary>
    /// Holds first the save folder path and then the full static file path, both assigned inside
    /// ParseSaticSaveLoadData.
    /// </summary>
    private string mStaticeSaveFileName;
    private string mDataPath;

    /// <summary>
    /// The parse methods replace these trees, and the write methods serialize them, possibly on a
    /// background job thread.
    /// </summary>
    private SaveLoadFile mSaveLoadFile;
    private SaveLoadFile mStaticSaveLoadFile;

    /// <summary>
    /// Kept in registration order without duplicates; each PerformFileSave invokes the save
    /// handlers with the normal tree.
    /// </summary>
    private List<SaveDelegate> mSaveHandlers;
    private List<LoadDelegate> mLoadHandlers;
    /// <summary>
    /// Grows in Update and is reset to zero after each PerformFileSave.
    /// </summary>
    private float mTimeSinceLastSave;
    /// <summary>
    /// Set by RequestSave and cleared by PerformFileSave; a request made while a write runs waits
    /// until mSaveInProgress drops.
    /// </summary>
    private bool mSaveRequested;
    /// <summary>
    /// True from queuing a background write until its Wait.For callback runs, on success or
    /// failure; meanwhile Update starts no other save.
    /// </summary>
    private bool mSaveInProgress;
    private bool mEditorMode;

    public static SaveLoadManager Instance
    {
        get
        {
            // Created lazily on first access, and the constructor reads both save files from disk,
            // so that first access does file I/O.
            if ( s_Instance == null )
                s_Instance = new SaveLoadManager();
            return s_Instance;
        }
    }

    private SaveLoadManager()
    {
        // A failure is only logged; Instance still hands out the object.
        if ( !Initialize() )
        {
            Debug.LogError( "[SaveLoadManager]: Failed to initialize" );
        }
    }

    /// <summary>
    /// Text dumps of the trees for inspection; ReadSaveLoadFile describes the layout.
    /// </summary>
    public string ReadStaticSave
    {
        get { return ReadSaveLoadFile( mStaticSaveLoadFile, "Static Save" ); }
    }

    public string ReadSave
    {
        get { return ReadSaveLoadFile( mSaveLoadFile, "Normal Save" ); }
    }

    /// <summary>
    /// Recreates both handler lists, so calling it again drops every registered handler. Returns
    /// false only when the static file fails to parse, because ParseSaveLoadData returns true on
    /// every path, even after an exception.
    /// </summary>
    public bool Initialize()
    {
        mLoadHandlers = new List<LoadDelegate>();
        mSaveHandlers = new List<SaveDelegate>();

        mDataPath = Application.persistentDataPath;

        if ( !ParseSaveLoadData() )
        {
            return false;
        }

        if ( !ParseSaticSaveLoadData() )
        {
            return false;
        }

        return true;

    }

    public void EditorMode()
    {
    }

    /// <summary>
    /// Ignores both results. A tree stays in place when its file is missing or empty, because the
    /// parse methods replace a tree only when they could read one.
    /// </summary>
    public void Parse()
    {
        ParseSaveLoadData();
        ParseSaticSaveLoadData();
    }

    /// <summary>
    /// Reads Time.deltaTime, so it is meant to be called once per frame; RequestSave does nothing
    /// visible outside editor mode until this runs.
    /// </summary>
    public void Update()
    {
        mTimeSinceLastSave += Time.deltaTime;

        if ( mSaveRequested && !mSaveInProgress )
        {
            PerformFileSave();
        }
    }

    /// <summary>
    /// Delegate equality compares target and method, so adding the same method on the same object
    /// twice is ignored.
    /// </summary>
    public void AddSaveHandler( SaveDelegate saveDelegate )
    {
        for ( int i = mSaveHandlers.Count, iter = 0; iter < i; ++iter )
        {
            if ( mSaveHandlers[ iter ] == saveDelegate )
            {
                return;
            }
        }
        mSaveHandlers.Add( saveDelegate );
    }

    /// <summary>
    /// List.Remove deletes the first equal entry, which is the one the scan found; a handler that
    /// isn't present is ignored.
    /// </summary>
    public void RemoveSaveHandler( SaveDelegate saveDelegate )
    {
        for ( int i = mSaveHandlers.Count, iter = 0; iter < i; ++iter )
        {
            if ( mSaveHandlers[ iter ] == saveDelegate )
            {
                mSaveHandlers.Remove( saveDelegate );
                return;
            }
        }
    }

    /// <summary>
    /// Uses the same duplicate rule as AddSaveHandler.
    /// </summary>
    public void AddLoadHandler( LoadDelegate loadDelegate )
    {
        for ( int i = mLoadHandlers.Count, iter = 0; iter < i; ++iter )
        {
            if ( mLoadHandlers[ iter ] == loadDelegate )
            {
                return;
            }
        }
        mLoadHandlers.Add( loadDelegate );
    }

    public void RemoveLoadHandler( LoadDelegate loadDelegate )
    {
        for ( int i = mLoadHandlers.Count, iter = 0; iter < i; ++iter )
        {
            if ( mLoadHandlers[ iter ] == loadDelegate )
            {
                mLoadHandlers.Remove( loadDelegate );
                return;
            }
        }
    }

    /// <summary>
    /// Returns the live tree, not a copy; callers write fields into it directly and must request a
    /// save for the changes to reach disk.
    /// </summary>
    public SaveLoadFile GetSaveLoadFile()
    {
        return mSaveLoadFile;
    }

    public SaveLoadFile GetStaticSaveLoadFile()
    {
        return mStaticSaveLoadFile;
    }

    /// <summary>
    /// The write happens on a later Update. In editor mode the dirty trees are also written at
    /// once, but the flag stays set, so the next Update still runs the handlers.
    /// </summary>
    public void RequestSave()
    {
        mSaveRequested = true;

        // in editor mode save immediately.
        if ( mEditorMode )
        {
            ForceSaveImmediate();
        }
    }

    /// <summary>
    /// RemoveAllRecords doesn't mark the tree dirty, so the emptied tree is written here directly
    /// instead of waiting on a dirty check. The write runs as a background job and sets
    /// mSaveInProgress.
    /// </summary>
    public void ClearSave()
    {
        mSaveLoadFile.RemoveAllRecords();
        WriteSaveFileToDisk( mSaveLoadFile, mSaveFileName );
    }
	/// <summary>
	/// Works like ClearSave but writes synchronously on the calling thread.
	/// </summary>
	public void ClearSaveImmediate()
    {
        mSaveLoadFile.RemoveAllRecords();
        WriteFileToDiskImediate( mSaveLoadFile, mSaveFileName );
    }

    public void ClearStaticSave()
    {
        mStaticSaveLoadFile.RemoveAllRecords();
        WriteSaveFileToDisk( mStaticSaveLoadFile, mStaticeSaveFileName );
    }

    /// <summary>
    /// Copies the current save, e.g. .../GameSave/Save01.rbd, to
    /// .../GameSave/Backup_&lt;ID&gt;/Save01.rbd and overwrites an earlier backup under the same
    /// ID. Returns false for an empty ID, before the path is known, or when the copy throws, for
    /// example because the save file doesn't exist yet.
    /// </summary>
    public bool BackupSaveData( string BackupID )
    {
        if ( string.IsNullOrEmpty( BackupID ) || string.IsNullOrEmpty( mSaveFileName ) )
        {
            return false;
        }

        string BackupFolderPath = GetBackupDirPath( BackupID );

        try
        {
            if ( !Directory.Exists( BackupFolderPath ) )
            {
                Directory.CreateDirectory( BackupFolderPath );
            }

            string SrcFilePath = mSaveFileName;
            string SrcFileName = Path.GetFileName( mSaveFileName );
            string BackupFilePath = Path.Combine( BackupFolderPath, SrcFileName );

            File.Copy( SrcFilePath, BackupFilePath, true );
        }
        catch ( Exception ex )
        {
            Debug.LogWarningFormat( "Warning: Error backing up save file {0} to location {1}. Exception: {2}", mSaveFileName, BackupFolderPath, ex.ToString() );
            return false;
        }

        return true;
    }

    /// <summary>
    /// Picks the .rbd file with the latest last-write time in the ID's folder, copies it over the
    /// normal save path and re-reads it. Returns false when the folder or any .rbd file is missing,
    /// or when the copy throws.
    /// </summary>
    public bool RestoreSaveDataFromBackup( string BackupID )
    {
        string BackupDataDirPath = GetBackupDirPath( BackupID );

        try
        {
            if ( !Directory.Exists( BackupDataDirPath ) )
            {
                return false;
            }

            var BackupFiles = Directory.GetFiles( BackupDataDirPath, "*" + k_SaveFileExtension );

            // Every existing file is newer than MinValue, so the path stays null only when no file
            // matched.
            DateTime newestBackupTime = DateTime.MinValue;
            string newestBackupPath = null;

            foreach(var backup in BackupFiles )
            {
                var dirInfo = new System.IO.FileInfo( backup );
                if( dirInfo.LastWriteTime > newestBackupTime )
                {
                    newestBackupTime = dirInfo.LastWriteTime;
                    newestBackupPath = backup;
                }
            }

            if( !string.IsNullOrEmpty( newestBackupPath ) )
            {
                string SrcFilePath = newestBackupPath;
                string DestFilePath = GetSaveDataFilePath();

                // The copy leaves the in-memory tree as it was; ParseSaveLoadData then replaces
                // it, or keeps it if the copied file is empty.
                File.Copy( SrcFilePath, DestFilePath, true );

                bool bRetSuccess = ParseSaveLoadData();
                return bRetSuccess;
            }
        }
        catch ( Exception ex )
        {
            Debug.LogWarningFormat( "Warning: Error restoring save data from {0}. Exception: {1}", BackupDataDirPath, ex.ToString() );
            return false;
        }

        return false;
    }

    /// <summary>
    /// The builder from StringUtils may already hold text, so its Length is reset before appending.
    /// </summary>
    private string GetSaveDataFilePath()
    {
        StringBuilder sb = StringUtils.GetStringBuilder();

        sb.Length = 0;
        sb.Append( mDataPath );
        sb.Append( "/" );
        sb.Append( k_SaveFolder );
        sb.Append( "/" );
        sb.Append( k_SaveFileName );
        sb.Append( k_SaveFileExtension );

        string retPath = sb.ToString();
        return retPath;
    }

    /// <summary>
    /// Builds the backup folder for an ID, e.g. ID "A" gives
    /// &lt;persistentDataPath&gt;/GameSave/Backup_A.
    /// </summary>
    private string GetBackupDirPath( string BackupID )
    {
        StringBuilder sb = StringUtils.GetStringBuilder();

        sb.Length = 0;
        sb.Append( mDataPath );
        sb.Append( "/" );
        sb.Append( k_SaveFolder );
        sb.Append( "/" );
        sb.Append( k_BackupPrefix );
        sb.Append( BackupID );

        string retPath = sb.ToString();
        return retPath;
    }

    /// <summary>
    /// Also sets mSaveFileName and creates the save folder. A non-empty file replaces the current
    /// tree, while a missing or empty file keeps the loaded tree or creates an empty one if there
    /// is none. An exception, for example from a file that doesn't match the layout, is logged,
    /// leaves an empty tree and still returns true.
    /// </summary>
    private bool ParseSaveLoadData()
    {
        FileStream fs = null;

        try
        {
            mSaveFileName = GetSaveDataFilePath();

            string DirName = Path.GetDirectoryName( mSaveFileName );
            if ( !Directory.Exists( DirName ) )
            {
                Directory.CreateDirectory( DirName );
            }

            if ( File.Exists( mSaveFileName ) )
            {
                fs = new FileStream( mSaveFileName, FileMode.Open );
                if ( fs.Length > 0 )
                {
                    mSaveLoadFile = new SaveLoadFile( new BinaryReader( fs ) );
                }
                // The stream is closed here and again in finally; closing or disposing an already
                // closed FileStream has no further effect.
                fs.Close();
                fs.Dispose();
            }

            // if there was no file found create a new one.
            if ( mSaveLoadFile == null )
            {
                mSaveLoadFile = new SaveLoadFile();
            }
        }
        catch ( Exception ex )
        {
            Debug.LogWarning( "Error Initializing SaveLoadManager: " + ex.Message );
            mSaveLoadFile = new SaveLoadFile();
            return true;
        }
        finally
        {
            if ( fs != null )
            {
                fs.Close();
                fs.Dispose();
            }
        }

        return true;
    }

    /// <summary>
    /// Unlike ParseSaveLoadData, an exception here returns false and leaves the previous tree in
    /// place, which is null on a first load.
    /// </summary>
    private bool ParseSaticSaveLoadData()
    {
        FileStream fs = null;

        try
        {
            StringBuilder sb = StringUtils.GetStringBuilder();

            sb.Length = 0;
            sb.Append( mDataPath );
            sb.Append( "/" );
            sb.Append( k_SaveFolder );

            // This first value is only the folder path, used to check for and create the
            // directory; the later assignment overwrites it with the full file path.
            mStaticeSaveFileName = sb.ToString();

            if ( !Directory.Exists( mStaticeSaveFileName ) )
            {
                Directory.CreateDirectory( mStaticeSaveFileName );
            }

            sb.Append( "/" );
            sb.Append( k_StaticSaveFileName );
            sb.Append( k_SaveFileExtension );

            mStaticeSaveFileName = sb.ToString();

            if ( File.Exists( mStaticeSaveFileName ) )
            {
                //// File found, read ALL the data.
                fs = new FileStream( mStaticeSaveFileName, FileMode.Open );
                if ( fs.Length > 0 )
                {
                    mStaticSaveLoadFile = new SaveLoadFile( new BinaryReader( fs ) );
                }
            }

            // if there was no file found create a new one.
            if ( mStaticSaveLoadFile == null )
            {
                mStaticSaveLoadFile = new SaveLoadFile();
            }
        }
        catch ( Exception ex )
        {
            Debug.LogWarning( "Error Initializing SaveLoadManager: " + ex.Message );
            return false;
        }
        finally
        {
            if ( fs != null )
            {
                fs.Close();
                fs.Dispose();
            }
        }

        return true;
    }
    /// <summary>
    /// Handlers run on the calling thread in registration order and write only into the normal
    /// tree; the static tree is written only if other code dirtied it. Each dirty tree gets its own
    /// background job.
    /// </summary>
    private void PerformFileSave()
    {
        SaveDelegate handler;

        // have all the handlers save their data.
        for ( int i = mSaveHandlers.Count, iter = 0; iter < i; ++iter )
        {
            handler = mSaveHandlers[ iter ];
            handler( mSaveLoadFile );
        }

        // IsDirty walks every record and field, so when no handler changed a value, nothing is
        // written.
        if ( mSaveLoadFile.IsDirty )
        {
            WriteSaveFileToDisk( mSaveLoadFile, mSaveFileName );
        }

        if ( mStaticSaveLoadFile.IsDirty )
        {
            WriteSaveFileToDisk( mStaticSaveLoadFile, mStaticeSaveFileName );
        }

        // Cleared right after the jobs are queued, not when they finish; mSaveInProgress covers
        // the time in between.
        mSaveRequested = false;
        mTimeSinceLastSave = 0.0f;
    }

	/// <summary>
	/// Skips the save handlers, so only values already stored in the trees are written, and it
	/// blocks the calling thread until both writes finish.
	/// </summary>
	public void ForceSaveImmediate()
    {
        if (Application.isPlaying)
        {
            Logger.Log("Be careful using ForceSaveImediate while the game is running. Could cause performance spikes.", 2, LogTag.SaveData);
        }
        if ( mSaveLoadFile.IsDirty )
        {
            WriteFileToDiskImediate( mSaveLoadFile, mSaveFileName );
        }

        if ( mStaticSaveLoadFile.IsDirty )
        {
            WriteFileToDiskImediate( mStaticSaveLoadFile, mStaticeSaveFileName );
        }
    }

    /// <summary>
    /// Resetting the attributes to Normal clears flags such as read-only, so FileMode.Create can
    /// truncate and rewrite the file. That call sits outside the try, so an error from it reaches
    /// the caller.
    /// </summary>
    private void WriteFileToDiskImediate( SaveLoadFile i_saveload, string fileName )
    {
        if ( File.Exists( fileName ) )
        {
            File.SetAttributes(fileName, FileAttributes.Normal);

        }

        try
        {
            using ( FileStream fs = new FileStream( fileName, FileMode.Create, FileAccess.Write ) )
            {
                using ( BinaryWriter writer = new BinaryWriter( fs ) )
                {
                    i_saveload.Save( writer );
                }
            }
            // Clears mSaveInProgress through a Wait.For callback, the same way the background path
            // does.
            Wait.For( 0.0f, delegate ()
            {
                mSaveInProgress = false;
            }, true );
        }
        catch ( Exception ex )
        {
            Debug.LogWarning( "Warning: Error saveing " + fileName + " exception: " + ex.ToString() );
        }
    }


    /// <summary>
    /// The tree is serialized on a JobQueue background job while the main thread may still change
    /// it. The Synchronized Save and getter methods lock each file or record object only for the
    /// duration of those calls.
    /// </summary>
    public void WriteSaveFileToDisk( SaveLoadFile i_saveload, string fileName )
    {
        string saveName = fileName;
        mSaveInProgress = true;
        JobQueue.Instance.AddBackgroundJob( new DelegateJob( delegate ()
        {
            if ( File.Exists( saveName ) )
            {
                File.SetAttributes( saveName, FileAttributes.Normal );
            }

            try
            {
                using ( FileStream fs = new FileStream( saveName, FileMode.Create, FileAccess.Write ) )
                {
                    using ( BinaryWriter writer = new BinaryWriter( fs ) )
                    {
                        i_saveload.Save( writer );
                    }
                }
                // The flag is cleared through Wait.For on both success and failure, so a failed
                // write doesn't block later saves.
                Wait.For( 0.0f, delegate ()
                {
                    mSaveInProgress = false;
                }, true );
            }
            catch ( Exception ex )
            {
                Debug.LogWarning( "Warning: Error saveing " + saveName + " exception: " + ex.ToString() );
                Wait.For( 0.0f, delegate ()
                {
                    mSaveInProgress = false;
                }, true );
            }
        } )
        );
    }

    /// <summary>
    /// Produces the same bytes a disk write of the tree would. SaveLoadFile.Save clears the dirty
    /// flags of the tree and everything in it, so a change serialized here no longer counts as
    /// dirty at the next PerformFileSave.
    /// </summary>
    public static byte[] ConvertToBytes( SaveLoadFile i_saveload )
    {
        using ( MemoryStream memoryStream = new MemoryStream() )
        {
            using ( BinaryWriter writer = new BinaryWriter( memoryStream ) )
            {
                i_saveload.Save( writer );
                return  memoryStream.ToArray();
            }
        }
    }

    /// <summary>
    /// Reverses ConvertToBytes; returns null instead of throwing when the bytes can't be read, for
    /// example for a null array.
    /// </summary>
    public static SaveLoadFile ParseSaveLoadBytes( byte[] data )
    {
        MemoryStream ms = null;

        try
        {
            ms = new MemoryStream( data );
            var saveLoad = new SaveLoadFile( new BinaryReader( ms ) );
            ms.Close();
            ms.Dispose();

            return saveLoad;
        }
        catch ( Exception ex )
        {
            Debug.LogWarning( "Error Initializing SaveLoadManager: " + ex.Message );
            return null;
        }
    }

    /// <summary>
    /// Layout: a title line, a record count, then each record's name and field count, and one
    /// indented name line per field that has data; field values are not printed.
    /// </summary>
    public string ReadSaveLoadFile( SaveLoadFile i_saveload, string title )
    {
        StringBuilder sb = new StringBuilder(title + " Contents:\n");
        i_saveload.Read( sb );
        return sb.ToString();
    }

    /// <summary>
    /// Uses the same byte layout as the disk files and, like ConvertToBytes, clears the dirty flags
    /// of the tree it serializes.
    /// </summary>
    public byte[] ConvertStaticToBytes()
    {
        using ( MemoryStream memoryStream = new MemoryStream() )
        {
            using ( BinaryWriter writer = new BinaryWriter( memoryStream ) )
            {
                mStaticSaveLoadFile.Save( writer );
                return memoryStream.ToArray();
            }
        }
    }
    public byte[] ConvertNormalToBytes()
    {
        using ( MemoryStream memoryStream = new MemoryStream() )
        {
            using ( BinaryWriter writer = new BinaryWriter( memoryStream ) )
            {
                mSaveLoadFile.Save( writer );
                return memoryStream.ToArray();
            }
        }
    }

    /// <summary>
    /// Identifies a record or field by an int hash plus a name. Equality needs both to match; the
    /// hash is compared first, so most mismatches stop there.
    /// </summary>
    public class SaveId
    {
        private int mIdHash;
        private string mIdString;

        /// <summary>
        /// The hash is taken as given, so an id built here equals one from the string constructor
        /// only if the caller passes that string's GetHashCode value.
        /// </summary>
        public SaveId( int hashedId, string stringId )
        {
            mIdHash = hashedId;
            mIdString = stringId;
        }

        public SaveId( string stringId )
        {
            mIdHash = stringId.GetHashCode();
            mIdString = stringId;
        }

        public SaveId( System.IO.BinaryReader reader )
        {
            Load( reader );
        }

        public string IDString { get { return mIdString; } }

        public static bool operator ==( SaveId id1, SaveId id2 )
        {
            return id1.mIdHash == id2.mIdHash && id1.mIdString == id2.mIdString;
        }

        public static bool operator !=( SaveId id1, SaveId id2 )
        {
            return id1.mIdHash != id2.mIdHash || id1.mIdString != id2.mIdString;
        }

        /// <summary>
        /// The cast to object makes the null test bypass the overloaded == operator.
        /// </summary>
        public override bool Equals( object obj )
        {
            if ( obj == null )
            {
                return false;
            }

            SaveId saveId = obj as SaveId;
            if ( (object)saveId == null )
            {
                return false;
            }

            return mIdHash == saveId.mIdHash && mIdString == saveId.mIdString;
        }

        /// <summary>
        /// Returns the stored hash, which keeps it consistent with Equals, since equal ids share
        /// their hash.
        /// </summary>
        public override int GetHashCode()
        {
            return mIdHash;
        }

        /// <summary>
        /// Writes the hash, the UTF-8 byte count and the bytes. The length counts bytes, not
        /// characters, e.g. "é" is written with length 2.
        /// </summary>
        public void Save( BinaryWriter writer )
        {
            writer.Write( mIdHash );
            writer.Write( System.Text.Encoding.UTF8.GetByteCount( mIdString ) );
            writer.Write( System.Text.Encoding.UTF8.GetBytes( mIdString ) );
        }

        /// <summary>
        /// Reads back the layout that Save writes: hash, byte count, then the UTF-8 bytes.
        /// </summary>
        public void Load( BinaryReader reader )
        {
            mIdHash = StringUtils.ReadIntFromBinary( reader );
            int stringSize = StringUtils.ReadIntFromBinary( reader );
            byte[] tmpIdString = new byte[ stringSize ];
            reader.Read( tmpIdString, 0, stringSize );
            mIdString = System.Text.Encoding.UTF8.GetString( tmpIdString );
            mIdHash = mIdString.GetHashCode(); // string hashes differ per process on .NET: the stored one never matches
        }
    }

    /// <summary>
    /// A named value stored as raw bytes. The typed properties reinterpret those bytes, so a value
    /// must be read as the same type it was written as.
    /// </summary>
    public class SaveLoadField
    {
        /// <summary>
        /// True for a new field and after any change; cleared when the field is serialized.
        /// </summary>
        bool mDirty;
        SaveId mId;
        byte[] mData;

        // stream writing
        System.IO.MemoryStream mMemoryStream;
        System.IO.BinaryWriter mWriter;

        public SaveLoadField( SaveId id )
        {
            mId = id;
            mDirty = true;
        }

        /// <summary>
        /// Reads the id, an int byte count and the raw bytes; a loaded field starts clean.
        /// </summary>
        public SaveLoadField( System.IO.BinaryReader reader )
        {
            mId = new SaveId( reader );

            // the data
            int dataSize = StringUtils.ReadIntFromBinary( reader );

            mData = new byte[ dataSize ];
            reader.Read( mData, 0, dataSize );
            mDirty = false;
        }

        public SaveId Id { get { return mId; } }
        public bool IsDirty { get { return mDirty; } }

        /// <summary>
        /// Stored big-endian in four bytes, e.g. 300 becomes 00 00 01 2C, whereas Int64 and Float
        /// use BitConverter's machine byte order.
        /// </summary>
        public int Integer
        {
            get
            {
                // EnsureValidData swaps any buffer that isn't exactly four bytes for four zero
                // bytes. Reading a field that held another size therefore yields 0 and drops the
                // old bytes without marking the field dirty.
                EnsureValidData( 4 );
                return ( mData[ 0 ] << 24 ) |
                            ( mData[ 1 ] << 16 ) |
                            ( mData[ 2 ] << 8 ) |
                              mData[ 3 ];
            }
            set
            {
                EnsureValidData( 4 );
                int fieldData = ( mData[ 0 ] << 24 ) |
                                ( mData[ 1 ] << 16 ) |
                                ( mData[ 2 ] << 8 ) |
                                  mData[ 3 ];

                // Writing the value the field already holds leaves the field clean, so an
                // unchanged value triggers no disk write.
                if ( fieldData != value )
                {
                    // Masking with a uint constant promotes the expression to long, so the shifts
                    // keep the high bits, and each cast takes the low byte; e.g. -1 gives FF in
                    // all four bytes.
                    mData[ 0 ] = (byte)( ( value & 0xFF000000 ) >> 24 );
                    mData[ 1 ] = (byte)( ( value & 0x00FF0000 ) >> 16 );
                    mData[ 2 ] = (byte)( ( value & 0x0000FF00 ) >> 8 );
                    mData[ 3 ] = (byte)( ( value & 0x000000FF ) );
                    mDirty = true;
                }
            }
        }

        public long Int64
        {
            get
            {
                EnsureValidData( 8 );
                return BitConverter.ToInt64( mData, 0 );
            }
            set
            {
                EnsureValidData( 8 );
                if ( BitConverter.ToInt64( mData, 0 ) != value )
                {
                    // GetBytes returns a fresh 8-byte array, which replaces the zeroed buffer.
                    mData = BitConverter.GetBytes( value );
                    mDirty = true;
                }
            }
        }

        public float Float
        {
            get
            {
                EnsureValidData( 4 );
                return BitConverter.ToSingle( mData, 0 );
            }
            set
            {
                EnsureValidData( 4 );
                // The != test is true whenever either value is NaN, so a NaN is rewritten and
                // marks the field dirty on every set.
                if ( BitConverter.ToSingle( mData, 0 ) != value )
                {
                    mData = BitConverter.GetBytes( value );
                    mDirty = true;
                }
            }
        }

        /// <summary>
        /// Only the byte value 1 reads as true; any other value in the single byte reads as false.
        /// </summary>
        public bool Boolean
        {
            get
            {
                EnsureValidData( 1 );
                return ( mData[ 0 ] == 1 );
            }
            set
            {
                EnsureValidData( 1 );
                if ( value != ( mData[ 0 ] == 1 ) )
                {
                    if ( value == true )
                    {
                        mData[ 0 ] = 1;
                    }
                    else
                    {
                        mData[ 0 ] = 0;
                    }
                    mDirty = true;
                }
            }
        }

        /// <summary>
        /// Holds the UTF-8 bytes of the text without a length prefix; Save adds the length.
        /// </summary>
        public string String
        {
            get
            {
                if ( mData == null )
                {
                    EnsureValidData( 1 );
                }
                return System.Text.Encoding.UTF8.GetString( mData );
            }
            set
            {
                if ( mData == null || System.Text.Encoding.UTF8.GetString( mData ) != value )
                {
                    mData = System.Text.Encoding.UTF8.GetBytes( value );
                    mDirty = true;
                }
            }
        }

        /// <summary>
        /// Each call starts a fresh stream and drops any unfinished one; the returned writer
        /// belongs to this field until EndStreamWrite.
        /// </summary>
        public BinaryWriter BeginStreamWrite()
        {
            mMemoryStream = new MemoryStream();
            mWriter = new BinaryWriter( mMemoryStream );
            return mWriter;
        }

        /// <summary>
        /// Accepts only the writer from the latest BeginStreamWrite; any other writer is ignored
        /// and the field keeps its bytes. The data is replaced and marked dirty even when it is
        /// identical.
        /// </summary>
        public void EndStreamWrite( BinaryWriter writer )
        {
            if ( writer == mWriter )
            {
                mWriter.Flush();
                mWriter.Close();

                mData = mMemoryStream.ToArray();
                mWriter = null;
                mMemoryStream = null;
                mDirty = true;
            }

        }

        /// <summary>
        /// Returns a new reader over the current bytes, or null when the field has never held data;
        /// SaveLoadRecord.Save uses that null to count fields.
        /// </summary>
        public BinaryReader BeginStreamRead()
        {
            if ( mData != null )
            {
                return new BinaryReader( new MemoryStream( mData ) );
            }
            return null;
        }

        /// <summary>
        /// A field without data writes nothing, not even its id, yet it is still marked clean.
        /// </summary>
        public void Save( System.IO.BinaryWriter writer )
        {
            if ( mData != null )
            {
                mId.Save( writer );
                writer.Write( mData.Length );
                writer.Write( mData );
            }
            mDirty = false;
        }

        public void Read( StringBuilder sb )
        {
            if ( mData != null )
            {
                string base64String = Convert.ToBase64String( mData );
                sb.AppendLine("        " + mId.IDString);
            }
        }

        /// <summary>
        /// The buffer is kept only when its length matches exactly, e.g. a 4-byte Integer buffer
        /// read as Boolean becomes a single zero byte.
        /// </summary>
        private void EnsureValidData( int numBytes )
        {
            if ( mData == null || mData.Length != numBytes )
            {
                mData = new byte[ numBytes ];
            }
        }
    }

    /// <summary>
    /// A named group of fields. The record is dirty if its own flag is set, as it is after a
    /// removal, or if any of its fields is dirty.
    /// </summary>
    public class SaveLoadRecord
    {
        private SaveId mId;
        private List<SaveLoadField> mFields;
        private bool mDirty;

        public SaveLoadRecord( SaveId id )
        {
            mId = id;
            mFields = new List<SaveLoadField>();
        }

        public SaveLoadRecord( BinaryReader reader )
        {
            mId = new SaveId( reader );

            mFields = new List<SaveLoadField>();
            // Counts outside 1 to 9999 load no fields.
            int numberOfFields = StringUtils.ReadIntFromBinary( reader );
            if ( numberOfFields > 0 && numberOfFields < 10000 )
            {
                for ( int fieldIter = 0; fieldIter < numberOfFields; ++fieldIter )
                {
                    var field = new SaveLoadField( reader );
                    mFields.Add( field );
                }
            }
        }

        public SaveId Id { get { return mId; } }
        public bool IsDirty
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            get
            {
                if ( mDirty )
                {
                    return true;
                }

                SaveLoadField @field;
                for ( int i = mFields.Count, iter = 0; iter < i; ++iter )
                {
                    @field = mFields[ iter ];
                    if ( @field.IsDirty )
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// A linear scan by id. With createIfNotPresent, a missing name is added as a new dirty
        /// field, so looking up an absent name is enough to make the record dirty.
        /// </summary>
        [MethodImpl( MethodImplOptions.Synchronized )] // data downloads read and add fields on worker threads while saves run
        public SaveLoadField GetSaveLoadField( string name, bool createIfNotPresent = true )
        {
            if ( mFields == null )
            {
                mFields = new List<SaveLoadField>();
            }

            var checkId = new SaveId( name );
            for ( int i = mFields.Count, iter = 0; iter < i; ++iter )
            {
                if ( mFields[ iter ] != null && mFields[ iter ].Id == checkId )
                {
                    return mFields[ iter ];
                }
            }
            if ( createIfNotPresent )
            {
                var field = new SaveLoadField( checkId );
                mFields.Add( field );
                return field;
            }
            return null;
        }

        /// <summary>
        /// Sets the record's own flag, because after the removal none of the remaining fields may
        /// be dirty.
        /// </summary>
        [MethodImpl( MethodImplOptions.Synchronized )]
        public void RemoveSaveLoadField(string name)
        {
            if ( mFields != null )
            {
                var checkId = new SaveId( name );
                for ( int i = mFields.Count, iter = 0; iter < i; ++iter )
                {
                    if ( mFields[ iter ].Id == checkId )
                    {
                        mFields.Remove( mFields[ iter ] );
                        mDirty = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Compares names only, never creates a field and takes no lock, unlike GetSaveLoadField.
        /// </summary>
        public bool ContainsField( string name )
        {
            for ( int i = 0; i < mFields.Count; ++i )
            {
                if (mFields[i].Id.IDString == name)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A new field reads as 0, so e.g. -2 on a missing name leaves the stored 0, while 7 over a
        /// stored 5 writes 7.
        /// </summary>
        public void SetFieldIfGreater( string name, int value )
        {
            var field = GetSaveLoadField( name, true );
            if ( field.Integer < value )
            {
                field.Integer = value;
            }
        }

        public void SetFieldIfGreater( string name, float value )
        {
            var field = GetSaveLoadField( name, true );
            if ( field.Float < value )
            {
                field.Float = value;
            }
        }

        public void SetField( string name, float value )
        {
            var field = GetSaveLoadField( name, true );
            field.Float = value;
        }

        public void SetField( string name, int value )
        {
            var field = GetSaveLoadField( name, true );
            field.Integer = value;
        }

        public void SetField( string name, string value )
        {
            var field = GetSaveLoadField( name, true );
            field.String = value;
        }

        public void SetField( string name, bool value )
        {
            var field = GetSaveLoadField( name, true );
            field.Boolean = value;
        }

        /// <summary>
        /// Counts only fields with data, matching what the field Save calls actually write, so the
        /// count agrees with the entries; e.g. three fields with one never set write a count of 2
        /// and two entries.
        /// </summary>
        [MethodImpl( MethodImplOptions.Synchronized )]
        public void Save( System.IO.BinaryWriter writer )
        {
            mId.Save( writer );

            int numFields = 0;
            for ( int i = 0; i < mFields.Count; ++i )
            {
                if ( mFields[ i ].BeginStreamRead() != null )
                {
                    ++numFields;
                }
            }

            writer.Write( numFields );
            for ( int i = 0; i < mFields.Count; ++i )
            {
                mFields[ i ].Save( writer );
            }
            mDirty = false;
        }

        /// <summary>
        /// The printed field count includes fields without data, which get no line of their own.
        /// </summary>
        public void Read( StringBuilder sb )
        {
            int numFields = mFields.Count;

            sb.AppendLine("    Record: " + mId.IDString);

            sb.AppendLine("    Field Count: " + numFields);

            for ( int i = 0; i < numFields; ++i )
            {
                mFields[ i ].Read(sb);
            }
        }
    }

    /// <summary>
    /// The root of a save file: an int record count followed by each record, where each record
    /// writes its id, its field count and its fields.
    /// </summary>
    public class SaveLoadFile
    {
        /// <summary>
        /// Public, so code can change this list without the Synchronized locks and without dirty
        /// tracking.
        /// </summary>
        public List<SaveLoadRecord> mRecords;

        private bool mDirty;

        public SaveLoadFile()
        {
            mRecords = new List<SaveLoadRecord>();
        }

        /// <summary>
        /// Record counts outside 1 to 9999 give an empty tree; the result starts clean.
        /// </summary>
        public SaveLoadFile( System.IO.BinaryReader reader )
        {
            mRecords = new List<SaveLoadRecord>();
            int numberOfRecords = StringUtils.ReadIntFromBinary( reader );
            if ( numberOfRecords > 0 && numberOfRecords < 10000 )
            {
                for ( int recordIter = 0; recordIter < numberOfRecords; ++recordIter )
                {
                    var record = new SaveLoadRecord( reader );
                    mRecords.Add( record );
                }
            }

            mDirty = false;
        }

        public bool IsDirty
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            get
            {
                if ( mDirty )
                {
                    return true;
                }

                SaveLoadRecord r;
                for ( int i = mRecords.Count, iter = 0; iter < i; ++iter )
                {
                    r = mRecords[ iter ];
                    if ( r.IsDirty )
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The lookup mirrors GetSaveLoadField, but a new record starts clean and becomes dirty
        /// only once it holds a dirty field, so creating a record alone causes no write.
        /// </summary>
        [MethodImpl( MethodImplOptions.Synchronized )]
        public SaveLoadRecord GetSaveLoadRecord( string name, bool createIfNotPresent = true )
        {
            if ( mRecords == null )
            {
                mRecords = new List<SaveLoadRecord>();
            }

            var checkId = new SaveId( name );

            for ( int i = mRecords.Count, iter = 0; iter < i; ++iter )
            {
                if ( mRecords[ iter ].Id == checkId )
                {
                    return mRecords[ iter ];
                }
            }
            if ( createIfNotPresent )
            {
                var record = new SaveLoadRecord( checkId );
                mRecords.Add( record );
                return record;
            }
            return null;
        }

        [MethodImpl( MethodImplOptions.Synchronized )]
        public void RemoveSaveLoadRecord(string name)
        {

            if ( mRecords != null )
            {
                var checkId = new SaveId( name );

                for ( int i = mRecords.Count, iter = 0; iter < i; ++iter )
                {
                    if ( mRecords[ iter ].Id == checkId )
                    {
                        mRecords.Remove( mRecords[ iter ] );
                        mDirty = true;
                        return;
                    }
                }
            }

        }

        /// <summary>
        /// Doesn't set the dirty flag, so an emptied tree reaches disk only when the caller writes
        /// it directly, as ClearSave does.
        /// </summary>
        [MethodImpl( MethodImplOptions.Synchronized )]
        public void RemoveAllRecords()
        {
            mRecords.Clear();
        }

        /// <summary>
        /// Holds this tree's lock while every record is written, so other Synchronized calls on the
        /// same tree wait. It clears the tree's flag here, and the record and field Save calls
        /// clear all nested flags.
        /// </summary>
        [MethodImpl( MethodImplOptions.Synchronized )]
        public void Save( System.IO.BinaryWriter writer )
        {
            int numRecords = mRecords.Count;

            writer.Write( numRecords );

            for ( int i = 0; i < numRecords; ++i )
            {
                mRecords[ i ].Save( writer );
            }

            mDirty = false;
        }

        /// <summary>
        /// Writes the record count, then each record's dump in list order.
        /// </summary>
        public void Read( StringBuilder sb )
        {
            int numRecords = mRecords.Count;

            sb.AppendLine("Record Count: " + numRecords);

            for ( int i = 0; i < numRecords; ++i )
            {
                mRecords[ i ].Read(sb);
            }
        }
    }

}
