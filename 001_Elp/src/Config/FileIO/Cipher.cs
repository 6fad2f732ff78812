/*
 * Encodes and decodes strings by XORing their UTF-8 bytes with the repeating bytes of a key and
 * writing each result byte as three decimal digits. Decryption parses the digit triples and
 * applies the same XOR, so the two methods invert each other when given the same key.
 */
namespace Elp.Config.FileIO
{
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Text;
    using System.Xml.Serialization;

    public static class Cipher
    {
        /// <summary>
        /// Three digits fit every byte value from 000 to 255.
        /// </summary>
        private const int DIGIT_NUMBER = 3;

        /// <summary>
        /// 暗号化
        /// </summary>
        /// <param name="source">文字列</param>
        /// <param name="kye">鍵</param>
        /// <returns>暗号化された文字列</returns>
        public static string Encryption(string source, string kye)
        {
            byte[] code = Encoding.UTF8.GetBytes(source);
            byte[] key = Encoding.UTF8.GetBytes(kye);

            int NN = 0;
            var result = new StringBuilder();

            for (int i = 0; i < code.Length; i++)
            {
                // NN cycles through 1 to the key length and wraps back to 1. For a two-byte key,
                // the bytes used are key[0], key[1], key[0], key[1], and so on. The key must be
                // non-empty.
                if (NN < key.Length)
                {
                    NN++;
                }
                else
                {
                    NN = 1;
                }

                code[i] = (byte)(code[i] ^ key[NN - 1]);

                // Example: byte 65 XOR 1 gives 64, which is written as "064". The output is always
                // three times the byte count.
                result.Append(string.Format("{0:000}", code[i]));
            }

            return result.ToString();
        }

        /// <summary>
        /// 復号化
        /// </summary>
        /// <param name="source">文字列</param>
        /// <param name="key">鍵</param>
        /// <returns>復号された文字列</returns>
        public static string Decryption(string source, string key)
        {
            byte[] keys = Encoding.UTF8.GetBytes(key);
            // Integer division ignores any trailing characters that do not form a full triple.
            byte[] bCode = new byte[source.Length / 3];

            // 暗号化された文字列をbyteデータに変換する
            for (int i = 0; i < source.Length / 3; i++)
            {
                bCode[i] = byte.Parse(source.Substring(i * DIGIT_NUMBER, DIGIT_NUMBER));
            }

            // 暗号化を解除する
            // 鍵の全ての文字をbCode文字数分繰り返し適用して復号する
            int NN = 0;
            for (int i = 0; i < bCode.Length; i++)
            {
                if (NN < keys.Length)
                {
                    NN++;
                }
                else
                {
                    NN = 1;
                }

                // XOR演算を実行する
                bCode[i] = (byte)(bCode[i] ^ keys[NN - 1]);
            }

            // Decoding succeeds only if the recovered bytes form UTF-8 text, which holds when the
            // same key was used to encrypt.
            return Encoding.UTF8.GetString(bCode);
        }
    }
}
