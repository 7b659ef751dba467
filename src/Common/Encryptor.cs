using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Melsarex.Common
{
    /// <summary>
    /// Encrypts a text under a pass phrase (AES, key and IV derived with PBKDF2 from the pass
    /// phrase and a random salt) and gives it as Base64: the salt followed by the cipher text.
    /// </summary>
    public class Encryptor
    {
        private const int SALT_SIZE = 16;
        private const int ITERATIONS = 1000;

        private string m_passphrase;

        public Encryptor(string passphrase)
        {
            m_passphrase = passphrase;
        }

        public string Enc(string text)
        {
            byte[] salt = new byte[SALT_SIZE];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }
            byte[] plain = Encoding.UTF8.GetBytes(text);

            using (Aes aes = CreateAes(salt))
            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(salt, 0, salt.Length);
                using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(plain, 0, plain.Length);
                }
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// Throws FormatException for text that is not Base64 and CryptographicException for
        /// text not encrypted under this pass phrase (mostly: a wrong key can pass the padding
        /// check and give garbage).
        /// </summary>
        public string Dec(string text)
        {
            byte[] data = Convert.FromBase64String(text);
            if (data.Length <= SALT_SIZE)
            {
                throw new CryptographicException("Encrypted text too short.");
            }
            byte[] salt = new byte[SALT_SIZE];
            Array.Copy(data, salt, SALT_SIZE);

            using (Aes aes = CreateAes(salt))
            using (ICryptoTransform dec = aes.CreateDecryptor())
            {
                byte[] plain = dec.TransformFinalBlock(data, SALT_SIZE, data.Length - SALT_SIZE);
                return Encoding.UTF8.GetString(plain);
            }
        }

        private Aes CreateAes(byte[] salt)
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(m_passphrase, salt, ITERATIONS))
            {
                aes.Key = kdf.GetBytes(32);
                aes.IV = kdf.GetBytes(16);
            }
            return aes;
        }
    }
}
