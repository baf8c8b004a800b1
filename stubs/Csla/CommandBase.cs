// Stand-in for CSLA .NET's CommandBase<T>: written from this product's callers; not the library's code.
namespace Csla
{
    using System;

    using Csla.Core;

    /// <summary>
    /// Base class of command objects: the data portal carries the object to where it runs,
    /// calls DataPortal_Execute there, and returns the object with its results.
    /// </summary>
    /// <typeparam name="T">The command type itself.</typeparam>
    [Serializable]
    public abstract class CommandBase<T> : ICommandObject
        where T : CommandBase<T>
    {
        /// <summary>
        /// Creates the command.
        /// </summary>
        protected CommandBase()
        {
        }

        /// <summary>
        /// Runs the command; called by the data portal.
        /// </summary>
        protected virtual void DataPortal_Execute()
        {
            throw new NotSupportedException("DataPortal_Execute is not implemented by " + GetType().FullName + ".");
        }
    }
}
