/*
 * Resolves relative paths under Unity's persistent data path and reads or writes whole files.
 * Encrypted text is stored as AES-CBC bytes. Writing creates any missing directories first.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

using UnityEngine;

namespace CoreFramework {
    /// <summary>
    /// Reads and writes the game's files. Encrypted files go through Encrypt and Decrypt, and only
    /// through them.
    /// </summary>
    public static class FileSystem {
        public enum Location {
            Persistent
        }

        const string k_passphrase = "CoreFramework.FileSystem";

        public static string GetFullPath(string relativePath, Location location) {
            return Path.Combine(Application.persistentDataPath, relativePath);
        }

        public static bool DoesFileExist(string relativePath, Location location) {
            return File.Exists(GetFullPath(relativePath, location));
        }

        public static string ReadText(string relativePath, Location location, bool encrypted) {
            string fullPath = GetFullPath(relativePath, location);
            // Encrypted files are raw bytes, so they are read as bytes and decrypted rather than
            // read as text.
            return encrypted ? Decrypt(File.ReadAllBytes(fullPath)) : File.ReadAllText(fullPath);
        }

        public static void WriteText(string relativePath, string text, Location location, bool encrypted) {
            string fullPath = GetFullPath(relativePath, location);
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
            if (encrypted) {
                File.WriteAllBytes(fullPath, Encrypt(text));
            } else {
                File.WriteAllText(fullPath, text);
            }
        }

        static byte[] Encrypt(string text) {
            using (Aes aes = CreateAes()) {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                // EncryptCbc pads with PKCS7 by default, so text of any length works. The IV is
                // not written to the file because Decrypt derives the same one.
                return aes.EncryptCbc(plain, aes.IV);
            }
        }

        static string Decrypt(byte[] data) {
            using (Aes aes = CreateAes()) {
                return Encoding.UTF8.GetString(aes.DecryptCbc(data, aes.IV));
            }
        }

        static Aes CreateAes() {
            // The SHA-256 hash gives a 32-byte key, so AES-256 is used. The IV is the 16-byte MD5
            // of that key, matching the AES block size. Both are identical on every call, which is
            // what lets Decrypt reverse Encrypt.
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(k_passphrase));
            Aes aes = Aes.Create();
            aes.Key = hash;
            aes.IV = MD5.HashData(hash);
            return aes;
        }
    }
}
