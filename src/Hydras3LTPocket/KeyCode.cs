/*
 * Checks a licence key offline: the text after the last dot is decoded from Base64 and verified as
 * a PKCS#1 v1.5 RSA signature over the SHA-256 hash of the UTF-8 text before it. Keys that are
 * malformed in these ways yield false instead of an exception.
 */
namespace Hydras3LTPocket
{
    using System;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Licence key check. A key is "body.signature": the signature (Base64) is an RSA/SHA-256
    /// signature of the body, verified against the licensor's public key below.
    /// </summary>
    public class KeyCode
    {
        private const string PublicKey =
            "<RSAKeyValue><Modulus>owXYq3DIggAl5/NpGt05eBa0erp/Wv7Qq/x2yAZ+92Nj6Ws63Mqkx8jvu0k/egOkVpIxe3uyjXj4TEy5Olo1EYpyGbOjkwqU82hM8MOugnQ7/pkLrQTKTWtURDehIjBPTNC/CVP4YhCcky1gc/eHZqEel6TLEkmLk3PMLjRnnx0=</Modulus>" +
            "<Exponent>AQAB</Exponent></RSAKeyValue>";

        public static bool Key_OK(string key)
        {
            // Null counts as empty; trimming drops surrounding spaces and line breaks from pasted
            // input.
            string k = (key == null) ? "" : key.Trim();
            // LastIndexOf lets the body itself contain dots; dot < 1 rejects a key with no dot or
            // an empty body, e.g. ".abc" gives 0.
            int dot = k.LastIndexOf('.');
            if (dot < 1)
            {
                return false;
            }
            try
            {
                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
                rsa.FromXmlString(PublicKey);
                return rsa.VerifyData(Encoding.UTF8.GetBytes(k.Substring(0, dot)),
                                      Convert.FromBase64String(k.Substring(dot + 1)),
                                      HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
            catch (FormatException)
            {
                // A signature part that is not valid Base64 counts as a wrong key.
                return false;
            }
        }
    }
}
