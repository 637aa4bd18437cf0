/*
 * Reads and writes XML files as IFileReadWrite, either as raw UTF-8 text or as LINQ to XML
 * documents. Reads open existing files only, and writes parse or serialize the given XML before
 * saving it to the path.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Xml.Linq;
using LanguageResource.IBLL;

namespace LanguageResource.Common
{
    /// <summary>
    /// 通用型读写组件
    /// </summary>
    internal class NormalRWStrategy : IFileReadWrite
    {
        #region IFileReadWrite 成员

        public string ReadXmlFile(string fileName)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Open))
            {
                //byte[] 字节数组的读取
                byte[] data = new byte[fs.Length];
                // Reads the whole file in one call and decodes it as UTF-8. A byte order mark, if
                // present, stays at the start of the returned string.
                fs.Read(data, 0, (int)fs.Length);
                fs.Close();
                return Encoding.UTF8.GetString(data);
            }
        }

        public System.Xml.Linq.XDocument ReadXmlToXDocument(string fileName)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // DTDs are parsed, but with no resolver set, no external DTD or entity files are
            // fetched. Whitespace is kept in the loaded tree.
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(fileName, settings))
            {
                XDocument ss = System.Xml.Linq.XDocument.Load(reader, LoadOptions.PreserveWhitespace);
                return ss;
            }
        }

        public void WriteXmlFile(string fileData, string fileName)
        {
            bool fileIsExist = File.Exists(fileName);
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.InnerXml = fileData;
                doc.Save(fileName);
            }
            catch (Exception ex)
            {
                // Deletes the file only when this call created it, so a failed parse or save
                // leaves no new file behind. An existing file is left alone and the error is
                // rethrown.
                if (!fileIsExist)
                {
                    File.Delete(fileName);
                }
                throw ex;
            }
        }

        public void WriteXmlFile(System.Xml.Linq.XDocument xdso, string fileName)
        {
            xdso.Save(fileName,SaveOptions.None );           
        }
        #endregion
    }
}
