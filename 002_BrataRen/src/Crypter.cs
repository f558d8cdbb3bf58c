/*
 * Symmetric string encryption with Rijndael in CBC mode and PKCS7 padding, using a key given as
 * hex text and an IV supplied by the caller. The constructor sets up one shared algorithm
 * instance. encrypt turns UTF-8 text into Base64 ciphertext, and decrypt reverses that, each
 * creating a fresh transform per call.
 */
using System.Security.Cryptography;
using System.Text;
using System;

public class Crypter
{
    private readonly RijndaelManaged _aes;

    public Crypter(string i_key, byte[] i_iv)
    {
        this._aes = new RijndaelManaged();
        this._aes.Mode = CipherMode.CBC;
        this._aes.Padding = PaddingMode.PKCS7;
        // The hex key is converted to raw bytes, so 32 hex digits give a 16-byte key.
        this._aes.Key = this.fromHexString(i_key);
        this._aes.IV = i_iv;
    }

       public string encrypt(string i_value)
    {
        var encrypted = string.Empty;
        // Null, empty or whitespace-only input yields an empty string rather than ciphertext.
        if (i_value != null && i_value.Trim() != string.Empty)
        {
            var encryptor = this._aes.CreateEncryptor();
            var toEncryptedArray = Encoding.UTF8.GetBytes(i_value);
            var returnArray = encryptor.TransformFinalBlock(toEncryptedArray, 0,
                toEncryptedArray.Length);
            encrypted = Convert.ToBase64String(returnArray);
        }

        return encrypted;
    }

    public string decrypt(string i_value)
    {
        var returnValue = string.Empty;
        if (i_value != null && i_value.Trim() != string.Empty)
        {
            var decryptor = this._aes.CreateDecryptor();
            byte[] toEncryptArray = Convert.FromBase64CharArray(
                i_value.ToCharArray(), 0, i_value.Length);

            byte[] resultArray = decryptor.TransformFinalBlock(
                toEncryptArray, 0, toEncryptArray.Length);
            returnValue = Encoding.UTF8.GetString(resultArray);
        }

        return returnValue;
    }

    private byte[] fromHexString(string i_hexString)
    {
        if (i_hexString != null && i_hexString.Trim() != string.Empty)
        {
            // Two hex digits make one byte, so "1aff" becomes 0x1A, 0xFF; an odd digit count makes
            // values[index + 1] run past the end of the array.
            byte[] raw = new byte[i_hexString.Length / 2];
            char[] values = i_hexString.ToCharArray();
            for (int index = 0; index < values.Length; index += 2)
            {
                raw[index / 2] = Convert.ToByte(
                    Convert.ToString(values[index]) + values[index + 1], 16);
            }

            return raw;
        }

        return new byte[0];
    }
}
