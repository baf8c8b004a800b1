using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Tests
{
    /// <summary>
    /// What the role and server test fixtures share: a free loopback port and the server core's
    /// settings cache.
    /// </summary>
    public static class TestHost
    {
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The server core's (internal) settings cache, which the core hands to each role.
        /// </summary>
        public static ISettingsCache ServerSettingsCache()
        {
            Type cacheType = typeof(TelneLor.Server.Executive.LicensingManager).Assembly.GetType("TelneLor.Server.Executive.SettingsCache", true);
            return (ISettingsCache)cacheType.GetProperty("Instance").GetValue(null, null);
        }
    }

    /// <summary>
    /// A new self-signed certificate, made with Mono's X.509 builder. One with a private key can
    /// go to a local machine store (its key in the machine key container Mono looks up for it)
    /// and be bound to a port for HttpListener (~/.config/.mono/httplistener/PORT.cer and .pvk).
    /// Dispose takes it out of every place it was put.
    /// </summary>
    public sealed class TestCertificate : IDisposable
    {
        /// <summary>A random serial number kept positive (high bit clear), as X.509 wants it.</summary>
        private static byte[] PositiveSerialNumber()
        {
            byte[] serial = Guid.NewGuid().ToByteArray();
            serial[0] &= 0x7F;
            return serial;
        }

        private readonly RSACryptoServiceProvider key;
        private readonly string keyContainerName;
        private readonly List<StoreName> stores = new List<StoreName>();
        private readonly List<string> files = new List<string>();

        private TestCertificate(RSACryptoServiceProvider key, byte[] rawData, string keyContainerName)
        {
            this.key = key;
            this.keyContainerName = keyContainerName;
            Certificate = new X509Certificate2(rawData);
        }

        public X509Certificate2 Certificate { get; private set; }

        public static TestCertificate Create(bool withPrivateKey)
        {
            var key = new RSACryptoServiceProvider(2048);
            var builder = new Mono.Security.X509.X509CertificateBuilder(3);
            builder.SerialNumber = PositiveSerialNumber();
            builder.IssuerName = "CN=localhost";
            builder.SubjectName = "CN=localhost";
            builder.NotBefore = DateTime.UtcNow.AddDays(-1);
            builder.NotAfter = DateTime.UtcNow.AddDays(30);
            builder.SubjectPublicKey = key;
            builder.Hash = "SHA256";
            byte[] rawData = builder.Sign(key);

            string keyContainerName = null;
            if (withPrivateKey)
            {
                // Mono finds a stored certificate's private key in the machine key container
                // named by the hex of the certificate's hash.
                var monoCertificate = new Mono.Security.X509.X509Certificate(rawData);
                keyContainerName = BitConverter.ToString(monoCertificate.Hash).Replace("-", string.Empty);
                // The key is persisted once imported (persisting first would keep a generated one).
                var container = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = keyContainerName, Flags = CspProviderFlags.UseMachineKeyStore });
                container.ImportParameters(key.ExportParameters(true));
                container.PersistKeyInCsp = true;
            }
            return new TestCertificate(key, rawData, keyContainerName);
        }

        public void AddToStore(StoreName storeName)
        {
            var store = new X509Store(storeName, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            store.Add(Certificate);
            store.Close();
            stores.Add(storeName);
        }

        /// <summary>
        /// Marks a store this certificate was put in by someone else, so Dispose removes it.
        /// </summary>
        public void RemoveFromStoreOnDispose(StoreName storeName)
        {
            stores.Add(storeName);
        }

        public void BindToHttpListenerPort(int port)
        {
            string directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "httplistener");
            Directory.CreateDirectory(directory);
            string certificateFile = Path.Combine(directory, port + ".cer");
            string keyFile = Path.Combine(directory, port + ".pvk");
            File.WriteAllBytes(certificateFile, Certificate.RawData);
            files.Add(certificateFile);
            new Mono.Security.Authenticode.PrivateKey { RSA = key }.Save(keyFile);
            files.Add(keyFile);
        }

        public void Dispose()
        {
            foreach (var storeName in stores)
            {
                CertificateValidation.DeleteCertificateByThumbprint(Certificate.Thumbprint, storeName, StoreLocation.LocalMachine);
            }

            foreach (var file in files)
            {
                File.Delete(file);
            }

            if (keyContainerName != null)
            {
                var container = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = keyContainerName, Flags = CspProviderFlags.UseMachineKeyStore });
                container.PersistKeyInCsp = false;
                container.Clear();
            }
        }
    }
}
