/*
 * Two string ciphers share one AES routine: EncryptContent/DecryptContent and
 * EncryptPwd/DecryptPwd differ only in their key. Encrypt writes a random IV and then the
 * ciphertext, as URL-safe base64, and Decrypt reads the same layout back. The plain base64 helpers
 * share only the URL-safe decoder.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace IDComponent.Utility
{
    /// <summary>
    /// Base64 forms and the product's symmetric encryption of wire content and stored passwords.
    /// Encrypted text is URL-safe base64 (no '+', '/' or '='), since callers put it straight into
    /// query strings and form bodies.
    /// </summary>
    public partial class Util
    {
        /// <summary>
        /// Each key is the 32-byte SHA-256 hash of a fixed string, so AES runs with a 256-bit key.
        /// Text encrypted under one key usually fails to decrypt under the other and comes back
        /// empty.
        /// </summary>
        private static readonly byte[] contentKey = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("IDComponent.Util.Content"));
        private static readonly byte[] pwdKey = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("IDComponent.Util.Password"));

        public static string ConvertToBase64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }

        /// <summary>Decodes base64 or its URL-safe form to text.</summary>
        public static string ConvertFromBase64(string base64)
        {
            return Encoding.UTF8.GetString(FromUrlBase64(base64 ?? string.Empty));
        }

        /// <summary>URL-safe base64 of the text, for a websocket path segment.</summary>
        public static string ConvertToBase64forWebsockURL(string text)
        {
            return ToUrlBase64(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }

        public static string EncryptContent(string content)
        {
            return Encrypt(content, contentKey);
        }

        /// <summary>Reverses EncryptContent; text that is not encrypted content comes back empty.</summary>
        public static string DecryptContent(string content)
        {
            return Decrypt(content, contentKey);
        }

        public static string EncryptPwd(string password)
        {
            return Encrypt(password, pwdKey);
        }

        /// <summary>Reverses EncryptPwd; text that is not an encrypted password comes back empty.</summary>
        public static string DecryptPwd(string password)
        {
            // Surrounding whitespace, such as a trailing newline from a file read, is trimmed
            // before decoding.
            return Decrypt(password == null ? null : password.Trim(), pwdKey);
        }

        private static string Encrypt(string text, byte[] key)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                // A new random IV on each call means the same text encrypts differently every
                // time. It is stored as the first 16 bytes so that Decrypt can recover it.
                aes.GenerateIV();
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    // The CryptoStream must be disposed before ms.ToArray, since disposing writes
                    // the final padded block.
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(text);
                        cs.Write(data, 0, data.Length);
                    }
                    // Example: "abc" is 3 bytes, padded to one 16-byte block; with the 16-byte IV
                    // that makes 32 bytes, which is 44 base64 characters, or 43 once the single
                    // '=' is trimmed.
                    return ToUrlBase64(ms.ToArray());
                }
            }
        }

        private static string Decrypt(string text, byte[] key)
        {
            try
            {
                if (string.IsNullOrEmpty(text))
                    return string.Empty;
                // Bad base64, fewer than 16 bytes, or (usually) a wrong key throws inside the try,
                // and the catch returns empty.
                byte[] data = FromUrlBase64(text);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = key;
                    byte[] iv = new byte[16];
                    Array.Copy(data, iv, 16);
                    aes.IV = iv;
                    using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    {
                        return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 16, data.Length - 16));
                    }
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static string ToUrlBase64(byte[] data)
        {
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static byte[] FromUrlBase64(string text)
        {
            string base64 = text.Trim().Replace('-', '+').Replace('_', '/');
            // Padding is restored to a multiple of 4: 43 characters get (4 - 3) % 4 = 1 '=', and a
            // length already divisible by 4 gets none.
            return Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
        }
    }
}
