/*
 * Two string helpers. Sha256 returns a lowercase hex HMAC-SHA256 of a text under a key. Aes
 * returns the Base64 of Rijndael-CBC ciphertext, using a caller-given key and an IV read from
 * GameManager.mstkey["mst"]. Both read their inputs as UTF-8. DoModelChange uses Aes to build the
 * password field it sends.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// 文字列操作に関する便利クラス
/// </summary>
public static class CreatePassword {
    /// <summary>
    /// SHA-256ハッシュ値を計算する
    /// </summary>
    /// <returns>The sha256.</returns>
    /// <param name="pass">Pass.</param>
    public static string Sha256(string pass, string key)
    {
        System.Text.Encoding encoding = new System.Text.UTF8Encoding();
        Byte[] bs = encoding.GetBytes(pass);
        Byte[] bs2 = encoding.GetBytes(key);

        // The key string is the HMAC key and pass is the message. The 32-byte result becomes a
        // 64-character hex string, two digits per byte.
        HMACSHA256 sha = new HMACSHA256(bs2);
        Byte[] hashValue = sha.ComputeHash(bs);
        sha.Clear();

        String ret = String.Empty;
        foreach (Byte b in hashValue)
        {
            ret += String.Format("{0,0:x2}", b);
        }
        return ret;
    }

    public static string Aes(string pass, string privateKey)
    {
        RijndaelManaged rijndael = new RijndaelManaged();
        rijndael.Padding = PaddingMode.PKCS7;
        rijndael.Mode = CipherMode.CBC;
        // BlockSize 256 sets a 32-byte block, so the UTF-8 IV must be exactly 32 bytes. The UTF-8
        // key must be 16, 24 or 32 bytes, or CreateEncryptor throws.
        rijndael.KeySize = 256;
        rijndael.BlockSize = 256;

        byte[] key = new byte[0];
        byte[] vec = new byte[0];
        key = System.Text.Encoding.UTF8.GetBytes(privateKey);
        vec = System.Text.Encoding.UTF8.GetBytes(GameManager.mstkey["mst"]);

        ICryptoTransform encryptor = rijndael.CreateEncryptor(key, vec);
        System.IO.MemoryStream encryptStream = new System.IO.MemoryStream();
        CryptoStream cryptStream = new CryptoStream(encryptStream, encryptor, CryptoStreamMode.Write);

        byte[] original;
        original = System.Text.Encoding.UTF8.GetBytes(pass);
        cryptStream.Write(original, 0, original.Length);
        // Writes the PKCS7-padded final block; ToArray before this would miss it. A 5-byte input
        // becomes one 32-byte block.
        cryptStream.FlushFinalBlock();
        byte[] encryptBytes = encryptStream.ToArray();
        cryptStream.Close();
        encryptStream.Close();
        encryptor.Dispose();
        rijndael.Clear();

        return Convert.ToBase64String(encryptBytes);
    }

}
