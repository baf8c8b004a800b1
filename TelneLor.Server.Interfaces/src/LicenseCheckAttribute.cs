using System;

namespace TelneLor.Server.Interfaces
{
    /// <summary>
    /// Names a product whose licence a data portal call on the marked business object needs, and the
    /// operations that are exempt from that check.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public sealed class LicenseCheckAttribute : Attribute
    {
        public LicenseCheckAttribute(string productCode, bool skipFetch = false, bool skipCreate = false, bool skipUpdate = false,
            bool skipDelete = false, bool skipExecute = false, bool checkLicenseState = false, bool atLeastOneFeatureRequired = true,
            bool needsDatabaseAccess = true)
        {
            this.ProductCode = productCode;
            this.SkipFetch = skipFetch;
            this.SkipCreate = skipCreate;
            this.SkipUpdate = skipUpdate;
            this.SkipDelete = skipDelete;
            this.SkipExecute = skipExecute;
        }

        public string ProductCode { get; private set; }

        public bool SkipFetch { get; private set; }

        public bool SkipCreate { get; private set; }

        public bool SkipUpdate { get; private set; }

        public bool SkipDelete { get; private set; }

        public bool SkipExecute { get; private set; }
    }
}
