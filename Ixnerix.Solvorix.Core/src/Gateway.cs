using System;
using System.ComponentModel;
using System.Linq;
using System.Data;
using System.Windows.Media;
using System.Data.SqlClient;
using System.Reflection;
using System.IO;
using System.Xml.Serialization;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Data.SqlServerCe;
using System.Transactions;
using Ixnerix.Solvorix.Core.Metadata;
using Ixnerix.Solvorix.Core.Sql;
using Ixnerix.Solvorix.Core.Cache;
using System.Globalization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using System.Collections;
using System.Collections.Specialized;
using System.Security.Permissions;
using System.Windows;
using System.Threading;

namespace Ixnerix.Solvorix.Core
{
    /// <summary>
    /// Provides all basic functionality to the solvoRix framework.
    /// </summary>
    public sealed class Gateway : MarshalByRefObject
    {
        #region Private variables
        /// <summary>
        /// Used to convert Color objects to and from System.String.
        /// </summary>
        private System.Drawing.ColorConverter colorConverter = new System.Drawing.ColorConverter();

        /// <summary>
        /// Used with GetPrimaryKeyColumnName method to check if there is a primary key defined on a 
        /// given table.
        /// </summary>
        private const string primaryKeyRetrievalQuery = "SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE AS a WHERE EXISTS (SELECT CONSTRAINT_CATALOG, CONSTRAINT_SCHEMA, CONSTRAINT_NAME, TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME,         CONSTRAINT_TYPE, IS_DEFERRABLE, INITIALLY_DEFERRED FROM   INFORMATION_SCHEMA.TABLE_CONSTRAINTS AS b WHERE  (CONSTRAINT_TYPE = 'PRIMARY KEY') AND (a.CONSTRAINT_NAME = CONSTRAINT_NAME)) AND (TABLE_NAME = @TableName)";

        /// <summary>
        /// Caches primary keys that have already been retrieved in order to 
        /// avoid wasting round trips.
        /// </summary>
        private static Dictionary<string, string> primaryKeysCache = new Dictionary<string, string>();

        /// <summary>
        /// Entities currently being saved, used to avoid re-entrant saves of the same entity.
        /// </summary>
        private static Dictionary<Entity, bool> busyEntities = new Dictionary<Entity, bool>();

        /// <summary>
        /// The metadata store in use by the running application.
        /// </summary>
        private static MetadataStore metadataStore;

        /// <summary>
        /// Provides access to the metadata store in use by the running program.
        /// </summary>
        /// <exception cref="SolvorixException">Throws an solvoRix exception in case the metadata store in use is null.</exception>
        internal static MetadataStore MetadataStore
        {
            get
            {
                // This throws until a metadata store has been assigned.
                if (metadataStore == null)
                    throw new SolvorixException();
                return metadataStore;
            }
            set { metadataStore = value; }
        }

        /// <summary>
        /// The server context in use by the running program.
        /// </summary>
        private static SolvorixServer contextServer;

        internal static SolvorixServer ContextServer
        {
            get
            {
                // This throws until a server context has been assigned.
                if (contextServer == null)
                    throw new SolvorixException();
                return contextServer;
            }
            set { contextServer = value; }
        }

        /// <summary>
        /// This is set only by EnableRemoting or DisableRemoting: SolvorixServer.LoadConfiguration
        /// disables remoting, and the configuration's gateway element may enable it. Until one of
        /// them has run, Instance throws.
        /// </summary>
        private static Gateway instance;

        /// <summary>
        /// The instance of Gateway in use.
        /// </summary>
        internal static Gateway Instance
        {
            // Under remoting, instance calls run on the server, which uses its own static state,
            // such as MetadataStore and ContextServer. Static members still use this process's
            // state.
            get
            {
                if (instance == null)
                    throw new SolvorixException("Gateway instance is null.");
                return instance;
            }
            private set { instance = value; }
        }

        /// <summary>
        /// Determines whether the framework should raise entity tracking infrastructure.
        /// </summary>
        private static bool isEntityTrackingEnabled = false;

        /// <summary>
        /// Returns whether entity tracking is enabled.
        /// </summary>
        public static bool IsEntityTrackingEnabled
        {
            get { return isEntityTrackingEnabled; }
        }

        /// <summary>
        /// The cache of entity shadows.
        /// </summary>
        private static Dictionary<string, Shadow> shadowCache = new Dictionary<string, Shadow>();

        /// <summary>
        /// Returns the cache of entity shadows.
        /// </summary>
        public static Dictionary<string, Shadow> ShadowCache
        {
            get { return shadowCache; }
        }

        private static bool remoted = false;

        /// <summary>
        /// Determines if access to the framework should be off machine, through
        /// a remoting channel.
        /// </summary>
        public static bool Remoted
        {
            set
            {
                // Setting Remoted replaces Instance each time, even when the value does not
                // change.
                if (value)
                    EnableRemoting();
                else
                    DisableRemoting();
            }
            get { return remoted; }
        }

        /// <summary>
        /// Determines whether framework will manage transactions or not.
        /// </summary>
        private static bool enableTransactions = false;

        /// <summary>
        /// Determines whether framework will manage transactions or not.
        /// </summary>
        public static bool EnableTransactions
        {
            get { return enableTransactions; }
            set { enableTransactions = value; }
        }
        #endregion

        /// <summary>
        /// Instances are created only through DisableRemoting, or as remote proxies through
        /// EnableRemoting.
        /// </summary>
        internal Gateway()
        {
        }

        ~Gateway()
        {
        }

        public void Initialize()
        {
        }

        #region Fetch methods
        public static void RequestDirectPropertySet(Entity entity, string propertyName, object value)
        {
            if (entity == null)
                throw new SolvorixException("Supplied entity is null. Can't get the requested direct property.");

            lock(entity)
            {
                Instance.ExecuteDirectPropertySet(entity, propertyName, value);

            }
            
        }


        public static object RequestDirectPropertyGet(Entity entity, string propertyName)
        {
            if (entity == null)
                throw new SolvorixException("Entity is null. Can't get any direcrt property from it.");
        
            lock (entity)
                return Instance.ExecuteDirectPropertyGet(entity, propertyName);
            
        }


        /// <summary>
        /// Unlike the other direct property requests, this one does not lock the entity.
        /// </summary>
        public static Byte[] RequestBinaryDirectPropertyGet(Entity entity, string propertyName)
        {
           
                if (entity == null)
                    throw new SolvorixException(Messages.ToBeSupplied);

                return Instance.ExecuteBinaryDirectPropertyGet(entity, propertyName);
            
        }



        public void ExecuteDirectPropertySet(Entity entity, string propertyName, object value)
        {
            Type entityType = entity.GetType();
            Shadow entityShadow = MetadataStore.Shadows[entityType.Name];


            try
            {
                // Create the command.
                SaveCommand command = new SaveCommand(entityShadow.DatabaseObjectName);
                command.ForUpdate = true;
                command.WithRowLock = true;
                // A null value writes nothing and returns without error.
                if(value == null)
                    return;

                object toValue;
                if (value is Image)
                    toValue = ImageToByteArray((Image)value, ImageFormat.Jpeg);
                else if (value != DBNull.Value)
                    toValue = value; 
                else if (value.GetType().IsValueType)
                    toValue = 0;
                else
                    toValue = value;
                // The property is mapped to its column through the shadow, so propertyName must be
                // a mapped property name.
                command.Values.Add(entityShadow.GetColumnNameFromPropertyName(propertyName), toValue);
                // The update is restricted to the entity's row through the primary key parameter.
                command.WhereExpression.AddCondition(new ClassicPredicate(entityShadow.IdentityColumnName, SqlConstants.PrimaryKeyParameterDefaultName));
                command.WhereExpressionParameters.Add(SqlConstants.PrimaryKeyParameterDefaultName, SolvorixServer.GetUniqueIdentifier(entity));

                // Build the connection bits.
                IDbConnection sqlConnection = Rosetta.GetConnection(ContextServer.ConnectionString);
                IDbTransaction sqlTransaction = null;
                if (EnableTransactions)
                {
                    sqlConnection.Open();
                    sqlTransaction = sqlConnection.BeginTransaction();
                }

                try
                {
                    // The read-back reader is closed before the commit, which an open reader blocks.
                    using (ExecuteSaveCore(command, sqlConnection, sqlTransaction)) { }
                    if (sqlTransaction != null)
                        sqlTransaction.Commit();
                }
                catch
                {
                    throw;
                }
                finally
                {
                    sqlConnection.Close();
                }
            }
            catch (Exception exception)
            {
                // Every failure is wrapped with the property name.
                throw new SolvorixException(String.Format(CultureInfo.CurrentCulture, Messages.CanNotSaveDirectProperty, propertyName, entityType.Name), exception);
            }
        }


        public object ExecuteDirectPropertyGet(Entity entity, string propertyName)
        {
            // Convert the entity object to an entity.
            Type entityType = entity.GetType();
            Shadow entityShadow = MetadataStore.Shadows[entityType.Name];

            SelectQuery query = new SelectQuery(entityShadow.DatabaseObjectName);
            object objectToReturn = null;
            query.WhereExpression.AddCondition(new ClassicPredicate(entityShadow.IdentityColumnName, "@0"));

            using (IDbConnection connection = Rosetta.GetConnection(ContextServer.ConnectionString))
            {
                using (IDataReader rs = ExecuteQuery(query, connection, SolvorixServer.GetUniqueIdentifier(entity)))
                {
                    try
                    {
                        if (rs.Read())
                        {
                            objectToReturn = rs[entityShadow.GetColumnNameFromPropertyName(propertyName)];
                            // Binary columns are returned as an Image. Use
                            // ExecuteBinaryDirectPropertyGet for the raw bytes. A missing row
                            // gives null.
                            if (objectToReturn != null && objectToReturn.GetType() == typeof(byte[]))
                                objectToReturn = ByteArrayToImage((byte[])objectToReturn);
                        }
                        else
                        {
                            // objectToReturn will be null.
                        }
                    }
                    catch (Exception exception)
                    {
                        throw new SolvorixException(String.Format(CultureInfo.CurrentCulture, Messages.CanNotGetDirectProperty, propertyName, entityType.Name), exception);
                    }
                }
            }


            return objectToReturn;
        }

        public byte[] ExecuteBinaryDirectPropertyGet(Entity entity, string propertyName)
        {
            // Convert the entity object to an entity.
            Type entityType = entity.GetType();
            Shadow entityShadow = MetadataStore.Shadows[entityType.Name];

            SelectQuery query = new SelectQuery(entityShadow.DatabaseObjectName);
            object objectToReturn = null;
            query.WhereExpression.AddCondition(new ClassicPredicate(entityShadow.IdentityColumnName, "@0"));

            using (IDbConnection connection = Rosetta.GetConnection(ContextServer.ConnectionString))
            {
                using (IDataReader rs = ExecuteQuery(query, connection, SolvorixServer.GetUniqueIdentifier(entity)))
                {
                    try
                    {
                        if (rs.Read())
                        {
                            objectToReturn = rs[entityShadow.GetColumnNameFromPropertyName(propertyName)];
                        }
                        else
                        {
                            // objectToReturn will be null.
                        }
                    }
                    catch (Exception exception)
                    {
                        throw new SolvorixException(String.Format(CultureInfo.CurrentCulture, Messages.CanNotGetDirectProperty, propertyName, entityType.Name), exception);
                    }
                }
            }


            // A missing row gives null. Any non-binary column makes this cast fail.
            return (byte[])objectToReturn;
        }


        /// <summary>
        /// Retrieves (when possible) the name of the single primary key column. Composite primary keys are not supported.
        /// </summary>
        /// <param name="tableName">The name of the table.</param>
        /// <returns>The name of the primary key column.</returns>
        private static string GetPrimaryKeyColumnName(string tableName)
        {
            if (string.IsNullOrEmpty(tableName))
                throw new SolvorixException(Messages.TableNameIsEmpty);

            // We need to account for the square brackets at the start and at the
            // end of the table name string.
            if (tableName.StartsWith("[", StringComparison.CurrentCulture))
                tableName = tableName.Substring(1);
            if (tableName.EndsWith("]", StringComparison.CurrentCulture))
                tableName =  tableName.Substring(0, tableName.Length - 1);


            // Key names are cached per bare table name for the life of the process, so a schema
            // change is seen only after a restart. "[Orders]" and "Orders" share one entry.
            if (primaryKeysCache.ContainsKey(tableName))
                return primaryKeysCache[tableName];
            else
            {
                string returnValue = string.Empty;
                IDbCommand command = Rosetta.GetCommand();
                // On SQL Server Compact the query reads KEY_COLUMN_USAGE in place of
                // CONSTRAINT_COLUMN_USAGE.
                command.CommandText = Rosetta.RunsOnSQLCe ? primaryKeyRetrievalQuery.Replace(@"CONSTRAINT_COLUMN_USAGE", @"KEY_COLUMN_USAGE") : primaryKeyRetrievalQuery;

                if (Rosetta.RunsOnSQLCe)
                    command.Parameters.Add(new SqlCeParameter("@TableName", tableName));
                else
                    command.Parameters.Add(new SqlParameter("@TableName", tableName));

                IDbConnection conn = Rosetta.GetConnection();

                try
                {
                    command.Connection = conn;
                    conn.Open();
                    // ExecuteScalar returns only the first column name found.
                    returnValue = command.ExecuteScalar() as string;
                }
                finally
                {
                    if (conn != null)
                        conn.Dispose();
                }

                // A failed lookup throws and caches nothing, so the next call queries again.
                if (string.IsNullOrEmpty(returnValue))
                    throw new SolvorixException(Messages.CanNotRetrieveThePrimaryKeyColumnName);

                primaryKeysCache.Add(tableName, returnValue);
                return returnValue;
            }
        }


        private IDataReader ExecuteQuery(SelectQuery select, IDbConnection connection, params object[] parameters)
        {
            if (select == null || connection == null)
                throw new SolvorixException(Messages.InvalidParameterPassedToTheExecuteQueryMethod);

            // The returned reader keeps the connection busy, so the caller must dispose both.
            IDbCommand command = Rosetta.GetCommand(select.ToString(), connection);
            PopulateCommand(ref command, parameters);

            if (connection.State != ConnectionState.Open)
                connection.Open();

            return command.ExecuteReader();
        }


        #endregion

        #region Persist methods

        /// <summary>
        /// Creates the command required to insert/update the solvoRix entity supplied to the method.
        /// </summary>
        /// <param name="entity">The solvoRix entity object used as input.</param>
        /// <param name="options">The save options to apply.</param>
        /// <returns>A populated command object.</returns>
        private SaveCommand BuildInsertCommand(Entity entity, Entity.SaveOptions options)
        {
            // Persisted or shallow-copied entities get the UPDATE template, all others the INSERT
            // template.
            SaveCommand command = (entity.Persisted || entity.IsShallowCopy) ? MetadataStore.Queries[entity.GetType().Name].UpdateCommand : MetadataStore.Queries[entity.GetType().Name].InsertCommand;

            command = Cloner.Clone<SaveCommand>(command);
            command.PrimaryKeyIsUniqueIdentifier = Entity.IsOptionSet(Entity.SaveOptions.PrimaryKeyIsGuid, options);

            command.ClearWhereParameters();

            Shadow shadow = MetadataStore.GetShadowFor(entity);
            PropertyMapCollection mapping = shadow.PropertiesMap;
            PropertyInfo propToRetrieve;

            object propValue = null;

            for (int i = 0; i < mapping.Count; i++)
            {
                // The timestamp column always receives the current time; the property value is not
                // read for it.
                if (entity.Shadow.HasTimestamp && mapping[i].ColumnName == "Timestamp")
                {
                    command.Values.Add(mapping[i].ColumnName, DateTime.Now);
                }
                else
                {
                    propToRetrieve = entity.GetType().GetProperty(mapping[i].PropertyName, BindingFlags.Public | BindingFlags.Instance);

                    if (propToRetrieve == null)
                        throw new SolvorixException(Messages.ToBeSupplied);

                    propValue = null;
                    if (!mapping[i].Direct)
                        propValue = propToRetrieve.GetValue(entity, null);


                    // Images without a value are left as they are in the database.
                    if ((propToRetrieve.PropertyType.IsSubclassOf(typeof(System.Drawing.Image)) || propToRetrieve.PropertyType == typeof(System.Drawing.Image)) && propValue == null)
                        continue;

                    // A null on a non-nullable mapping leaves the column out. An insert then
                    // relies on the column default and an update keeps the stored value.
                    if (!mapping[i].Nullable && propValue == null)
                        continue;



                    // Only nullable mappings reach here with null, and they write DBNull.
                    if (propValue == null)
                        propValue = DBNull.Value;

                    if (propToRetrieve != null)
                        command.Values.Add(mapping[i].ColumnName, propValue);

                    // If a previous check didn't "continue" and the current property is the timestamp, then update it.
                    if (shadow.HasTimestamp && propToRetrieve.Name == shadow.TimestampFieldName)
                        propToRetrieve.SetValue(entity, DateTime.Now, null);
                }
            }

            // On a GUID-keyed insert, the identity column is given the GUID parameter name, and
            // SetUniqueIdentifier below binds it.
            if (shadow.KeyIsGuid && !command.ForUpdate)
                command.Values.Add(shadow.IdentityColumnName, SqlConstants.SolvorixGuidParameterDefaultName);

            if (command.ForUpdate)
            {
                // The key condition is added only when the template has no where clause of its
                // own. The key value is bound in every update.
                if (command.WhereExpression.Conditions.Count == 0)
                    command.WhereExpression.Conditions.Add(new ClassicPredicate(shadow.IdentityColumnName, SqlConstants.PrimaryKeyParameterDefaultName));
                command.WhereExpressionParameters.Add(SqlConstants.PrimaryKeyParameterDefaultName, SolvorixServer.GetUniqueIdentifier(entity));
            }


            if (!Entity.IsOptionSet(Entity.SaveOptions.PrimaryKeyIsGuid, options))
                return command;
            else
            {
                // With PersistVirtualRelation the row takes the key of its virtual key parent, so
                // the child and parent share one GUID.
                if (Entity.IsOptionSet(Entity.SaveOptions.PersistVirtualRelation, options))
                {
                    command.SetUniqueIdentifier((Guid)(SolvorixServer.GetUniqueIdentifier(entity.VirtualKeyParentObject)));
                }
                else
                {
                    command.SetUniqueIdentifier((Guid)SolvorixServer.GetUniqueIdentifier(entity));
                }
                return command;
            }
        }

        private static void LoadChildIdentitiesIntoSaveCommand(Entity parent, Shadow shadow, SaveCommand command)
        {
            PropertyInfo propertyInfo;

            for (int i = 0; i < shadow.Relations.Count; i++)
            {
                // Only persistent one-to-one relations are handled here. List and bridged
                // relations are saved after the row.
                if (shadow.Relations[i].RelationType != RelationType.OneToOne || 
                    (!shadow.Relations[i].Persistent && shadow.Relations[i].RelationType == RelationType.OneToOne))
                {
                    continue;
                }

                ParentChildRelation relation = shadow.Relations[i] as ParentChildRelation;
            
                if (relation == null)
                    continue;
                // An empty Type[] selects the plain property of that name and not an indexer.
                propertyInfo = parent.GetType().GetProperty(relation.PropertyName, new Type[] { });
                if (propertyInfo != null)
                {
                    Entity child = propertyInfo.GetValue(parent, null) as Entity; // this will bring back the child.
                    String childColumnName = relation.ColumnName;

                    // A virtual child stores its own link. It is saved with PersistVirtualRelation
                    // so that it takes this parent's key, and nothing is added to this command.
                    if (relation.Virtual)
                    {
                        // Without a child there is no link to store.
                        if (child == null)
                            continue;

                        // The child gets this parent as its virtual key parent.
                        child.VirtualKeyParentObject = parent;

                        // Saving of external relations is suppressed from their side and left to
                        // the entity where the external child relation has been linked first into the relation set.
                        // Hence the "PersistVirtualRelation" save option.
                        child.Save(Entity.SaveOptions.PersistVirtualRelation);
                        
                    }
                    else
                    {
                        // Each foreign key column may be written only once. A mapped property on
                        // the same column makes the save throw.
                        if (command.Values.ContainsKey(childColumnName))
                            throw new SolvorixException();
                        // A null child writes DBNull, which clears the link in the database.
                        if (child != null)
                            command.Values.Add(childColumnName, SolvorixServer.GetUniqueIdentifier(child));
                        else
                            command.Values.Add(childColumnName, DBNull.Value);

                    }
                }
                else
                {
                    throw new SolvorixException(Messages.ToBeSupplied);
                }
            }
        }

        /// <summary>
        /// Converts an image to an array of bytes.
        /// </summary>
        /// <param name="image">The image to convert.</param>
        /// <param name="imageFormat">The target image format.</param>
        /// <returns>An array of bytes.</returns>
        private static Byte[] ImageToByteArray(Image image, ImageFormat imageFormat)
        {
            Byte[] returnValue;

            try
            {
                // The image is copied to a Bitmap before encoding. Callers always pass JPEG.
                Bitmap bitmapImage = new Bitmap(image);
                using (MemoryStream ms = new MemoryStream())
                {
                    bitmapImage.Save(ms, imageFormat);
                    returnValue = ms.ToArray();
                }
            }
            catch (Exception)
            {
                throw;
            }

            return returnValue;

        }

        /// <summary>
        /// Converts an array of bytes to an image.
        /// </summary>
        /// <param name="rawData">The array of bytes to convert.</param>
        /// <returns>An image.</returns>
        private static Image ByteArrayToImage(byte[] rawData)
        {
            Image imageToReturn;
            // Image.FromStream needs its stream for the whole life of the image. The clone is
            // returned so the image stays usable after the stream is disposed.
            using (MemoryStream ms = new MemoryStream(rawData, 0, rawData.Length))
            {
                ms.Write(rawData, 0, rawData.Length);
                Image image1 = Image.FromStream(ms, true, true);
                imageToReturn = (Image)image1.Clone();
            }
            return imageToReturn;
        }

        #endregion

        #region Utility methods

        private static object[] ToArray(IList list)
        {
            if (list.Count == 0)
                return new object[0];
            object[] objectToReturn = new object[list.Count];

            for (int i = 0; i < list.Count; i++)
                objectToReturn[i] = list[i];

            return objectToReturn;
        }

        private static String Serialize<T>(object instance)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                XmlSerializer xs = new XmlSerializer(typeof(T));
                xs.Serialize(new StringWriter(sb), instance);
                return sb.ToString();
            }
            catch (Exception exception)
            {
                throw new SolvorixException(Messages.AnExceptionWasThrownWhileSerializing, exception);
            }
        }

        private static T Deserialize<T>(string xml)
        {
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(T));
                return (T)xs.Deserialize(new StringReader(xml));
            }
            catch (Exception exception)
            { 
                throw new SolvorixException(Messages.ToBeSupplied, exception);
            }
        }
        #endregion

        #region Cache methods
        /// <summary>
        /// Returns a cache key (as a string) when supplied with an entity type (T) and the identity of the instance we want to cache.
        /// </summary>
        /// <typeparam name="T">The CLR type of the entity object the cache key IDis required for.</typeparam>
        /// <param name="identity">The unique identifier of the instance of T we need to retrieve from cache.</param>
        /// <returns>A string with the unique cache ID of the requested entity.</returns>
        internal static string GetCacheKey<T>(object identity) where T : Entity
        {
            // The key has the form "T<type full name>.I<identity>". For example, type Shop.Order
            // with identity 42 gives "TShop.Order.I42".
            return String.Format(CultureInfo.InvariantCulture, "T{0}.I{1}", typeof(T), identity);
        }


        /// <summary>
        /// This overload uses the runtime type, so its keys match GetCacheKey&lt;T&gt; only when T
        /// is exactly that type.
        /// </summary>
        internal static string GetCacheKey(Entity entity, object identity)
        {
            return String.Format(CultureInfo.InvariantCulture, "T{0}.I{1}", entity.GetType(), identity);
        }
        #endregion

        #region Abstracts from service providers
        /// <summary>
        /// Returns the shadow for the supplied entity type.
        /// </summary>
        /// <param name="entityTypeName">The name of the entity the shadow is required for.</param>
        /// <returns>The shadow of the entity.</returns>
        public Shadow ExecuteShadowRequest(string entityTypeName)
        {
            return metadataStore.Shadows[entityTypeName];
        }

        /// <summary>
        /// Obtains an entity query bag using the CLR type name of the entity in input as input.
        /// </summary>
        /// <param name="entityTypeName">The CLR type name of the entity.</param>
        /// <returns>The query bag of the entity.</returns>
        [Obsolete]
        public QueryBag ExecuteQueryBagRequest(string entityTypeName)
        {
            return metadataStore.Queries[entityTypeName];
        }

        /// <summary>
        /// Returns an entity with the supplied identity.
        /// </summary>
        /// <typeparam name="T">The type of the entity to execute the request upon.</typeparam>
        /// <param name="identity">The identity of the entity object that needs to be retrieved.</param>
        /// <returns>An solvoRix entity.</returns>
        public T ExecuteEntityRequest<T>(object identity) where T : Entity
        {
            try
            {
                using (IDbConnection conn = Rosetta.GetConnection())
                {
                    IDbCommand command = Rosetta.GetCommand(MetadataStore.Queries[typeof(T).Name].SelectQueries[0].ToString(), conn);
                    // A null identity is bound as DBNull, which matches no row, so null is
                    // returned.
                    if (Rosetta.RunsOnSQLCe)
                        ((SqlCeCommand)command).Parameters.AddWithValue("@0", identity == null ? DBNull.Value : identity);
                    else
                        ((SqlCommand)command).Parameters.AddWithValue("@0", identity == null ? DBNull.Value : identity);
                    conn.Open();
                    IDataReader records = command.ExecuteReader();
                    // Only the first row is used; the entity may come from the cache.
                    if (records.Read())
                        return CreateFromDataReader<T>(records);
                    return null;
                }
            }
            catch (Exception exception)
            {
                throw new SolvorixException(Messages.CanNotRetrieveRequestedEntity, exception);
            }
        }

        /// <summary>
        /// Deletes (physically) an entity that matches the identity supplied.
        /// </summary>
        /// <typeparam name="T">The type of the solvoRix entity whose kind to delete from the database.</typeparam>
        /// <param name="identity">The identity of the instance of type T to delete from the database.</param>
        public void ExecuteEntityDelete<T>(object identity) where T : Entity
        {
            try
            {
                using (IDbConnection connection = Rosetta.GetConnection())
                {
                    IDbCommand command = Rosetta.GetCommand(MetadataStore.Queries[typeof(T).Name].DeleteCommand.ToString(), connection);
                    IDbTransaction transaction = null;
                    if (Rosetta.RunsOnSQLCe)
                        ((SqlCeCommand)command).Parameters.AddWithValue("@0", identity);
                    else
                        ((SqlCommand)command).Parameters.AddWithValue("@0", identity);

                    connection.Open();

                    if (EnableTransactions)
                        transaction = Rosetta.GetTransaction(connection);

                    command.Transaction = transaction;
                    int result = command.ExecuteNonQuery();
                    // More than one deleted row is reported as an error. The cache entry is
                    // removed only when the delete succeeds.
                    if (result > 1)
                        throw new SolvorixException(@"Too many entities deleted. Entities deleted: {0}", result);
                    // When deleting an entity, remove it from cache
                    ContextServer.Cache.Remove(Gateway.GetCacheKey<T>(identity));

                    if (transaction != null)
                        transaction.Commit();

                    connection.Close();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Executes a request that returns a data table.
        /// </summary>
        /// <param name="query">The query that returns the data table.</param>
        /// <param name="parameters">The parameters of the query.</param>
        /// <returns>A System.Data.DataTable object.</returns>
        public DataTable ExecuteRequestDataTable(SelectQuery query, object[] parameters)
        {
            return Gateway.Instance.ExecuteRequestDataTable(query.ToString(), parameters);
        }

        /// <summary>
        /// Executes a request that returns a data table.
        /// </summary>
        /// <param name="query">The query that returns the data table.</param>
        /// <param name="parameters">The parameters of the query.</param>
        /// <returns>A System.Data.DataTable object.</returns>
        public DataTable ExecuteRequestDataTable(string query, object[] parameters)
        {
            DataTable returnTable = new DataTable();
            using(IDbConnection cn = Rosetta.GetConnection())
            {
                cn.Open();


                IDbCommand cmd = Rosetta.GetCommand(query, cn);
                PopulateCommand(ref cmd, parameters);
                Rosetta.FillDataTable(cmd, ref returnTable);
            }

            

            return returnTable;
        }

        /// <summary>
        /// Retrieves the first entity found using the supplied command text against the database the framework
        /// is connected to.
        /// </summary>
        /// <typeparam name="T">The type of entity to look for.</typeparam>
        /// <param name="query">The parametric query or stored procedure to use to retrieve the entity.</param>
        /// <returns>An entity of type T.</returns>
        public T ExecuteEntityRequestWithQuery<T>(SelectQuery query) where T : Entity
        {

            if (query == null)
                throw new SolvorixException("Supplied query is null.");

            return this.ExecuteEntityRequestWithQuery<T>(query.ToString(), null);
        }

        /// <summary>
        /// Retrieves the first entity found using the supplied command text against the database the framework
        /// is connected to.
        /// </summary>
        /// <typeparam name="T">The type of entity to look for.</typeparam>
        /// <param name="query">The parametric query or stored procedure to use to retrieve the entity.</param>
        /// <param name="parameters">The parameters to pass to the command in object form.</param>
        /// <returns>An entity of type T.</returns>
        public T ExecuteEntityRequestWithQuery<T>(string query, params object[] parameters) where T : Entity
        {
            try
            {
                IDbConnection conn = Rosetta.GetSharedConnection();
                IDbCommand command = Rosetta.GetCommand(query, conn);
                PopulateCommand(ref command, parameters);
                using (IDataReader records = command.ExecuteReader())
                {
                    if (records.Read())
                        return CreateFromDataReader<T>(records);
                }
                return null;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Creates a collection with the entities returned by the supplied query.
        /// </summary>
        /// <typeparam name="T">The type of entities in the collection.</typeparam>
        /// <param name="query">The query to fill the list with.</param>
        /// <param name="listPopulationDoneCallback">Called once the list has been filled; can be null.</param>
        /// <param name="parameters">The parameters to populate the query with.</param>
        /// <returns>The filled collection.</returns>
        public ObservableCollection<T> ExecuteRequestList<T>(string query, 
            AsyncListPopulationDoneCallback<T> listPopulationDoneCallback, object[] parameters) 
            where T : Entity
        {
            SolvorixObservableCollection<T> list = new SolvorixObservableCollection<T>();
            list.RaiseListChangedEvents = true;
            using (IDbConnection conn = Rosetta.GetConnection(MetadataStore.ConnectionString))
            {
                IDbCommand command = Rosetta.GetCommand(query, conn);
                PopulateCommand(ref command, parameters);
                conn.Open();
                IDataReader records = command.ExecuteReader();
                int i = 0;
                try
                {
                    while (records.Read())
                    {
                        T entity = CreateFromDataReader<T>(records);
                        entity.IsChanged = false;
                        // Inserting at the running index keeps reader order. IsChanged is cleared
                        // so the loaded items start unmodified.
                        list.Insert(i, entity);
                        i++;
                    }
                    if (listPopulationDoneCallback != null)
                    {
                        // The callback runs after every row has been read and before the reader
                        // closes.
                        listPopulationDoneCallback(list);
                    }
                }
                finally
                {
                    records.Close();
                }
            }
            return list;
        }


        /// <summary>
        /// Creates a collection with the elements read from the database.
        /// </summary>
        /// <typeparam name="T">The type of entities to add to the collection.</typeparam>
        /// <param name="selectQuery">The parametric query or stored procedure to use.</param>
        /// <param name="parameters">The parameters to pass to the command in object form.</param>
        public ObservableCollection<T> ExecuteRequestList<T>( SelectQuery selectQuery, object[] parameters) 
            where T : Entity
        {
            SolvorixObservableCollection<T> list = new SolvorixObservableCollection<T>();
            list.RaiseListChangedEvents = true;
            ExecuteListFill<T>(list, selectQuery, parameters);
            return list;
       }

        /// <summary>
        /// Fills the supplied collection (list) with the elements read from the database. New items are simply added to the collection.
        /// </summary>
        /// <typeparam name="T">The type of entities to add to the collection.</typeparam>
        /// <param name="list">The collection object the entities will be added to.</param>
        /// <param name="selectQuery">The parametric query or stored procedure to use.</param>
        /// <param name="parameters">The parameters to pass to the command in object form.</param>
        public void ExecuteListFill<T>(IList<T> list, SelectQuery selectQuery, params object[] parameters) where T : Entity
        {

            try
            {
                using (IDbConnection connection = Rosetta.GetConnection())
                {
                    IDbCommand command = Rosetta.GetCommand(selectQuery.ToString(), connection);

                    PopulateCommand(ref command, parameters);
                    connection.Open();
                    try
                    {
                        IDataReader result = command.ExecuteReader();
                        int i = 0;
                        while (result.Read())
                        {
                            try
                            {
                                T newEntity = CreateFromDataReader<T>(result);
                                // Rows are inserted from index 0, ahead of any existing items and
                                // in reader order. For example, [A, B] filled with X, Y becomes
                                // [X, Y, A, B].
                                list.Insert(i, newEntity);
                                i++;
                            }
                            catch (Exception)
                            {
                                throw;
                            }
                        }
                    }
                    catch
                    {
                        throw;
                    }
                }
            }
            catch (Exception exception)
            {
                throw new SolvorixException(Messages.AnExceptionOccurredWhileFillingTheListCheckTheInnerExceptionPropertyForMoreInformation, exception);
            }
        }


        public void ExecuteEntityPopulate(Entity entity, IDataRecord reader, bool alsoRelations = true)
        {
            if (entity == null || reader == null)
                throw new SolvorixException(@"Entity or reader null. Can't populate the entity.");

            // Change notifications stay off while properties are assigned, so loading does not
            // look like user edits.
            entity.IsChangeNotificationSuspended = true;
            Type entityType = entity.GetType();
            Shadow entityShadow = MetadataStore.Shadows[entityType.Name];

            foreach (PropertyMap pair in entityShadow.PropertiesMap)
            {
                // Direct properties are not read here. They are fetched on demand through
                // ExecuteDirectPropertyGet.
                if (pair.Direct)
                    continue;

                object propertyValue;
                // A column missing from the result set is treated as DBNull. A query that returns
                // a subset of columns therefore sets the other properties to null.
                try
                {
                    propertyValue = reader[pair.ColumnName];
                }
                catch
                {
                    propertyValue = DBNull.Value;
                }
                PropertyDescriptor property = entity.Shape.Find(pair.PropertyName, true);

                if (property == null)
                {
                    continue;
                }

                if (entityShadow.SupportsClrSerialization)
                { 
                    RunClrDeserialization(pair, propertyValue, entity, property);
                }
                else
                {
                    object valueToAssign = (propertyValue == DBNull.Value) ? null : propertyValue;
                    property.SetValue(entity, valueToAssign);
                }                
            }


            // The identity is assigned after the other properties. A null or DBNull identity
            // column makes population fail.
            PropertyDescriptor primaryKey = entity.Shape.Find(entityShadow.IdentityPropertyName, true);
            if (primaryKey == null)
                throw new SolvorixException(Messages.IdentityPropertyNotFoundError, entityShadow.IdentityPropertyName, entityShadow.EntityName);
            primaryKey.SetValue(entity, reader[entityShadow.IdentityColumnName]);
            if (reader[entityShadow.IdentityColumnName] == null || reader[entityShadow.IdentityColumnName] == DBNull.Value)
                throw new SolvorixException();
            // Relations are loaded only when the caller asks for them, the shadow does not delay
            // them, and lazy list creation is not blocked. RelationsLoaded records which of these
            // happened.
            if (alsoRelations && !entityShadow.DelayRelationsLoad && !entity.BlockLazyRelationListCreation)
            {
                foreach (RelationBase relation in entityShadow.Relations)
                    ProcessRelations(entityShadow, entity, relation, reader);
                
                entity.RelationsLoaded = true;
            }
            else
            {
                entity.RelationsLoaded = false;
            }

            // A populated entity counts as stored, so its next save builds an UPDATE.
            entity.Persisted = true;
            entity.IsChangeNotificationSuspended = false;
        }

        private void RunClrDeserialization(PropertyMap pair, object propertyValue, Entity entity, PropertyDescriptor property)
        {
            // ClrObject columns hold XML. It is turned back into an object by the generic
            // Deserialize, closed over the type named in DataType.
            if (pair.ClrObject)
            {
                if (propertyValue != DBNull.Value)
                {
                    // Type.GetType finds types outside mscorlib and the calling assembly only from
                    // an assembly-qualified name.
                    Type propertyType = Type.GetType(pair.DataType);
                    if (propertyType != null)
                    {
                        MethodInfo deserializeMethod = gatewayDeserializeMethod.MakeGenericMethod(propertyType);
                        propertyValue = deserializeMethod.Invoke(this, new object[1] { propertyValue as string });
                    }
                    else
                    {
                        // When the type can't be resolved, the raw column value goes on to the
                        // assignments below.
                        Console.WriteLine("Type.GetType() can't generate a Type from string {0}", pair.DataType);
                    }
                }
            }

            // The checks run in this order. Any byte array becomes an Image. A Color comes from
            // its string. An enum comes from its integer. An exact type match is assigned as it is,
            // and a Nullable target takes the value, or null for DBNull. A DBNull on any other
            // type leaves the property unchanged.
            if (propertyValue.GetType().FullName == "System.Byte[]")
                property.SetValue(entity, ByteArrayToImage((byte[])propertyValue));
            else if (property.PropertyType.FullName == "System.Windows.Media.Color" && propertyValue != (object)DBNull.Value)
                property.SetValue(entity, ConvertToMediaColor((string)propertyValue));
            else if (propertyValue != DBNull.Value && property.PropertyType.BaseType == typeof(System.Enum))
                property.SetValue(entity, Enum.ToObject(property.PropertyType, propertyValue));
            else if (propertyValue != DBNull.Value && property.PropertyType == propertyValue.GetType())
                property.SetValue(entity, propertyValue);
            else if (IsNullableType(property.PropertyType))
                property.SetValue(entity, propertyValue == DBNull.Value ? null : propertyValue);
            else if (propertyValue != DBNull.Value)
                property.SetValue(entity, propertyValue);
        }

        /// <summary>
        /// Kept apart so that only a Color property loads WPF (PresentationCore).
        /// </summary>
        private static object ConvertToMediaColor(string value)
        {
            return System.Windows.Media.ColorConverter.ConvertFromString(value);
        }

        /// <summary>
        /// Tells a System.Windows.Media.Color by its type name, without loading WPF.
        /// </summary>
        private static bool IsMediaColor(object value)
        {
            return value.GetType().FullName == "System.Windows.Media.Color";
        }

        public static void InitializeListRelations(Entity entity)
        {
            entity.BlockLazyRelationListCreation = true;

            foreach (RelationBase relation in entity.Shadow.Relations)
                if (relation.RelationType == RelationType.OneToMany)
                    CreateListRelation(entity, relation);

            entity.BlockLazyRelationListCreation = false;
            entity.RelationsLoaded = true;
        }



        private static void CreateOneToOneRelation(Shadow shadow, Entity entity, RelationBase relation, IDataRecord reader = null)
        {
            ParentChildRelation pR = relation as ParentChildRelation;
            // Virtual one-to-one links are skipped because the child holds them.
            if (pR.Virtual)
                return;
            // The brackets are removed because the reader's indexer takes the bare name. For
            // example, "[CustomerId]" becomes "CustomerId".
            string filteredColumnName = pR.ColumnName;

            // Strip the square brackets around the column name.
            if (filteredColumnName.StartsWith("["))
                filteredColumnName = filteredColumnName.Remove(0, 1);
            if (filteredColumnName.EndsWith("]"))
                filteredColumnName = filteredColumnName.Remove(filteredColumnName.Length - 1, 1);

            object relationIdentity = null;
            // A relation with its own query reads the identity with the entity's key as @0.
            // Otherwise the identity comes from the current record, which must then be supplied.
            if (pR.SelectQuery != null)
            {
                relationIdentity = ExecuteScalarCommand(pR.SelectQuery.ToString(), entity.UniqueIdentifier);
            }
            else
            {
                if (reader == null)
                    throw new SolvorixException("Null reader on 1-1 relation creation.");
                relationIdentity = reader[filteredColumnName];
            }

            // Both the relation field and the "<name>DbIdentity" field receive the raw identity.
            // For example, "Customer" and "CustomerDbIdentity" both hold the key value, not the
            // entity.
            entity.SetFieldValue(relation.PropertyName, relationIdentity, true);
            entity.SetFieldValue(relation.PropertyName + "DbIdentity", relationIdentity, false);
        }

        private static void CreateListRelation(Entity entity, RelationBase relation)
        {
            ListRelation listRelation = relation as ListRelation;
            Type type = typeof(RelationList<>);
            Type param = type.MakeGenericType(new[] { listRelation.RelatedEntitiesType });
            PropertyInfo propInfo = param.GetProperty("Loaded");
            // The backing field is found by the relation's property name, ignoring case. For
            // example, property "Orders" matches field "orders".
            FieldInfo field = entity.GetType().GetField(relation.PropertyName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.IgnoreCase);
            IList list = (field.GetValue(entity)) as IList;
            if (list != null)
            {
                // A list already marked Loaded is left untouched.
                bool loaded = (bool)propInfo.GetValue(list, null);
                if (loaded)
                    return;

                // A count query runs first, so the child rows are read only when at least one
                // exists.
                string sqlQ = listRelation.SelectQuery.GetRecordCountQuery();
                // Convert.ToInt16 throws OverflowException when the count is above 32767.
                if (Convert.ToInt16(ExecuteScalarCommand(sqlQ, entity)) > 0)
                {
                    DataTable children = RequestDataTable(listRelation.SelectQuery, entity);

                    if (children.Rows.Count > 0)
                    {
                        var genericRequestEntityMethod = gatewayRequestEntityMethodInfo.MakeGenericMethod(new[] { listRelation.RelatedEntitiesType });
                        foreach (DataRow row in children.Rows)
                        {
                            // Child rows must expose an "Id" column. A child whose Id equals the
                            // parent's identity, compared as strings, is rejected.
                            if (Convert.ToString(row["Id"]) == Convert.ToString(entity.UniqueIdentifier))
                            {
                                throw new SolvorixException(@"Entity {0} with Id {1} is parent of itself.", entity.GetType().Name, entity.UniqueIdentifier);
                            }
                            // Each child goes through RequestEntity with throwException false, so
                            // cached instances are reused.
                            Entity item = genericRequestEntityMethod.Invoke(null, new object[] { row["Id"], false }) as Entity;
                            list.Add(item);
                        }
                    }
                }

                propInfo.SetValue(list, true, null);
            }
            else
            {
                var genericFillMethod = gatewayFillMethodInfo.MakeGenericMethod(new[] { listRelation.RelatedEntitiesType });

                list = (IList)Activator.CreateInstance(param, listRelation, entity);
                // Tracking is suspended while the list is filled, so the loaded items are not
                // recorded as additions.
                MethodInfo suspendMethod = param.GetMethod("SuspendTracking");
                suspendMethod.Invoke(list, null);
                genericFillMethod.Invoke(null, new object[] { list, listRelation.SelectQuery, new object[] { entity.UniqueIdentifier } });
                MethodInfo resumeMethod = param.GetMethod("ResumeTracking");
                resumeMethod.Invoke(list, null);

                entity.SetFieldValue(relation.PropertyName, list, false);
            }
            // Both branches end with the list marked Loaded, which stops later calls from
            // reloading it.
            propInfo.SetValue(list, true, null);
        }

        private static void CreateBridgedRelation(Entity entity, RelationBase relation)
        {
            BridgedRelation listRelation = relation as BridgedRelation;
            Type type = typeof(BridgeRelationList<>);
            Type param = type.MakeGenericType(new[] { listRelation.RelatedEntitiesType });
            FieldInfo field = entity.GetType().GetField(relation.PropertyName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.IgnoreCase);
            IList list = field.GetValue(entity) as IList;
            PropertyInfo propInfo = param.GetProperty("Loaded");
            // A list that already exists but is not yet loaded is filled in place. Otherwise a new
            // BridgeRelationList is created for the parent.
            bool loaded = list != null && (bool)propInfo.GetValue(list, null);
            if (loaded)
                return;

            var genericFillMethod = gatewayFillMethodInfo.MakeGenericMethod(new[] { listRelation.RelatedEntitiesType });

            object childrenObject = null;
            if (list == null)
                childrenObject = Activator.CreateInstance(param, listRelation, entity);
            else
                childrenObject = list;
            MethodInfo suspendMethod = param.GetMethod("SuspendTracking");
            suspendMethod.Invoke(childrenObject, null);
            genericFillMethod.Invoke(null, new object[] { childrenObject, listRelation.SelectQuery, new object[] { entity.UniqueIdentifier } });
            MethodInfo resumeMethod = param.GetMethod("ResumeTracking");
            resumeMethod.Invoke(childrenObject, null);
            propInfo.SetValue(childrenObject, true, null);


            entity.SetFieldValue(relation.PropertyName, childrenObject, false);
        }

        /// <summary>
        /// Re-loads the relations associated with the entity supplied in input.
        /// </summary>
        /// <param name="entity">The entity that holds the relations to update.</param>
        private static void ProcessRelations(Entity entity)
        {
            // No record is passed here, so one-to-one relations without a query of their own
            // throw.
            foreach (RelationBase relation in entity.Shadow.Relations)
                ProcessRelations(entity.Shadow, entity, relation, null);
        }

        /// <summary>
        /// Loads the supplied relation in the supplied entity.
        /// </summary>
        /// <param name="shadow">The entity shadow.</param>
        /// <param name="entity">The entity object to load relations for.</param>
        /// <param name="relation">The relation to load.</param>
        /// <param name="reader">The record the entity was read from; can be null.</param>
        private static void ProcessRelations(Shadow shadow, Entity entity, RelationBase relation, IDataRecord reader)
        {
            try
            {
                if (relation.RelationType == RelationType.OneToMany)
                {
                    CreateListRelation(entity, relation);
                }
                else if (relation.RelationType == RelationType.OneToOne)
                {
                    CreateOneToOneRelation(shadow, entity, relation, reader);
                }
                else if (relation.RelationType == RelationType.Bridged)
                {
                    CreateBridgedRelation(entity, relation);
                }
            }
            catch (Exception)
            {
                throw;
            }


        }


        public int ExecuteEntityDelete(Entity entity)
        {
            Shadow entityShadow = entity.GetType().GetProperty("Shadow").GetValue(entity, null) as Shadow;
            PropertyDescriptor pk = entity.Shape.Find(entityShadow.IdentityPropertyName, false);

            if (pk == null)
                throw new SolvorixException(Messages.PrimaryKeyPropertyDescriptorNotFoundOnTheEntity);
            int returnValue = 0;
            IDbConnection conn = Rosetta.GetConnection();
            IDbCommand cmd = Rosetta.GetCommand(MetadataStore.Queries[entity.GetType().Name].DeleteCommand.Text, conn);
            // Calls AddWithValue on the provider specific parameter collection through reflection.
            MethodInfo methodInfo = cmd.Parameters.GetType().GetMethod("AddWithValue");
            if (methodInfo == null)
                throw new SolvorixException();
            // AddWithValue is called through reflection, so the same line works for both SqlClient
            // and SQL Server Compact parameter collections.
            methodInfo.Invoke(cmd.Parameters, new object[2] { @"@0", pk.GetValue(entity) });
            IDbTransaction trans = null;

            try
            {
                conn.Open();

                if (EnableTransactions)
                    trans = Rosetta.GetTransaction(conn);

                cmd.Connection = conn;
                cmd.Transaction = trans;
                returnValue = cmd.ExecuteNonQuery();

                if (returnValue > 1)
                    throw new SolvorixException(Messages.TooManyRowsDeletedWhileDeleting, entity.Shadow.FriendlyName, entity.Shadow.DatabaseObjectName, 1, returnValue);

                if (trans != null)
                    trans.Commit();

                conn.Close();

                Interlocked.Increment(ref GatewayMonitor.EntitiesDeleted);
            }

            // Throws a special exception when the entity is still referenced by other records;
            // any other SqlException is rethrown.
            catch (SqlException sqlex)
            {
                int errorNumber = sqlex.Number;

                // Error 547 is the SQL Server constraint conflict raised when another record still
                // references this one.
                if (errorNumber == 547)
                {
                    throw new CannotDeleteLinkedEntityException("Can not delete linked object.", entity);
                }
                else
                    throw;
            }

            catch (Exception exception)
            {
                throw new SolvorixException(@"Exception occurred while deleting an entity. Check the inner exception property for more information.", exception);
            }

            // The cached instance is removed only after a successful delete.
            ContextServer.Cache.Remove(entity.CacheToken);

            return returnValue;

        }



        public void ExecuteEntitySave(Entity entity, Entity.SaveOptions options)
        {
            IDbConnection connection = Rosetta.GetConnection();
            IDbTransaction transaction = null;
            connection.Open();

                if (EnableTransactions)
                    transaction = connection.BeginTransaction(System.Data.IsolationLevel.RepeatableRead);
                // Single-entity save: one connection and one RepeatableRead transaction, when
                // enabled, which the inner call commits and closes.
                ExecuteEntitySave(entity, options, transaction, connection, true, true);
        }

        /// <summary>
        /// Dangerous method. Use carefully.
        /// </summary>
        /// <param name="entities">The entities to save.</param>
        /// <param name="saveOptions">The save options applied to every entity.</param>
        public static void ExecuteBatchSave(IEnumerable<object> entities, Entity.SaveOptions saveOptions = Entity.SaveOptions.None)
        {
            IDbConnection connection = Rosetta.GetConnection();
            IDbTransaction transaction = null;

                try
                {
                    connection.Open();

                    if (EnableTransactions)
                        transaction = connection.BeginTransaction(System.Data.IsolationLevel.RepeatableRead);

                    // Every entity shares one connection and transaction. The inner call neither
                    // commits nor closes, so one failure rolls back the whole batch.
                    foreach (object o in entities)
                    {
                        // Items that are not Entity reach the inner save as null.
                        Instance.ExecuteEntitySave(o as Entity, saveOptions, transaction, connection, false, false);
                    }
                    if (transaction != null)
                        transaction.Commit();


                }
                catch
                {
                    // The rollback covers every entity saved so far in this batch.
                    if (transaction != null)
                        transaction.Rollback();
                    throw;
                }
                finally
                {
                    connection.Close();
                }
        }

        public void ExecuteEntitySave(Entity entity, Entity.SaveOptions options, IDbTransaction transaction, IDbConnection connection, bool closeTransaction, bool doCleanUp = true)
        {
            // busyEntities stops a save from re-entering itself. If a save of this entity is
            // already running, for example a virtual child saving back into its parent, the nested
            // call returns at once without writing anything.
            lock (busyEntities)
            {
                if (busyEntities.ContainsKey(entity))
                {
                    if (busyEntities[entity])
                        return;
                    busyEntities[entity] = true;
                }
                else
                {
                    busyEntities.Add(entity, true);
                }
            }

            try
            {
                Shadow identityManager = entity.Shadow;

                IDataReader reader = null;

                // A GUID key on the shadow always forces the PrimaryKeyIsGuid option, whatever the
                // caller passed in.
                if (identityManager.KeyIsGuid)
                    options = options | Entity.SaveOptions.PrimaryKeyIsGuid;

                SaveCommand command = BuildInsertCommand(entity, options);

                // As the connection and transaction scope are handled directly, UPDATE statements don't take row locks.
                command.WithRowLock = false;

                // Foreign key columns of one-to-one children are added after the property values.
                // A column already present in Values makes LoadChildIdentitiesIntoSaveCommand
                // throw.
                LoadChildIdentitiesIntoSaveCommand(entity, identityManager, command);


                try
                {
                    reader = ExecuteSaveCore(command, connection, transaction);
                }

                catch
                {
                    connection.Dispose();
                    throw;
                }

                // The refresh is skipped only for updates. An insert is always read back so that
                // the entity picks up its new identity.
                if (Entity.IsOptionSet(Entity.SaveOptions.DoNotRefreshPropertiesAfterSave, options) && command.ForUpdate)
                { 
                    // Do not re-populate the entity.
                }
                else
                {
                    try
                    {
                        // Relations are not reloaded here (alsoRelations is false), so lists
                        // already held by the entity are kept as they are.
                        while (reader != null && reader.Read())
                            ExecuteEntityPopulate(entity, reader, false);
                    }
                    catch (Exception )
                    {
                        connection.Close();
                        throw;
                    }
                }

                if (reader != null && !reader.IsClosed)
                    reader.Close();

                try
                {
                    // Child lists and bridges are saved after the parent row, so the parent's
                    // identity is already known when they are written.
                    if (identityManager.Relations.Count > 0)
                    {
                        if (!Entity.IsOptionSet(Entity.SaveOptions.DoNotPersistBridgeRelations, options))
                            SaveBridgedRelations(entity, identityManager, connection, transaction);

                        if (!Entity.IsOptionSet(Entity.SaveOptions.DoNotPersistListRelations, options))
                            SaveListRelations(entity, identityManager, connection, transaction);
                    }
                }
                catch
                {
                    throw;
                }

                // A commit and close happen only when both doCleanUp and closeTransaction are
                // true. The batch save passes false for both, so that it can commit once for all
                // entities.
                if (doCleanUp)
                {
                    if (transaction != null )
                    {
                        if (reader != null && !reader.IsClosed)
                            reader.Close();

                        if (closeTransaction)
                            transaction.Commit();
                    }

                    if (closeTransaction)
                        connection.Close();
                }

                // closeTransaction true with doCleanUp false is rejected. The check comes after
                // the statements have run on the connection.
                if (!doCleanUp && closeTransaction)
                    throw new SolvorixException("Can not close a transaction if no cleanup is requested.");

                entity.Persisted = true;
                entity.IsChanged = false;
            }
            finally
            {
                // The flag is reset here rather than the entry removed, so the entity can be saved
                // again later even if this save threw.
                busyEntities[entity] = false;
            }
        }

        public IDataReader ExecuteSaveCore(SaveCommand command, IDbConnection connection, IDbTransaction transaction)
        {
            // With no values there is nothing to write. Null is returned, and ExecuteEntitySave
            // treats a null reader as "nothing to refresh".
            if (command.Values.Count == 0)
                return null;


            // SQL Server CE does not support GUID primary keys.
            if (command.PrimaryKeyIsUniqueIdentifier && Rosetta.RunsOnSQLCe)
                throw new SolvorixException(@"Solvorix on SQL Server CE does not support primary keys of type 'GUID'");

            // SQL Server Compact never uses OUTPUT INSERTED. Its path reads the new key with
            // SELECT @@IDENTITY instead.
            if (command.OutputInserted && Rosetta.RunsOnSQLCe)
                command.OutputInserted = false;

            bool retriedWithoutOutput = false;

            IDbCommand cmd = Rosetta.GetCommand();
            cmd.Transaction = transaction;


            int i;
            if (command.Values.Count > 0)
            {
                i = 0;
                foreach (KeyValuePair<string, object> pair in command.Values)
                {
                    // Nulls become DBNull before any type test, so setValue.GetType() below always
                    // has an object to work on.
                    var setValue = pair.Value == null ? DBNull.Value : pair.Value;

                    if (setValue.GetType().IsSubclassOf(typeof(Image))
                        || setValue.GetType() == typeof(Image))
                    {
                        setValue = ImageToByteArray(setValue as Image, ImageFormat.Jpeg);
                    }
                    else if (setValue.GetType().IsSubclassOf(typeof(Entity)))
                    {
                        setValue = SolvorixServer.GetUniqueIdentifier(setValue);
                    }
                    else if (setValue is DateTime && (DateTime)setValue == DateTime.MinValue)
                    {
                        // DateTime.MinValue (year 1) is below the SQL datetime range, which starts
                        // at 1753-01-01. It is written as SqlDateTime.MinValue instead.
                        setValue = System.Data.SqlTypes.SqlDateTime.MinValue;
                    }
                    else if (setValue is System.Drawing.Size)
                    {
                        setValue = Serialize<System.Drawing.Size>(setValue);
                    }
                    else if (setValue is System.Drawing.Point)
                    {
                        setValue = Serialize<System.Drawing.Point>(setValue);
                    }
                    else if (IsMediaColor(setValue))
                    {
                        // Colors are stored as their string form. RunClrDeserialization turns that
                        // string back into a System.Windows.Media.Color.
                        setValue = colorConverter.ConvertToString(setValue);
                    }
                    else if (setValue is System.Enum)
                    {
                        // Enums are stored as Int32. On load, Enum.ToObject rebuilds them from
                        // that integer.
                        setValue = Convert.ToInt32(setValue);
                    }
                    else if (setValue.GetType() != typeof(string) && setValue != DBNull.Value)
                    {
                        Type type = setValue.GetType();
                        // Any other reference type is stored as XML. Value types not handled above
                        // are passed to the parameter unchanged.
                        if (!type.IsValueType)
                        {
                            XmlSerializer xmls = new XmlSerializer(type);
                            StringWriter sw = new StringWriter();
                            xmls.Serialize(sw, setValue);
                            setValue = sw.ToString();
                        }
                    }
 
                    // Value parameters are named @0, @1, … in the enumeration order of
                    // command.Values. The command text has to use the same order.
                    if (Rosetta.RunsOnSQLCe)
                        ((SqlCeCommand)cmd).Parameters.AddWithValue(@"@" + i, setValue);
                    else
                        ((SqlCommand)cmd).Parameters.AddWithValue(@"@" + i, setValue);
                    i++;
                }
            }


            

            if (command.WhereExpressionParameters.Count > 0)
            {
                // Where parameters get their own numbering, @PK_0, @PK_1, …. The dictionary keys
                // are not used as names, only the order counts.
                i = 0;
                foreach (KeyValuePair<string, object> pair in command.WhereExpressionParameters)
                {
                    if (Rosetta.RunsOnSQLCe)
                        ((SqlCeCommand) cmd).Parameters.AddWithValue(@"@PK_" + i, pair.Value);
                    else
                        ((SqlCommand) cmd).Parameters.AddWithValue(@"@PK_" + i, pair.Value);

                    i++;
                }
            }

            // This loop exists only for the single retry on error 334. Every other path either
            // returns a reader or throws.
            while (true)
            {
                cmd.Connection = connection;
                cmd.CommandText = command.Text;

                if (connection.State != ConnectionState.Open)
                    connection.Open();
                try
                {

                    object returnValue = null;
                    if (Rosetta.RunsOnSQLCe)
                    {
                        cmd.ExecuteNonQuery();
                        if (command.ForUpdate)
                        {
                            // The loop keeps the last where-parameter value. BuildInsertCommand
                            // adds exactly one, the primary key, so that is the value used for the
                            // read-back.
                            foreach (KeyValuePair<string, object> pair in command.WhereExpressionParameters)
                                returnValue = pair.Value;
                        }
                        else
                        {
                            SqlCeCommand cmdr;
                            // The identity query runs on the same connection as the insert. It is
                            // tied to the caller's transaction when transactions are enabled, so
                            // it sees the row just inserted.
                            if (EnableTransactions)
                                cmdr = new SqlCeCommand(@"SELECT @@IDENTITY", (SqlCeConnection)connection, (SqlCeTransaction)transaction);
                            else
                                cmdr = new SqlCeCommand(@"SELECT @@IDENTITY", (SqlCeConnection)connection);

                            returnValue = cmdr.ExecuteScalar();
                        }
                    }
                    else
                    {
                        // With OUTPUT INSERTED the command itself returns the saved record.
                        if (command.OutputInserted)
                            return cmd.ExecuteReader();

                        returnValue = cmd.ExecuteScalar();

                        // A DBNull scalar means there is no key to read back. Null is returned,
                        // and the caller then skips repopulating the entity.
                        if (DBNull.Value == returnValue)
                            return null;
                    }

                    // After any save, the row is read back by the table's primary key column, with
                    // the key value written as a literal. On SQL Server Compact the key is the
                    // update's where value or the insert's @@IDENTITY. Otherwise it is the scalar
                    // the save command returns. The caller repopulates the entity from this
                    // reader.
                    IDbCommand cmd2 =
                        Rosetta.GetCommand(String.Format(SqlConstants.ObjectRetrieveAfterSaveSelect, command.Table, GetPrimaryKeyColumnName(command.Table), Formatter.FormatValue(returnValue)),
                            connection);
                    cmd2.Transaction = transaction;
                    return cmd2.ExecuteReader();
                }
                catch (SqlException se)
                {
                    switch (se.Number)
                    {
                        case 515:
                            throw new CanNotSaveInconsistentEntityException(Messages.CanNotInsertANullValueOnTable);
                        case 2627:
                            throw new DuplicateKeyViolationException(Messages.TryToInsertAnItemWithDuplicateKey);
                        case 2601:
                            throw new SolvorixException(Messages.ToBeSupplied);
                        // Error 334 is treated as a refusal of the OUTPUT clause. OutputInserted
                        // is cleared and the loop runs again, once only. A second 334 is rethrown.
                        // command.Text is read again at the top of the loop, so the retry uses the
                        // text the command gives once OutputInserted is false.
                        case 334:
                            // The OUTPUT clause can't be used on this table: run the command once more without it.
                            command.OutputInserted = false;
                            if (!retriedWithoutOutput)
                            {
                                retriedWithoutOutput = true;
                                continue;
                            }
                            throw;
                        default:
                            throw;
                    }
                }
                catch (SqlCeException )
                {
                    throw;
                }
                catch (Exception )
                {
                    throw;
                }
            }
        }


        private void PopulateCommand(ref IDbCommand command, params object[] parameters)
        {
            string parameterName = string.Empty;
            // Parameters are bound by position as @0, @1, …. Null becomes DBNull, an entity
            // becomes its UniqueIdentifier, and a Guid becomes its string form. For example, { 42,
            // null } gives @0 = 42 and @1 = DBNull. A null array binds nothing.
            for (int i = 0; parameters != null && i < parameters.Length; i++)
            {
                parameterName = @"@" + i.ToString(CultureInfo.InvariantCulture);

                if (Rosetta.RunsOnSQLCe)
                {
                    if (parameters[i] == null)
                    {
                        command.Parameters.Add(new SqlCeParameter(parameterName, DBNull.Value));
                    }
                    else if (parameters[i].GetType().IsSubclassOf(typeof(Entity)))
                        command.Parameters.Add(new SqlCeParameter(parameterName, ((Entity)parameters[i]).UniqueIdentifier));
                    else if (parameters[i] is Guid)
                        command.Parameters.Add(new SqlCeParameter(parameterName, parameters[i].ToString()));
                    else
                        command.Parameters.Add(new SqlCeParameter(parameterName, parameters[i]));
                }
                else
                {
                    if (parameters[i] == null)
                        command.Parameters.Add(new SqlParameter(parameterName, DBNull.Value));
                    else if (parameters[i].GetType().IsSubclassOf(typeof(Entity)))
                        command.Parameters.Add(new SqlParameter(parameterName, ((Entity)parameters[i]).UniqueIdentifier));
                    else if (parameters[i] is Guid)
                        command.Parameters.Add(new SqlParameter(parameterName, parameters[i].ToString()));
                    else
                        command.Parameters.Add(new SqlParameter(parameterName, parameters[i]));
                }

            }
        }


        /// <summary>
        /// Populates an entity of type T with the information read from the reader supplied in input.
        /// </summary>
        /// <typeparam name="T">The type of entity to create.</typeparam>
        /// <param name="reader">The DataReader object (or one of its derived) that holds the data.</param>
        /// <returns>A fully constructed solvoRix entity object.</returns>
        private T CreateFromDataReader<T>(IDataReader reader) where T : Entity
        {
            try
            {
                T entityToReturn;

                Shadow entityShadow = RequestShadow(typeof(T).Name);
                // The cache is checked before anything is built. A cached entity is returned as it
                // is, and the values in the current row are ignored.
                string cacheId = Gateway.GetCacheKey<T>(reader[entityShadow.IdentityColumnName]);


                T entityInCache = (T)ContextServer.Cache[cacheId];

                if (entityInCache != null)
                {
                    Interlocked.Increment(ref GatewayMonitor.EntitiesFetchedFromCache);
                    return entityInCache;
                }


                Interlocked.Increment(ref GatewayMonitor.CacheMissCounter);

                try
                {
                    // The true argument allows non-public constructors.
                    entityToReturn = Activator.CreateInstance(typeof(T), true) as T;
                    entityToReturn.CallOnBeforeObjectCreation();
                    // Relations are loaded during creation unless the shadow delays them.
                    ExecuteEntityPopulate(entityToReturn, reader, !entityShadow.DelayRelationsLoad);
                    entityToReturn.CallOnObjectCreated();
                }
                catch
                {
                    throw;
                }                

                // The token lets a later delete remove exactly this cache entry.
                entityToReturn.CacheToken = cacheId;
                ContextServer.Cache.Add(cacheId, entityToReturn);

                Interlocked.Increment(ref GatewayMonitor.EntitiesRequested);

                GatewayMonitor.IncreaseEntityCounter(entityToReturn);

                return entityToReturn;
            }
            catch
            {
                throw;
            }
        }

        private void SaveListRelations(Entity parent, Shadow shadow, IDbConnection connection, IDbTransaction transaction)
        {
            for (int i = 0; i < shadow.Relations.Count; i++)
            {
                if (shadow.Relations[i].RelationType != RelationType.OneToMany || !shadow.Relations[i].Persistent)
                {
                    continue;
                }

                PropertyInfo propertyInfo;
                ListRelation relation = shadow.Relations[i] as ListRelation;
                propertyInfo = parent.GetType().GetProperty(relation.PropertyName);
                
                if (propertyInfo == null)
                    continue;
                object listObject = propertyInfo.GetValue(parent, null);

                if (listObject == null)
                    continue;
                MethodInfo mi = (listObject).GetType().GetMethod("InternalSave", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

                // With transactions enabled, the list saves on the parent's connection and
                // transaction. Otherwise it gets the parent's connection alone, for its unsaved
                // members.
                if (EnableTransactions)
                    mi.Invoke(listObject, new object[] { connection, transaction });
                else
                    mi.Invoke(listObject, new object[] { connection, null });
            }
        }

        private void SaveBridgedRelations(Entity parent, Shadow shadow, IDbConnection connection, IDbTransaction transaction)
        {
            PropertyInfo propertyInfo;

            for (int i = 0; i < shadow.Relations.Count; i++)
            {
                // Bridged relations are persisted only if the collection is persistent.
                if (shadow.Relations[i].RelationType != RelationType.Bridged || !shadow.Relations[i].Persistent)
                {
                    continue;
                }

                BridgedRelation relation = shadow.Relations[i] as BridgedRelation;

                propertyInfo = parent.GetType().GetProperty(relation.PropertyName);
                
                if (propertyInfo == null)
                    continue;
                object listObject = propertyInfo.GetValue(parent, null);

                if (listObject == null)
                    continue;
                MethodInfo mi = (listObject).GetType().GetMethod("InternalSave", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

                // Same rule as for list relations: the parent's transaction is passed only when
                // transactions are enabled, and the bridge rows are then written inside it.
                if (EnableTransactions)
                    mi.Invoke(listObject, new object[] { connection, transaction });
                else
                    mi.Invoke(listObject, new object[] { connection, null });

            }
        }

        /// <summary>
        /// Keeps track of the items added to the supplied list.
        /// </summary>
        /// <typeparam name="T">The type of entities in the list.</typeparam>
        /// <param name="list">The list to listen to.</param>
        private static void ListenToListEvents<T>(ObservableCollection<T> list) where T : Entity
        {
            list.CollectionChanged += (sender, e) =>
            {
                // Only additions are tracked, and the handler stays attached as long as the list
                // lives.
                if (e.Action == NotifyCollectionChangedAction.Add)
                    Tracker.KeepTrackOfListItems<T>(list, e.NewItems);
            };
        }

        /// <summary>
        /// Executes a text command with the supplied parameters and returns its result.
        /// </summary>
        /// <param name="commandText">The query text to execute.</param>
        /// <param name="parameters">An array of objects that represent the command parameters in order.</param>
        /// <returns>A scalar object containing the result of the command executed.</returns>
        [Obsolete]
        public static object GetScalarValue(string commandText, params object[] parameters)
        {
            object returnValue = null;
            IDbConnection connection = Rosetta.GetConnection();

            try
            {
                IDbCommand command = Rosetta.GetCommand(commandText, connection);
                Instance.PopulateCommand(ref command, parameters);
                connection.Open();
                returnValue = command.ExecuteScalar();
            }
            catch
            {
                throw;
            }
            finally
            {
                connection.Close();
            }

            return returnValue;
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// Retrieves the shadow (that is the metadata) of the supplied entity.
        /// </summary>
        /// <param name="entityTypeName">The CLR type name of the entity.</param>
        /// <returns>The shadow of the entity.</returns>
        public static Shadow RequestShadow(string entityTypeName)
        {
            if (string.IsNullOrEmpty(entityTypeName))
                throw new SolvorixException(Messages.TheNameOfTheEntitySuppliedIsNullOrEmptyCanNotRetrieveEntityShadow);

            // Shadows are cached under this lock. A missing shadow throws and is not cached.
            lock (shadowCache)
            {
                if (ShadowCache.ContainsKey(entityTypeName))
                    return ShadowCache[entityTypeName];

                Shadow shadowToReturn = Instance.ExecuteShadowRequest(entityTypeName);

                if (shadowToReturn == null)
                    throw new SolvorixException(Messages.CanNotFoundTheRequestedEntityShadow, entityTypeName);

                ShadowCache.Add(entityTypeName, shadowToReturn);
                return shadowToReturn;
            }
        }

		/// <summary>
		/// Retrieves the shadow (that is the metadata) of the supplied entity.
		/// </summary>
		/// <param name="entityType">The CLR type of the entity.</param>
		/// <returns>The shadow of the entity.</returns>
		public static Shadow RequestShadow(Type entityType)
		{
			return RequestShadow(entityType.Name);
		}

        /// <summary>
        /// Gets the list of queries required to manipulate an entity of type T.
        /// </summary>
        /// <param name="entityTypeName">The duplay name of the CLR type of the entity to get a query for.</param>
        /// <returns>A populated query bag.</returns>
        public static QueryBag RequestQueryBag(string entityTypeName)
        {
            if (string.IsNullOrEmpty(entityTypeName))
                throw new SolvorixException(@"Entity type name is null. Can't get its query bag.");
            QueryBag qb = Instance.ExecuteQueryBagRequest(entityTypeName);

            if (qb == null)
                throw new SolvorixException(@"Null query bag.");
            return qb;

        }

        /// <summary>
        /// Returns the object performing the work requested for solvoRix entities using the supplied entity uniqie identity.
        /// </summary>
        /// <typeparam name="T">The type of the entity to fetch.</typeparam>
        /// <param name="identity">The unique identity of the entity to fetch.</param>
        /// <returns>The less derived solvoRix entity instance with the supplied identity.</returns>
        public static T RequestEntity<T>(object identity, bool throwException = true) where T : Entity
        {
            if (identity == null && throwException == true)
                throw new SolvorixException(@"Supplied identity or entity null.");

            return Instance.ExecuteEntityRequest<T>(identity);
        }

        /// <summary>
        /// Instantiates relations of entities and their child objects.
        /// </summary>
        /// <param name="entity">The entity to load relations for.</param>
        public static void RequestRelationCreation(Entity entity)
        {
            if (entity == null)
                throw new SolvorixException(@"Supplied entity is null. Can't create any relation.");

            ProcessRelations(entity);
        }

		/// <summary>
		/// Performs a physical delete of the entity supplied (there's no turning back as the entity will be removed from the
		/// database and no longer retrieved).
		/// </summary>
		/// <typeparam name="T">The type of solvoRix entity to delete.</typeparam>
		/// <param name="identity">The unique entity identity that identifies the instance of an entity to be deleted.</param>
		public static void RequestEntityDelete<T>(object identity) where T : Entity
        {
            if (identity == null)
                throw new SolvorixException(@"Null entity. Can't delete.");

            Instance.ExecuteEntityDelete<T>(identity);
        }


        /// <summary>
        /// Retrieves the first entity found using the supplied command text against the database the framework
        /// is connected to.
        /// </summary>
        /// <typeparam name="T">The type of entity to look for.</typeparam>
        /// <param name="query">The parametric query or stored procedure to use to retrieve the entity.</param>
        /// <returns>An entity of type T.</returns>
        public static T RequestEntityWithQuery<T>(SelectQuery query) where T : Entity
        {
            if (query == null)
                throw new SolvorixException(@"Supplied query is null.");

            return Instance.ExecuteEntityRequestWithQuery<T>(query.ToString());
        }


        /// <summary>
        /// Retrieves the first entity found using the supplied command text against the database the framework
        /// is connected to. 
        /// </summary>
        /// <typeparam name="T">The CLR entity object lookup  type.</typeparam>
        /// <param name="query">The parametric query or stored procedure to use to retrieve the entity.</param>
        /// <param name="parameters">The parameters to pass to the command in object form.</param>
        /// <returns>An entity of type T.</returns>
        public static T RequestEntityWithQuery<T>(string query, params object[] parameters) where T : Entity
        {


            if (query == null)
                throw new SolvorixException(@"Supplied query is null.");

            return Instance.ExecuteEntityRequestWithQuery<T>(query, parameters);
        }

        /// <summary>
        /// Returns the result of the query supplied in input execute as a data table.
        /// </summary>
        /// <param name="query">The query to execute.</param>
        /// <param name="parameters">Parameters for the query.</param>
        /// <returns>A typed DataTable object based on the query used as input.</returns>
        public static DataTable RequestDataTable(SelectQuery query, params object[] parameters)
        {
            if (query == null)
                throw new SolvorixException(@"Supplied query is null.");

            return Instance.ExecuteRequestDataTable(query, parameters);
        }


        /// <summary>
        /// Returns the result of the query supplied in input execute as a data table.
        /// </summary>
        /// <param name="query">The query to execute.</param>
        /// <param name="parameters">Parameters for the query.</param>
        /// <returns>A typed DataTable object based on the query used as input.</returns>
        public static DataTable RequestDataTable(string query, params object[] parameters)
        {
            if (query == null)
                throw new SolvorixException(@"Supplied query is null.");

            return Instance.ExecuteRequestDataTable(query, parameters);
        }


        /// <summary>
        /// Creates an entity collection that contains all the entity objects returned by the query supplied in input.
        /// </summary>
        /// <typeparam name="T">An solvoRix entity.</typeparam>
        /// <param name="query">The query to fill the list with.</param>
        /// <param name="parameters">The parameters to populate the query with.</param>
        /// <returns>A collection of type ObservableCollection that exposes IList.</returns>   
        public static ObservableCollection<T> RequestList<T>(string query, params object[] parameters) where T : Entity
        {
            if (string.IsNullOrEmpty(query))
                throw new SolvorixException(Messages.CanNotFillTheListTheSuppliedSelectQueryIsNull);

                
            // With tracking on, the tracker registers the list, each item, and later additions.
            if (!isEntityTrackingEnabled)
                return Instance.ExecuteRequestList<T>(query, null, parameters);
            else
            {
                ObservableCollection<T> list = Instance.ExecuteRequestList<T>(query, null, parameters);

                Tracker.KeepTrackOf(list, query, parameters);

                foreach (T item in list)
                    Tracker.KeepTrackOfListItem(list, item);

                ListenToListEvents(list);

                return list;
            }
        }

        public static void RequestListFillAsync<T>(ObservableCollection<T> list, string query, CancellationToken token, params object[] parameters) where T : Entity
        {
            if (string.IsNullOrEmpty(query))
                throw new SolvorixException(Messages.CanNotFillTheListTheSuppliedSelectQueryIsNull);

            IDbConnection connection = Rosetta.GetSharedConnection();
            IDbCommand command = Rosetta.GetCommand(query, connection);
            Instance.PopulateCommand(ref command, parameters);
            IDataReader records = command.ExecuteReader();
            try
            {
                // This runs on the calling thread. The token is checked after each row is added,
                // so the row read at the moment of cancellation still ends up in the list.
                while (records.Read())
                {
                    T entity = Instance.CreateFromDataReader<T>(records);
                    entity.IsChanged = false;

                    list.Add(entity);

                    if (token.IsCancellationRequested)
                    {
                        break;
                    }
                }
            }
            finally
            {
                records.Close();
            }

        }

        /// <summary>
        /// Fills the supplied list with the result of the query supplied in input and returns a list of solvoRix entities.
        /// </summary>
        /// <typeparam name="T">An solvoRix entity.</typeparam>
        /// <param name="selectQuery">The query to fill the list with.</param>
        /// <param name="parameters">The parameters to populate the query with.</param>
        public static IList<T> RequestList<T>(SelectQuery selectQuery, params object[] parameters) where T : Entity
        {
            if (selectQuery == null)
                throw new SolvorixException(Messages.CanNotFillTheListTheSuppliedSelectQueryIsNull);

            if (!isEntityTrackingEnabled)
                return instance.ExecuteRequestList<T>(selectQuery, parameters);
            else
            {
                ObservableCollection<T> list = instance.ExecuteRequestList<T>(selectQuery, parameters);

                Tracker.KeepTrackOf(list, selectQuery, parameters);
                foreach (T item in list)
                    Tracker.KeepTrackOfListItem(list, item);

                ListenToListEvents(list);
                return list;
            }
        }


        /// <summary>
        /// Fills the supplied list with the result of the query supplied in input.
        /// </summary>
        /// <typeparam name="T">An solvoRix entity.</typeparam>
        /// <param name="list">The list to fill.</param>
        /// <param name="selectQuery">The query to fill the list with.</param>
        /// <param name="parameters">The parameters to populate the query with.</param>
        public static void RequestListFill<T>(ObservableCollection<T> list, SelectQuery selectQuery,params object[] parameters) where T : Entity
        {
            if (selectQuery == null)
                throw new SolvorixException(Messages.CanNotFillTheListBecauseTheSuppliedSelectQueryIsNull);
            // The list is locked for the fill and the tracker registration together.
            lock (list)
            {
                instance.ExecuteListFill<T>(list, selectQuery, parameters);
                if (!isEntityTrackingEnabled)
                    return;

                Tracker.KeepTrackOf(list);
                foreach (T item in list)
                    Tracker.KeepTrackOfListItem(list, item);

                ListenToListEvents(list);
            }
        }
        

        /// <summary>
        /// Populates the supplied entity using the supplied IDataReader.
        /// </summary>
        /// <param name="entity">The entity to populate.</param>
        /// <param name="reader">The reader positioned on the entity record.</param>
        public static void RequestEntityPopulate(Entity entity, IDataReader reader)
        {
            if (entity == null || reader == null)
                throw new SolvorixException(Messages.CanNotPopulateTheEntityTheEntityItselfOrTheReaderAreNull);

            lock(entity)
                Instance.ExecuteEntityPopulate(entity, reader);
        }

        /// <summary>
        /// Refreshes the supplied entity by reloading all the properties from the database.
        /// </summary>
        /// <param name="entity">The entity to refresh.</param>
        public static void RequestEntityRefresh(Entity entity)
        {
            if (entity == null)
                throw new SolvorixException(Messages.TheEntityIsNullCanNotRefreshANullEntity);

            lock (entity)
            {
                // An entity that was never stored has nothing to reload and is returned unchanged.
                if (!entity.Persisted)
                    return;

                try
                {
                    string entityName = entity.GetType().Name;
                    using (IDbConnection connection = Rosetta.GetConnection())
                    {
                    IDbCommand command = Rosetta.GetCommand(MetadataStore.Queries[entityName].SelectQueries[0].ToString(), connection);

                    if (Rosetta.RunsOnSQLCe)
                        ((SqlCeCommand)command).Parameters.AddWithValue("@0", SolvorixServer.GetUniqueIdentifier(entity));
                    else
                        ((SqlCommand)command).Parameters.AddWithValue("@0", SolvorixServer.GetUniqueIdentifier(entity));

                    connection.Open();
                    using (IDataReader result = command.ExecuteReader())
                    {
                    // RequestEntityPopulate locks the same entity again on this thread, which lock
                    // allows. It also reloads relations. A missing row throws.
                    if (result.Read())
                        RequestEntityPopulate(entity, result);
                    else
                        throw new SolvorixException();
                    }
                    }

                    // The record is reloaded every time, so its cache time stamp is reset.
                    entity.CacheTag.ResetTimeStamp();
                }
                catch (Exception exception)
                {
                    throw new SolvorixException(Messages.ThereWasAnErrorDuringAnEntityRefresh, exception);
                }
            }
        }


        /// <summary>
        /// Deletes the supplied entity and removes it from the linked list (if existing) in case of
        /// parent-child relations.
        /// </summary>
        /// <param name="entity">The entity to delete.</param>
        public static void RequestEntityDelete(Entity entity)
        {
            if (entity == null)
                throw new SolvorixException("Can't delete supplied entity is null.");

            lock (entity)
            {
                // This an entity that never made it onto the database.
                if (!entity.Persisted)
                    entity.Dispose();

                Instance.ExecuteEntityDelete(entity);
                

                // When tracking is on, every list known to hold the entity loses it.
                if (IsEntityTrackingEnabled)
                {
                    var owners = Tracker.GetOwners(entity);

                    for (int i = 0; i < owners.Count; i++)
                    {
                        // Several lists may hold the entity being deleted; it is removed from each of them.
                        if (owners[i] is System.Collections.IList)
                        {
                            lock (owners)
                                ((IList)owners[i]).Remove(entity);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Persists the entity supplied in input onto the DBMS the Solvorix framework is connected to.
        /// </summary>
        /// <param name="entity">The entity to persist (as INSERT or UPDATE).</param>
        /// <param name="options">Saving options. Provided for finer control over the generated SQL.</param>
        public static void RequestSave(Entity entity, Entity.SaveOptions options)
        {
            if (entity == null)
                throw new SolvorixException("Can't call RequestSave with a null entity.");

            // This is read before the save, because the save sets Persisted to true.
            var isNewEntity = !entity.Persisted;

            Instance.ExecuteEntitySave(entity, options);

            if (isNewEntity)
            {
                Shadow shadow = Gateway.RequestShadow(entity.GetType().Name);
                // A new entity is cached under its runtime type and the identity assigned by the
                // save.
                ContextServer.Cache.Add(GetCacheKey(entity, entity.UniqueIdentifier), entity);
            }
        }
        #endregion

        /// <summary>
        /// Enables tracking of OUT-OF-BOX solvoRix entities.
        /// </summary>
        public static void EnableEntityTracking()
        {
            isEntityTrackingEnabled = true;
        }

        /// <summary>
        /// Disables tracking of OUT-OF-BOX solvoRix entities.
        /// </summary>
        public static void DisableEntityTracking()
        {
            isEntityTrackingEnabled = false;
        }

        /// <summary>
        /// Enables communication via remoting sink on TCP port 9090 channel.
        /// </summary>
        public static void EnableRemoting()
        {
            try
            {
                // Activator.GetObject only creates a proxy. The Initialize call below is the first
                // contact with the server, so connection errors surface inside this try.
                Instance = Activator.GetObject(typeof(Gateway),
                    "tcp://localhost:9090/Solvorix.rem") as Gateway;
                remoted = true;
                Instance.Initialize();
            }
            catch (Exception exception)
            {
                throw new SolvorixException(Messages.AnUnknowExceptionAroseWhileEnablingRemoting, exception);
            }
        }

        /// <summary>
        /// Disables communication via remoting.
        /// </summary>
        public static void DisableRemoting()
        {
            try
            {
                Instance = new Gateway();
                remoted = false;
                Instance.Initialize();
            }
            catch (Exception exception)
            {
                throw new SolvorixException(Messages.AnUnknownExceptionAroseWhileDisablingRemoting, exception);
            }
        }

        /// <summary>
        /// Makes it easier to request the deletion of all the entiites included in the list supplied.
        /// </summary>
        /// <param name="list">The list of entities to delete. Can be any enumerable type.</param>
        public static void RequestListPhysicalDelete(IEnumerable list)
        {

            if (list == null)
                throw new SolvorixException("Supplied list is null.");

            TransactionScope ts = null;
            // Each delete below opens its own connection inside this scope.
            if (EnableTransactions)
                ts = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.FromMinutes(5));
        
            // Disposing the completed scope commits it; a scope left open rolls back at its timeout.
            using (ts)
            {
                foreach (Entity entity in list)
                    RequestEntityDelete(entity);

                if (EnableTransactions && ts != null)
                    ts.Complete();
            }
        }

        /// <summary>
        /// Executes a text command and returns its result against the DBMS the Solvorix framework is connected to.
        /// </summary>
        /// <param name="commandText">The query text to execute.</param>
        /// <returns>A scalar object containing the result of the command executed.</returns>
        public static object ExecuteScalarCommand(string commandText)
        {
            // A null parameter array binds nothing.
            return ExecuteScalarCommand(commandText, null);
        }

        /// <summary>
        /// Executes a text command with the supplied parameters and returns its result against the DBMS the Solvorix framework is connected to.
        /// </summary>
        /// <param name="commandText">The query text to execute.</param>
        /// <param name="parameters">An array of objects that represent the command parameters in order.</param>
        /// <returns>A scalar object containing the result of the command executed.</returns>
        public static object ExecuteScalarCommand(string commandText, params object[] parameters)
        {
            return ExecuteScalarCommandTo(Gateway.MetadataStore.ConnectionString, commandText, parameters);
        }

        /// <summary>
        /// Executes a text command with the supplied parameters and returns its result against the DBMS the Solvorix framework is connected to.
        /// </summary>
        /// <param name="connectionString">The connection string of the storage archive to update.</param>
        /// <param name="commandText">The query text to execute.</param>
        /// <param name="parameters">An array of objects that represent the command parameters in order.</param>
        /// <returns>A scalar object containing the result of the command executed.</returns>
        public static object ExecuteScalarCommandTo(string connectionString, string commandText, params object[] parameters)
        {
            object returnValue = null;

            using (IDbConnection cn = Rosetta.GetConnection(connectionString))
            {
                IDbCommand cmd = Rosetta.GetCommand(commandText, cn);

                Gateway.Instance.PopulateCommand(ref cmd, parameters);

                cn.Open();
                returnValue = cmd.ExecuteScalar();
            }

            return returnValue;
        }
      
        /// <summary>
        /// Executes a text command using the provided database connection and transaction (prepared by the caller).
        /// </summary>
        /// <param name="commandText">The query text to execute.</param>
        /// <param name="connection">The open (and working) connection object to use for the command.</param>
        /// <param name="transaction">The working database transaction.</param>
        /// <param name="parameters">An array of objects that represent the command parameters in order.</param>
        /// <returns>A scalar object containing the result of the command executed.</returns>
        public static object ExecuteScalarCommandWithTransaction(string commandText, IDbConnection connection, IDbTransaction transaction, params object[] parameters)
        {
            object returnValue = null;

            // The caller owns the connection and transaction. They are neither opened nor closed
            // here.
            IDbCommand cmd = Rosetta.GetCommand(commandText, connection);
            cmd.Transaction = transaction;
            Gateway.Instance.PopulateCommand(ref cmd, parameters);
            returnValue = cmd.ExecuteScalar();

            return returnValue;
        }
        
        [SecurityPermissionAttribute(SecurityAction.Demand, Flags = SecurityPermissionFlag.Infrastructure)]
        public override object InitializeLifetimeService()
        {
            // A null lease keeps the remoted Gateway alive for as long as its host runs.
            return null;
        }

        /// <summary>
        /// Method for querying if a property type is nullable type
        /// </summary>
        /// <param name="theType">The type to check.</param>
        /// <returns>True if the type is a nullable type.</returns>
        private static bool IsNullableType(Type theType)
        {
            // For example, int? gives true, while int and string give false.
            return (theType.IsGenericType && theType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)));
        }

        /// <summary>
        /// Methods invoked through reflection with generic arguments.
        /// </summary>
        private static MethodInfo gatewayDeserializeMethod = typeof(Gateway).GetMethod("Deserialize", BindingFlags.NonPublic | BindingFlags.Static);
        /// <summary>
        /// These lookups are by name only. Renaming or overloading RequestEntity, RequestListFill
        /// or Deserialize breaks the reflection-based relation loading.
        /// </summary>
        private static MethodInfo gatewayRequestEntityMethodInfo = typeof(Gateway).GetMethod("RequestEntity");
        private static MethodInfo gatewayFillMethodInfo = typeof(Gateway).GetMethod("RequestListFill");

        /// <summary>
        /// Executes an SQL script on the provided database, stopping on the first exception produced by 
        /// one of the commands.
        /// </summary>
        /// <param name="script">The script to be executed.</param>
        public static void ExecuteScript(string script, bool throwException = true)
        {
            StringBuilder sb = new StringBuilder();

            // On SQL Server Compact the script is split on lines that read "GO". A batch runs when
            // a GO line follows it; a closing GO is added, so text after the last GO runs too.
            if (Rosetta.RunsOnSQLCe)
            {
                using (StringReader sr = new StringReader(script + Environment.NewLine + "GO"))
                {
                    string line = String.Empty;

                    using (IDbConnection cn = Rosetta.GetConnection())
                    {
                        cn.Open();
                        var transaction = Rosetta.GetTransaction(cn);
                        while ((line = sr.ReadLine()) != null)
                        {
                            line = line.Trim(); // some GO commands may come with leading spaces.
                            if (line.Equals("GO", StringComparison.OrdinalIgnoreCase))
                            {
                                // An empty batch, such as the one the closing GO ends after a
                                // script that ends with GO, has nothing to run.
                                if (sb.ToString().Trim().Length == 0)
                                    continue;

                                IDbCommand command = Rosetta.GetCommand(sb.ToString(), cn);

                                try
                                {
                                    command.ExecuteScalar();
                                }
                                catch
                                {
                                    // With throwException false, a failing batch is skipped and
                                    // the rest are committed together at the end.
                                    if (throwException)
                                    {
                                        transaction.Rollback();
                                        throw;
                                    }
                                }

                                sb.Remove(0, sb.Length);
                            }
                            else
                            {
                                // Lines starting with "--" are dropped. Comments placed after code
                                // on the same line are kept.
                                if (!line.StartsWith("--", StringComparison.OrdinalIgnoreCase))
                                    sb.AppendFormat("{0}{1}", line, Environment.NewLine);
                            }
                        }
                        transaction.Commit();
                    }
                }
            }
            else
            {
                ExecuteScalarCommand(script);
            }
        }
    }
}
