// Stand-in for CSLA .NET's core object interfaces: written from this product's callers; not the library's code.
namespace Csla.Core
{
    /// <summary>
    /// Marks a command object: the data portal runs its DataPortal_Execute method on update.
    /// </summary>
    public interface ICommandObject
    {
    }

    /// <summary>
    /// Status of an object that tracks its own changes.
    /// </summary>
    public interface ITrackStatus
    {
        /// <summary>Gets whether the object (or a child of it) has unsaved changes.</summary>
        bool IsDirty { get; }

        /// <summary>Gets whether the object and its children pass their rules.</summary>
        bool IsValid { get; }
    }

    /// <summary>
    /// An object that can be held as a child of another business object or list.
    /// </summary>
    internal interface IChildObject : ITrackStatus
    {
        /// <summary>Gets the parent the object belongs to.</summary>
        object ParentObject { get; }

        /// <summary>Sets the parent the object belongs to.</summary>
        void SetParent(object parent);
    }

    /// <summary>
    /// An editable business object with the state the data portal reads and sets.
    /// </summary>
    internal interface IEditableObjectState : IChildObject
    {
        bool IsNew { get; }

        bool IsDeleted { get; }

        bool IsChild { get; }

        void MarkNewState();

        void MarkOldState();

        void MarkAsChildState();

        void MarkDeletedAsChild();
    }

    /// <summary>
    /// An editable list: saves its own children through Child_XYZ methods.
    /// </summary>
    internal interface IEditableListState : IChildObject
    {
        void MarkAsChildState();

        void UpdateChildren(object[] parameters);
    }
}
