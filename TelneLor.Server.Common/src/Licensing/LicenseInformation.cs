/*
 * Immutable snapshot of a license: the constructor stores each value in a readonly field and the
 * properties only read them back, except MaintenanceExpirationDaysLeft, which is worked out from
 * the clock on each read. Clone copies all fields into a new instance.
 */
using System;

namespace TelneLor.Server.Common.Licensing
{
    [Serializable]
    public sealed class LicenseInformation
    {
        public LicenseInformation(string activationKey, LicenseType licenseType, UInt64 maxEnabledUsers, DateTime expiration, int expirationDaysLeft, DateTime maintenanceExpiration, bool isOtiEnabled)
        {
            _activationKey = activationKey;
            _licenseType = licenseType;
            _maxEnabledUsers = maxEnabledUsers;
            _expiration = expiration;
            _expirationDaysLeft = expirationDaysLeft;
            _maintenanceExpiration = maintenanceExpiration;
            this._isOtiEnabled = isOtiEnabled;
        }

        #region Properties

        public LicenseInformation Clone()
        {
            return new LicenseInformation(_activationKey, _licenseType, _maxEnabledUsers, _expiration,
                _expirationDaysLeft, _maintenanceExpiration, _isOtiEnabled);
        }

        public string ActivationKey => _activationKey;

        public LicenseType Type => _licenseType;

        public UInt64 MaxEnabledUsers => _maxEnabledUsers;

        public DateTime Expiration => _expiration;

        /// <summary>
        /// Stored as given at construction and never recomputed, unlike
        /// MaintenanceExpirationDaysLeft.
        /// </summary>
        public int ExpirationDaysLeft => _expirationDaysLeft;

        public DateTime MaintenanceExpiration => _maintenanceExpiration;

        public bool IsOtiEnabled => _isOtiEnabled;

        public int MaintenanceExpirationDaysLeft {
            get {
                TimeSpan maintExpire = MaintenanceExpiration - DateTime.UtcNow;
                // Measured against UtcNow, so repeated reads can differ. Floor rounds toward
                // negative infinity: 2.7 days left gives 2, and expiry half a day ago gives -1, so
                // any negative value means the date has passed.
                int maintDaysLeft = Convert.ToInt32(Math.Floor(maintExpire.TotalDays));
                return maintDaysLeft;
            }
        }

        public bool IsEvaluation {
            get {
                // Both evaluation and evaluation-extension licenses count; every other type gives
                // false.
                bool isEval = _licenseType == LicenseType.Evaluation || _licenseType == LicenseType.EvalExtension;
                return isEval;
            }
        }

        #endregion

        #region Fields

        readonly string _activationKey;
        readonly LicenseType _licenseType;
        readonly UInt64 _maxEnabledUsers;
        readonly DateTime _expiration;
        readonly int _expirationDaysLeft;
        readonly DateTime _maintenanceExpiration;
        readonly bool _isOtiEnabled;
        #endregion

    }
}
