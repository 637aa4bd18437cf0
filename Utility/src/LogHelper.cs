/*
 * Turns exceptions into readable text and appends text entries to log files. Every write passes
 * through the two-argument WriteLog, which chooses the target file, makes sure its folder exists
 * and appends under one shared lock. With no file name given, the entry goes to a per-day file
 * under the user's roaming application data folder. Writing errors are swallowed, so logging never
 * throws to the caller.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace Utility
{
    public static class LogHelper
    {
        /// <summary>
        /// Serialises appends from every overload within this process, so entries from different
        /// threads do not interleave.
        /// </summary>
        private static object objWriteLog=new object();

        /// <summary>
        /// Returns an empty string for null; otherwise it lists the type, message, source, throwing
        /// method, stack, help link and, recursively, each inner exception in turn, one block per
        /// level.
        /// </summary>
        public static string GetExceptionDesc(Exception err)
        {
            if (err == null)
            {
                return string.Empty;
            }
            StringBuilder strBuilder = new StringBuilder(6);
            strBuilder.AppendFormat("异常类型：{0}\r\n", err.GetType().AssemblyQualifiedName);
            strBuilder.AppendFormat("异常信息：{0}\r\n", err.Message);
            strBuilder.AppendFormat("导致错误的应用程序或对象的名称：{0}\r\n", err.Source);
            if (err.TargetSite != null)
            {
                strBuilder.AppendFormat("引发当前异常的方法：{0}\r\n", err.TargetSite.Name);
            }
            if (err.StackTrace != null)
            {
                strBuilder.AppendFormat("当前异常发生时调用堆栈上的帧:\r\n{0}\r\n", err.StackTrace);
            }
            if (err.HelpLink != null)
            {
                strBuilder.AppendFormat("异常相关帮助文件：{0}\r\n", err.HelpLink);
            }
            if (err.InnerException != null)
            {
                strBuilder.Append("内部异常如下:\r\n");
                strBuilder.Append(GetExceptionDesc(err.InnerException));
            }
            return strBuilder.ToString();
        }

        /// <summary>
        /// Produces exactly the same entry as WriteExceptionLog(Exception); both go to the default
        /// daily file.
        /// </summary>
        public static void WriteErrorLog(Exception err)
        {
            string errorText = GetExceptionDesc(err);
            WriteLog(errorText);
        }

        public static void WriteExceptionLog(Exception err)
        {
            string errorText = GetExceptionDesc(err);
            WriteLog(errorText);
        }

        public static void WriteExceptionLog(string fileName, Exception err)
        {
            string errorText = GetExceptionDesc(err);
            WriteLog(fileName, errorText);
        }

        public static void WriteErrorLog(string errorMsg)
        {
            WriteLog(errorMsg);
        }

        public static void WriteLog(string msg)
        {
            WriteLog(string.Empty, msg);
        }

        /// <summary>
        /// An empty or null message writes nothing. A given file name has its parent folder
        /// created; an empty one is replaced by the daily default path.
        /// </summary>
        public static void WriteLog(string fileName, string msg)
        {
            try
            {
                if (string.IsNullOrEmpty(msg))
                {
                    return;
                }
                string directoryName = string.Empty;
                if (string.IsNullOrEmpty(fileName))
                {
                    directoryName = GetFilePath(out fileName);
                }
                else
                {
                    // Throws for a bare file name with no folder part; the outer catch then drops
                    // the entry silently.
                    directoryName = Directory.GetParent(fileName).FullName;
                }
                if (!Common.CreateDirectory(directoryName))
                {
                    return;
                }

                try
                {
                    lock (objWriteLog)
                    {
                        // Append mode creates the file if it is missing; ReadWrite sharing lets
                        // other readers and writers keep the file open meanwhile.
                        using (FileStream fs = new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                        {
                            using (StreamWriter sw = new StreamWriter(fs, Encoding.Unicode))
                            {
                                sw.AutoFlush = true;
                                sw.WriteLine("============================================================================");
                                // Each entry is a separator line, a local timestamp line and the
                                // trimmed message.
                                sw.WriteLine(string.Format("{0}:", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
                                sw.WriteLine(msg.Trim());
                                sw.Flush();
                                sw.Close();
                                fs.Close();
                                fs.Dispose();
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The date is read on each call, so writes after midnight go to the next day's file, named
        /// after the date in yyyyMMdd form with a .txt extension.
        /// </summary>
        private  static string GetFilePath(out string fileName)
        {
            string strLogDir = string.Empty;
            string AppDataDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
             strLogDir = AppDataDirectory + @"\HengKang\configuration files";

            string dataDir = strLogDir + @"\" + "ErrorLog";
            fileName = dataDir + @"\" + System.DateTime.Today.ToString("yyyyMMdd") + ".txt";
            return dataDir;
        }
    }
}
