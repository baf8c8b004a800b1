// Stand-in for WiX DTF's Database and its enums: written from this product's callers (an MSI opened
// read-only or in Direct mode, GenerateTransform, CreateTransformSummaryInfo); not the library's code.
// The Windows Installer (msi.dll) is a Windows-only host: opening a database throws InstallerException
// saying so, as DTF does where msi.dll cannot be loaded.
using System;
using System.IO;

namespace Microsoft.Deployment.WindowsInstaller
{
    public enum DatabaseOpenMode
    {
        ReadOnly = 0,
        Transact = 1,
        Direct = 2,
        Create = 3,
        CreateDirect = 4,
    }

    [Flags]
    public enum TransformErrors
    {
        None = 0,
    }

    [Flags]
    public enum TransformValidations
    {
        None = 0,
    }

    [Serializable]
    public class InstallerException : Exception
    {
        public InstallerException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// An MSI database file.
    /// </summary>
    public class Database : IDisposable
    {
        public Database(string filePath)
            : this(filePath, DatabaseOpenMode.ReadOnly)
        {
        }

        public Database(string filePath, DatabaseOpenMode openMode)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath");
            }

            if (openMode != DatabaseOpenMode.Create && openMode != DatabaseOpenMode.CreateDirect && !File.Exists(filePath))
            {
                throw new FileNotFoundException("The database file does not exist.", filePath);
            }

            FilePath = filePath;
            OpenMode = openMode;
            throw new InstallerException(string.Format(
                "The Windows Installer (msi.dll) is not available on this platform; the database '{0}' cannot be opened.", filePath));
        }

        public string FilePath { get; private set; }

        public DatabaseOpenMode OpenMode { get; private set; }

        /// <summary>
        /// Writes to transformFile the changes that turn referenceDatabase into this database.
        /// </summary>
        public void GenerateTransform(Database referenceDatabase, string transformFile)
        {
            throw new InstallerException("The Windows Installer (msi.dll) is not available on this platform.");
        }

        /// <summary>
        /// Adds the summary information that tells where transformFile may be applied.
        /// </summary>
        public void CreateTransformSummaryInfo(Database referenceDatabase, string transformFile, TransformErrors errorConditions, TransformValidations validations)
        {
            throw new InstallerException("The Windows Installer (msi.dll) is not available on this platform.");
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
