using System;
using System.Security.Cryptography;
using System.Text;

namespace EvernoteConverter
{
    /// <summary>
    /// Encrypts and decrypts one line of the config file: AES with the SHA-256 hash of the key,
    /// written as Base64.
    /// </summary>
    public static class Security
    {
        public static string Encrypt(string strText, string strKey)
        {
            using (Aes aes = CreateCipher(strKey))
            {
                byte[] data = Encoding.UTF8.GetBytes(strText);
                return Convert.ToBase64String(aes.EncryptEcb(data, PaddingMode.PKCS7));
            }
        }

        public static string Decrypt(string strText, string strKey)
        {
            using (Aes aes = CreateCipher(strKey))
            {
                byte[] data = Convert.FromBase64String(strText);
                return Encoding.UTF8.GetString(aes.DecryptEcb(data, PaddingMode.PKCS7));
            }
        }

        static Aes CreateCipher(string strKey)
        {
            Aes aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(strKey));
            return aes;
        }
    }
}
