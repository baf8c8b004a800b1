// Stand-in for the licence server's client (ValteMex.Licensing.Framework), always refusing:
// written from this product's callers; not the library's code.
namespace ValteMex.Licensing.Framework.LARW
{
    /// <summary>
    /// HTTP proxy through which an online activation reaches the licence server. Port 0 means
    /// the default HTTP port.
    /// </summary>
    public class HttpProxyDetails
    {
        public bool UseProxy { get; set; }

        public string Hostname { get; set; }

        public int Port { get; set; }

        public string UsernameWithDomain { get; set; }

        public string Password { get; set; }
    }
}
