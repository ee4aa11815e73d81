/*
 * Exercises meter key handling from end to end. Each test builds its own key material with
 * BouncyCastle and writes it as files under a fresh temporary folder. It then checks what reaches
 * the key store, reading the files back through KeyStoreFactory, CryptorFileHelper or a started
 * desktop instance. The constructor creates the folder and Dispose deletes it, so each test
 * instance works in its own folder. Write and EncryptAndSign produce the input files, and the
 * stored bytes are compared with MeterKey.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Linq;
using Galrivan.RWCybleTool.Manager.Utils.Security;
using Galrivan.RWCybleTool.Manager.Utils.Security.Helper;
using Galrivan.RWCybleTool.Manager.Utils.Security.KeyStore;
using Galrivan.RWCybleTool.Manager.Utils.Security.Meters;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Security.KeyStore;
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Security;
using Xunit;

namespace Galrivan.RWCybleTool.Tests
{
    /// <summary>
    /// Key files and the key store: meter key files made here, imported into the program's key
    /// store (keyStore.dat in the shared settings folder).
    /// </summary>
    public class SecurityTests : IDisposable
    {
        private static readonly byte[] MeterKey = { 0x00, 0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88, 0x99, 0xAA, 0xBB, 0xCC, 0xDD, 0xEE, 0xFF };
        private readonly SharedFolderFile keyStoreFile = new SharedFolderFile("keyStore.dat");
        /// <summary>
        /// A new GUID in "N" format (32 hex digits, no dashes) gives each test instance its own
        /// folder, so repeated or parallel runs don't share generated files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// read and errors collect the callback messages passed to DecryptFile; the BKMC test
        /// expects exactly one read message and no errors.
        /// </summary>
        private readonly List<string> read = new List<string>();
        private readonly List<string> errors = new List<string>();

        public SecurityTests()
        {
            new LoggerTool();
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // The recursive delete removes every generated file, including the PGP and PFX inputs.
            Directory.Delete(folder, true);
            keyStoreFile.Dispose();
        }

        private static ProductId Meter()
        {
            // VersionNumber 0x32 is 50 decimal, the version in the CSV row of the PGP test; the
            // identification number and device type also match that row.
            return new ProductId { ManufacturerId = "ITW", IdentificationNumber = 12345678, VersionNumber = 0x32, DeviceType = 7 };
        }

        [Fact]
        public void KeyStoreIsSavedAndFoundAgain()
        {
            var store = KeyStoreFactory.Create();
            Assert.True(File.Exists(keyStoreFile.Path));
            Assert.Empty(store.GetAllDeviceID());

            store.AddDeviceKey(new DeviceId(Meter()), KeyType.EncryptionKeyType, MeterKey);
            store.AddBkmcKey("87654321", MeterKey);
            Assert.True(store.SaveKeyStore());

            // The checks run on a second instance from KeyStoreFactory.Create rather than on
            // store.
            var reloaded = KeyStoreFactory.Create();
            Assert.Equal(MeterKey, reloaded.GetEncryptionKey(Meter()));
            Assert.Equal(MeterKey, reloaded.GetBkmcKey("87654321"));
            // Missing keys are reported in two ways: the signature lookup throws
            // KeyNotFoundException, while the BKMC lookup returns null. Only an encryption key was
            // added for this meter.
            Assert.Throws<KeyNotFoundException>(() => reloaded.GetSignatureKey(Meter()));
            Assert.Null(reloaded.GetBkmcKey("11111111"));
        }

        [Fact]
        public void SignedPgpKeyFileIsDecryptedIntoTheStore()
        {
            // After a "Keys" heading line the columns are separated by ';'. The test expects the
            // DataBlockAuthentificationKey column to come back as the meter's signature key.
            var csv = "Keys\nWmBusAddress_MeterId;WmBusAddress_ManufacturerId;WmBusAddress_Version;WmBusAddress_DeviceType;DataBlockAuthentificationKey\n"
                      + "12345678;9879;50;7;00112233445566778899AABBCCDDEEFF\n";
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            var pair = generator.GenerateKeyPair();
            // The secret key is protected with AES-256 under "passphrase", the same string that
            // EncryptAndSign and the successful read use to unlock it.
            var secretKey = new PgpSecretKey(PgpSignature.DefaultCertification, PublicKeyAlgorithmTag.RsaGeneral, pair.Public, pair.Private,
                DateTime.UtcNow, "meter keys", SymmetricKeyAlgorithmTag.Aes256, "passphrase".ToCharArray(), null, null, new SecureRandom());
            var secretFile = Write("secret.gpg", secretKey.Encode);
            var publicFile = Write("public.gpg", secretKey.PublicKey.Encode);
            var keyFile = Write("keys.pgp", output => EncryptAndSign(output, Encoding.UTF8.GetBytes(csv), secretKey));

            // Through the Connect page (SecurityDataContext), in a start of the program.
            using (new SharedFolderFile("Desktop.exe.config"))
            {
                Assert.Equal(CryptoFileType.Pgp, CryptorFileHelper.FileType(keyFile));
                // The same three files are read first with a wrong and then with the right
                // passphrase. The two calls must return different result strings, and the
                // signature key is only checked after the second call.
                Assert.Equal("True|True|0|False", ConfigurationTests.StartDesktop(folder).ReadKeyFile(keyFile, secretFile, publicFile, "wrong passphrase"));
                Assert.Equal("True|False|1|True", ConfigurationTests.StartDesktop(folder).ReadKeyFile(keyFile, secretFile, publicFile, "passphrase"));
                Assert.Equal(MeterKey, KeyStoreFactory.Create().GetSignatureKey(Meter()));

                // Encrypted also to a recipient whose secret key isn't held here.
                var other = generator.GenerateKeyPair();
                // The file is encrypted to two recipients, and the read must still succeed when
                // only the first recipient's secret key is supplied.
                var sharedFile = Write("shared.pgp", output => EncryptAndSign(output, Encoding.UTF8.GetBytes(csv), secretKey,
                    new PgpPublicKey(PublicKeyAlgorithmTag.RsaGeneral, other.Public, DateTime.UtcNow)));
                Assert.Equal("True|False|1|True", ConfigurationTests.StartDesktop(folder).ReadKeyFile(sharedFile, secretFile, publicFile, "passphrase"));
            }
        }

        [Fact]
        public void BkmcExportIsDecryptedWithACertificateFile()
        {
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            var pair = generator.GenerateKeyPair();
            var certificate = new X509V3CertificateGenerator();
            certificate.SetSerialNumber(BigInteger.One);
            certificate.SetIssuerDN(new X509Name("CN=Meter keys"));
            certificate.SetSubjectDN(new X509Name("CN=Meter keys"));
            certificate.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            certificate.SetNotAfter(DateTime.UtcNow.AddDays(1));
            certificate.SetPublicKey(pair.Public);
            var pkcs12 = new Pkcs12StoreBuilder().Build();
            pkcs12.SetKeyEntry("keys", new AsymmetricKeyEntry(pair.Private),
                new[] { new X509CertificateEntry(certificate.Generate(new Asn1SignatureFactory("SHA256WithRSA", pair.Private))) });
            var pfx = Write("keys.pfx", output => pkcs12.Save(output, "certificate password".ToCharArray(), new SecureRandom()));

            var rsa = new Pkcs1Encoding(new RsaEngine());
            rsa.Init(true, pair.Public);
            // A 1024-bit key gives a 128-byte PKCS#1 block, which Base64 turns into 172
            // characters. The 16-byte MeterKey is well under the block's 117-byte (128 − 11)
            // payload limit.
            var encrypted = Convert.ToBase64String(rsa.ProcessBlock(MeterKey, 0, MeterKey.Length));
            var export = Path.Combine(folder, "export.xml");
            // Both Device entries carry the same encrypted value, but the second has SN "-1". The
            // test expects only one of the two to be reported as read, with no error.
            new XElement("ExportOutBkmc",
                new XElement("Device", new XElement("SN", "12345678"), new XElement("Key", new XElement("Value", encrypted))),
                new XElement("Device", new XElement("SN", "-1"), new XElement("Key", new XElement("Value", encrypted)))).Save(export);

            Assert.Equal(CryptoFileType.Bkmc, CryptorFileHelper.FileType(export));
            // read.Add and errors.Add receive the progress and error messages; the PFX path and
            // its password supply the RSA private key.
            CryptorFileHelper.DecryptFile(export, null, null, null, read.Add, errors.Add, pfx, true, "certificate password");

            Assert.Empty(errors);
            Assert.Single(read);
            // The key must be visible both to the BKMC cryptography object and to a freshly
            // created key store.
            Assert.True(CryptographyFactory.GetBkmc().KeyExist("12345678"));
            Assert.Equal(MeterKey, KeyStoreFactory.Create().GetBkmcKey("12345678"));
        }

        private string Write(string name, Action<Stream> write)
        {
            var path = Path.Combine(folder, name);
            using (var stream = File.Create(path))
            {
                // The using block closes the stream before the path is returned, so the file is
                // complete when the caller opens it.
                write(stream);
            }
            return path;
        }

        private static void EncryptAndSign(Stream output, byte[] data, PgpSecretKey key, params PgpPublicKey[] others)
        {
            // Passing true adds an integrity packet, and the session key uses AES-128.
            var encryption = new PgpEncryptedDataGenerator(SymmetricKeyAlgorithmTag.Aes128, true, new SecureRandom());
            encryption.AddMethod(key.PublicKey);
            // Each extra recipient gets its own session-key packet, so any one of the listed
            // secret keys can decrypt the file.
            Array.ForEach(others, encryption.AddMethod);
            // A 4096-byte buffer makes the generator write partial-length packets, so the total
            // size needn't be known in advance.
            using (var encrypted = encryption.Open(output, new byte[4096]))
            using (var compressed = new PgpCompressedDataGenerator(CompressionAlgorithmTag.Zip).Open(encrypted))
            {
                var signature = new PgpSignatureGenerator(PublicKeyAlgorithmTag.RsaGeneral, HashAlgorithmTag.Sha256);
                // This passphrase must match the one used to create the secret key; otherwise
                // ExtractPrivateKey fails.
                signature.InitSign(PgpSignature.BinaryDocument, key.ExtractPrivateKey("passphrase".ToCharArray()));
                // The order is one-pass signature header, then literal data, then signature, which
                // lets a reader verify the file while streaming through it once.
                signature.GenerateOnePassVersion(false).Encode(compressed);
                using (var literal = new PgpLiteralDataGenerator().Open(compressed, PgpLiteralData.Binary, "keys.csv", data.Length, DateTime.UtcNow))
                {
                    literal.Write(data, 0, data.Length);
                }
                // The literal stream is closed before this point, so the literal packet is
                // finished before the signature packet follows. Update feeds the signature the
                // same bytes that were written.
                signature.Update(data);
                signature.Generate().Encode(compressed);
            }
        }
    }
}
