// Part of the stand-in for the BelnoZo servers: the TLS certificate of its https/wss listener. A self-signed
// certificate for 127.0.0.1/localhost is made at run time (Mono lacks CertificateRequest, so with BouncyCastle);
// given a folder, it is kept there as server.pfx (reused on the next start) and server.pem (to trust it).
// Also each account's client (SSL tunnel) certificate, handed out as PKCS#12 under the password the client opens it with.
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace BelnoZoServer
{
    public static class Certificate
    {
        private const string Password = "belnozo-standin";
        private static byte[] made;

        public static X509Certificate2 Load(string folder)
        {
            var pfxFile = folder == null ? null : Path.Combine(folder, "server.pfx");
            if (pfxFile != null && File.Exists(pfxFile))
                return new X509Certificate2(File.ReadAllBytes(pfxFile), Password, X509KeyStorageFlags.Exportable);
            var pfx = made = made ?? Make();
            if (pfxFile != null)
            {
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(pfxFile, pfx);
                var cert = new X509Certificate2(pfx, Password);
                File.WriteAllText(Path.Combine(folder, "server.pem"), "-----BEGIN CERTIFICATE-----\n"
                    + Convert.ToBase64String(cert.RawData, Base64FormattingOptions.InsertLineBreaks) + "\n-----END CERTIFICATE-----\n");
            }
            return new X509Certificate2(pfx, Password, X509KeyStorageFlags.Exportable);
        }

        private static byte[] Make()
        {
            var (keys, certificate) = Issue("CN=127.0.0.1", new GeneralName(GeneralName.IPAddress, "127.0.0.1"), new GeneralName(GeneralName.DnsName, "localhost"));
            return Pfx(keys, certificate, "server", Password);
        }

        /// <summary>A new key pair and a self-signed certificate for it (2 years).</summary>
        public static (AsymmetricCipherKeyPair, Org.BouncyCastle.X509.X509Certificate) Issue(string subject, params GeneralName[] alternativeNames)
        {
            var random = new SecureRandom();
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(random, 2048));
            AsymmetricCipherKeyPair keys = generator.GenerateKeyPair();
            var name = new X509Name(subject);
            var builder = new X509V3CertificateGenerator();
            builder.SetSerialNumber(BigInteger.ProbablePrime(120, random));
            builder.SetIssuerDN(name);
            builder.SetSubjectDN(name);
            builder.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            builder.SetNotAfter(DateTime.UtcNow.AddYears(2));
            builder.SetPublicKey(keys.Public);
            if (alternativeNames.Length > 0)
                builder.AddExtension(X509Extensions.SubjectAlternativeName, false, new GeneralNames(alternativeNames));
            return (keys, builder.Generate(new Asn1SignatureFactory("SHA256WITHRSA", keys.Private, random)));
        }

        /// <summary>Key and certificate as PKCS#12 bytes protected by password.</summary>
        public static byte[] Pfx(AsymmetricCipherKeyPair keys, Org.BouncyCastle.X509.X509Certificate certificate, string alias, string password)
        {
            var store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry(alias, new AsymmetricKeyEntry(keys.Private), new[] { new X509CertificateEntry(certificate) });
            using (var stream = new MemoryStream())
            {
                store.Save(stream, password.ToCharArray(), new SecureRandom());
                return stream.ToArray();
            }
        }
    }
}
