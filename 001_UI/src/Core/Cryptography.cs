/*
 * Symmetric encryption helpers built on Rijndael through CryptoStream, for byte arrays, strings
 * and whole files. Each password overload derives a 32-byte key and then a 16-byte IV from one
 * Rfc2898DeriveBytes over the password and s_Salt. The same password therefore always gives the
 * same key and IV, so output of any Encrypt overload decrypts with the matching Decrypt overload.
 * String forms go from UTF-16 text to Base64 and back, while file forms stream in 4096-byte
 * chunks.
 */
using System.IO;
using System.Security.Cryptography;

namespace Core
{
    public static class Cryptography
    {
        /// <summary>
        /// Every password overload uses this salt, so changing it makes all data encrypted before
        /// the change undecryptable.
        /// </summary>
        private static readonly byte[] s_Salt = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        public static byte[] Encrypt(byte[] clearData, byte[] key, byte[] IV)
        {
            var ms = new MemoryStream();
            var alg = Rijndael.Create();
            alg.Key = key;
            alg.IV = IV;
            // Close below writes the final padded block into ms, so ToArray must come after it;
            // with Rijndael's default 16-byte blocks and padding, 20 clear bytes become 32.
            var cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(clearData, 0, clearData.Length);
            cs.Close();
            return ms.ToArray();
        }

        public static string Encrypt(string clearText, string password)
        {
            byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(clearText);
            var pdb = new Rfc2898DeriveBytes(password, s_Salt);
            // Order matters: the first GetBytes(32) gives the key, and GetBytes(16) continues the
            // same derived stream for the IV; decryption must draw them in the same order.
            byte[] encryptedData = Encrypt(clearBytes, pdb.GetBytes(32), pdb.GetBytes(16));
            return System.Convert.ToBase64String(encryptedData);
        }

        public static byte[] Encrypt(byte[] clearData, string password)
        {
            var pdb = new Rfc2898DeriveBytes(password, s_Salt);
            return Encrypt(clearData, pdb.GetBytes(32), pdb.GetBytes(16));
        }

        public static void Encrypt(string fileIn, string fileOut, string password)
        {
            using var fsIn = new FileStream(fileIn, FileMode.Open, FileAccess.Read);
            using var fsOut = new FileStream(fileOut, FileMode.Create, FileAccess.Write);
            var pdb = new Rfc2898DeriveBytes(password, s_Salt);
            var alg = Rijndael.Create();
            alg.Key = pdb.GetBytes(32);
            alg.IV = pdb.GetBytes(16);
            var cs = new CryptoStream(fsOut, alg.CreateEncryptor(), CryptoStreamMode.Write);
            int bufferLen = 4096;
            byte[] buffer = new byte[bufferLen];
            int bytesRead;
            do
            {
                // The last pass reads 0 bytes and writes nothing, which ends the loop; an empty
                // input file still yields one block of padding once the stream is closed.
                bytesRead = fsIn.Read(buffer, 0, bufferLen);
                cs.Write(buffer, 0, bytesRead);
            } while (bytesRead != 0);

            cs.Close();
            fsIn.Close();
            fsIn.Dispose();
            fsOut.Dispose();
        }

        public static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
        {
            var ms = new MemoryStream();
            var alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;
            // Ciphertext is written through a decryptor, and Close strips the padding; a wrong key
            // or altered data usually throws there instead of returning bytes.
            var cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(cipherData, 0, cipherData.Length);
            cs.Close();
            return ms.ToArray();
        }

        public static string Decrypt(string cipherText, string password)
        {
            byte[] cipherBytes = System.Convert.FromBase64String(cipherText);
            var pdb = new Rfc2898DeriveBytes(password, s_Salt);
            byte[] decryptedData = Decrypt(cipherBytes, pdb.GetBytes(32), pdb.GetBytes(16));
            // Decoding must use the same Encoding.Unicode as the string Encrypt, or the text comes
            // back garbled.
            return System.Text.Encoding.Unicode.GetString(decryptedData);
        }

        public static byte[] Decrypt(byte[] cipherData, string password)
        {
            var pdb = new Rfc2898DeriveBytes(password, s_Salt);
            return Decrypt(cipherData, pdb.GetBytes(32), pdb.GetBytes(16));
        }

        public static void Decrypt(string fileIn, string fileOut, string password)
        {
            using var fsIn = new FileStream(fileIn, FileMode.Open, FileAccess.Read);
            using var fsOut = new FileStream(fileOut, FileMode.Create, FileAccess.Write);
            var pdb = new Rfc2898DeriveBytes(password, s_Salt);
            var alg = Rijndael.Create();
            alg.Key = pdb.GetBytes(32);
            alg.IV = pdb.GetBytes(16);
            var cs = new CryptoStream(fsOut, alg.CreateDecryptor(), CryptoStreamMode.Write);
            int bufferLen = 4096;
            byte[] buffer = new byte[bufferLen];
            int bytesRead;
            do
            {
                bytesRead = fsIn.Read(buffer, 0, bufferLen);
                cs.Write(buffer, 0, bytesRead);
            } while (bytesRead != 0);

            cs.Close();
            fsIn.Close();
            fsIn.Dispose();
            fsOut.Dispose();
        }
    }
}
