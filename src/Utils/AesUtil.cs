/*
 * Encrypts and decrypts strings with AES in CBC mode and PKCS7 padding, passing the result around
 * as Base64 text. Encrypt appends a freshly generated 16-byte IV after the ciphertext, and Decrypt
 * reads those last 16 bytes back as the IV. The two methods therefore work only with each other's
 * byte layout and with the same key string.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace SelroTia.Utils
{
    static class AesUtil
    {
        /// <summary>
        /// 暗号化（AESのCBCモード、PKCS7Padding）
        /// 　暗号化したデータをBase64でstring型にして返す
        /// </summary>
        public static string Encrypt(string text, string key)
        {
            using (var aes = new AesManaged())
            {
                aes.KeySize = 128;
                aes.BlockSize = 128;
                aes.Mode = CipherMode.CBC;
                // The key is the raw UTF-8 bytes of the string, and assigning Key resizes KeySize
                // to match. The string must therefore encode to 16, 24 or 32 bytes, or AES rejects
                // it.
                aes.Key = Encoding.UTF8.GetBytes(key);
                // A new random IV on each call means encrypting the same text twice gives
                // different output.
                aes.GenerateIV();
                aes.Padding = PaddingMode.PKCS7;

                byte[] src = Encoding.UTF8.GetBytes(text);

                // 暗号化
                using (ICryptoTransform encrypt = aes.CreateEncryptor())
                {
                    byte[] encrypted = encrypt.TransformFinalBlock(src, 0, src.Length);
                    // The layout is ciphertext followed by IV. For 5 bytes of text, padding gives
                    // 16 ciphertext bytes plus 16 IV bytes, 32 in all, which Base64 turns into 44
                    // characters.
                    byte[] encryptedText = new byte[encrypted.Length + aes.IV.Length];
                    encrypted.CopyTo(encryptedText, 0);
                    aes.IV.CopyTo(encryptedText, encrypted.Length);
                    return Convert.ToBase64String(encryptedText);
                }
            }
        }

        /// <summary>
        /// 復号化（AESのCBCモード、PKCS7Padding）
        /// 　base64でstring型になっている
        /// </summary>
        public static string Decrypt(string text, string key)
        {
            using (var aes = new AesManaged())
            {
                aes.KeySize = 128;
                aes.BlockSize = 128;
                aes.Mode = CipherMode.CBC;
                aes.Key = Encoding.UTF8.GetBytes(key);
                var encryptedText = Convert.FromBase64String(text);

                var iv = new byte[16];
                var j = 0;
                // Copies the trailing 16 bytes, where Encrypt stored the IV.
                for (var i = encryptedText.Length - iv.Length; i < encryptedText.Length; i++)
                {
                    iv[j] = encryptedText[i];
                    j++;
                }
                aes.IV = iv;

                aes.Padding = PaddingMode.PKCS7;

                using (ICryptoTransform decrypt = aes.CreateDecryptor())
                {
                    // Only the bytes before the IV are decrypted, and the PKCS7 padding is
                    // stripped here.
                    byte[] dest = decrypt.TransformFinalBlock(encryptedText, 0, encryptedText.Length - iv.Length);
                    return Encoding.UTF8.GetString(dest);
                }
            }
        }
    }
}
