using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypts the save string with AES-GCM so it can be neither read nor edited in PlayerPrefs. The
/// text kept is Base64 of a random nonce, the authentication tag and the cipher text.
/// </summary>
public static class Seguridad
{
    private static readonly byte[] _key = SHA256.HashData(Encoding.UTF8.GetBytes("Seguridad.DataManager.v1"));

    public static string Encriptar(string text)
    {
        byte[] plain = Encoding.UTF8.GetBytes(text);
        byte[] data = new byte[12 + 16 + plain.Length];
        RandomNumberGenerator.Fill(data.AsSpan(0, 12));

        using (AesGcm aes = new AesGcm(_key, 16))
        {
            aes.Encrypt(data.AsSpan(0, 12), plain, data.AsSpan(28), data.AsSpan(12, 16));
        }
        return Convert.ToBase64String(data);
    }

    /// <summary>
    /// Returns "" for a string it cannot decrypt or whose tag does not match, so a tampered save
    /// fails DataManager's parsing.
    /// </summary>
    public static string DesEncriptar(string text)
    {
        try
        {
            byte[] data = Convert.FromBase64String(text);
            byte[] plain = new byte[data.Length - 28];

            using (AesGcm aes = new AesGcm(_key, 16))
            {
                aes.Decrypt(data.AsSpan(0, 12), data.AsSpan(28), data.AsSpan(12, 16), plain);
            }
            return Encoding.UTF8.GetString(plain);
        }
        catch (Exception)
        {
            return "";
        }
    }
}
