/*
 * Reads and writes whole UTF-16 text files that sit under the application's base directory.
 * Relative names are combined with the base directory, so callers pass only a file name. Reads and
 * writes each take their own lock, so calls of the same kind are serialised within the process.
 */
using System;
using System.Text;
using System.IO;

namespace Utility
{
    public static class ReadWriteDataHelper
    {
        /// <summary>
        /// Reads and writes use separate locks, so one read and one write can still run at the same
        /// moment.
        /// </summary>
        static object objRead = new object();

        public static string ReadData(string fileName)
        {
            string readData = string.Empty;
            lock (objRead)
            {
                // FileMode.Open throws when the file is missing, and the exception reaches the
                // caller.
                using (FileStream fs = new FileStream(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (StreamReader sr = new StreamReader(fs, Encoding.Unicode))
                    {
                        readData = sr.ReadToEnd();
                        sr.Close();
                        sr.Dispose();
                        fs.Close();
                        fs.Dispose();
                    }
                }
            }
            return readData;
        }

        static object objWrite = new object();

        public static void WriteData(string fileName, string writeData)
        {
            lock (objWrite)
            {
                // FileMode.Create empties an existing file, so each call replaces the whole
                // content.
                using (FileStream FS = new FileStream(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName), FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    using (StreamWriter SW = new StreamWriter(FS, Encoding.Unicode))
                    {
                        SW.AutoFlush = true;
                        // WriteLine adds a line break, so writing "abc" and reading it back gives
                        // "abc" followed by a newline.
                        SW.WriteLine(writeData);
                        SW.Close();
                        SW.Dispose();
                        FS.Close();
                        FS.Dispose();
                    }
                }
            }
        }
    }
}
