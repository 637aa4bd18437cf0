/*
 * Converts objects to XML text and back with XmlSerializer, using the given encoding in both
 * directions.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace DBACCESS
{
    /// <summary>
    /// XML 序列化帮助类
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// 将对象序列化为XML字符串（不含XML声明，调用方自己加）
        /// </summary>
        public static string XmlSerialize(object o, Encoding encoding)
        {
            XmlSerializer serializer = new XmlSerializer(o.GetType());
            XmlWriterSettings settings = new XmlWriterSettings { Encoding = encoding, OmitXmlDeclaration = true };
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    serializer.Serialize(writer, o);
                }
                // A writer whose encoding has a preamble emits a byte order mark, which decodes to
                // a leading U+FEFF and is trimmed off here.
                return encoding.GetString(stream.ToArray()).TrimStart('\uFEFF');
            }
        }

        /// <summary>
        /// 将XML字符串反序列化为对象，XML不能解析时返回默认值（null）
        /// </summary>
        public static T XmlDeserialize<T>(string s, Encoding encoding)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            try
            {
                using (MemoryStream stream = new MemoryStream(encoding.GetBytes(s)))
                {
                    return (T)serializer.Deserialize(stream);
                }
            }
            catch (InvalidOperationException)
            {
                // XmlSerializer wraps malformed or mismatched XML in InvalidOperationException.
                // Other exceptions, such as a null s reaching GetBytes, still propagate.
                return default(T);
            }
        }
    }
}
