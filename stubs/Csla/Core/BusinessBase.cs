// Stand-in for CSLA .NET's BusinessBase (non-generic core): written from this product's callers; not the library's code.
namespace Csla.Core
{
    using System;
    using System.ComponentModel;

    using Csla.Core.FieldManager;
    using Csla.Rules;
    using Csla.Security;

    /// <summary>
    /// State and property handling shared by every editable business object: new / dirty /
    /// deleted / child flags, registered property values, validation rules and change
    /// notification.
    /// </summary>
    [Serializable]
    public abstract class BusinessBase : IEditableObjectState, IRuleTarget, INotifyPropertyChanged
    {
        private readonly FieldDataManager fieldManager;
        private readonly BusinessRules businessRules;
        private bool isNew = true;
        private bool isDirty = true;
        private bool isDeleted;
        private bool isChild;
        private object parent;

        [NonSerialized]
        private int bypassPropertyChecks;

        /// <summary>
        /// Raised when a property value changes.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Creates the object: new and dirty until the data portal marks it otherwise.
        /// </summary>
        protected BusinessBase()
        {
            fieldManager = new FieldDataManager(this);
            businessRules = new BusinessRules(this);
        }

        #region Managers

        /// <summary>
        /// Gets the holder of the registered property values (and child objects).
        /// </summary>
        protected FieldDataManager FieldManager
        {
            get { return fieldManager; }
        }

        /// <summary>
        /// Gets the validation rules of this object.
        /// </summary>
        protected BusinessRules BusinessRules
        {
            get { return businessRules; }
        }

        /// <summary>
        /// Adds the validation rules of the type (called once per type).
        /// </summary>
        protected virtual void AddBusinessRules()
        {
        }

        void IRuleTarget.AddRules()
        {
            AddBusinessRules();
        }

        object IRuleTarget.ReadPropertyValue(IPropertyInfo property)
        {
            return fieldManager.GetValue(property);
        }

        #endregion

        #region Status

        /// <summary>Gets whether the object has never been saved.</summary>
        public virtual bool IsNew
        {
            get { return isNew; }
        }

        /// <summary>Gets whether the object is marked for deletion.</summary>
        public virtual bool IsDeleted
        {
            get { return isDeleted; }
        }

        /// <summary>Gets whether the object or any child held in its properties has changes.</summary>
        public virtual bool IsDirty
        {
            get { return IsSelfDirty || fieldManager.IsChildDirty(); }
        }

        /// <summary>Gets whether the object's own values have changes.</summary>
        public virtual bool IsSelfDirty
        {
            get { return isDirty; }
        }

        /// <summary>Gets whether the object and its children break no rule.</summary>
        public virtual bool IsValid
        {
            get { return IsSelfValid && fieldManager.IsChildValid(); }
        }

        /// <summary>Gets whether the object itself breaks no rule.</summary>
        public virtual bool IsSelfValid
        {
            get { return businessRules.IsValid; }
        }

        /// <summary>Gets whether the object is a child, saved only with its parent.</summary>
        public bool IsChild
        {
            get { return isChild; }
        }

        /// <summary>Gets whether Save would do anything and is allowed to.</summary>
        public virtual bool IsSavable
        {
            get { return IsDirty && (IsValid || IsDeleted) && !isChild; }
        }

        /// <summary>Gets the object or list this child belongs to.</summary>
        protected object Parent
        {
            get { return parent; }
        }

        /// <summary>Marks the object as new (and dirty): saving it inserts it.</summary>
        protected void MarkNew()
        {
            isNew = true;
            isDeleted = false;
            MarkDirty();
        }

        /// <summary>Marks the object as stored and unchanged: saving it updates it.</summary>
        protected void MarkOld()
        {
            isNew = false;
            MarkClean();
        }

        /// <summary>Marks the object as changed.</summary>
        protected void MarkDirty()
        {
            MarkDirty(false);
        }

        /// <summary>
        /// Marks the object as changed.
        /// </summary>
        /// <param name="suppressEvent">True to raise no PropertyChanged for the change.</param>
        protected void MarkDirty(bool suppressEvent)
        {
            isDirty = true;
            if (!suppressEvent && bypassPropertyChecks == 0)
            {
                OnPropertyChanged(string.Empty);
            }
        }

        /// <summary>Marks the object as unchanged.</summary>
        protected void MarkClean()
        {
            isDirty = false;
        }

        /// <summary>Marks the object for deletion on the next save.</summary>
        protected void MarkDeleted()
        {
            isDeleted = true;
            MarkDirty();
        }

        /// <summary>Marks the object as a child, saved only through its parent.</summary>
        protected void MarkAsChild()
        {
            isChild = true;
        }

        /// <summary>
        /// Marks a root object for deletion; the next Save deletes it.
        /// </summary>
        public virtual void Delete()
        {
            if (isChild)
            {
                throw new NotSupportedException("A child object is deleted by removing it from its parent.");
            }

            MarkDeleted();
        }

        #endregion

        #region Property access

        /// <summary>
        /// Gets an object which, while not disposed, lets property setters skip authorization,
        /// rules and change notification.
        /// </summary>
        protected IDisposable BypassPropertyChecks
        {
            get { return new BypassScope(this); }
        }

        [Serializable]
        private sealed class BypassScope : IDisposable
        {
            private BusinessBase owner;

            public BypassScope(BusinessBase owner)
            {
                this.owner = owner;
                owner.bypassPropertyChecks++;
            }

            public void Dispose()
            {
                if (owner != null)
                {
                    owner.bypassPropertyChecks--;
                    owner = null;
                }
            }
        }

        /// <summary>
        /// Gets a property value.
        /// </summary>
        protected P GetProperty<P>(PropertyInfo<P> propertyInfo)
        {
            return GetProperty(propertyInfo, NoAccessBehavior.SuppressException);
        }

        /// <summary>
        /// Gets a property value. The product registers no property-level authorization rules,
        /// so reading is always allowed.
        /// </summary>
        protected P GetProperty<P>(PropertyInfo<P> propertyInfo, NoAccessBehavior noAccess)
        {
            return ReadProperty(propertyInfo);
        }

        /// <summary>
        /// Sets a property value: marks the object dirty, runs the property's rules and raises
        /// PropertyChanged when the value differs.
        /// </summary>
        protected void SetProperty<P>(PropertyInfo<P> propertyInfo, P newValue)
        {
            SetProperty(propertyInfo, newValue, NoAccessBehavior.ThrowException);
        }

        /// <summary>
        /// Sets a property value. The product registers no property-level authorization rules,
        /// so writing is always allowed.
        /// </summary>
        protected void SetProperty<P>(PropertyInfo<P> propertyInfo, P newValue, NoAccessBehavior noAccess)
        {
            if (propertyInfo == null)
            {
                throw new ArgumentNullException("propertyInfo");
            }

            var oldValue = ReadProperty(propertyInfo);
            if (Equals(oldValue, newValue))
            {
                return;
            }

            fieldManager.SetValue(propertyInfo, newValue);
            MarkDirty(true);

            if (bypassPropertyChecks > 0)
            {
                return;
            }

            businessRules.CheckRules(propertyInfo);
            OnPropertyChanged(propertyInfo.Name);
        }

        /// <summary>
        /// Stores a property value without marking the object dirty, running rules or raising
        /// PropertyChanged.
        /// </summary>
        protected void LoadProperty<P>(PropertyInfo<P> propertyInfo, P newValue)
        {
            if (propertyInfo == null)
            {
                throw new ArgumentNullException("propertyInfo");
            }

            fieldManager.SetValue(propertyInfo, newValue);
        }

        /// <summary>
        /// Stores a property value without marking the object dirty.
        /// </summary>
        protected void LoadProperty(IPropertyInfo propertyInfo, object newValue)
        {
            if (propertyInfo == null)
            {
                throw new ArgumentNullException("propertyInfo");
            }

            fieldManager.SetValue(propertyInfo, newValue);
        }

        /// <summary>
        /// Reads a property value without any check.
        /// </summary>
        protected P ReadProperty<P>(PropertyInfo<P> propertyInfo)
        {
            if (propertyInfo == null)
            {
                throw new ArgumentNullException("propertyInfo");
            }

            var value = fieldManager.GetValue(propertyInfo);
            return value == null ? default(P) : (P)value;
        }

        /// <summary>
        /// Reads a property value without any check.
        /// </summary>
        protected object ReadProperty(IPropertyInfo propertyInfo)
        {
            if (propertyInfo == null)
            {
                throw new ArgumentNullException("propertyInfo");
            }

            return fieldManager.GetValue(propertyInfo);
        }

        /// <summary>
        /// Raises PropertyChanged.
        /// </summary>
        /// <param name="propertyName">Name of the changed property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Data portal methods

        /// <summary>
        /// Default create: runs the rules on the new object.
        /// </summary>
        protected virtual void DataPortal_Create()
        {
            businessRules.CheckRules();
        }

        /// <summary>
        /// Inserts the object; the type must override this to be saved when new.
        /// </summary>
        protected virtual void DataPortal_Insert()
        {
            throw new NotSupportedException("DataPortal_Insert is not implemented by " + GetType().FullName + ".");
        }

        /// <summary>
        /// Updates the object; the type must override this to be saved when changed.
        /// </summary>
        protected virtual void DataPortal_Update()
        {
            throw new NotSupportedException("DataPortal_Update is not implemented by " + GetType().FullName + ".");
        }

        /// <summary>
        /// Deletes the object; the type must override this to be saved when deleted.
        /// </summary>
        protected virtual void DataPortal_DeleteSelf()
        {
            throw new NotSupportedException("DataPortal_DeleteSelf is not implemented by " + GetType().FullName + ".");
        }

        /// <summary>
        /// Default child create: runs the rules on the new child.
        /// </summary>
        protected virtual void Child_Create()
        {
            businessRules.CheckRules();
        }

        #endregion

        #region Cloning

        /// <summary>
        /// Makes a deep copy of the object (by serialization).
        /// </summary>
        protected virtual object GetClone()
        {
            return Csla.Serialization.ObjectCloner.Clone(this);
        }

        #endregion

        #region State used by the data portal and parents

        object IChildObject.ParentObject
        {
            get { return parent; }
        }

        void IChildObject.SetParent(object newParent)
        {
            parent = newParent;
        }

        void IEditableObjectState.MarkNewState()
        {
            MarkNew();
        }

        void IEditableObjectState.MarkOldState()
        {
            MarkOld();
        }

        void IEditableObjectState.MarkAsChildState()
        {
            MarkAsChild();
        }

        void IEditableObjectState.MarkDeletedAsChild()
        {
            MarkDeleted();
        }

        #endregion
    }
}
