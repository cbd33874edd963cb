// Stand-in for the ZPlayerPrefs asset, written for this project: a small working replacement of
// its Initialize, Encrypt and Decrypt. AES with a key derived from the password and salt; the
// result is one line of Base64 (random IV first, then the cipher text).
using System;
using System.Security.Cryptography;
using System.Text;

public static class ZPlayerPrefs
{
    static byte[] key;
    static string keySource;

    public static void Initialize(string password, string salt)
    {
        string source = password + "\n" + salt;
        if (source == keySource) return;
        byte[] secret = Encoding.UTF8.GetBytes(password ?? ""), saltBytes = Encoding.UTF8.GetBytes(salt ?? "");
        key = Rfc2898DeriveBytes.Pbkdf2(secret, saltBytes, 10000, HashAlgorithmName.SHA256, 32);
        keySource = source;
    }

    public static string Encrypt(string text)
    {
        using (var aes = NewAes())
        {
            aes.GenerateIV();
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text ?? ""), aes.IV);
            var all = new byte[aes.IV.Length + cipher.Length];
            aes.IV.CopyTo(all, 0);
            cipher.CopyTo(all, aes.IV.Length);
            return Convert.ToBase64String(all);
        }
    }

    public static string Decrypt(string text)
    {
        byte[] all = Convert.FromBase64String(text);
        using (var aes = NewAes())
            return Encoding.UTF8.GetString(aes.DecryptCbc(all.AsSpan(16), all.AsSpan(0, 16)));
    }

    static Aes NewAes()
    {
        if (key == null) throw new InvalidOperationException("call ZPlayerPrefs.Initialize first");
        var aes = Aes.Create();
        aes.Key = key;
        return aes;
    }
}
