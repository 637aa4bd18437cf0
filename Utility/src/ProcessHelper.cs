/*
 * Counts running instances of a program in one session that sit in a given folder. GetOpendNumber
 * lists processes by name and asks GetExecutablePath for each one's file path. That method reads
 * the process's main module and, when this is refused, falls back to a WMI query on Win32_Process.
 * A process whose path cannot be found is not counted.
 */
using System;
using System.Management;

namespace Utility
{
    public static class ProcessHelper
    {
        #region Field
        const string EXEExtension_Const = ".exe";

        const string ProcessID_FiledName_Const = "ProcessID";

        const string ExecutablePath_FieldName_Const = "ExecutablePath";

        const string SessionID_FieldName_Const = "SessionID";

        #endregion

        /// <summary>
        /// Returns an empty string when the process belongs to another session or when no path can
        /// be found.
        /// </summary>
        public static string GetExecutablePath(System.Diagnostics.Process process, int sessionID)
        {
            string executablePath = string.Empty;
            try
            {
                if (process.SessionId != sessionID)
                {
                    return executablePath;//如果不是同一个sessionID 下的进程，则直接返回.(本方法在其他进程中调用,去获取自定义进程的路径.) 如果session不一样,说明进程不属于本session
                }
                // Reading the main module can throw, for example when access is denied; the catch
                // then tries WMI instead.
                executablePath = process.MainModule.FileName;
            }
            catch
            {
                //在服务中使用时没有权限读取进程模块，改用 WMI 查询
                string filter = string.Format("SELECT ExecutablePath, ProcessID FROM Win32_Process Where {0} = {1} And {2} = '{3}'", SessionID_FieldName_Const, sessionID, ProcessID_FiledName_Const, process.Id.ToString());

                // The query is limited to the given session and process ID, so at most one row
                // should come back.
                ManagementObjectSearcher mcWMIS = new ManagementObjectSearcher(filter);

                foreach (ManagementObject hook in mcWMIS.Get())
                {
                    object processID = hook[ProcessID_FiledName_Const];

                    object objExecutablePath = hook[ExecutablePath_FieldName_Const];

                    if (objExecutablePath != null)
                    {
                        // The ID is checked again and the first match with a non-null path is
                        // used.
                        if (processID.ToString() == process.Id.ToString())
                        {
                            executablePath = objExecutablePath.ToString().Trim();
                            break;
                        }
                    }
                }
            }
            return executablePath;
        }

        /// <summary>
        /// 获取程序打开的数量
        /// </summary>
        /// <param name="processName">进程名称</param>
        /// <param name="sessionID">会话ID</param>
        /// <param name="processParentPath">进程父目录</param>
        /// <returns></returns>
        public static int GetOpendNumber(string processName, int sessionID, string processParentPath)
        {
            // A name such as "App.exe" is trimmed and cut to "App", because
            // Process.GetProcessesByName expects the name without an extension.
            int openedNumber = 0;
            processName = processName.Trim();
            //去除拓展名
            if (processName.EndsWith(EXEExtension_Const, StringComparison.OrdinalIgnoreCase))
            {
                processName = processName.Substring(0, processName.Length - EXEExtension_Const.Length);
            }
            string processNameWithExe = string.Format("{0}{1}", processName, EXEExtension_Const);

            string executablePath = string.Empty;
            string parentPathTemp = string.Empty;

            var processes = System.Diagnostics.Process.GetProcessesByName(processName);

            foreach (var process in processes)
            {
                // Processes from other sessions and processes that have already exited are skipped
                // before their path is looked up.
                if (process.SessionId == sessionID && !process.HasExited)
                {
                    executablePath = ProcessHelper.GetExecutablePath(process, sessionID);
                    if (!string.IsNullOrEmpty(executablePath))
                    {
                        parentPathTemp = DirectoryHelper.GetParentDirectory(executablePath);
                        // The folder test ignores case, so "C:\Apps" matches "c:\apps"; an
                        // instance running from any other folder is not counted.
                        if (string.Compare(parentPathTemp, processParentPath, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            openedNumber++;
                        }
                    }
                }
            }

            return openedNumber;
        }
    }
}
