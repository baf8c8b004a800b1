using System;

namespace TelneLor.Server.Interfaces
{
    /// <summary>
    /// Names a product whose licence a data portal call on the marked business object needs, and the
    /// operations that are exempt from that check. An object that checks the licence state (the
    /// licence, the role, the signed-in identity) is fetched without a licence, so that the state
    /// can be read and shown; every other operation on it still needs one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public sealed class LicenseCheckAttribute : Attribute
    {
        public LicenseCheckAttribute(string productCode, bool checkLicenseState = false, bool skipCreate = false, bool skipUpdate = false,
            bool skipDelete = false, bool skipExecute = false, bool atLeastOneFeatureRequired = true, bool needsDatabaseAccess = true)
        {
            this.ProductCode = productCode;
            this.SkipFetch = checkLicenseState;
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
