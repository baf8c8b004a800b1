// Stand-in for WiX DTF's QDatabase and its Property table: written from this product's callers
// (Properties.AsEnumerable() rows with Property and a settable Value); not the library's code.
// Opening needs the Windows Installer (msi.dll), which this platform lacks (see Database).
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Deployment.WindowsInstaller.Linq
{
    /// <summary>
    /// A database whose tables are read as typed rows.
    /// </summary>
    public class QDatabase : Database
    {
        private readonly List<Property_Row> _properties = new List<Property_Row>();

        public QDatabase(string filePath)
            : base(filePath)
        {
        }

        public QDatabase(string filePath, DatabaseOpenMode openMode)
            : base(filePath, openMode)
        {
        }

        /// <summary>
        /// The rows of the Property table.
        /// </summary>
        public IQueryable<Property_Row> Properties
        {
            get { return _properties.AsQueryable(); }
        }
    }

    /// <summary>
    /// A row of the Property table.
    /// </summary>
    public class Property_Row
    {
        public string Property { get; set; }

        public string Value { get; set; }
    }
}
