// Stand-in for the licence server's client (ValteMex.Licensing.Framework), always refusing:
// written from this product's callers; not the library's code.
using System;

namespace ValteMex.Licensing.Framework.LARW
{
    /// <summary>
    /// Everything an online activation sends: the key, the product it is for and the contact
    /// of the person activating. Proxy is null when the server is reached directly.
    /// </summary>
    public class ActivationDetails
    {
        public string ActivationKey { get; set; }

        public string ProductName { get; set; }

        public ProductVersionData ProductVersion { get; set; }

        public DateTime ProductRtmDate { get; set; }

        public int LicenseVersion { get; set; }

        public string EmailAddress { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string PhoneNumber { get; set; }

        public HttpProxyDetails Proxy { get; set; }

        /// <summary>
        /// Seats to activate from the key; 0 means all the key holds.
        /// </summary>
        public int AmountToActivate { get; set; }
    }
}
