/*
 * Decrypts an OpenPGP file with a secret key ring and passphrase, and can check its signature
 * against a public key ring, returning the plain content in a MemoryStream. Decrypt walks the
 * packets in order. It finds the encrypted-data list, picks the packet whose key id is in the
 * secret bundle, opens compressed data if present, and reads the literal data. When a signing key
 * is given, the message must carry a one-pass signature that verifies. PgpException and
 * IOException become a null result and a logged message chosen by the PgpError stage that Decrypt
 * updates as it goes. The Check methods test key files before decryption.
 */
using System;
using System.IO;
using Galrivan.RWCybleTool.Manager.Utils.Resources;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Org.BouncyCastle.Utilities.IO;
using PgpException = Org.BouncyCastle.Bcpg.OpenPgp.PgpException;

namespace Galrivan.RWCybleTool.Manager.Utils.Security.Pgp
{
    public static class PgpHelper
    {
        /// <summary>
        /// Stage marker that Decrypt sets before each step, so its catch blocks report the step
        /// that failed; None adds no detail text to the message.
        /// </summary>
        private enum PgpError
        {
            KeysFile,
            PublicKey,
            SecretKey,
            EncryptedData,
            Signature,
            None,
        }

        /// <summary>
        /// A blank path gives a null stream, so a blank pathCheckKey means no signature is
        /// required. A path to a missing file throws ArgumentNullException before decryption
        /// starts.
        /// </summary>
        public static MemoryStream DecryptData(string pathDataFile, string pathKey, string password, string pathCheckKey,
                                               Action<string> logError = null)
        {
            return Decrypt(GetStream(pathDataFile), GetStream(pathKey), password, GetStream(pathCheckKey), logError);
        }

        /// <summary>
        /// Returns true only when one read yields 16 characters, so a shorter file gives false
        /// without logging; a read error logs a KeysFile message.
        /// </summary>
        public static bool CheckFileKey(string path, Action<string> logError)
        {
            try
            {
                const int length = 16;
                StreamReader stream = new StreamReader(path);
                char[] buff = new char[length];
                int val = stream.Read(buff, 0, length);
                stream.Close();

                return val == length;
            }
            catch
            {
                ErrorMessage(PgpError.KeysFile, logError);
                return false;
            }
        }

        /// <summary>
        /// Only checks that the file parses as a secret key ring bundle; the passphrase is not
        /// tested here.
        /// </summary>
        public static bool CheckSecretKey(string path, Action<string> logError)
        {
            try
            {
                new PgpSecretKeyRingBundle(PgpUtilities.GetDecoderStream(GetStream(path)));
            }
            catch
            {
                ErrorMessage(PgpError.SecretKey, logError);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fails when the file does not parse or its rings hold no master key, since GetPublicKey
        /// throws in both cases.
        /// </summary>
        public static bool CheckPublicKey(string path, Action<string> logError)
        {
            try
            {
                GetPublicKey(GetStream(path));
            }
            catch
            {
                ErrorMessage(PgpError.PublicKey, logError);
                return false;
            }
            return true;
        }

        public static MemoryStream Decrypt(Stream inputStream, Stream privateKeyStream, string passPhrase,
                                           Stream publicSignKeyStream, Action<string> logError)
        {
            PgpError error = PgpError.None;
            try
            {
                error = PgpError.KeysFile;
                PgpObjectFactory factory = new PgpObjectFactory(PgpUtilities.GetDecoderStream(inputStream));
                if (factory == null)
                {
                    throw new NullReferenceException("PGP crypto - Instantiation object factory exception");
                }

                error = PgpError.SecretKey;
                PgpSecretKeyRingBundle secretKey = new PgpSecretKeyRingBundle(PgpUtilities.GetDecoderStream(privateKeyStream));
                error = PgpError.EncryptedData;
                PgpObject pgp = factory.NextPgpObject();
                PgpEncryptedDataList enc = null;
                // If the first object is not the encrypted-data list, the next object is taken as
                // the list.
                if (pgp is PgpEncryptedDataList)
                {
                    enc = (PgpEncryptedDataList) pgp;
                }
                else
                {
                    enc = (PgpEncryptedDataList)factory.NextPgpObject();
                }

                PgpObjectFactory newFactory = null;
                // Fills newFactory with a reader over the decrypted stream, or throws
                // PgpException, reported as EncryptedData, when no recipient key is in the secret
                // bundle.
                GetPublicKeyAndFactory(ref newFactory, enc.GetEncryptedDataObjects(), secretKey, passPhrase);

                MemoryStream retStream = null;
                PgpObject message = newFactory.NextPgpObject();
                // Compressed content is opened with a second factory. A signed message inside must
                // come as a one-pass signature list, then literal data, then a signature list, in
                // that order.
                if (message is PgpCompressedData)
                {
                    PgpObjectFactory newFactory2 = GetFactory((PgpCompressedData) message);
                    message = newFactory2.NextPgpObject();
                    if (message is PgpOnePassSignatureList)
                    {
                        error = PgpError.Signature;
                        PgpOnePassSignatureList p1 = (PgpOnePassSignatureList) message;
                        PgpOnePassSignature ops = null;
                        if (!p1.IsEmpty)
                        {
                            ops = p1[0];
                        }
                        // The literal data must be read before the signature list because the
                        // factory hands out packets in stream order; a non-literal packet here
                        // throws in CreateMemoryStream.
                        retStream = CreateMemoryStream(newFactory2.NextPgpObject());
                        PgpSignature p3 = null;
                        PgpSignatureList p3s = (PgpSignatureList) newFactory2.NextPgpObject();
                        // Verification runs only when the one-pass signature, the signature list
                        // and a signing key are all present. If the key is given but either
                        // signature part is missing, the message is rejected. With no key, the
                        // signature is skipped and the data returned.
                        if (ops != null && p3s != null && publicSignKeyStream != null)
                        {
                            p3 = p3s[0];
                            error = PgpError.PublicKey;
                            PgpPublicKey publicSignKey = GetPublicKey(publicSignKeyStream);
                            // The signature's key id must match the master key of the given public
                            // ring before any cryptographic check is done.
                            if (p3.KeyId != publicSignKey.KeyId)
                            {
                                throw new PgpException("PGP signature check failed");
                            }

                            error = PgpError.EncryptedData;
                            // Both checks below run over the same decrypted bytes: the signature
                            // packet alone, then the one-pass signature against it.
                            byte[] data = retStream.ToArray();
                            p3.InitVerify(publicSignKey);
                            p3.Update(data);
                            if (!p3.Verify())
                            {
                                throw new PgpException("PGP signature check failed");
                            }

                            error = PgpError.Signature;
                            ops.InitVerify(publicSignKey);
                            ops.Update(data);
                            if (!ops.Verify(p3))
                            {
                                throw new PgpException("PGP block signature check failed");
                            }
                        }
                        else if (publicSignKeyStream != null)
                        {
                            throw new PgpException("PGP signature check failed");
                        }
                    }
                    else
                    {
                        // A compressed message without a signature is rejected whenever a signing
                        // key is supplied.
                        if (publicSignKeyStream != null)
                        {
                            error = PgpError.Signature;
                            throw new PgpException("PGP signature check failed");
                        }
                        error = PgpError.EncryptedData;
                        retStream = CreateMemoryStream(message);
                    }
                }
                else if (message is PgpLiteralData)
                {
                    // Uncompressed literal data carries no signature, so it is likewise rejected
                    // when a signing key is supplied.
                    if (publicSignKeyStream != null)
                    {
                        error = PgpError.Signature;
                        throw new PgpException("PGP signature check failed");
                    }
                    error = PgpError.EncryptedData;
                    retStream = CreateMemoryStream(message);
                }
                else if (message is PgpOnePassSignatureList)
                {
                    // A signed message that is not compressed is not supported and is reported as
                    // an EncryptedData error.
                    error = PgpError.EncryptedData;
                    throw new PgpException(
                        "Encrypted message contains a signed message - not literal data.");
                }
                else
                {
                    error = PgpError.KeysFile;
                    throw new PgpException("Message is not a simple encrypted file - type unknown.");
                }
                // The stream was filled by writing, so its Position is at the end and a caller
                // must rewind it before reading.
                return retStream;
            }
            catch (PgpException)
            {
                ErrorMessage(error, logError);
                return null;
            }
            catch (IOException)
            {
                ErrorMessage(error, logError);
                return null;
            }
        }

        /// <summary>
        /// Does nothing without a log callback; otherwise logs the localized PGP error prefix, a
        /// colon and the text for the stage.
        /// </summary>
        private static void ErrorMessage(PgpError error, Action<string> log)
        {
            if (log == null)
            {
                return;
            }
            string message = ResxStrings.ErrorPgp + ": ";
            switch (error)
            {
                case PgpError.KeysFile:
                    message += ResxStrings.KeysFile;
                    break;
                case PgpError.PublicKey:
                    message += ResxStrings.SignatureKey;
                    break;
                case PgpError.SecretKey:
                    message += ResxStrings.EncryptedKey;
                    break;
                case PgpError.EncryptedData:
                    message += ResxStrings.EncryptedData;
                    break;
                case PgpError.Signature:
                    message += ResxStrings.Signature;
                    break;
            }
            log(message);
        }

        /// <summary>
        /// Selects the encrypted packet whose key id has a matching secret key and builds a factory
        /// over its decrypted stream. Recipients whose key is missing from the bundle are passed
        /// over; the first one held is used.
        /// </summary>
        private static PgpPublicKeyEncryptedData GetPublicKeyAndFactory(ref PgpObjectFactory factory,
                                                                        System.Collections.IEnumerable list,
                                                                        PgpSecretKeyRingBundle secretKey,
                                                                        string passPhrase)
        {
            PgpPublicKeyEncryptedData pbe = null;
            PgpPrivateKey secretPrivateKey = null;
            foreach (PgpPublicKeyEncryptedData pgpPub in list)
            {
                // The passphrase must not be null, since it is converted to a character array for
                // every recipient tried.
                secretPrivateKey = FindSecretKey(secretKey, pgpPub.KeyId, passPhrase.ToCharArray());
                if (secretPrivateKey != null)
                {
                    pbe = pgpPub;
                    break;
                }
            }

            // No recipient had a matching secret key, so decryption cannot go on.
            if (pbe == null)
            {
                throw new PgpException("PGP can't find public key");
            }

            // The factory reads lazily from the decrypted stream, so that stream is left open.
            Stream clear = pbe.GetDataStream(secretPrivateKey);
            factory = new PgpObjectFactory(clear);
            return pbe;
        }

        /// <summary>
        /// Wraps the decompressed stream so its packets can be read in order.
        /// </summary>
        private static PgpObjectFactory GetFactory(PgpCompressedData data)
        {
            Stream stream = data.GetDataStream();
            return new PgpObjectFactory(stream);
        }

        /// <summary>
        /// Accepts only exactly PgpLiteralData and copies all of its content into a new
        /// MemoryStream.
        /// </summary>
        private static MemoryStream CreateMemoryStream(PgpObject data)
        {
            if (data.GetType() != typeof(PgpLiteralData))
            {
                throw new PgpException("CreateMemoryStream data isn't of type PgpLiteralData");
            }
            PgpLiteralData ld = (PgpLiteralData) data;

            MemoryStream stream = new MemoryStream();
            Streams.PipeAll(ld.GetInputStream(), stream);
            return stream;
        }

        /// <summary>
        /// Returns the first master key found across the rings; subkeys are passed over, and
        /// ArgumentException is thrown when there is none.
        /// </summary>
        private static PgpPublicKey GetPublicKey(Stream keyStream)
        {
            PgpPublicKeyRingBundle pgp = new PgpPublicKeyRingBundle(PgpUtilities.GetDecoderStream(keyStream));
            foreach (PgpPublicKeyRing keyRing in pgp.GetKeyRings())
            {
                foreach (PgpPublicKey k in keyRing.GetPublicKeys())
                {
                    if (k.IsMasterKey)
                    {
                        return k;
                    }
                }
            }
            throw new ArgumentException("Can't find encryption public key in key ring.");
        }

        /// <summary>
        /// Null means the key id is not in the bundle, which tells GetPublicKeyAndFactory to try
        /// the next recipient.
        /// </summary>
        private static PgpPrivateKey FindSecretKey(PgpSecretKeyRingBundle secretKeyRing, long keyId, char[] pass)
        {
            PgpSecretKey pK = secretKeyRing.GetSecretKey(keyId);
            if (pK == null)
            {
                return null;
            }

            return pK.ExtractPrivateKey(pass);
        }

        /// <summary>
        /// A blank path gives null, meaning no file was given. A missing file throws
        /// ArgumentNullException with the message as parameter name. Opened streams belong to the
        /// caller.
        /// </summary>
        private static Stream GetStream(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            if (!File.Exists(path))
            {
                throw new ArgumentNullException("Could not find the file at :" + path);
            }
            
            return File.OpenRead(path);
        }
    }
}
