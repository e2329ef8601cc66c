// Stand-in for the app's server: reads and writes the verb cipher that MDSystemService uses (its class
// comment documents it): AES-256-CBC, key SHA-256("DorvoTix.MDSystemService.Verb"), a random 16-byte IV
// in front, Base64Url without padding, fields joined by U+001F.
using System.Security.Cryptography;
using System.Text;

namespace JalvaNoServer;

internal static class VerbCodec
{
    static readonly byte[] s_Key = SHA256.HashData(Encoding.UTF8.GetBytes("DorvoTix.MDSystemService.Verb"));

    /// <summary>The fields of a verb, or null when it is not one.</summary>
    public static string[]? Decode(string? verb)
    {
        if (string.IsNullOrEmpty(verb))
            return null;
        try
        {
            string base64 = verb.Replace('-', '+').Replace('_', '/');
            base64 = base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
            byte[] bytes = Convert.FromBase64String(base64);
            if (bytes.Length < 32)
                return null;
            using Aes aes = Aes.Create();
            aes.Key = s_Key;
            byte[] plain = aes.DecryptCbc(bytes.AsSpan(16), bytes.AsSpan(0, 16), PaddingMode.PKCS7);
            return Encoding.UTF8.GetString(plain).Split('\u001F');
        }
        catch (FormatException) { return null; }
        catch (CryptographicException) { return null; }
    }

    public static string Encode(params string[] fields)
    {
        using Aes aes = Aes.Create();
        aes.Key = s_Key;
        byte[] iv = RandomNumberGenerator.GetBytes(16);
        byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(string.Join('\u001F', fields)), iv, PaddingMode.PKCS7);
        return Convert.ToBase64String([.. iv, .. cipher]).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
