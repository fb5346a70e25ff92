/*
 * Encrypts and decrypts strings with AES-128 in CBC mode with PKCS7 padding, using UTF-16 bytes
 * for the plaintext and Base64 for the ciphertext. Both directions build the key from the app
 * identifier and the device identifier, so text encrypted on one device under one app identifier
 * decrypts only there.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using System.Text;
public class CryptoLib
{
    static string iv
    {
        get { return "IV_PLACEHOLDER16"; }
    }
    static string key
    {
        // Six plus ten characters give 16, which UTF-8 turns into the 16 bytes a 128-bit key needs
        // when they are ASCII; a shorter identifier makes Substring throw.
        get { return UnityEngine.Application.identifier.Substring(0, 6) + SystemInfo.deviceUniqueIdentifier.Substring(0, 10); }
    }


    public static string Encrypt(string text)
    {
        AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
        aes.BlockSize = 128;
        aes.KeySize = 128;
        aes.IV = Encoding.UTF8.GetBytes(iv);
        aes.Key = Encoding.UTF8.GetBytes(key);
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;

        // Must match the Encoding.Unicode in Decrypt for the round trip to return the same text.
        var plainArray = Encoding.Unicode.GetBytes(text);


        using (var transform = aes.CreateEncryptor())
        {

            var encryptArray = transform.TransformFinalBlock(plainArray, 0, plainArray.Length);
            return Convert.ToBase64String(encryptArray);
        }




    }
    public static string Decrypt(string text)
    {
        AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
        aes.BlockSize = 128;
        aes.KeySize = 128;
        aes.IV = Encoding.UTF8.GetBytes(iv);
        aes.Key = Encoding.UTF8.GetBytes(key);
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;

        var encryptedArray = Convert.FromBase64String(text);


        using (var transform = aes.CreateDecryptor())
        {

            var plainArray = transform.TransformFinalBlock(encryptedArray, 0, encryptedArray.Length);
            return Encoding.Unicode.GetString(plainArray);
        }

    }
}
