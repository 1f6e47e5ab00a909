/*
 * Encrypts and decrypts byte arrays with AES-256 (RijndaelManaged) in its default CBC mode with
 * PKCS7 padding, using a key and IV derived from fixed constant strings. The public
 * Encrypt/Decrypt derive the key and IV as UTF-8 bytes and pass them to the private overloads.
 * Those overloads fit the key and IV to the algorithm's sizes with ResizeBytesArray, then run the
 * data through a CryptoStream. Output of Encrypt is only readable by Decrypt with the same
 * constants.
 */
using System;
using System.Linq;
using System.Text;

using System.Security.Cryptography;
using System.IO;

namespace ompMonitorUI
{
    /// <summary>
    /// アプリケーション設定の暗号化/復号を行うクラス
    /// </summary>
    public static class CipherManager
    {
        /// <summary>
        /// 共通鍵
        /// </summary>
        private const string CONST_KEY = "LocalDataKey";

        /// <summary>
        /// 初期化ベクトル
        /// </summary>
        private const string CONST_IV = "LocalDataIV";

        /// <summary>
        /// AES鍵長
        /// </summary>
        private const int CONST_AES_KEYSIZE = 256;


        /// <summary>
        /// バイト配列を暗号化する
        /// </summary>
        /// <param name="byteArry">暗号化対象のバイト配列</param>
        /// <returns>暗号化後のバイト配列</returns>
        public static byte[] Encrypt(byte[] byteArry)
        {
            try
            {
                byte[] key = System.Text.Encoding.UTF8.GetBytes(CONST_KEY);
                byte[] iv = System.Text.Encoding.UTF8.GetBytes(CONST_IV);

                // The three-argument overload does the actual work; any failure, including a null
                // array, surfaces as a generic Exception.
                return Encrypt(byteArry, key, iv);
            }
            catch
            {
                throw new Exception("エラーが発生しました。");
            }
        }

        /// <summary>
        /// バイト配列を復号化する。
        /// </summary>
        /// <param name="byteArry">復号化対象のバイト配列</param>
        /// <returns>復号後のバイト配列</returns>
        public static byte[] Decrypt(byte[] byteArry)
        {
            try
            {
                byte[] key = System.Text.Encoding.UTF8.GetBytes(CONST_KEY);
                byte[] iv = System.Text.Encoding.UTF8.GetBytes(CONST_IV);

                // A wrong or truncated ciphertext fails padding removal inside the private
                // overload and arrives here already as a generic Exception.
                return Decrypt(byteArry, key, iv);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// byte文字列の暗号化の実処理
        /// </summary>
        /// <param name="byteArry">暗号化されるデータ</param>
        /// <param name="key">キー(パスワード)</param>
        /// <param name="iv">ベクトル</param>
        /// <returns>暗号化されたbyte配列</returns>
        private static byte[] Encrypt(byte[] byteArry, byte[] key, byte[] iv)
        {
            try
            {
                RijndaelManaged Aes = new RijndaelManaged();
                // Setting KeySize to 256 makes Aes.Key 32 bytes, and the default 128-bit block
                // size makes Aes.IV 16 bytes; these lengths are the targets for ResizeBytesArray.
                Aes.KeySize = CONST_AES_KEYSIZE;
                Aes.Key = ResizeBytesArray(key, Aes.Key.Length);
                Aes.IV = ResizeBytesArray(iv, Aes.IV.Length);

                MemoryStream ms = new MemoryStream();
                ICryptoTransform encryptor = Aes.CreateEncryptor();
                CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);

                cs.Write(byteArry, 0, byteArry.Length);
                // FlushFinalBlock pads and writes the last block; without it the final block would
                // be missing from ms. With PKCS7, 20 input bytes become 32, and an empty input
                // becomes one 16-byte padding block.
                cs.FlushFinalBlock();

                byte[] encrypted = ms.ToArray();
                cs.Close();
                ms.Close();

                return encrypted;
            }
            catch
            {
                throw new Exception("エラーが発生しました。");
            }
        }

        /// <summary>
        /// byte文字列の復号化の実処理
        /// </summary>
        /// <param name="byteArry">暗号化されたbyte配列</param>
        /// <param name="key">キー(パスワード)</param>
        /// <param name="iv">ベクトル</param>
        /// <returns>復号化されたbyte配列</returns>
        private static byte[] Decrypt(byte[] byteArry, byte[] key, byte[] iv)
        {
            try
            {
                RijndaelManaged Aes = new RijndaelManaged();
                Aes.KeySize = CONST_AES_KEYSIZE;
                // Must match the encryption side's resizing exactly, or decryption fails on
                // padding.
                Aes.Key = ResizeBytesArray(key, Aes.Key.Length);
                Aes.IV = ResizeBytesArray(iv, Aes.IV.Length);

                MemoryStream ms = new MemoryStream();
                ICryptoTransform decryptor = Aes.CreateDecryptor();
                CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write);

                cs.Write(byteArry, 0, byteArry.Length);
                // Strips the PKCS7 padding; invalid padding throws here and is converted to a
                // generic Exception below.
                cs.FlushFinalBlock();

                byte[] decrypted = ms.ToArray();
                cs.Close();
                ms.Close();

                return decrypted;
            }
            catch
            {
                throw new Exception("エラーが発生しました。");
            }
        }

        /// <summary>
        /// byte配列を指定されたbyte数のbyte配列にします。
        /// </summary>
        /// <param name="bytes">対象のbyte配列</param>
        /// <param name="nNewSize">新しいbyte数</param>
        /// <returns>指定サイズに調整されたbyte配列</returns>
        private static byte[] ResizeBytesArray(byte[] bytes, int nNewSize)
        {
            byte[] newBytes = new byte[nNewSize];

            // Shorter or equal input is copied to the front and the rest stays zero, e.g. 10 bytes
            // into 16 leave 6 trailing zeros.
            if (bytes.Length <= nNewSize)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    newBytes[i] = bytes[i];
                }
            }
            else
            {
                int nZure = 0;

                for (int i = 0; i < bytes.Length; i++)
                {
                    // Longer input is folded by XOR in a cycle: with 40 bytes into 32, bytes
                    // 32..39 are XORed onto positions 0..7.
                    newBytes[nZure++] ^= bytes[i];

                    if (nZure >= newBytes.Length)
                    {
                        nZure = 0;
                    }
                }
            }

            return newBytes;
        }
    }
}
