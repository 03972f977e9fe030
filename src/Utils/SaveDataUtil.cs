/*
 * Saves and loads objects as encrypted, compressed files named after a type. Each file holds a
 * 32-byte salt, a 16-byte IV, then the AES-256-CBC ciphertext of the object, which is serialized
 * by BinaryFormatter and compressed with Deflate. The key is derived from a password and the salt
 * with Rfc2898DeriveBytes. Read repeats Write's steps in reverse, so both must use the same
 * password. The overloads that take no password use the type name instead.
 */
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;

namespace SelroTia.Utils
{
    static class SaveDataUtil
    {
        /// <summary>
        /// 32 bytes is both the salt length and the derived key length, which matches the 256-bit
        /// KeySize.
        /// </summary>
        private const int KEY_SIZE = 32;
        private const int IV_SIZE = 16;

        public static void Delete(string path, string name)
        {
            File.Delete(Path.Combine(path, name));
        }
        public static void Delete<T>(string path)
        {
            File.Delete(Path.Combine(path, typeof(T).Name));
        }

        public static void Write(string path, object obj)
        {
            // Writes under the runtime type name and uses that same name as the password.
            Write(path, obj, obj.GetType().Name);
        }
        public static void Write(string path, object obj, string passwd)
        {
            // The file name comes from the runtime type, while Read uses typeof(T). An object
            // saved as a derived type is therefore found only by reading with that derived type.
            using (var stream = File.Create(Path.Combine(path,obj.GetType().Name)))
            {
                using (var aesManaged = CreateAesManaged())
                {
                    var salt = new byte[KEY_SIZE];
                    // Passing a size makes the generator create a random salt of that length, so
                    // each save gets a new salt and key even with the same password.
                    using (var keyGenerator = new Rfc2898DeriveBytes(passwd, KEY_SIZE))
                    {
                        salt = keyGenerator.Salt;
                        aesManaged.Key = keyGenerator.GetBytes(KEY_SIZE);
                    }
                    // Salt and IV are written in the clear ahead of the ciphertext because Read
                    // needs them to rebuild the key and the decryptor.
                    stream.Write(salt, 0, KEY_SIZE);

                    aesManaged.GenerateIV();
                    stream.Write(aesManaged.IV, 0, IV_SIZE);

                    using (var encryptor = aesManaged.CreateEncryptor())
                    {
                        using (var cryptoStream = new CryptoStream(stream, encryptor, CryptoStreamMode.Write))
                        {
                            // Disposal runs from inner to outer. The deflate stream first flushes
                            // its last compressed bytes into the crypto stream, which then writes
                            // the final padded block before the file closes.
                            using (var compStream = new DeflateStream(cryptoStream, CompressionMode.Compress))
                            {
                                var formatter = new BinaryFormatter();
                                formatter.Serialize(compStream, obj);
                            }
                        }
                    }
                }
            }
        }

        public static void Write<T>(string path, T obj, string passwd)
        {
            Write(path, (object)obj, passwd);
        }

        public static T Read<T>(string path) where T : class
        {
            return Read<T>(path, typeof(T).Name);
        }
        public static T Read<T>(string path, string passwd) where T : class
        {
            T result = null;
            var filePath = Path.Combine(path, typeof(T).Name);
            // A missing file returns null instead of throwing.
            if (File.Exists(filePath))
            {
                using (var stream = File.OpenRead(filePath))
                {
                    using (var aesManaged = CreateAesManaged())
                    {
                        var salt = new byte[KEY_SIZE];
                        stream.Read(salt, 0, KEY_SIZE);
                        // Reusing the stored salt with the same password reproduces the key that
                        // Write derived.
                        using (var keyGenerator = new Rfc2898DeriveBytes(passwd, salt))
                        {
                            aesManaged.Key = keyGenerator.GetBytes(KEY_SIZE);
                        }

                        var iv = new byte[IV_SIZE];
                        stream.Read(iv, 0, IV_SIZE);
                        aesManaged.IV = iv;

                        using (var decryptor = aesManaged.CreateDecryptor())
                        {
                            using (var cryptoStream = new CryptoStream(stream, decryptor, CryptoStreamMode.Read))
                            {
                                using (var compStream = new DeflateStream(cryptoStream, CompressionMode.Decompress))
                                {
                                    var formatter = new BinaryFormatter();
                                    // The as cast yields null when the stored object is not a T.
                                    result = formatter.Deserialize(compStream) as T;
                                    return result;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        private static AesManaged CreateAesManaged()
        {
            var aes = new AesManaged();
            aes.KeySize = 256;
            aes.BlockSize = 128;
            aes.Mode = System.Security.Cryptography.CipherMode.CBC;
            aes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
            return aes;
        }
    }
}
