using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.ComponentModel.Design.Serialization;
using System.ServiceProcess;
using Ixnerix.Solvorix.Core.Metadata.Serialization;
using System.Data;
using System.Xml.Serialization;
using System.Data.SqlServerCe;
using Ixnerix.Solvorix.Core.Metadata;
using Ixnerix.Solvorix.Core.Cache;
namespace Ixnerix.Solvorix.Core
{
    /// <summary>
    /// The server instance which is a <see cref="Component"/> <see cref="Type"/>.
    /// </summary>
    public class SolvorixServer : Component, ISupportInitialize
    {
        /// <summary>
        /// Stays null until CheckDatabaseConnectivity runs, then holds true or false.
        /// </summary>
        private bool? isDatabaseOnLine;
        private string configurationFilePath;
        private string connectionString;
        private MetadataStore metadataStore;
        private ObjectPool entitiesCache;
        private DateTime startupTime;
        private string name;
        public bool EnableCachedObjectsRefresh
        {
            get
            {
                return this.Cache.EnableAutoRefresh;
            }

            set
            {
                this.Cache.EnableAutoRefresh = value;
            }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Measured with the local clock from construction time, so changes to the system clock
        /// shift the result.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TimeSpan Uptime
        {
            get { return DateTime.Now - startupTime; }
        }

        /// <summary>
        /// Created on first use, so FlushCache, Reset and EnableCachedObjectsRefresh never see
        /// null.
        /// </summary>
        internal ObjectPool Cache 
        {
            get 
            {
                if (entitiesCache == null)
                    entitiesCache = new ObjectPool("Entities cache");
                return entitiesCache;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MetadataStore MetadataStore
        {
            get { return metadataStore; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Configuration
        {
            // Reads the file again on every call. Without a path it returns the literal message
            // instead of throwing.
            get 
            {
                if (!string.IsNullOrEmpty( configurationFilePath))
                    return File.ReadAllText(configurationFilePath);
                else
                    return "Invalid file path.";
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ConfigurationFilePath
        {
            get {return configurationFilePath;}
        }

        /// <summary>
        /// Rosetta.GetConnection() takes its string from Gateway.MetadataStore, which follows this
        /// property once it is set.
        /// </summary>
        public string ConnectionString
        {
            get { return connectionString; }
            set 
            {
                // Assigning a different value flushes the Tracker and the cache through Reset;
                // assigning the same value does nothing.
                if (connectionString != value)
                {
                    connectionString = value;
                    this.Reset();
                }            
            }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool? IsDatabaseOnLine
        {
            get { return isDatabaseOnLine; }
            private set { isDatabaseOnLine = value; }
        }

        public bool RunsOnSQLCe
        {
            // The flag lives in static Rosetta state, so it is shared by every server instance.
            get { return Rosetta.RunsOnSQLCe; }

        }

        public event EventHandler ConfigurationLoaded;

        /// <summary>
        /// This overwrites the static engine flag, so the most recently constructed server decides
        /// the engine for all of them.
        /// </summary>
        public SolvorixServer(bool runsOnSQLCe = false)
            : base()
        {

            
            InitializeComponent();
            startupTime = DateTime.Now;
            Rosetta.RunsOnSQLCe = runsOnSQLCe;
        }
        /// <summary>
        /// The designer path always selects SQL Server rather than SQL Server Compact.
        /// </summary>
        public SolvorixServer(System.ComponentModel.IContainer container)
            : this(false)
        {
            container.Add(this);
        }

        /// <summary>
        /// Begin service initialization.
        /// </summary>
        public void BeginInit()
        {
            // Major version 6 and above skips starting the services; earlier major versions walk
            // the installed services.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                //We are running on Vista or later so we don't have to do anything
            }
            else 
            {
                // ServiceController.Start throws if the service cannot be started, for example
                // without enough rights, and it does not wait until the service is running.
                ServiceController[] services = ServiceController.GetServices();
                foreach (ServiceController s in services)
                {
                    switch (s.ServiceName)
                    {
                        case "MSSQL$SQLEXPRESS":
                            if (s.Status == ServiceControllerStatus.Stopped)
                            {
                                s.Start();
                            }
                            break;
                        case "MSDTC":
                            if (s.Status == ServiceControllerStatus.Stopped)
                            {
                                s.Start();
                            }
                            break;
                    }
                }
                this.EndInit();
            }
        }

        /// <summary>
        /// Ends service initialization.
        /// </summary>
        public void EndInit()
        {
        }

        /// <summary>
        /// Attempt to open a dummy connection to the database to test whether it is on line.
        /// </summary>
        /// <returns>True if the attempt succeed.</returns>
        public bool? CheckDatabaseConnectivity()
        {
            // Any exception gives false, including a missing Gateway.MetadataStore before
            // LoadConfiguration. After a call the result is never null.
            try
            {
                // The probe also increments GatewayMonitor.OpenedConnections.
                using (IDbConnection conn = Rosetta.GetConnection())
                {
                    conn.Open();
                }
                IsDatabaseOnLine = true;
            }
            catch (Exception)
            {
                IsDatabaseOnLine = false;
            }
            return isDatabaseOnLine;
        }

        /// <summary>
        /// Perform the initialization of all the runtime structure needed by the server to operate properly.
        /// </summary>
        /// <param name="file">File name containing the metadata which decribe the structure of the runtime objects.</param>
        public void LoadConfiguration(string file)
        {
            // The path and Gateway.ContextServer are assigned before deserializing, so they stay
            // set even when deserialization throws.
            configurationFilePath = file;
            // Register this server instance as the current context.
            Gateway.ContextServer = this;
            // The local gateway serves the calls unless the configuration turns remoting on.
            Gateway.DisableRemoting();

            // Deserialize the object graph containing Domains/Entities etc.        
            try
            {
                metadataStore = DomainSerializer.DeserializeFile(file, this);
            }
            catch (Exception e)
            {
                throw new SolvorixException("can not deserialize configuration file. Check the inner exception for more details.", e);
            }

            // Set the Gateway metadata store, begin the metadata store initialization.
            metadataStore.Container = this;
            // Gateway.MetadataStore is set after BeginInit, and ConfigurationLoaded is raised
            // last, so handlers see the new store. The handler is copied to a local so an
            // unsubscribe in between cannot null it.
            metadataStore.BeginInit();
            Gateway.MetadataStore = metadataStore;
            //Raise the ConfigurationLoaded
            EventHandler conf = ConfigurationLoaded;
            if (conf != null)
            {
                conf(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Flush all the entities from the cache so will be retrieved from the database when requested again.
        /// </summary>
        public void FlushCache()
        {
            this.Cache.Flush();
        }

        /// <summary>
        /// Disconnect the entities from each other and clean the caching.
        /// </summary>
        public void Reset()
        {
            // Tracker links are flushed before the cached entities.
            Tracker.Flush();
            this.Cache.Flush();
        }

        /// <summary>
        /// Retrieve the identity of a supplied entity.
        /// </summary>
        public static object GetUniqueIdentifier(object entity)
        {
            // An argument that is not an Entity throws InvalidCastException. An identity name with
            // no matching public property makes GetValue fail on null.
            if (entity == null)
                throw new ArgumentNullException("entity", "Can not retrieve the unique identifier of the supplied entity because it's null.");
            Shadow shadow = ((Entity)entity).Shadow;
            return entity.GetType().GetProperty(shadow.IdentityPropertyName).GetValue(entity, null);

        }

        /// <summary>
        /// Retrieve an concrete instance of a strong typed entity.
        /// </summary>
        public static T GetEntity<T>(object identity) where T : Entity
        {
            return Gateway.RequestEntity<T>(identity,true);
        }

        /// <summary>
        /// Clone an entity without retaining any reference to entities, lists and complex types.
        /// The new entity will have a new value of identity so will be stored as a new record during
        /// saving.
        /// </summary>
        public static T CloneToNew<T>(T entity) where T : Entity
        {
            // T needs a public parameterless constructor, or Activator throws. Mapped values are
            // copied as references, and mapped names with no property on T are skipped.
            T cloned = Activator.CreateInstance<T>();
            Type type =typeof(T);
            Shadow shadow = entity.Shadow;
            foreach (PropertyMap pm in shadow.PropertiesMap)
            {
                PropertyInfo pi = type.GetProperty(pm.PropertyName);
                if (pi == null)
                    continue;
                pi.SetValue(cloned, pi.GetValue(entity, null), null);
            }

            // The lookup result is used only to throw when the identity property is missing.
            PropertyDescriptor pd = entity.Shape.Find(shadow.IdentityPropertyName, true);
            if (pd == null)
                throw new SolvorixException(Messages.IdentityPropertyNotFoundError, shadow.IdentityPropertyName, shadow.EntityName);

            return cloned;
        }

        /// <summary>
        /// Set all the entities to be handled by the client side based on the value of the Serializable attribute.
        /// </summary>
        public void DisableRemoting()
        {
            Gateway.DisableRemoting();
        }

        /// <summary>
        /// Enable all the entities to rely on the server side to retrieve and record data using remoting.
        /// </summary>
        public void EnableRemoting() 
        {
            Gateway.EnableRemoting();
        }

        /// <summary>
        /// Force all entities to not expose nor record for tracking their state.
        /// </summary>
        public void DisableEntityTracking()
        {
            Gateway.DisableEntityTracking();
        }

        /// <summary>
        /// Allow to handle changes in entities and save back on the database when requested.
        /// </summary>
        public void EnableEntityTracking()
        {
            Gateway.EnableEntityTracking();
        }

        public void Shutdown()
        {

        }
        private void MonitorThread()
        {

        }

        #region Component Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code        
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion

        #endregion //Component Designer generated code
    }
}
