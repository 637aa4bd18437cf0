/*
 * Encrypts and decrypts strings with TripleDES, using UTF-8 for the plaintext and Base64 for the
 * ciphertext. One provider instance is created in the static constructor along with the built-in
 * key and IV arrays used by the one-argument overloads. The overloads that take string keys check
 * the lengths, decode the Base64 key and IV, and pass them to the private byte-array versions.
 * Those versions report any exception through an out message instead of throwing. The one-argument
 * overloads return their input unchanged whenever that message is non-empty.
 */
namespace Utility
{
    using System;
    using System.Text;
    using System.IO;
    using System.Security.Cryptography;

    public static class EncryptAndUnEncrypt
    {
        /// <summary>
        /// Every call passes its key and IV to CreateEncryptor or CreateDecryptor explicitly, so
        /// this instance's own Key and IV properties are not used.
        /// </summary>
        private static SymmetricAlgorithm m_MCSP = null;

        static byte[] KEY_192 = null;
        static byte[] IV_192 = null;

        /// <summary>
        /// Runs once, before the first member is used. CreateAlgorithm acts only while m_MCSP is
        /// null.
        /// </summary>
        static EncryptAndUnEncrypt()
        {
            m_MCSP = null;
            CreateAlgorithm();
        }

        private static void CreateAlgorithm()
        {
            if (m_MCSP == null)
            {
                // Also fills the built-in key and IV arrays read by the one-argument EncodeStr and
                // DecodeStr.
                m_MCSP = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
                //将密钥和种子只放在序列化的文件中会比较安全
                KEY_192 = new byte[] 
                { 
                    0x01,0x02,0x03,0x04,0x05,
                    0x06,0x07,0x08,0x09,0x0A,
                    0x0B,0x0C,0x0D,0x0E,0x0F,
                    0x10,0x11,0x12,0x13,0x14,
                    0x15,0x16,0x17,0x18 
                };

                //将密钥和种子只放在序列化的文件中会比较安全
                IV_192 = new byte[] 
                { 
                    0x01,0x02,0x03,0x04,
                    0x05,0x06,0x07,0x08,
                    0x09,0x0A,0x0B,0x0C,
                    0x0D,0x0E,0x0F,0x10,
                    0x11,0x12,0x13,0x14,
                    0x15,0x16,0x17,0x18, 
                };
            }
        }

        /// <summary>
        /// 使用默认Key和IV对字符串进行加密
        /// </summary>
        /// <param name="value">传入要加密的值</param>
        /// <returns>使用TripleDES加密返回的加密串，如果失败，则返回原串 。如果加密失败，请检查Key和IV，同时编码务必保持一样</returns>
        public static string EncodeStr(string value)
        {
            string encodeResult;
            string encodeValue = string.Empty;
            encodeValue = EncodeStr(value, KEY_192, IV_192, out encodeResult);

            // On failure, the plaintext itself is returned. A caller cannot tell success from
            // failure by the returned string alone.
            if (!string.IsNullOrEmpty(encodeResult))
            {
                encodeValue = value;
            }

            return encodeValue;
        }

        /// <summary>
        /// 使用指定的Key和IV进行字符串进行加密
        /// </summary>
        /// <param name="value">要加密的字符串</param>
        /// <param name="customKey">加密Key，必须是Base64编码,长度必须为32，否则返回失败</param>
        /// <param name="customIV">加密IV，必须是Base64编码,长度必须为12，否则返回失败</param>
        /// <param name="encodeResult">加密操作的结果，如果为空表示操作成功</param>
        /// <returns>使用TripleDES加密成功，返回的加密串，如果失败，则返回String.Empty</returns>
        public static string EncodeStr(string value, string customKey, string customIV, out string encodeResult)
        {
            encodeResult = string.Empty;

            string encodeValue = string.Empty;
            //自定义KEY
            if (string.IsNullOrEmpty(customKey) || customKey.Trim().Length != 32)
            {
                encodeResult = "Key is can not empty And Length Must Be 32!";
                return encodeValue;
            }

            if (string.IsNullOrEmpty(customIV) || customIV.Trim().Length != 12)
            {
                encodeResult = "IV is can not empty And Length Must Be 12!";
                return encodeValue;
            }

            // These conversions sit outside any try, so malformed Base64 throws FormatException to
            // the caller instead of being reported through encodeResult.
            byte[] bCustomKey_192 = Convert.FromBase64String(customKey);
            byte[] bCustomIV_192 = Convert.FromBase64String(customIV);

            encodeValue = EncodeStr(value, bCustomKey_192, bCustomIV_192, out encodeResult);

            return encodeValue;
        }

        /// <summary>
        /// 对字符串进行3Des加密
        /// </summary>        
        /// <param name="value">要加密的字符串</param>
        /// <param name="customKeys">24位的key</param>
        /// <param name="customIVs">12位的iv</param>
        /// <param name="encodeResult">加密操作的结果，如果为空表示操作成功</param>
        /// <returns>使用TripleDES加密成功返回的加密串，如果失败，则返回String.Empty</returns>
        private static string EncodeStr(string value, byte[] customKeys, byte[] customIVs, out string encodeResult)
        {
            encodeResult = string.Empty;

            string encodeValue = string.Empty;
            try
            {
                // Plaintext bytes are written through a CryptoStream into memory, and the
                // ciphertext is returned as Base64. For example, 5 bytes of UTF-8 are padded to
                // one 8-byte block, which encodes to 12 Base64 characters. A null value makes
                // GetBytes throw; that is caught, and the result is an empty string with the
                // message set.
                ICryptoTransform ict = m_MCSP.CreateEncryptor(customKeys, customIVs);
                byte[] bytes = Encoding.UTF8.GetBytes(value);
                using (MemoryStream memStream = new MemoryStream())
                {
                    CryptoStream csMail = new CryptoStream(memStream, ict, CryptoStreamMode.Write);
                    csMail.Write(bytes, 0, bytes.Length);
                    // FlushFinalBlock writes the last, padded block. Without it, the buffer would
                    // lack the final block. Close also closes memStream, but ToArray still works
                    // on a closed MemoryStream.
                    csMail.FlushFinalBlock();
                    csMail.Close();

                    encodeValue = Convert.ToBase64String(memStream.ToArray());

                    memStream.Close();
                }

            }
            catch (Exception exp)
            {
                encodeResult = exp.Message;
            }

            return encodeValue;
        }

        /// <summary>
        /// 对字符串采用默认Key和IV进行解密
        /// </summary>
        /// <param name="value">解密的密文字符串,长度小于160字符</param>
        /// <returns>采用默认Key和IV解密成功返回的字符串，如果失败，则返回原字符串。如果解密失败，请检查Key和IV，同时编码务必保持一样</returns>
        public static string DecodeStr(string value)
        {
            string decodeResult;
            string decodeValue = string.Empty;
            // On failure, the input ciphertext is returned unchanged.
            decodeValue = DecodeStr(value, KEY_192, IV_192, out decodeResult);
            if (!string.IsNullOrEmpty(decodeResult))
            {
                decodeValue = value;
            }

            return decodeValue;
        }

        /// <summary>
        /// 对字符串采用指定Key和IV进行解密
        /// </summary>
        /// <param name="value">需要解密的字符串</param>
        /// <param name="customKey">加密Key，必须是Base64编码,长度必须为32，否则返回失败</param>
        /// <param name="customIV">加密IV，必须是Base64编码,长度必须为12，否则返回失败</param>
        /// <param name="decodeResult">加密操作的结果，如果为空表示操作成功</param>
        /// <returns>解密成功返回的字符串，如果失败，则返回String.Empty</returns>
        public static string DecodeStr(string value, string customKey, string customIV, out string decodeResult)
        {
            decodeResult = string.Empty;

            string decodeValue = string.Empty;
            //自定义KEY
            if (string.IsNullOrEmpty(customKey) || customKey.Trim().Length != 32)
            {
                decodeResult = "Key is can not empty And Length Must Be 32!";
                return decodeValue;
            }

            if (string.IsNullOrEmpty(customIV) || customIV.Trim().Length != 12)
            {
                decodeResult = "IV is can not empty And Length Must Be 12!";
                return decodeValue;
            }

            byte[] bCustomKey_192 = Convert.FromBase64String(customKey);
            byte[] bCustomIV_192 = Convert.FromBase64String(customIV);

            decodeValue = DecodeStr(value, bCustomKey_192, bCustomIV_192, out decodeResult);

            return decodeValue;
        }

        /// <summary>
        /// 对字符串进行TripleDES解密
        /// </summary>        
        /// <param name="value">解密的密文字符串</param>
        /// <param name="customKeys">自定义Key长度必须是是24位长度</param>
        /// <param name="customIVs">自定义IV长度必须是是12位长度</param>
        /// <param name="decodeResult">如果成功为空,如果不成功则赋予该值</param>
        /// <returns>解密成功返回的字符串，如果失败，则返回String.Empty</returns>
        private static string DecodeStr(string value, byte[] customKeys, byte[] customIVs, out string decodeResult)
        {
            decodeResult = string.Empty;
            string decodeValue = string.Empty;

            try
            {
                ICryptoTransform ict = m_MCSP.CreateDecryptor(customKeys, customIVs);
                // Unlike the key conversion, this Base64 decode is inside the try, so malformed
                // ciphertext is reported through decodeResult.
                byte[] bytes = Convert.FromBase64String(value);
                using (MemoryStream memStream = new MemoryStream())
                {
                    CryptoStream csMail = new CryptoStream(memStream, ict, CryptoStreamMode.Write);
                    csMail.Write(bytes, 0, bytes.Length);
                    // A wrong key or IV usually fails the padding check here. The exception is
                    // caught below, and an empty string is returned.
                    csMail.FlushFinalBlock();
                    csMail.Close();

                    // The decrypted bytes are read back as UTF-8, matching the encoding used by
                    // EncodeStr.
                    decodeValue = Encoding.UTF8.GetString(memStream.ToArray());

                    memStream.Close();
                }
            }
            catch (Exception exp)
            {
                decodeResult = exp.Message;
            }
            return decodeValue;
        }
    }
}
