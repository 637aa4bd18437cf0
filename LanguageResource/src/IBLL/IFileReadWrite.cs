using System.Xml.Linq;

namespace LanguageResource.IBLL
{
    /// <summary>
    /// XML文件动态读写接口
    /// </summary>
    internal interface IFileReadWrite
    {
        /// <summary>
        /// 读取XML文件，生成字符串
        /// </summary>
        /// <param name="fileName">XML文件物理位置</param>
        /// <returns></returns>
        string ReadXmlFile(string fileName);

        /// <summary>
        /// 读取XML文件，生成Xml文档
        /// </summary>
        /// <param name="fileName">XML文件物理位置</param>
        /// <returns></returns>
        XDocument ReadXmlToXDocument(string fileName);

        /// <summary>
        /// 写XML文件
        /// </summary>
        /// <param name="fileData">XML文件数据</param>
        /// <param name="fileName">写入的XML文件位置</param>
        void WriteXmlFile(string fileData, string fileName);

        /// <summary>
        /// 写XML文件
        /// </summary>
        /// <param name="xdso">XL文档</param>
        /// <param name="fileName">写入的XML文件位置</param>
        void WriteXmlFile(XDocument xdso, string fileName);
    }
}
