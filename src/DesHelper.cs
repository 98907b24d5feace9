/*
 * Computes a 4-byte MAC with single DES in CBC mode under a zero IV and zero padding. CalculateMac
 * derives a working key by encrypting the 8-character terminal ID with the master key. It then
 * encrypts the whole input with that key and keeps the first 4 bytes of the last ciphertext block.
 */
using System;
using System.IO;
using System.Security.Cryptography;

public class DesHelper
{
        private static byte[] zeroIv = HexHelper.HexStringToByteArray ("0000000000000000");
        
        public static byte[] CalculateMac (byte[] input, byte[] masterKey, string terminalId)
        {
                byte[] workingKey = GetWorkingKey (masterKey, terminalId);
                byte[] encrypted = Encrypt (input, workingKey);
                byte[] mac = new byte[4];
                // The last 8 bytes form the final CBC block, which depends on every input block. A
                // 100-byte input pads to 104 bytes, and bytes 96 to 99 become the MAC.
                Array.Copy (encrypted, encrypted.Length - 8, mac, 0, 4);
                return mac;
        }

        public static byte[] GetWorkingKey (byte[] masterKey, string terminalId)
        {
                byte[] terminalIdBytes = System.Text.Encoding.ASCII.GetBytes (terminalId);
                // Eight ASCII characters make exactly one DES block, so the working key comes out
                // as 8 bytes, the DES key size. Any other length throws.
                if (terminalId.Length != 8)
                {
                        throw new ArgumentException ("terminalId must be 8 digits");
                }
                return Encrypt (terminalIdBytes, masterKey);
        }
        
        public static byte[] Encrypt (byte[] plainData, byte[] key)
        {
                DESCryptoServiceProvider dc = new DESCryptoServiceProvider ();
                dc.Padding = PaddingMode.Zeros;
                MemoryStream ms = new MemoryStream ();
                using (CryptoStream cs = new CryptoStream (ms, dc.CreateEncryptor (key, zeroIv), CryptoStreamMode.Write))
                {
                        cs.Write (plainData, 0, plainData.Length);
                }
                
                byte[] vecEncrypted = ms.ToArray ();
                return vecEncrypted;
        }
        
        /// <summary>
        /// Checks CalculateMac against a known vector and throws ApplicationException on a
        /// mismatch.
        /// </summary>
        public static void TestMac ()
        {
                string terminalId = "00000001";
                byte[] masterKey = HexHelper.HexStringToByteArray ("0123456789ABCDEF");
                byte[] data = HexHelper.HexStringToByteArray ("32303830313933303033313231313801010400850B0335560005037265636861726765001D0332303037303130323132303630300006033030303030303031000F0331323334001003303033001103313233001203333831363431323433313435001303313030302E303000140332000131323334");
                byte[] mac = CalculateMac (data, masterKey, terminalId);
                string hexMac = HexHelper.ToHexString (mac);
                if (hexMac != "BB2F9D99")
                {
                        throw new ApplicationException ("MAC test failed");
                }
        }
        
        /// <summary>
        /// Hex-in, hex-out wrapper over Encrypt.
        /// </summary>
        public static string TestEncrypt (string hexInput, string hexKey)
        {
                byte[] input = HexHelper.HexStringToByteArray (hexInput);
                byte[] key = HexHelper.HexStringToByteArray (hexKey);
                byte[] encrypted = Encrypt (input, key);
                return HexHelper.ToHexString (encrypted);
        }
}
