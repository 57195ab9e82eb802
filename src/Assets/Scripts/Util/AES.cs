using System;
using System.Security.Cryptography;
using System.Text;

namespace Utility
{
    /// <summary>
    /// AES-128 (CBC, PKCS7) 문자열 암호화. 결과는 Base64 문자열.
    /// 키 문자열에서 SHA-256 을 구해 앞 16바이트를 키로, 뒤 16바이트를 IV 로 쓴다.
    /// 키를 주지 않으면 게임 기본 키 (패치서버의 Version.txt 도 이 키로 암호화된다).
    /// </summary>
    public class AES
    {
        public const string DefaultKey = "EternalHero.Jaldavex.Version";

        public static string AESEncrypt128(string Input)
        {
            return AESEncrypt128(Input, DefaultKey);
        }

        public static string AESDecrypt128(string Input)
        {
            return AESDecrypt128(Input, DefaultKey);
        }

        public static string AESEncrypt128(string Input, string key)
        {
            byte[] plain = Encoding.UTF8.GetBytes(Input);
            using (Aes aes = Create(key))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                return Convert.ToBase64String(cipher);
            }
        }

        public static string AESDecrypt128(string Input, string key)
        {
            byte[] cipher = Convert.FromBase64String(Input);
            using (Aes aes = Create(key))
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] plain = decryptor.TransformFinalBlock(cipher, 0, cipher.Length);
                return Encoding.UTF8.GetString(plain);
            }
        }

        private static Aes Create(string key)
        {
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
            {
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }

            byte[] keyBytes = new byte[16];
            byte[] ivBytes = new byte[16];
            Array.Copy(hash, 0, keyBytes, 0, 16);
            Array.Copy(hash, 16, ivBytes, 0, 16);

            Aes aes = Aes.Create();
            aes.KeySize = 128;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = keyBytes;
            aes.IV = ivBytes;
            return aes;
        }
    }
}
