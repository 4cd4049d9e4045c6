// Stand-in for the MARS host framework: AES-CBC decryption with the key and IV from the host's config file
// (appSettings AESKey and AESIV, base64).
using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;

namespace MarsFramework.Cryptography
{
    public static class AESEncryptionDecryption
    {
        /// <summary>
        /// Decrypts AES-CBC cipher text into the UTF-8 string it holds.
        /// </summary>
        public static string DecryptStringFromBytes_Aes(byte[] cipherText)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Convert.FromBase64String(ConfigurationManager.AppSettings["AESKey"]);
                aes.IV = Convert.FromBase64String(ConfigurationManager.AppSettings["AESIV"]);
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                using (CryptoStream cryptoStream = new CryptoStream(new MemoryStream(cipherText), decryptor, CryptoStreamMode.Read))
                using (StreamReader reader = new StreamReader(cryptoStream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
