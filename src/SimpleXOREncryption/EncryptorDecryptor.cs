using System.Text;
using System.Linq;

namespace SimpleXOREncryption
{
    /// <summary>
    /// Aplica la operación XOR con una clave definida a cada carácter de un string.
    /// </summary>
    //  Ref: http://en.wikipedia.org/wiki/XOR_cipher
    public static class EncryptorDecryptor
    {
        /// <summary>
        /// Applying the same key twice restores the text, so one method both encrypts and decrypts.
        /// Text encrypted with a different key will not decode.
        /// </summary>
        public static int key = 129;
        //key you use for decryption must be the same

        public static string EncryptDecrypt(string textToEncrypt)
        {
            StringBuilder inSb = new StringBuilder(textToEncrypt);
            StringBuilder outSb = new StringBuilder(textToEncrypt.Length);
            char c;
            for (int i = 0; i < textToEncrypt.Length; i++)
            {
                c = inSb[i];
                // The key is below 256, so only the low byte of each char changes and the output
                // length equals the input length.
                c = (char)(c ^ key);
                outSb.Append(c);
            }

            string encryptedText = outSb.ToString();

            return encryptedText;
        }

    }
}
