// Stand-in for the maker's utility library BaseUtilsNew: only the members that lorlatro.AutoManager calls.
// DES goes through BouncyCastle, since the framework's DES refuses ManagerBase's all-zero key as weak.
using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace BaseUtilsNew
{
    public class Security
    {
        private static readonly byte[] Keys = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>MD5 of the text in the given charset, as hex.</summary>
        public static string GetMD5(string text, string charset)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.GetEncoding(charset).GetBytes(text));
                return BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }

        /// <summary>DES-CBC with the key as IV; the result keeps its zero padding.</summary>
        public static byte[] DesDecrypt(byte[] key, byte[] data) => Des(false, key, data);

        /// <summary>The text DES-encrypted with the all-zero key, zero padded, as hex.</summary>
        public string EncryptStr(string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            Array.Resize(ref data, (data.Length + 7) / 8 * 8);
            return BitConverter.ToString(Des(true, Keys, data)).Replace("-", "");
        }

        private static byte[] Des(bool encrypt, byte[] key, byte[] data)
        {
            var cipher = new CbcBlockCipher(new DesEngine());
            cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(key), key));
            byte[] output = new byte[data.Length];
            for (int i = 0; i + 8 <= data.Length; i += 8) cipher.ProcessBlock(data, i, output, i);
            return output;
        }
    }

    public class WebRequest
    {
        public static string HttpGet(string url)
        {
            var request = System.Net.WebRequest.Create(url);
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
