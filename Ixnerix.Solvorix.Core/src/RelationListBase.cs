using System.Collections.Generic;
using System.Data;
using Ixnerix.Solvorix.Core.Metadata;
using System.Text;
using System.Globalization;
using System;


namespace Ixnerix.Solvorix.Core
{
    /// <summary>
    /// Represent the generic version of a relation list which can act as both a one-to-many and a many-to-many manager.
    /// If a relation of type one-to-many is passed as the underlying relation, the class behave as a strongly typed 
    /// observable collection object decorated with extra methods. In case the underlying object is an instance of 
    /// BridgedRelation, the relation list is able to track changes made to the collection in comparison to the persisted state.
    /// </summary>
    [Serializable]
    public class RelationListBase<T> : SolvorixObservableCollection<T> where T : Entity
    {
        /// <summary>
        /// The underlying relation which determine whether the list acts like an abstract observable collection
        /// or as a tracking list for many-to-many collections.
        /// </summary>
        private RelationBase relation;
        /// <summary>
        /// A collection of operations either DELETE, INSERT, UPDATE performed on the relation list.
        /// </summary>
        private readonly Stack<ListOperation> operations;
        /// <summary>
        /// A pointer to the entity instance owning the parents (Left Entity).
        /// </summary>
        private Entity owner;
        /// <summary>
        /// Set to true in order to suspend tracking of relations by the underlying observablecollection
        /// when list items are being added.
        /// </summary>
        private bool suspendTracking;
        private bool loaded;

        public bool Loaded
        {
            get { return loaded; }
            set { loaded = value; }
        }

        /// <summary>
        /// Gets a collection of ListOperation items representing the modifications occurred to the 
        /// underlying collection since the initial load/save.
        /// </summary>
        protected Stack<ListOperation> Operations
        {
            get { return operations; }
        }

        /// <summary>
        /// Reference to the entity which provides this collection (Left entity).
        /// </summary>
        public Entity Owner
        {
            get { return owner; }
        }

        /// <summary>
        /// The underlying relation which provides this RelationList.
        /// </summary>
        internal RelationBase Relation
        {
            get { return relation; }
        }
        
        /// <summary>
        /// A default List constructor must not exist in order for the underlying observable collection 
        /// object from behaving with unexpected results at runtime.
        /// </summary>
        private RelationListBase()
        {
            // Every public constructor chains here, so operations is never null.
            operations = new Stack<ListOperation>();
        }

        /// <summary>
        /// Initialize a new instance of RelationList<T> object.
        /// </summary>
        /// <param name="relation">One-to-many or bridged relation.</param>
        public RelationListBase(RelationBase relation, Entity owner)
            : this()
        {
            // Only a bridged or a list relation is accepted; any other type, including null,
            // throws. A null owner is not rejected here.
            if (relation is BridgedRelation || relation is ListRelation)
            {
                this.relation = relation;
                this.owner = owner;

            }
            else
            {
                throw new SolvorixException("Unknown relations type. Expecting a bridge or a list relation.");
            }
        }
        
        /// <summary>
        /// Save all changes to the database.
        /// </summary>
        public void Save()
        {
            // Null connection and transaction make InternalSave run each bridge statement through
            // Gateway.ExecuteScalarCommand rather than inside a caller's transaction.
            this.InternalSave(null, null);
        }

        /// <summary>
        /// While active the list will neither record the changes to the relations, nor update the entities contained within.
        /// </summary>
        public void SuspendTracking()
        {
            suspendTracking = true;
        }

        /// <summary>
        /// Stop suspending relations tracking.
        /// </summary>
        public void ResumeTracking()
        {
            suspendTracking = false;
        }

        /// <summary>
        /// Delete each member of the collection.
        /// In case of bridged relation only the bridge row will be removed not the entities of the collection.
        /// </summary>
        public void Delete()
        {
            // Each member is deleted first. Clear then goes through ClearItems, which records a
            // Delete operation per remaining item unless tracking is suspended.
            for (int i = this.Count - 1; i >= 0; i--)
            {
                T entity = this[i];
                entity.Delete();
            }
            this.Clear();
        }
        
        /// <summary>
        /// Remove a member from the collection and store the operation to delete the reference of the corresponding entities
        /// from the owned relation.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            T item = this[index];
            // Like InsertItem and ClearItems, no Delete is recorded while tracking is
            // suspended. The parent key stays null if the owner is not yet persisted.
            if (!suspendTracking)
            {
                ListOperation operation = new ListOperation(OperationType.Delete, owner, item.UniqueIdentifier);
                operations.Push(operation);
            }
            owner.IsChanged = true;
            base.RemoveItem(index);
            
        }

        /// <summary>
        /// When the collection is cleared, all bridge rows pointing to the owner of the underlying relation are being removed.
        /// No collection members are being deleted.
        /// </summary>
        protected override void ClearItems()
        {
            if (!suspendTracking)
            {
                foreach (Entity e in this)
                {
                    ListOperation operation = new ListOperation(OperationType.Delete, owner, e.UniqueIdentifier);
                    operations.Push(operation);

                }
            }
            
            // The owner is flagged as changed even when tracking is suspended or the list is
            // already empty.
            Owner.IsChanged = true;
            base.ClearItems();
        }

        /// <summary>
        /// Whenever a new item is added to the collection, the underlying base store a corresponding observe and record the respective operation.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            //Avoid adding null entity references to the collection.
            if (item==null)
                throw new SolvorixException("Can't insert a null item.");
            // With tracking suspended, the item is added without any bridge row operation being
            // recorded.
            if (!suspendTracking)
            {

                ListOperation operation = new ListOperation(OperationType.Insert, owner, item);
                operations.Push(operation);
            }
            Owner.IsChanged = true;
            base.InsertItem(index, item);
        }
        

        /// <summary>
        /// Save all the changes on the database.
        /// </summary>
        internal void InternalSave(IDbConnection connection, IDbTransaction transaction)
        {
            //Save all the items so to generate the identity for the new objects before setting up relations.
            if (relation is ListRelation || relation is BridgedRelation)
            {
                // Unsaved members are saved first, so they have an identity before any bridge row
                // refers to them.
                foreach (T entity in this)
                {
                    if (!entity.Persisted)
                        Gateway.Instance.ExecuteEntitySave(entity, Entity.SaveOptions.ForceOverwrite, transaction, connection, false,true);
                }
            }
            
            // A list relation has no bridge table, so nothing more is written.
            if (relation is ListRelation)
                return;

            BridgedRelation bridgedRelation = relation as BridgedRelation;
            // The stack is reordered so operations are popped oldest first, and it is empty once the loop completes.
            ListOperation[] pending = operations.ToArray();
            operations.Clear();
            foreach (ListOperation p in pending)
                operations.Push(p);
            while (operations.Count > 0)
            {
                ListOperation op = operations.Pop();
                StringBuilder sb = new StringBuilder();

                #region Insert, update or delete.
                switch (op.Type)
                {
                    case OperationType.Delete:
                        sb.Append("DELETE FROM ");
                        break;
                    case OperationType.Insert:
                        sb.Append("INSERT INTO ");
                        break;
                    case OperationType.Update:
                        sb.Append("UPDATE ");
                        break;
                    default:
                        throw new SolvorixException("Unknown operation type.");
                }

                #endregion //Insert, update or delete.
                
                // The table and column names go into the SQL text as they are; only the two keys
                // are passed as the parameters @0 and @1.
                sb.Append(bridgedRelation.BridgeTableName);
                
                switch (op.Type)
                {
                    case OperationType.Delete:
                        sb.AppendFormat(CultureInfo.InvariantCulture, " WHERE {0} = @0 AND {1} = @1", bridgedRelation.ParentObjectColumnName, bridgedRelation.ChildObjectColumnName);
                        break;
                    case OperationType.Insert:
                        // WITH (ROWLOCK) is a SQL Server table hint asking for row-level locks on
                        // the inserted row.
                        sb.AppendFormat(CultureInfo.InvariantCulture, " WITH (ROWLOCK) ({0},{1}) VALUES (@0, @1)",bridgedRelation.ParentObjectColumnName, bridgedRelation.ChildObjectColumnName);
                        break;
                    case OperationType.Update:
                        sb.AppendFormat(CultureInfo.InvariantCulture, " SET ({0} = @0, {1} = @1) WHERE {0} = @2 AND {1} = @1", bridgedRelation.ParentObjectColumnName, bridgedRelation.ChildObjectColumnName,bridgedRelation.ParentObjectColumnName,bridgedRelation.ChildObjectColumnName);
                        break;
                    default:
                        throw new SolvorixException("Unknown operation type.");
                }
                // A null parent key means the owner was not persisted when the operation was
                // recorded and its key has not been set since.
                if (op.ParentKey == null)
                    throw new SolvorixException("Parent key is null.");
                if (op.ChildKey == null)
                    throw new SolvorixException("Child entity pk is null.");
                // Both a transaction and a connection are needed to run in the caller's
                // transaction. Otherwise the statement goes through Gateway.ExecuteScalarCommand
                // with only the two keys.
                if (transaction != null && connection != null)
                    Gateway.ExecuteScalarCommandWithTransaction(sb.ToString(), connection, transaction, op.ParentKey, op.ChildKey);
                else
                    Gateway.ExecuteScalarCommand(sb.ToString(),new object[]{op.ParentKey,op.ChildKey});
            }
        }
    }

    /// <summary>
    /// This is a container class wich stores the same values of its base..and provide a direct reference
    /// to the left entity owning it.
    /// </summary>
    [Serializable]
    public class RelationList<T>:RelationListBase<T>where T:Entity
    {
        /// <summary>
        /// Adds nothing to the base, so either a bridged or a list relation is accepted.
        /// </summary>
        public RelationList(RelationBase relation, Entity owner)
            : base(relation, owner)
        { }
    }


    /// <summary>
    /// This is a container class wich stores the same values of its base..and provide a direct reference
    /// to the left entity owning it.
    /// </summary>
    public class BridgeRelationList<T> : RelationListBase<T> where T : Entity
    {
        /// <summary>
        /// The base constructor runs before this null check, so the relation type is validated
        /// first.
        /// </summary>
        public BridgeRelationList(RelationBase relation, Entity owner)
            : base(relation, owner)
        {
            if (owner == null)
                throw new SolvorixException("Owner is null.");

            // When the owner gets persisted, pending operations are re-keyed. This covers children
            // that were added while the owner still had no key.
            owner.PersistedValueChanged += (sender, e) =>
            {
                //Avoid trying to update the parent key of the operations if the owner of the list doesn't have be saved yet.
                if (!Owner.Persisted)
                    return;

                UpdateOperationsParentKey();
            };
        }
        /// <summary>
        /// Replace all the old parent keys using the new value of its owner's primary key get accessor.
        /// </summary>
        internal void UpdateOperationsParentKey()
        {
            // This overwrites the parent key of every pending operation, including those that
            // already had one.
            foreach (ListOperation op in Operations)
                op.UpdateParentKey(Owner.UniqueIdentifier);
            
        }
    }
    


    /// <summary>
    /// Store the data for any operation that has been done on a relation list.
    /// </summary>
    [Serializable]
    public class ListOperation
    {
        /// <summary>
        /// The value of hte Primary key of the parent object which is provided so the operation can be set up.
        /// </summary>
        private object parentKey;
        /// <summary>
        /// The value of the primary key of the child record on which the operation will apply.
        /// </summary>
        private readonly object childKey;
        /// <summary>
        /// The child entity of an insert, whose key is read when the operation is saved, after
        /// an unsaved child has been given its identity.
        /// </summary>
        private readonly Entity child;
        /// <summary>
        /// The type of the operation which can be INSERT, UPDATE, DELETE.
        /// </summary>
        private readonly OperationType type;

        /// <summary>
        /// Gets a value which identify the operation type.
        /// </summary>
        public OperationType Type 
        {
            get { return type; } 
        }

        /// <summary>
        /// Gets the parent key value.
        /// </summary>
        public object ParentKey 
        {
            get { return parentKey; } 
        }

        /// <summary>
        /// Gets the child key value.
        /// </summary>
        public object ChildKey
        {
            get { return child != null ? child.UniqueIdentifier : childKey; }
        }
        
        /// <summary>
        /// Initialize a new instance of ListOperation class.
        /// </summary>
        /// <param name="type">Operation type.</param>
        /// <param name="owner">The owner of the relation list.</param>
        /// <param name="childKey">The value of the primary key for the child record.</param>
        public ListOperation(OperationType type, Entity owner, object childKey)
        {
            this.type = type;
            this.childKey = childKey;
            // The parent key stays null until UpdateParentKey is called if the owner has not been
            // saved yet.
            if (owner.Persisted)
                this.parentKey = owner.UniqueIdentifier;
        }


        /// <summary>
        /// Initialize a new instance of ListOperation class on a child entity.
        /// </summary>
        public ListOperation(OperationType type, Entity owner, Entity child)
            : this(type, owner, child.UniqueIdentifier)
        {
            this.child = child;
        }

        /// <summary>
        /// Update the parent key value.
        /// </summary>
        public void UpdateParentKey(object parentKey)
        {
            this.parentKey = parentKey;
        }
    
    }

}
