/*
 * Entity is the base for persisted objects. Its constructor adds to a shared instance counter,
 * builds a CacheTag with the lifetime from the type's metadata (Shadow), and fills private
 * relation fields with generic list instances made by reflection. Save, Delete and Refresh hand
 * the work to Gateway, with overridable hooks and events around some of these calls. Change
 * notification goes through the OnPropertyChanged/OnPropertyChanging chain, which marks the entity
 * changed unless notification is suspended. Equality and the string indexer rest on
 * UniqueIdentifier and on a static, lock-guarded cache of property descriptors for each type.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Transactions;
using System.Xml.Serialization;
using Ixnerix.Solvorix.Core.Cache;
using Ixnerix.Solvorix.Core.Metadata;

#endregion

namespace Ixnerix.Solvorix.Core
{
    [DataObject]
    [Serializable]
    public class Entity : ICacheable, INotifyPropertyChanging, INotifyPropertyChanged, IDisposable
    {
        #region Fields

        private object owningList;
        private object tag;
        private bool persisted;
        private bool isChangeNotificationSuspended;
        private CacheTag cacheTag;

        internal string CacheToken;
        private bool changed;
        /// <summary>
        /// Shared by every Entity subclass and keyed by runtime type; Shape guards it by locking
        /// the dictionary itself.
        /// </summary>
        [NonSerialized] private static Dictionary<Type, PropertyDescriptorCollection> shapes;
        private bool isShallowCopy;
        private object virtualKeyParentObject;
        private bool relationsLoaded;
        private bool blockLazyRelationListCreation;

        #endregion

        #region Enums

        /// <summary>
        /// Values are single bits, so they combine with |: PrimaryKeyIsGuid | CheckConcurrency
        /// gives 6. Test them with IsOptionSet.
        /// </summary>
        [Flags]
        public enum SaveOptions : short
        {
            /// <summary>
            /// When saving all clean children (not changed) will not be persisted 
            /// </summary>
            None = 0,
            /// <summary>
            /// Virtually related (multi-part) objects will be saved, using their own cache tokens re-assigned to the container Master object
            /// </summary>
            PersistVirtualRelation = 1,
            /// <summary>
            /// With this parameter strongly typed Guids will become primary and foreign keys
            /// </summary>
            PrimaryKeyIsGuid = 2,
            /// <summary>
            /// Use this option when you are handling data in multi-tiered environment
            /// </summary>
            CheckConcurrency = 4,
            /// <summary>
            /// Use this option to use the DB Insert or Update statements to handle the Save method
            /// </summary>
            InsertOrUpdate = 8,
            /// <summary>
            /// Use this option to prevent refreshing of the original entity after it is saved (refresh will bring back back AutoIncrement field, PK, etc)
            /// </summary>
            DoNotRefreshPropertiesAfterSave = 16,
            /// <summary>
            /// Use this option to prevent saving of bridged relations
            /// </summary>
            DoNotPersistBridgeRelations = 32,
            /// <summary>
            /// Use this option to prevent saving of list relations
            /// </summary>
            DoNotPersistListRelations = 64,
            /// <summary>
            /// Save the entity whatever its state (used for the unsaved members of a relation list)
            /// </summary>
            ForceOverwrite = 128,
            /// <summary>
            /// The caller waits for the save to complete
            /// </summary>
            BlockingCall = 256,
            /// <summary>
            /// The save is requested from a background thread
            /// </summary>
            BackgroundThread = 512,
            /// <summary>
            /// Errors of the save are not logged
            /// </summary>
            DontLogErrors = 1024,
            /// <summary>
            /// Unhandled exceptions of the save are not reported
            /// </summary>
            IgnoreUnhandledExceptions = 2048,
            /// <summary>
            /// The entity is saved even when it is not consistent
            /// </summary>
            AcceptInvalid = 4096
        } ;

        #endregion

        #region Contructors

        /// <summary>
        /// Runs once, before any use of the type, so Shape can lock on shapes without a null check.
        /// </summary>
        static Entity()
        {
            shapes = new Dictionary<Type, PropertyDescriptorCollection>();
        }

        /// <summary>
        /// An exception while the cache tag and relation lists are set up is thrown on as a
        /// SolvorixException, so no instance is made without its metadata or relation lists.
        /// </summary>
        public Entity()
        {
            // Interlocked keeps the count exact when entities are built on several threads. The
            // increment sits before the try, so constructions that then throw are counted too.
            Interlocked.Increment(ref GatewayMonitor.EntitiesInstatiated);

            try
            {
                cacheTag = new CacheTag();
                // The LifeTime setter writes into cacheTag, so this line must come after cacheTag
                // is created.
                LifeTime = Shadow.LifeTime;

                CreateRelationLists();
            }
            catch (Exception exception)
            {
                throw new SolvorixException("Can't set up the cache tag and relation lists of a new entity.", exception);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Walks the metadata relations and skips OneToOne. OneToMany gets a RelationList&lt;T&gt;
        /// and Bridged gets a BridgeRelationList&lt;T&gt;, each built with (relation, this). The
        /// list is stored in the field named by relation.PropertyName.
        /// </summary>
        private void CreateRelationLists()
        {
            object newRelationInstance = null;

            foreach (RelationBase relation in Shadow.Relations)
            {
                if (relation.RelationType == RelationType.OneToOne)
                    continue;
                else
                {
                    // Reset on each pass, so a relation of any other type writes null and not the
                    // previous relation's list.
                    newRelationInstance = null;

                    if (relation.RelationType == RelationType.OneToMany)
                    {
                        try
                        {
                            var pr = relation as ListRelation;

                            Type genClass = typeof (RelationList<>);
                            Type[] listTypeArgs = {pr.RelatedEntitiesType};
                            // With RelatedEntitiesType Order, target becomes RelationList<Order>.
                            Type target = genClass.MakeGenericType(listTypeArgs);

                            newRelationInstance = Activator.CreateInstance(target, new object[] {pr, this});
                        }
                        catch (Exception e)
                        {
                            throw;
                        }
                    }
                    else if (relation.RelationType == RelationType.Bridged)
                    {
                        try
                        {
                            var br = relation as BridgedRelation;

                            Type genClass = typeof (BridgeRelationList<>);
                            Type[] listTypeArgs = {br.RelatedEntitiesType};
                            Type target = genClass.MakeGenericType(listTypeArgs);

                            newRelationInstance = Activator.CreateInstance(target, new object[] {br, this});
                        }
                        catch (Exception e)
                        {
                            throw;
                        }
                    }

                    // false means a missing field, or a value the field can't take, is skipped
                    // silently. The relation property then has no list.
                    SetFieldValue(relation.PropertyName, newRelationInstance, false);
                }
            }
        }

        /// <summary>
        /// Empty hooks for subclasses. The creation pair runs only through CallOnObjectCreated and
        /// CallOnBeforeObjectCreation, and the save pair through Save(SaveOptions). No code in this
        /// class calls OnObjectChanged.
        /// </summary>
        protected virtual void OnObjectCreated()
        {
        }

        protected virtual void OnBeforeObjectCreation()
        {
        }

        protected virtual void OnObjectChanged()
        {
        }

        protected virtual void OnBeforeSave()
        {
        }

        protected virtual void OnAfterSave()
        {
        }

        #endregion

        internal string StringRepresentation
        {
            // Gives text such as "Entity: Customer Uid: 42".
            get { return string.Format("Entity: {0} Uid: {1}", Shadow.EntityName, UniqueIdentifier); }
        }

        public bool IsShallowCopy
        {
            get { return isShallowCopy; }
            set { isShallowCopy = value; }
        }

        [XmlIgnore]
        public Entity Me
        {
            get { return this; }
        }

        #region INotifyPropertyChanging Members

        /// <summary>
        /// Within this class the flag is only ever set to true, by OnPropertyChanged. EntityChanged
        /// fires only when the value really changes, so repeated sets to true raise it once.
        /// </summary>
        [XmlIgnore]
        public bool IsChanged
        {
            get { return changed; }
            protected internal set
            {
                if (changed != value)
                {
                    changed = value;

                    if (EntityChanged != null)
                        EntityChanged(this, EventArgs.Empty);
                }
            }
        }

        public virtual bool IsConsistent
        {
            get { return true; }
        }

        /// <summary>
        /// Worked out anew by SolvorixServer on every read. Equals and == depend on it.
        /// </summary>
        public object UniqueIdentifier
        {
            get { return SolvorixServer.GetUniqueIdentifier(this); }
        }

        public event EventHandler EntityChanged;

        #endregion

        #region BusinessObject Members

        [XmlIgnore]
        public TimeSpan LifeTime
        {
            get { return cacheTag.LifeTime; }
            set { cacheTag.LifeTime = value; }
        }

        #endregion

        internal bool BlockLazyRelationListCreation
        {
            get { return blockLazyRelationListCreation; }
            set { blockLazyRelationListCreation = value; }
        }

        public bool RelationsLoaded
        {
            get { return relationsLoaded; }
            internal set { relationsLoaded = value; }
        }

        [XmlIgnore]
        public bool IsChangeNotificationSuspended
        {
            get { return isChangeNotificationSuspended; }
            set { isChangeNotificationSuspended = value; }
        }

        internal object VirtualKeyParentObject
        {
            get { return virtualKeyParentObject; }
            set { virtualKeyParentObject = value; }
        }

        [XmlIgnore]
        public Collection<object> Owners
        {
            get
            {
                // Throws unless entity tracking is enabled in Gateway.
                if (!Gateway.IsEntityTrackingEnabled)
                    throw new SolvorixException(Messages.TheOwnersPropertyIsNotAvailableWhenTheEntityTrackingIsNotEnabled);

                return Tracker.GetOwners(this);
            }
        }

        [XmlIgnore]
        public bool Persisted
        {
            get { return persisted; }
            set
            {
                // PersistedValueChanged fires only when the value flips, not on every assignment.
                if (persisted != value)
                {
                    persisted = value;

                    if (persistedValueChanged != null)
                        persistedValueChanged(this, EventArgs.Empty);
                }
            }
        }

        [XmlIgnore]
        public object Tag
        {
            get { return tag; }
            set
            {
                // Both sides are object, so this compares references. Assigning a boxed 5 twice
                // counts as two changes and raises PropertyChanged twice. It also sets IsChanged.
                if (tag != value)
                {
                    tag = value;
                    OnPropertyChanged("Tag");
                }
            }
        }

        /// <summary>
        /// The handler fields are kept out of serialization, so subscribers are not serialized with
        /// the entity.
        /// </summary>
        [NonSerialized] private EventHandler persistedValueChanged;

        public event EventHandler PersistedValueChanged
        {
            add { persistedValueChanged += value; }
            remove { persistedValueChanged -= value; }
        }

        [NonSerialized] private PropertyChangedEventHandler propertyChangedEventHandler;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChangedEventHandler += value; }
            remove { propertyChangedEventHandler -= value; }
        }

        [NonSerialized] private PropertyChangingEventHandler propertyChangingEventHandler;

        public event PropertyChangingEventHandler PropertyChanging
        {
            add { propertyChangingEventHandler += value; }
            remove { propertyChangingEventHandler -= value; }
        }

        /// <summary>
        /// Property descriptors are built once per concrete type and reused by the indexer. The
        /// final read is done under the same lock.
        /// </summary>
        [XmlIgnore]
        public PropertyDescriptorCollection Shape
        {
            get
            {
                // Monitor.Enter with the ref flag tells the finally block whether the lock was
                // really taken, so Exit runs only then.
                bool mlockTaken = false;
                try
                {
                    Monitor.Enter(Entity.shapes, ref mlockTaken);
                    // Descriptors come from the first instance of a type that reaches this line.
                    // Every later instance of that type reuses that collection.
                    if (!shapes.ContainsKey(GetType())) shapes.Add(GetType(), TypeDescriptor.GetProperties(this));
                    return shapes[GetType()];
                }
                finally
                {
                    if (mlockTaken) Monitor.Exit(Entity.shapes);
                }
            }
        }

        #region Operators

        /// <summary>
        /// True when any bit of value is set in option. Example: option 12 (CheckConcurrency |
        /// InsertOrUpdate) and value 8 give 12 &amp; 8 = 8, so true. A value of None always gives
        /// false.
        /// </summary>
        public static bool IsOptionSet(SaveOptions option, SaveOptions value)
        {
            return !((option & value) == 0);
        }

        /// <summary>
        /// Two entities of the same runtime type compare their identifiers when both are Guid or
        /// both are int; any other pair throws. An object of a different type is compared with the
        /// raw identifier, so an entity whose identifier is int 42 equals 42.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (obj.GetType() == GetType())
            {
                if (UniqueIdentifier is Guid && ((Entity) obj).UniqueIdentifier is Guid)
                    return (Guid) UniqueIdentifier == (Guid) ((Entity) obj).UniqueIdentifier;

                if (UniqueIdentifier is int && ((Entity) obj).UniqueIdentifier is int)
                    return (int) UniqueIdentifier == (int) ((Entity) obj).UniqueIdentifier;

                throw new SolvorixException("Fatal exception in Equals operand.");
            }

            if (obj.GetType() == UniqueIdentifier.GetType())
                return obj.Equals(UniqueIdentifier);
            else
                return false;
        }

        /// <summary>
        /// The right operand is object, so entity == 42 compiles. ReferenceEquals makes two nulls
        /// equal. Identifiers that are neither int nor Guid fall through to false here, whereas
        /// Equals throws.
        /// </summary>
        public static bool operator ==(Entity a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            if (((object) a == null) || (b == null))
            {
                return false;
            }

            // Read once and reused, because each read goes through SolvorixServer again.
            object p = a.UniqueIdentifier;

            if (a.GetType() == b.GetType())
            {
                if (p.GetType() == typeof (int))
                    return (int) p == (int) ((Entity) b).UniqueIdentifier;

                if (p.GetType() == typeof (Guid))
                    return (Guid) p == (Guid) ((Entity) b).UniqueIdentifier;
            }

            if (p.GetType() == b.GetType())
            {
                if (p.GetType() == typeof (int))
                    return (int) p == (int) b;

                if (p.GetType() == typeof (Guid))
                    return (Guid) p == (Guid) b;
            }

            return false;
        }

        public static bool operator !=(Entity a, object b)
        {
            return !(a == b);
        }

        #endregion

        [XmlIgnore]
        public CacheTag CacheTag
        {
            get { return cacheTag; }
            set { cacheTag = value; }
        }

        public object this[string propertyName]
        {
            get
            {
                // Find ignores case here, so this["customername"] finds CustomerName. A name that
                // isn't found throws SolvorixException.
                PropertyDescriptor pd = Shape.Find(propertyName, true);

                if (pd != null)
                    return pd.GetValue(this);

                throw new SolvorixException(Messages.PropertyNotFoundOnEntityError, propertyName, Shadow.FriendlyName);
            }
            set
            {
                PropertyDescriptor pd = Shape.Find(propertyName, true);

                if (pd != null)
                    pd.SetValue(this, value);
                else
                    throw new SolvorixException(Messages.PropertyNotFoundOnEntityError, propertyName, Shadow.FriendlyName);
            }
        }

        [XmlIgnore]
        public Metadata.Shadow Shadow
        {
            // Metadata is found by the runtime type's short Name on every access. Two types with
            // the same name in different namespaces get the same Shadow.
            [DebuggerStepThrough]
            get { return Gateway.RequestShadow(GetType().Name); }
        }

        /// <summary>
        /// There is no nesting count: one Resume ends any number of Suspend calls. While suspended,
        /// the events are not raised and IsChanged is not set either.
        /// </summary>
        public void SuspendChangeNotification()
        {
            IsChangeNotificationSuspended = true;
        }

        public void ResumeChangeNotification()
        {
            IsChangeNotificationSuspended = false;
        }

        /// <summary>
        /// When lazy creation is blocked, nothing is requested and relationsLoaded keeps its value.
        /// </summary>
        protected void LoadRelations()
        {
            if (!blockLazyRelationListCreation)
            {
                Gateway.RequestRelationCreation(this);
                relationsLoaded = true;
            }
        }

        #region CacheDependency Members

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (isChangeNotificationSuspended)
                return;

            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanging(string propertyName)
        {
            if (isChangeNotificationSuspended)
                return;

            OnPropertyChanging(new PropertyChangingEventArgs(propertyName));
        }

        #endregion

        #region ICacheable Members

        public void Dispose()
        {
            // Only the cache tag is released. Event subscribers stay attached.
            cacheTag.Dispose();
        }

        /// <summary>
        /// No code in this class raises BeforeSave, Saved or OwnerChanged. Delete raises Deleting
        /// and Deleted.
        /// </summary>
        public event EventHandler<SolvorixEntityEventArgs<Entity>> BeforeSave;
        public event EventHandler<SolvorixEntityEventArgs<Entity>> Saved;
        public event EventHandler<SolvorixEntityEventArgs<Entity>> OwnerChanged;
        public event EventHandler<SolvorixEntityEventArgs<Entity>> Deleting;
        public event EventHandler<SolvorixEntityEventArgs<Entity>> Deleted;

        [DebuggerStepThrough]
        public virtual void Save()
        {
            Save(SaveOptions.None);
        }

        /// <summary>
        /// The hooks run around the gateway save in this order: OnBeforeSave, then the save, then
        /// OnAfterSave. A failure in either hook is wrapped in SolvorixException. A failing
        /// OnBeforeSave stops the save, and a failing OnAfterSave surfaces after the data has
        /// already been saved. The BeforeSave and Saved events are not raised here.
        /// </summary>
        [DebuggerStepThrough]
        public virtual void Save(SaveOptions options)
        {
            try
            {
                OnBeforeSave();
            }
            catch (Exception e)
            {
                throw new SolvorixException("Exception in the OnBeforeSave method.", e);
            }

            // Exceptions from the gateway pass through unwrapped, and OnAfterSave does not run
            // then.
            Gateway.RequestSave(this, options);

            try
            {
                OnAfterSave();
            }
            catch (Exception e)
            {
                throw new SolvorixException("Exception in the OnAfterSave method.", e);
            }
        }

        [DebuggerStepThrough]
        public virtual void Delete()
        {
            // Deleting is raised before the gateway call. An exception from a handler stops the
            // delete. If the gateway throws, Deleted is not raised.
            if (Deleting != null) Deleting(this, new SolvorixEntityEventArgs<Entity>(this));

            Gateway.RequestEntityDelete(this);

            if (Deleted != null) Deleted(this, new SolvorixEntityEventArgs<Entity>(this));
        }

        [DebuggerStepThrough]
        public void Refresh()
        {
            // An entity that was never persisted has nothing to reload, so the call does nothing.
            if (!persisted)
                return;
            Gateway.RequestEntityRefresh(this);
        }

        #region Private methods

        /// <summary>
        /// Looks the field up among non-public instance fields, ignoring case, so public fields are
        /// never found. DBNull is stored as null, so a database null can be assigned to a reference
        /// or nullable field. With throwException false, a missing field or a failed set is
        /// ignored.
        /// </summary>
        public void SetFieldValue(string fieldName, object value, bool throwException)
        {
            FieldInfo fi =
                GetType().GetField(fieldName,
                                                                  BindingFlags.IgnoreCase | BindingFlags.Instance |
                                                                  BindingFlags.NonPublic);

            if (throwException && fi == null)
                throw new SolvorixException("Cant set field value. Supplied field instance is null.");

            if (fi == null)
            {
                return;
            }

            try
            {
                fi.SetValue(this, value == DBNull.Value ? null : value);
            }
            catch
            {
                if (throwException)
                    throw;
            }
        }

        /// <summary>
        /// These internal bridges let other code in the assembly fire the protected creation hooks.
        /// </summary>
        internal void CallOnObjectCreated()
        {
            OnObjectCreated();
        }

        internal void CallOnBeforeObjectCreation()
        {
            OnBeforeObjectCreation();
        }

        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (isChangeNotificationSuspended)
                return;

            // IsChanged is set before the name check. OnPropertyChanged("") still marks the entity
            // changed and may raise EntityChanged, but it raises no PropertyChanged.
            IsChanged = true;

            if (String.IsNullOrEmpty(e.PropertyName))
                return;

            if (propertyChangedEventHandler != null)
                propertyChangedEventHandler(this, e);
        }

        private void OnPropertyChanging(PropertyChangingEventArgs e)
        {
            if (isChangeNotificationSuspended)
                return;

            // The changing path never touches IsChanged. It only drops empty names and forwards to
            // subscribers.
            if (String.IsNullOrEmpty(e.PropertyName))
                return;

            if (propertyChangingEventHandler != null)
                propertyChangingEventHandler(this, e);
        }

        #endregion Private methods

        #endregion
    }
}
