/*
 * Static path helpers over System.IO: creating a file's parent directory, creating a directory if
 * it is absent, joining paths, making a file path relative to a folder, and deleting a folder
 * tree. Creation failures return false instead of throwing, while the other members let System.IO
 * exceptions pass to the caller.
 */
namespace Utility
{
    using System;
    using System.IO;

    public class DirectoryHelper
    {
        /// <summary>
        /// 创建父目录(指的是fullFileName最后一个\之前的目录)
        /// </summary>
        /// <param name="fullFileName">c:\1\2\a.txt</param>
        /// <returns></returns>
        public static bool CreateParentDirectory(string fullFileName)
        {
            // For example, c:\1\2\a.txt gives c:\1\2, which is then created. For a root such as
            // C:\, the parent is an empty string, CreateDirectory throws on it, and the result is
            // false.
            string parentDirectory = GetParentDirectory(fullFileName);
            return CreateDirectory(parentDirectory);
        }

        /// <summary>
        /// 创建目录，如果目录存在，则不创建.返回目录是否创建(存在)成功
        /// </summary>
        /// <param name="directoryname">c:\1\2\3</param>
        /// <returns></returns>
        public static bool CreateDirectory(string directoryname)
        {
            // Any exception, such as an invalid path or denied access, gives false.
            bool b = true;

            try
            {
                if (!Directory.Exists(directoryname))
                {
                    Directory.CreateDirectory(directoryname);
                }
            }
            catch
            {
                b = false;
            }
            return b;
        }

        /// <summary>
        /// 获取字符串对应的父级目录
        /// </summary>
        /// <param name="fileOrfolder"></param>
        /// <returns></returns>
        public static string GetParentDirectory(string fileOrfolder)
        {
            // Directory.GetParent returns null for a root path, and that case is mapped to an
            // empty string.
            DirectoryInfo dir = Directory.GetParent(fileOrfolder);
            if (dir == null)
            {
                return string.Empty;
            }

            return dir.FullName;

        }

        /// <summary>
        /// 连接目录,并且返回字符串
        /// </summary>
        /// <param name="path1">c:\a</param>
        /// <param name="path2">\b</param>
        /// <returns></returns>
        public static string PathCombine(string path1, string path2)
        {
            // Path.Combine returns path2 alone when it is rooted, so one leading separator is
            // removed first. For example, "c:\a" and "\b" give "c:\a\b" rather than "\b".
            string temp = path2;
            char separator = Path.DirectorySeparatorChar; //@"\"
            if (temp.StartsWith(separator.ToString()))
            {
                path2 = path2.Substring(1);
            }
            return Path.Combine(path1, path2); //连接目录,并且返回字符串
        }

        public static string ChangeRelativePathToFullPath(string path)
        {
            // Resolves against the process's current directory.
            return Path.GetFullPath(path);
        }


        /// <summary>
        /// 获取source中的相对目录。在下载软件的时候会用到
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static string GetRelativePathWithFileName(string file,string publishFileFromFolder)
        {
            string relativePath = string.Empty;
            
            // Removes every occurrence of the folder text, comparing case-sensitively, and then
            // strips any leading separators. For example, "D:\pub\bin\a.dll" with folder "D:\pub"
            // gives "bin\a.dll". An empty folder string makes Replace throw.
            relativePath = file.Replace(publishFileFromFolder, string.Empty).TrimStart(new char[] { System.IO.Path.DirectorySeparatorChar });
            return relativePath;
        }

        /// <summary>
        /// 删除文件夹以及其子文件
        /// </summary>
        /// <param name="fold"></param>
        public static void DeleteDirectory(string fold)
        {
            // Deletes recursively, and throws if the folder does not exist.
            Directory.Delete(fold, true);
        }
    }
}
