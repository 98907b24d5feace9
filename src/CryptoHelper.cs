/*
 * Wraps Rijndael in CBC mode with 256-bit blocks and keys, zero padding and a fixed IV, for byte
 * arrays and UTF-8 strings. Keys come either as raw bytes or as hex strings, which HexHelper
 * converts before the byte-array Encrypt or Decrypt does the work. Every call builds a fresh
 * algorithm from GetCipherAlgorithm, so no cipher state is shared between calls.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class CryptoHelper
{
        /// <summary>
        /// Serves as the IV for every encryption and decryption; a 256-bit block needs a 32-byte
        /// IV.
        /// </summary>
        private static byte[] IV = HexHelper.HexStringToByteArray ("85cd48da787d29846796982c5fea7d7d79b5efbaf19fdb56951f81ed621d3f02");

        public static byte[] GetRandomBytes (int size)
        {
                // Fills the buffer from the platform's cryptographic random generator; a size of 0
                // gives an empty array.
                RandomNumberGenerator rng = RandomNumberGenerator.Create ();
                
                byte[] data = new byte[size];
                rng.GetBytes (data);
                
                return data;
        }
        
        public static byte[] Encrypt (byte[] plainData, byte[] key)
        {
                using (SymmetricAlgorithm alg = GetCipherAlgorithm ())
                {
                        MemoryStream ms = new MemoryStream ();
                        // Disposing the CryptoStream flushes the final zero-padded block into ms,
                        // so ToArray must come after the using block.
                        using (CryptoStream cs = new CryptoStream (ms, alg.CreateEncryptor (key, IV), CryptoStreamMode.Write))
                        {
                                cs.Write (plainData, 0, plainData.Length);
                        }
                        
                        // The output length is the input rounded up to a multiple of 32 bytes: 43
                        // bytes become 64. An input that is already aligned gets no extra block
                        // under zero padding.
                        byte[] vecEncrypted = ms.ToArray ();
                        return vecEncrypted;
                }
        }
        
        public static byte[] Encrypt (byte[] plainData, string hexKey)
        {
                byte[] key = HexHelper.HexStringToByteArray (hexKey);
                return Encrypt (plainData, key);
        }
        
        public static byte[] EncryptUTF8 (string plainText, string hexKey)
        {
                byte[] data = Encoding.UTF8.GetBytes (plainText);
                byte[] key = HexHelper.HexStringToByteArray (hexKey);
                return Encrypt (data, key);
        }
        
        public static byte[] EncryptUTF8 (string plainText, byte[] key)
        {
                byte[] data = Encoding.UTF8.GetBytes (plainText);
                return Encrypt (data, key);
        }
        
        public static byte[] Decrypt (byte[] encryptedData, byte[] key)
        {
                using (SymmetricAlgorithm alg = GetCipherAlgorithm ())
                {
                        MemoryStream ms = new MemoryStream (encryptedData);
                        // The buffer is sized to the ciphertext because the padded plaintext is
                        // exactly that long; any padding stays as trailing zero bytes.
                        byte[] dec = new byte[encryptedData.Length];
                        using (CryptoStream cs = new CryptoStream (ms, alg.CreateDecryptor (key, IV), CryptoStreamMode.Read))
                        {
                                cs.Read (dec, 0, dec.Length);
                        }
                        
                        return dec;
                }
        }
        
        public static string DecryptUTF8 (byte[] encryptedData, string hexKey)
        {
                byte[] key = HexHelper.HexStringToByteArray (hexKey);
                byte[] decryptedPlainText = Decrypt (encryptedData, key);
                
                // The trailing NULs are the zero padding. Trimming them also strips any zero
                // characters the original text ended with.
                return Encoding.UTF8.GetString (decryptedPlainText).TrimEnd ('\0');
        }
        
        public static string DecryptUTF8 (byte[] encryptedData, byte[] key)
        {
                byte[] decryptedPlainText = Decrypt (encryptedData, key);
                return Encoding.UTF8.GetString (decryptedPlainText).TrimEnd ('\0');
        }
        
        private static SymmetricAlgorithm GetCipherAlgorithm ()
        {
                // RijndaelManaged is used because it supports the 256-bit block size; the Aes
                // classes accept only 128-bit blocks.
                SymmetricAlgorithm alg = new RijndaelManaged ();
                alg.BlockSize = 256;
                alg.KeySize = 256;
                alg.Mode = CipherMode.CBC;
                alg.Padding = PaddingMode.Zeros;
                return alg;
        }
       
        /// <summary>
        /// Encrypts hex input under a hex key and returns the ciphertext as hex.
        /// </summary>
        public static string TestEncrypt (string hexInput, string hexKey)
        {
                byte[] input = HexHelper.HexStringToByteArray (hexInput);
                byte[] key = HexHelper.HexStringToByteArray (hexKey);
                byte[] encrypted = Encrypt (input, key);
                return HexHelper.ToHexString (encrypted);
        }

        /// <summary>
        /// Round-trips a sample sentence through EncryptUTF8 and DecryptUTF8 with one fixed key.
        /// </summary>
        public static void TestEncryptDecrypt ()
        { 
                string originalText = "The quick brown fox jumps over the lazy dog";
                string hexKey = "05f32654445171081083ba7f21b2ca36d939001244f81dfbe82b2a89fa8fbfa1";
                byte[] key = HexHelper.HexStringToByteArray (hexKey);
                
                byte[] encryptedData = EncryptUTF8 (originalText, key);
                
                string decryptedText = DecryptUTF8 (encryptedData, key);
        }
}
