/*
 * Encrypts and decrypts strings with Rijndael, using a base64 key and IV looked up by integer
 * version in VersionToKeyIVMap. Encryption always uses CURRENT_ENCRYPTION_VERSION and reports that
 * version through an out parameter, so the caller must keep it and pass it back when decrypting.
 * Decryption takes raw bytes, a base64 string or a file path, resolves the version, decodes the
 * key and IV from base64, and reads the plaintext through a CryptoStream. An unknown version makes
 * the decrypt methods return an empty string, while the encrypt path throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace Utilities
{
    public class Hasher
    {
        /// <summary>
        /// Chunk size for file reads; a chunk shorter than this ends the read loop.
        /// </summary>
        private const int READ_SIZE = 100;
        /// <summary>
        /// Item1 is the base64 key and Item2 the base64 IV; both are decoded before use, so each
        /// entry must be valid base64 of a length Rijndael accepts.
        /// </summary>
        public static Dictionary<int, Tuple<string, string>> VersionToKeyIVMap = new Dictionary<int, Tuple<string, string>>
            {
                { 1, new Tuple<string, string>("<ENCRYPTION_KEY_BASE64>", "<ENCRYPTION_IV_BASE64>") },
            };

        /// <summary>
        /// Must be a key in VersionToKeyIVMap, otherwise GetCurrentEncryptionKey and
        /// EncryptStringToBytes throw.
        /// </summary>
        private const int CURRENT_ENCRYPTION_VERSION = 1;
        public static string GetCurrentEncryptionKey()
        {
            if (TryGetKeyIVForGivenVersion(CURRENT_ENCRYPTION_VERSION, out Tuple<string, string> keyIVTuple))
            {
                return keyIVTuple.Item1;
            }

            throw new Exception("CURRENT_ENCRYPTION_VERSION :" + CURRENT_ENCRYPTION_VERSION + " not found in key store");
        }
        public static byte[] EncryptStringToBytes(string plaintext, out int versionUsed)
        {
            if (TryGetKeyIVForGivenVersion(CURRENT_ENCRYPTION_VERSION, out Tuple<string, string> keyIVTuple))
            {
                versionUsed = CURRENT_ENCRYPTION_VERSION;
                return EncryptStringToBytes(plaintext, Convert.FromBase64String(keyIVTuple.Item1), Convert.FromBase64String(keyIVTuple.Item2));
            }

            throw new Exception("CURRENT_ENCRYPTION_VERSION :" + CURRENT_ENCRYPTION_VERSION + " not found in key store");
        }
        public static string EncryptStringData(string plaintext, out int versionUsedForEncryption)
        {
            // Preset to 0 so the out value is defined when encryption throws; on any exception,
            // including null or empty plaintext, the result is an empty string with version 0.
            versionUsedForEncryption = 0;
            var encryptStr = string.Empty;
            try
            {
                encryptStr = Convert.ToBase64String(EncryptStringToBytes(plaintext, out versionUsedForEncryption));
            }
            catch (Exception)
            {

            }
            return encryptStr;
        }

        public static string DecryptStringData(string encryptedData, int version)
        {
            // The base64 text is decoded before any version lookup, so invalid base64 throws
            // FormatException, while an unknown version yields an empty string.
            return GetDecryptedData(Convert.FromBase64String(encryptedData), version);
        }

        public static string GetDecryptedFileContent(string filePath, int version = 1)
        {
            if (TryGetKeyIVForGivenVersion(version, out Tuple<string, string> keyIVTuple))
            {
                return GetDecryptedDataFromFile(filePath, keyIVTuple.Item1, keyIVTuple.Item2);
            }

            return string.Empty;
        }

        public static string GetDecryptedData(byte[] cipherText, int version = 1)
        {
            if (TryGetKeyIVForGivenVersion(version, out Tuple<string, string> keyIVTuple))
            {
                return DecryptStringFromBytes(cipherText, keyIVTuple.Item1, keyIVTuple.Item2);
            }

            return string.Empty;
        }

        private static bool TryGetKeyIVForGivenVersion(int version, out Tuple<string, string> keyIVTuple)
        {
            var desirableVersion = version;
            // Zero or negative resolves to 1; for example, the 0 reported by a failed
            // EncryptStringData would look up version 1.
            if (version <= 0)
            {
                desirableVersion = 1;
            }
            return VersionToKeyIVMap.TryGetValue(desirableVersion, out keyIVTuple);
        }

        private static string GetDecryptedDataFromFile(string filePath, string encryptionKey, string initializationVector)
        {
            // The StreamReader only opens the file; bytes come through its BaseStream, so no text
            // decoding happens here.
            using var sr = new StreamReader(filePath);
            using var br = new BinaryReader(sr.BaseStream);
            var allBytes = new List<byte>();
            byte[] bytesRead;
            // A 250-byte file reads 100, 100, 50 and stops; a 200-byte file reads 100, 100, then
            // an empty chunk.
            do
            {
                bytesRead = br.ReadBytes(READ_SIZE);
                allBytes.AddRange(bytesRead);
            } while (bytesRead.Length >= READ_SIZE);

            return DecryptStringFromBytes(allBytes.ToArray(), encryptionKey, initializationVector);
        }

        private static string DecryptStringFromBytes(byte[] cipherText, string key, string initializationVector)
        {
            return DecryptStringFromBytes(cipherText, Convert.FromBase64String(key), Convert.FromBase64String(initializationVector));
        }

        private static byte[] EncryptStringToBytes(string plainText, byte[] Key, byte[] IV)
        {
            // Check arguments.
            if (string.IsNullOrEmpty(plainText))
            {
                // Empty text is rejected with this same exception type.
                throw new ArgumentNullException("plainText");
            }

            if ((Key == null) || (Key.Length <= 0))
            {
                throw new ArgumentNullException("Key");
            }

            if ((IV == null) || (IV.Length <= 0))
            {
                throw new ArgumentNullException("IV");
            }

            // Declare the stream used 
            // to encrypt to an in memory array of bytes.
            byte[]? encrypted;

            // Create a Rijndael object
            // with the specified key and IV.
            using (var rijAlg = Rijndael.Create())
            {
                rijAlg.Key = Key;
                rijAlg.IV = IV;


                // Create an encryptor to perform the stream transform.
                var encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

                // Create the stream used for encryption.
                using var msEncrypt = new MemoryStream();
                using var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);
                // Disposing the writer closes the CryptoStream, which writes the final padded
                // block into msEncrypt, so ToArray must come after this block.
                using (var swEncrypt = new StreamWriter(csEncrypt))
                {
                    //Write all data to the stream.
                    swEncrypt.Write(plainText);
                }
                encrypted = msEncrypt.ToArray();
            }


            // Return the encrypted bytes from the memory stream.
            return encrypted;
        }


        /// <summary>
        /// The key and IV must be the ones used to encrypt; the StreamReader turns the decrypted
        /// bytes back into text.
        /// </summary>
        static string DecryptStringFromBytes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length <= 0)
            {
                throw new ArgumentNullException("cipherText");
            }
            if (Key is null || Key.Length <= 0)
            {
                throw new ArgumentNullException("Key");
            }
            if (IV is null || IV.Length <= 0)
            {
                throw new ArgumentNullException("IV");
            }

            // Declare the string used to hold
            // the decrypted text.
            string? plaintext = null;

            // Create a Rijndael object
            // with the specified key and IV.
            using (var rijAlg = Rijndael.Create())
            {
                rijAlg.Key = Key;
                rijAlg.IV = IV;

                // Create a decrytor to perform the stream transform.
                var decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for decryption.
                using (var msDecrypt = new MemoryStream(cipherText))
                {
                    using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (var srDecrypt = new StreamReader(csDecrypt))
                        {
                            //Read the decrypted data into a string
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }

            return plaintext;
        }
    }
}
