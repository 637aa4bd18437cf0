/*
 * Stores XML files in encoded form behind IFileReadWrite. Writing passes the text through
 * Global.DESEncrypt with CONST_IV1 and CONST_KEY1, UTF-8 encodes the result, converts it to
 * Base64, and writes the Base64 text as UTF-8. Reading reverses each step in the opposite order
 * and returns the text from Global.DESDecrypt. The explicit interface members forward to the
 * public methods. The XDocument overloads serialize to a string or parse from one on top of the
 * string path.
 */
using LanguageResource.IBLL;
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace LanguageResource.Common
{
    /// <summary>
    /// 文件操作 - xml文件读写
    /// </summary>
    class FileRWStrategy : IFileReadWrite
    {
        #region fields

        /// <summary>
        /// The read and write methods pass CONST_IV1 and CONST_KEY1 to the Global routines, so a
        /// file reads back only with the pair it was written with.
        /// </summary>
        private const string CONST_IV1 = "IV1_PLACEHOLDER";
        private const string CONST_KEY1 = "KEY1_PLACEHOLDER";
        private const string CONST_IV2 = "IV2_PLACEHOLDER";
        private const string CONST_KEY2 = "KEY2_PLACEHOLDER";
        #endregion fields

        #region 方法实现

        string IFileReadWrite.ReadXmlFile(string fileName)
        {
            return this.ReadXmlFile(fileName);
        }

        XDocument IFileReadWrite.ReadXmlToXDocument(string fileName)
        {
            return ReadXmlToXDocument(fileName);
        }

        void IFileReadWrite.WriteXmlFile(string fileData, string fileName)
        {
            WriteXmlFile(fileData, fileName);
        }

        void IFileReadWrite.WriteXmlFile(XDocument xdso, string fileName)
        {
            WriteXmlFile(xdso, fileName);
        }

        #endregion 方法实现

        #region 方法

        public string ReadXmlFile(string fileName)
        {
            // FileMode.Open throws when the file is absent. With no access given, the stream asks
            // for read and write access.
            using (FileStream fileStream = new FileStream(fileName, FileMode.Open))
            {
                byte[] buffer = new byte[fileStream.Length];

                fileStream.Read(buffer, 0, (int)fileStream.Length);
                fileStream.Close();

                string str2 = Encoding.UTF8.GetString(buffer);

                // The file must hold Base64 text. Plain XML makes FromBase64String throw
                // FormatException.
                buffer = Convert.FromBase64String(str2);

                string m = Encoding.UTF8.GetString(buffer);

                StringBuilder m2 = new StringBuilder();
                m2.Append(Global.DESDecrypt(m, CONST_IV1, CONST_KEY1));
                return m2.ToString();
            }
        }

        public XDocument ReadXmlToXDocument(string fileName)
        {
            using (FileStream fileStream = new FileStream(fileName, FileMode.Open))
            {
                byte[] buffer = new byte[fileStream.Length];

                fileStream.Read(buffer, 0, (int)fileStream.Length);
                fileStream.Close();

                string str2 = Encoding.UTF8.GetString(buffer);

                buffer = Convert.FromBase64String(str2);

                string m = Encoding.UTF8.GetString(buffer);

                StringBuilder m2 = new StringBuilder();
                m2.Append(Global.DESDecrypt(m, CONST_IV1, CONST_KEY1));
                // Whitespace is preserved so a read followed by a write keeps the document's
                // formatting.
                StringReader sr = new StringReader(m2.ToString());
                XmlReader reader = XmlReader.Create(sr);
                XDocument xd = XDocument.Load(reader, LoadOptions.PreserveWhitespace);
                return xd;
            }
        }

        public void WriteXmlFile(string fileData, string fileName)
        {
            StringBuilder sb = new StringBuilder();

            // Records whether the file existed, so a failed write deletes only a file this call
            // created.
            bool m = File.Exists(fileName);
            try
            {
                // Encryption runs before the file is opened, so an encryption failure leaves an
                // existing file untouched.
                sb.Append(Global.DESEncrypt(fileData, CONST_IV1, CONST_KEY1));

                // FileMode.Create truncates an existing file before the new content is written.
                using (FileStream fileStream = new FileStream(fileName, FileMode.Create))
                {
                    byte[] buffer = Encoding.UTF8.GetBytes(sb.ToString());

                    string str1 = Convert.ToBase64String(buffer);

                    buffer = Encoding.UTF8.GetBytes(str1);
                    fileStream.Write(buffer, 0, buffer.Length);
                    fileStream.Close();
                }
            }
            catch (Exception exception)
            {
                if (m == false)
                {
                    File.Delete(fileName);
                }
                throw exception;
            }
        }

        public void WriteXmlFile(XDocument xdso, string fileName)
        {
            StringBuilder sb = new StringBuilder();

            // XDocument.ToString leaves out the XML declaration, so it is prepended by hand when
            // present.
            if (xdso.Declaration != null)
            {
                sb.Append(xdso.Declaration.ToString()).Append("\r\n");
            }
            sb.Append(xdso.ToString(SaveOptions.None));
            WriteXmlFile(sb.ToString(), fileName);
        }

        #endregion 方法
    }
}
