/*
 * Encrypts a string with Rijndael under a key and IV derived from a passphrase and a fixed salt,
 * and returns Base64 text; equal input and passphrase always give equal output.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace GeneralControls.Security
{
    public class PWencryption
    {
        public static string Encrypt(string DataToClear, string key)
        {
            //Encode the String
            byte[] clearTextBytes = System.Text.Encoding.Unicode.GetBytes(DataToClear);
            //Create a derivebytes object for the key
            PasswordDeriveBytes derivedKey = new PasswordDeriveBytes(key, new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d });
            MemoryStream menStream = new MemoryStream();
            Rijndael rijndael = Rijndael.Create();
            rijndael.Key = derivedKey.GetBytes(32);
            // Successive GetBytes calls continue the derived byte stream, so the IV differs from
            // the key bytes.
            rijndael.IV = derivedKey.GetBytes(16);
            CryptoStream cryptoStream = new CryptoStream(menStream, rijndael.CreateEncryptor(), CryptoStreamMode.Write);
            cryptoStream.Write(clearTextBytes, 0, clearTextBytes.Length);
            // Closing writes the final padded block: 10 characters give 20 UTF-16 bytes, which are
            // padded to 32 and encoded as 44 Base64 characters.
            cryptoStream.Close();
            return Convert.ToBase64String(menStream.ToArray());
        }
    }
}
