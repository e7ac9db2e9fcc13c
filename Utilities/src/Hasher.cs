/*
 * Encrypts and decrypts strings and files with a Rijndael cipher whose base64 key and IV are
 * looked up by version number in VersionToKeyIVMap. Public entry points resolve a version through
 * TryGetKeyIVForGivenVersion, decode the key and IV from base64, and call the private byte-level
 * routines. Encryption always uses CURRENT_ENCRYPTION_VERSION and reports it back so callers can
 * store it, while decryption takes the stored version. The string helpers wrap ciphertext in
 * base64, whereas file decryption reads raw bytes from disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Utilities;

namespace Utilities
{
    public class Hasher
    {
        /// <summary>
        /// This is the chunk size for the file-reading loop, which stops at the first read shorter
        /// than this.
        /// </summary>
        private const int READ_SIZE = 100;
        private const int CURRENT_ENCRYPTION_VERSION = 1;
        /// <summary>
        /// Maps a version to a pair of base64 key and base64 IV. As initialised, only version 1
        /// resolves, so any other positive version makes the lookups below fail.
        /// </summary>
        public static Dictionary<int, Tuple<string, string>> VersionToKeyIVMap = new Dictionary<int, Tuple<string, string>>()
        {
            // Development key and IV generated for this build; not the product's own key.
            { 1, new Tuple<string, string>("tnl7kHsI5HrLNYXpYn9htm8OLeP3nVhi2uIwVYhIbdg=", "whbqU+v78FNBd85rNZl/7Q==") },
        };

        /// <summary>
        /// Returns the key as its base64 string, not as decoded bytes. It throws only when the
        /// current version is absent from the map.
        /// </summary>
        public static string GetCurrentEncryptionKey()
        {
            if (TryGetKeyIVForGivenVersion(CURRENT_ENCRYPTION_VERSION, out Tuple<string, string> versionToKeyIVTuple))
            {
                return versionToKeyIVTuple.Item1;
            }
            else
            {
                throw new Exception("CURRENT_ENCRYPTION_VERSION :" + CURRENT_ENCRYPTION_VERSION + " not found in key store");
            }
        }

        public static byte[] EncryptStringToBytes(string plaintext, out int versionUsed)
        {
            if (TryGetKeyIVForGivenVersion(CURRENT_ENCRYPTION_VERSION, out Tuple<string, string> versionToKeyIVTuple))
            {
                versionUsed = CURRENT_ENCRYPTION_VERSION;
                // Both strings are decoded here, so a malformed map entry raises FormatException.
                return EncryptStringToBytes(plaintext, Convert.FromBase64String(versionToKeyIVTuple.Item1), Convert.FromBase64String(versionToKeyIVTuple.Item2));
            }
            else
            {
                throw new Exception("CURRENT_ENCRYPTION_VERSION :" + CURRENT_ENCRYPTION_VERSION + " not found in key store");
            }
        }

        public static string EncryptStringData(string plaintext, out int versionUsedForEncryption)
        {
            versionUsedForEncryption = 0;
            string base64Data = string.Empty;
            try
            {
                // Any failure is swallowed, including the ArgumentNullException for null or empty
                // plaintext. The result is then "" with version 0, so EncryptStringData("", out v)
                // gives "" and v = 0.
                base64Data = Convert.ToBase64String(EncryptStringToBytes(plaintext,out versionUsedForEncryption));
            }
            catch (Exception)
            {
            }

            return base64Data;
        }

        public static string DecryptStringData(string encryptedData, int version)
        {
            // Input that is not base64 throws FormatException here, before any version lookup.
            return GetDecryptedData(Convert.FromBase64String(encryptedData), version);
        }

        public static string GetDecryptedFileContent(string filePath, int version = CURRENT_ENCRYPTION_VERSION)
        {
            if (TryGetKeyIVForGivenVersion(version, out Tuple<string, string> versionToKeyIVTuple))
            {
                return GetDecryptedDataFromFile(filePath, versionToKeyIVTuple.Item1, versionToKeyIVTuple.Item2);
            }

            // An unknown version returns an empty string without opening the file.
            return string.Empty;
        }

        public static string GetDecryptedData(byte[] cipherText, int version = CURRENT_ENCRYPTION_VERSION)
        {
            if (TryGetKeyIVForGivenVersion(version, out Tuple<string, string> versionToKeyIVTuple))
            {
                return DecryptStringFromBytes(cipherText, versionToKeyIVTuple.Item1, versionToKeyIVTuple.Item2);
            }
            return string.Empty;
        }

        private static bool TryGetKeyIVForGivenVersion(int version, out Tuple<string, string> keyIVTuple)
        {
            // a version of zero or less falls back to CURRENT_ENCRYPTION_VERSION
            int maxEncryptVersion = version <= 0 ? CURRENT_ENCRYPTION_VERSION : version;
            // With the shipped map, version 0 or -1 resolves to 1, while version 2 returns false.
            return VersionToKeyIVMap.TryGetValue(maxEncryptVersion, out keyIVTuple);
        }

        private static string GetDecryptedDataFromFile(string filePath, string encryptionKey, string initializationVector)
        {
            // The StreamReader only opens the file. Bytes are read through a BinaryReader on its
            // base stream, so no text decoding happens.
            using (StreamReader fileStream = new StreamReader(filePath))
            {
                using (BinaryReader reader = new BinaryReader(fileStream.BaseStream))
                {
                    List<byte> fileContent = new List<byte>();
                    byte[] read;
                    do
                    {
                        read = reader.ReadBytes(READ_SIZE);
                        fileContent.AddRange(read);
                    } while (read.Length >= READ_SIZE);

                    return DecryptStringFromBytes(fileContent.ToArray(), encryptionKey, initializationVector);
                }
            }
        }

        private static string DecryptStringFromBytes(byte[] cipherText, string key, string initializationVector)
        {
            return DecryptStringFromBytes(cipherText, Convert.FromBase64String(key), Convert.FromBase64String(initializationVector));
        }

        private static byte[] EncryptStringToBytes(string plainText, byte[] Key, byte[] IV)
        {
            // Empty plaintext is rejected, so an empty string can never be encrypted.
            if (string.IsNullOrEmpty(plainText))
                throw new ArgumentNullException("plainText");
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("IV");
            byte[] encrypted;

            // Create a Rijndael object with the specified key and IV.
            using (Rijndael rijAlg = Rijndael.Create())
            {
                // Mode and padding stay at the SymmetricAlgorithm defaults (CBC, PKCS7).
                // Encryption and decryption both rely on these defaults matching.
                rijAlg.Key = Key;
                rijAlg.IV = IV;

                // Create an encryptor to perform the stream transform.
                ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            //Write all data to the stream.
                            swEncrypt.Write(plainText);
                        }
                        // This runs after the StreamWriter is disposed, which flushes and closes
                        // the CryptoStream and writes the final padded block. Reading earlier
                        // would lose that block. MemoryStream.ToArray still works on a closed
                        // stream.
                        encrypted = memoryStream.ToArray();
                    }
                }
            }

            return encrypted;
        }

        private static string DecryptStringFromBytes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException("cipherText");
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("IV");

            // Declare the string used to hold the decrypted text.
            string plaintext = null;

            // Create a Rijndael object with the specified key and IV.
            using (Rijndael rijAlg = Rijndael.Create())
            {
                rijAlg.Key = Key;
                rijAlg.IV = IV;

                // Create a decrytor to perform the stream transform.
                ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

                using (MemoryStream memoryStream = new MemoryStream(cipherText))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    {
                        // The StreamReader's default UTF-8 decoding matches the StreamWriter's
                        // UTF-8 default on the encrypt side.
                        using (StreamReader streamReader = new StreamReader(cryptoStream))
                        {
                            //Read the decrypted bytes from the decrypting stream and place them in a string.
                            plaintext = streamReader.ReadToEnd();
                        }
                    }
                }

            }

            return plaintext;

        }
    }
}
