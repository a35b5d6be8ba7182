/*
 * Connects to the active Solvorix database at construction. If the file is missing, it creates a
 * default database; it then creates the Parameters table if absent and runs schema upgrades. After
 * that it looks up or creates per-file shadow rows, found either by MD5 hash or by folder and
 * filename. Background lookups are chained one after another on a task queue, and their results
 * are applied on the UI thread, where the queue counters are lowered again. When the hash backup
 * setting is on, shadows returned by GetOrCreateFileShadow are collected in cachedHashes under
 * syncRoot and written in one batch on a timer tick.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using Ixnerix.Solvorix.Core;
using Ixnerix.Shared;

using Task = System.Threading.Tasks.Task;
using TaskFactory = System.Threading.Tasks.TaskFactory;
using TaskCreationOptions = System.Threading.Tasks.TaskCreationOptions;
using TaskContinuationOptions = System.Threading.Tasks.TaskContinuationOptions;

namespace Ixnerix.Breezer.Services
{
    public class Database : ServiceBase
    {
        #region Declarations

        private const string shadowLookupByHashQuery = "SELECT * FROM FileSystemItems WHERE Hash=@0";
        private const string shadowLookupByPathQuery = "SELECT * FROM FileSystemItems WHERE Folder=@0 AND Filename=@1";

        private readonly SolvorixServer solvorix;
        private readonly object syncRoot = new object();
        /// <summary>
        /// Captured once when the service is created, so drives attached later are not in this
        /// list.
        /// </summary>
        private readonly DriveInfo[] driveList = DriveInfo.GetDrives();
        /// <summary>
        /// Gates the create-or-update block of the private RetrieveFileSystemItemShadow; it starts
        /// true.
        /// </summary>
        private bool computeFileHash = true;
        private string normalizedDbFileName;
        /// <summary>
        /// These hold the count and the summed MediaFile.Size of items queued by the public
        /// RetrieveFileSystemItemShadow overload and not yet applied. They are raised on the
        /// calling thread and lowered on the UI thread.
        /// </summary>
        private int hashQueueLength;
        private long hashQueueSize;
        /// <summary>
        /// Tail of the hashing chain: each queued action continues from it, so queued lookups run
        /// one at a time in the order they were enqueued.
        /// </summary>
        private Task latestHashingTask;
        private Task hashCachingTask;
        private TaskFactory hashingTaskFactory = new TaskFactory(CancellationToken.None, TaskCreationOptions.None, TaskContinuationOptions.LongRunning, TaskScheduler.Default);
        private TaskFactory hashCacheTaskFactory = new TaskFactory(CancellationToken.None, TaskCreationOptions.None, TaskContinuationOptions.LongRunning, TaskScheduler.Default);
        /// <summary>
        /// Filled by GetOrCreateFileShadow and emptied by the timer tick before a batch save; both
        /// sides use the list under syncRoot.
        /// </summary>
        private List<FileHash> cachedHashes  = new List<FileHash>();
        /// <summary>
        /// Ticks on the dispatcher of the thread that constructs the service, at Background
        /// priority.
        /// </summary>
        private DispatcherTimer hashCacheTimer = new DispatcherTimer(DispatcherPriority.Background);
        #endregion

        #region CORE METHODS

        public Database(Context context) : base(context)
        {
            #region /* Initialize Solvorix Connection */
            // Any failure not handled by the inner try, such as loading Solvorix.conf or reading
            // settings, ends in a critical error message and application shutdown.
            try {
                solvorix = new SolvorixServer(true);
                solvorix.LoadConfiguration(@"Solvorix.conf");
        
                normalizedDbFileName =  Settings.AvailableDatabases.ActiveDatabase.Filename;
                // A missing active database file is replaced by the default database, which is
                // registered, made active and saved in settings before connecting.
                if( !File.Exists(normalizedDbFileName) )
                {
                    ApplicationFileChecker.CreateFile(Ixnerix.Breezer.Services.Context.Settings.DefaultDatabaseName);
                    
                    var databasePath = ApplicationFileChecker.GetFinalPath(Ixnerix.Breezer.Services.Context.Settings.DefaultDatabaseName);
                    var dbMissingMessage = "{0} not found!\r\nA new database called HashBackup.sqlite has been created in {1}";
                    MessageBox.Show(String.Format(dbMissingMessage, normalizedDbFileName,databasePath), Ixnerix.Breezer.Services.Context.BrandingOptions.ProductName, MessageBoxButton.OK,   MessageBoxImage.Hand);

                    solvorix.ConnectionString = @"Data Source=" + ApplicationFileChecker.GetFinalPath(Ixnerix.Breezer.Services.Context.Settings.DefaultDatabaseName);
                    // Keeps the same path from being listed twice when the default database is
                    // created again on a later start.
                    if(!Settings.AvailableDatabases.ContainsDatabase(databasePath)) {
                        Settings.AvailableDatabases.Add(databasePath, "created", false);
                    }
                        
                    Settings.AvailableDatabases.SetActiveDatabase(databasePath);
                    Settings.Save();
                }
                else solvorix.ConnectionString = Settings.AvailableDatabases.ActiveDatabase.ConnectionString;
                #endregion
            
            
                try {
                    solvorix.CheckDatabaseConnectivity();
                    // Must run before SchemaVersion is read, because GetSchemaVersion throws
                    // AppException when its Parameters query fails.
                    if(!ParametersTableExists()) CreateParametersTable();
                    
                    // SchemaVersion queries the database again at each check, so the 2.2 check
                    // sees whatever the 2.1 script stored. A database storing 2.1 parses to 2.1f,
                    // skips this step and runs only the 2.2 upgrade. Upgrade failures are
                    // reported, but startup continues.
                    if( this.SchemaVersion < 2.10f ) {
                        try {
                            UpgradeSchemaTo21();
                        } catch(System.Exception ex) {MessageBox.Show("Error upgrading schema to 2.1\r\n" + ex.Message, Ixnerix.Breezer.Services.Context.BrandingOptions.ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);}
                    }
                    
                    if( this.SchemaVersion < 2.20f  ) {
                        try {
                            UpgradeSchemaTo22();
                        } catch(System.Exception ex) {MessageBox.Show("Error upgrading schema to 2.2\r\n" + ex.Message, Ixnerix.Breezer.Services.Context.BrandingOptions.ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);}
                    }
                    
                    // The batch timer starts only when the hash backup table setting is on;
                    // GetOrCreateFileShadow checks the same setting before caching.
                    if( Settings.IsHashingBackupTableActive ) {
                        this.InitializeHashCache();
                    }
                } 
                catch(Exception ex)
                {
                    // On first run the failure is swallowed and startup continues. Otherwise a
                    // default database file is created and added to settings, settings are saved,
                    // and the application shuts down with exit code -1.
                    if(!Ixnerix.Breezer.Services.Context.Settings.FirstRun) {
                        MessageBox.Show("Database is corrupt:" + ex.Message, Ixnerix.Breezer.Services.Context.BrandingOptions.ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);
                        ApplicationFileChecker.CreateFile(Ixnerix.Breezer.Services.Context.Settings.DefaultDatabaseName);
                        Settings.AvailableDatabases.Add(ApplicationFileChecker.GetFilePath(Ixnerix.Breezer.Services.Context.Settings.DefaultDatabaseName),"for you because existing db was not valid", true);
                        Ixnerix.Breezer.Services.Context.Settings.Save();
                        Application.Current.Shutdown(-1);
                    }                    
                }
            }
            catch (System.Exception ex) {
                MessageBox.Show("A critical error has occured. Unable to start TORRIREN\n" + ex.Message, Ixnerix.Breezer.Services.Context.BrandingOptions.ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);
                Application.Current.Shutdown(-1);
            }

            // Reached after each caught failure too, since no handler here rethrows.
            this.Initialized = true;
        }
        
        #endregion

        #region PUBLIC PROPERTIES
        public long HashQueueSize {
            get {return hashQueueSize;}
        }

        public int HashQueueLength {
            get {return hashQueueLength;}
        }

        public string NormalizedDbFileName {
            get { return normalizedDbFileName; }
        }
        
        /// <summary>
        /// Not cached: every read runs a query through GetSchemaVersion.
        /// </summary>
        public float SchemaVersion {
            get { return GetSchemaVersion(); }
        }

        public SolvorixServer Solvorix {
            get { return solvorix; }
        }
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Delete existing FileSystemItemShadow
        /// </summary>
        public void DeleteShadow(FileSystemItemShadow shadow)
        {
            // Only folder shadows are acted on; for a file shadow this method does nothing.
            if(shadow.IsFolder == true)
                Gateway.ExecuteScalarCommand("DELETE FROM Folders WHERE Path LIKE @0+'%'", new[]{shadow.Folder});
        }

        /// <summary>
        /// Queue an action to query the database to fetch the FileSystemItemShadow associated with the given item
        /// The item parameter is taken as input and filled with the response from the database
        /// </summary>
        /// <param name="item">item for which to fetch the associated FileSystemItemShadow</param>
        public void RetrieveFileSystemItemShadow(FileSystemItem item)
        {
            // Items that already carry a shadow are not queued again.
            if(item.Shadow != null) return;
            RetrieveFileSystemItemShadow(item.Path, item.Name, item);  
        }

        public void RetrieveFileSystemItemShadow(string path, string name, FileSystemItem item)
        {
            if(item.Shadow != null) return;
            // item must be a MediaFile. Its Size is added here and subtracted again when the
            // result is applied, so HashQueueSize returns to its prior value once the item is
            // processed.
            ++hashQueueLength;
            hashQueueSize += ((MediaFile)item).Size;
            Action action = () => {
                
                // Runs on the hashing task chain, off the UI thread. The shadow is then handed to
                // the UI thread at Background priority, where the counters drop and the remaining
                // count is shown.
                FileSystemItemShadow shadow = RetrieveFileSystemItemShadow(path, name);
                Workspace.Tasks.ProcessItemInUIThread(() => {
                    item.SetShadow(shadow);
                    --hashQueueLength;
                    hashQueueSize -= ((MediaFile)item).Size;
                    Workspace.ShowStatusMessage("Remaining to hash: {0}", hashQueueLength);
            
                }, DispatcherPriority.Background);

            };
            
            EnqueueHashingAction(action);
        }
        
        /// <summary>
        /// Runs the lookup-or-create synchronously on the calling thread, unlike the queued
        /// overloads, and records each non-null result for the batch backup.
        /// </summary>
        public FileSystemItemShadow GetOrCreateFileShadow(string folder, string filename = null)
        {
            FileSystemItemShadow shadow  = null;
            shadow = RetrieveFileSystemItemShadow(folder, filename);
            
            // A null result from the lookup is not cached.
            if( Settings.IsHashingBackupTableActive && shadow != null) {
                var cachedHash = new FileHash(shadow.Folder, shadow.Hash, shadow.Filename);
                lock(syncRoot) {
                    cachedHashes.Add(cachedHash);
                }
            }

            return shadow;
        }
        #endregion
        
        #region PRIVATE METHODS
        
        /// <summary>
        /// Finds the shadow by hash or by path. Then, for a non-empty filename, it either creates
        /// and saves a new shadow with its MD5 hash or updates a found one whose folder or filename
        /// changed. Example: a file moved unchanged from one folder to another is found by its
        /// unique hash with the old Folder; with AutoUpdateHashes on, Folder is set to the new
        /// folder and the row is saved.
        /// </summary>
        private FileSystemItemShadow RetrieveFileSystemItemShadow(string folder, string filename = null)
        {
            // The truncated path is used only in status messages.
            string itemPath = SharedMethods.TruncatePath(Path.Combine(folder, filename));

            FileSystemItemShadow shadow = null;
            string hash = null;

            #region /* GET ITEM'S SHADOW BY MD5 HASH/PATH */
            if( Settings.RetrieveShadowsByHash ) {
                // The hash is computed on every call while this setting is on, and it is reused at
                // creation below.
                hash = SharedMethods.GetMD5HashFromFile(Path.Combine(folder, filename));

                // The hash lookup is used only when exactly one row has this hash. With zero rows,
                // or with two identical copies (count 2), it falls back to folder and filename, so
                // each copy keeps its own row.
                if(!HashIsUnique(hash)) {
                    shadow = GetShadowByPath(folder, filename);
                }
                else shadow = GetShadowByHash(hash);
            }
            else {
                shadow = GetShadowByPath(folder, filename);
            }
            #endregion

            #region /* CREATE FileSystemItemShadow IN DATABASE IF NONExISTENT & COMPUTE HASH */

            // An empty filename skips creation and updating, so only the lookup result is
            // returned.
            if(computeFileHash && !String.IsNullOrEmpty(filename))
            {
                var fullpath = Path.Combine(folder, filename);
    
                try {
                if(shadow == null) {
                    shadow = new FileSystemItemShadow(folder, filename);
                    foreach(var drive in driveList) {
                        if(drive.DriveType == DriveType.Removable) {
                            shadow.FromRemovableStorage = folder.StartsWith(drive.RootDirectory.FullName);
                            break;
                        }
                        else if( drive.DriveType == DriveType.Network ) {
                            shadow.FromNetworkDrive = folder.StartsWith(drive.RootDirectory.FullName);
                            break;
                        }
                    }
                    // Reuses the hash computed for the lookup when one was computed, so the file
                    // is hashed only once per call.
                    shadow.Hash = Settings.RetrieveShadowsByHash ? hash : SharedMethods.GetMD5HashFromFile(fullpath);
                    try {
                    shadow.Save();
                    } catch(System.Exception) { throw; }
                    Workspace.ShowStatusMessage("Created database shadow for {0}", itemPath);
                }
                else {
                    // Found shadows are changed only with AutoUpdateHashes on, and saved only when
                    // folder or filename differ from the stored values.
                    if( Settings.AutoUpdateHashes ) {
                        var justUpdated = false;
                        if( shadow.Folder != folder ) {
                            shadow.Folder = folder;
                            Workspace.ShowStatusMessage("Path of {0} has changed.", itemPath);
                            justUpdated = true;
                        }
                        if( shadow.Filename != filename ) {
                            shadow.Filename = filename;
                            Workspace.ShowStatusMessage("{0} was renamed.", filename);
                            justUpdated = true;
                        }
                        
                        if(justUpdated) {
                            shadow.Save();
                        }
                    }
                }
                }catch(System.Exception ex) {ServiceLocator.GetUIService().ShowUIError(ex.Message,"Error while trying to compute hash");}
            }

            #endregion
            
            return shadow;
        }

        private FileSystemItemShadow GetShadowByPath(string folder, string filename) {
            return Gateway.RequestEntityWithQuery<FileSystemItemShadow>(shadowLookupByPathQuery, folder, filename);
        }
        
        private FileSystemItemShadow GetShadowByHash(string hash) {
            return Gateway.RequestEntityWithQuery<FileSystemItemShadow>(shadowLookupByHashQuery, hash);
        }
        
        private bool HashIsUnique(string hash) {
            int count = (int)Gateway.ExecuteScalarCommand("SELECT COUNT(Hash) FROM FileSystemItems WHERE Hash=@0", hash);
            return (count == 1);
        }
        
        private void EnqueueHashingAction(Action action)
        {
            // The first action starts a new task. Each later one continues from the previous tail,
            // so it runs after the prior action finishes, even when that action failed.
            if(latestHashingTask == null) {
                latestHashingTask = hashingTaskFactory.StartNew(action);
                return;
            }
            latestHashingTask = latestHashingTask.ContinueWith( (tsk) => {action();});
            
        }
        
        public void ClearHashingQueue() {
        }
        #endregion
        
        #region CACHED HASH MANAGEMENT
        /// <summary>
        /// Start the timer that will write hashes in the database by batch
        /// </summary>
        private void InitializeHashCache() {
            // Hashes cached by GetOrCreateFileShadow are written at most once per 16-minute
            // interval.
            hashCacheTimer.Interval = TimeSpan.FromMinutes(16);
            hashCacheTimer.IsEnabled = true;
            hashCacheTimer.Tick += new EventHandler(hashCacheTimer_Tick);
        }

        private void hashCacheTimer_Tick(object sender, EventArgs e) {
            // An empty cache starts no task.
            if (cachedHashes.Count == 0) return;
            Action action = () => {
                Workspace.ShowStatusMessage("Writing cached hashes to database backup...");
                List<FileHash> pending;
                // The list is copied and cleared under syncRoot, so GetOrCreateFileShadow can keep
                // adding while the save runs outside the lock.
                lock(syncRoot) {
                    pending = new List<FileHash>(cachedHashes);
                    cachedHashes.Clear();
                }
                // The snapshot is not put back into cachedHashes, so its entries are not retried
                // after this call.
                Gateway.ExecuteBatchSave(pending, Entity.SaveOptions.DontLogErrors | Entity.SaveOptions.IgnoreUnhandledExceptions);
                // Hashes added during the batch save stay in the list for the next tick.
                Workspace.ShowStatusMessage("Cached hashes saved to hash backup file!");
                return;
            };
            
            hashCacheTaskFactory.StartNew(action);
        }
        #endregion

        #region API VERSIONING
        /// <summary>
        /// Creation and upgrade scripts come from resource strings and run through
        /// Gateway.ExecuteScript.
        /// </summary>
        private void CreateParametersTable() {
            string parametersTableComposite = ResourceStrings.GetResourceString1();
            Gateway.ExecuteScript(parametersTableComposite, true);
        }

        private void UpgradeSchemaTo21() {
            string composite = ResourceStrings.GetResourceString3();
            Gateway.ExecuteScript(composite, true);
        }

        private void UpgradeSchemaTo22() {
            string composite = ResourceStrings.GetResourceString4();
            Gateway.ExecuteScript(composite, true);
        }


        /// <summary>
        /// Retrieves schema version of this API wrapper worked on.
        /// </summary>
        public float GetSchemaVersion()
        {
            object val;
            float returnVal = 0.0f;
            try {
                // A NULL Value reads as version 0. Other values are parsed with the invariant
                // culture, so a stored 2.2 parses the same whatever the machine's decimal
                // separator. Any failure, including an unparsable value or a missing table,
                // becomes an AppException.
                val = Gateway.ExecuteScalarCommand("SELECT Value FROM Parameters WHERE Name= 'Schema'");
                if( val == System.DBNull.Value ) returnVal = 0.0f;
                else returnVal = float.Parse( Convert.ToString(val, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture );
            }
            catch {
                throw new AppException("Current database does not appear to be a Breezer compatible DB");
            }
                
            return returnVal;
        }

        private bool ParametersTableExists() {
            // Exactly one matching sqlite_master row means the Parameters table exists.
            int val = (int)Gateway.ExecuteScalarCommand( "SELECT COUNT(*) FROM sqlite_master WHERE type='table' and name ='Parameters';");
            return val == 1;
        }

        #endregion
        
        #region API METHODS
        /// <summary>
        /// Drops the app's tables on the given connection string rather than the service's own
        /// connection; IF EXISTS lets it run on a partly built or already wiped file.
        /// </summary>
        internal void WipeDatabaseFile(string connectionString) {
            Workspace.ShowStatusMessageUnsafe("Wiping database file structure");
            Gateway.ExecuteScalarCommandTo(connectionString,"DROP TABLE IF EXISTS Parameters");
            Gateway.ExecuteScalarCommandTo(connectionString,"DROP TABLE IF EXISTS FileSystemItems");
            Workspace.ShowStatusMessageUnsafe("Deleting backups");
            Gateway.ExecuteScalarCommandTo(connectionString,"DROP TABLE IF EXISTS Backups");
            Workspace.ShowStatusMessageUnsafe("Deleting folder references");
            Gateway.ExecuteScalarCommandTo(connectionString,"DROP TABLE IF EXISTS Folders");
            Gateway.ExecuteScalarCommandTo(connectionString,"DROP TABLE IF EXISTS _TableStructureMetadata");
            Workspace.ShowStatusMessageUnsafe("All done!");
        }

        #endregion
    }
}
