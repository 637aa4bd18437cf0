/*
 * Holds application-wide static state and system utilities for a WinForms program. Several
 * dictionaries keyed by a form's module code hold lookup maps, form state and company IDs. A
 * trusted-company list is kept alongside a pre-built quoted string. Logging calls are forwarded to
 * LogHelper, and there are helpers for disk, memory and CPU readings. The Init and Set methods add
 * an entry or overwrite the existing one, so calling again with the same module code replaces the
 * earlier value. The measurement methods turn byte counts into megabytes with the shared oneMB
 * divisor, and most of them log a failure before throwing it on.
 */
namespace Utility
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Management;
    using System.Windows.Forms;
    using System.Threading;
    using Utility.Enums;
    using Utility.Modules;

    public static class Common
    {
        #region 字段定义

        /// <summary>
        /// Keyed by module code, and each value is the fresh dictionary created by
        /// InitFormSelectLookUp. This dictionary and formEditLookUpDic use the default comparer, so
        /// their keys are case-sensitive, unlike the three dictionaries below.
        /// </summary>
        private static Dictionary<string, Dictionary<string, object>> formSelectLookUpDic = new Dictionary<string, Dictionary<string, object>>();
        private static Dictionary<string, Dictionary<string, object>> formEditLookUpDic = new Dictionary<string, Dictionary<string, object>>();
        /// <summary>
        /// OrdinalIgnoreCase means "Order" and "ORDER" share one entry here and in both company
        /// dictionaries.
        /// </summary>
        private static Dictionary<string, FormStateEnum> formStateDic = new Dictionary<string, FormStateEnum>(StringComparer.OrdinalIgnoreCase);
        private static Dictionary<string, string> formSelectCompanyDic = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private static Dictionary<string, string> formEditCompanyDic = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Kept in step with trustCompanyIDs only by the TrustCompanyIDLists setter. Changing the
        /// list in place through the getter leaves the quoted string stale.
        /// </summary>
        private static IList<string> trustCompanyIDLists = new List<string>(10);
        private static string trustCompanyIDs = string.Empty;

        /// <summary>
        /// WMI class and property names read by GetPhisicalMemory: Capacity is in bytes, while
        /// AvailableMBytes is already in megabytes.
        /// </summary>
        const string Capacity_FieldName_Const = "Capacity";
        const string AvailableMBytes_FieldName_Const = "AvailableMBytes";
        const string Win32_PhysicalMemory_Const = "Win32_PhysicalMemory";
        const string Win32_PerfFormattedData_PerfOS_Memory_Const = "Win32_PerfFormattedData_PerfOS_Memory";

        /// <summary>
        /// 1024 * 1024 bytes per megabyte. It is a power of two, so the float literal holds it
        /// exactly.
        /// </summary>
        static double oneMB = 1048576f;
        #endregion

        #region 属性定义

        /// <summary>
        ///  取得欲查询的窗口的关键字典集
        /// </summary>
        public static Dictionary<string, Dictionary<string, object>> FormSelectLookUpDic
        {
            // Returns the live dictionary, so callers can add or remove entries directly without
            // going through InitFormSelectLookUp.
            get { return Common.formSelectLookUpDic; }
        }

        /// <summary>
        ///  取得欲编辑的窗口的关键字典集
        /// </summary>
        public static Dictionary<string, Dictionary<string, object>> FormEditLookUpDic
        {
            get { return Common.formEditLookUpDic; }
        }

        /// <summary>
        ///  取得当前窗口的状态字典集
        /// </summary>
        public static Dictionary<string, FormStateEnum> FormStateDic
        {
            get { return formStateDic; }
        }

        /// <summary>
        ///  取得当前窗口的公司字典集
        /// </summary>
        public static Dictionary<string, string> FormSelectCompanyDic
        {
            get { return Common.formSelectCompanyDic; }
        }

        /// <summary>
        ///  取得当前窗口的公司字典集
        /// </summary>
        public static Dictionary<string, string> FormEditCompanyDic
        {
            get { return Common.formEditCompanyDic; }
        }

        /// <summary>
        /// 取得允许查询的公司代码列表
        /// </summary>
        public static IList<string> TrustCompanyIDLists
        {
            get { return trustCompanyIDLists; }
            // Rebuilds the quoted, comma-separated form on every assignment. For example,
            // ["01","02"] joins to 01','02 and is wrapped to '01','02'; ["A"] gives 'A'. A null or
            // empty list leaves an empty string.
            set
            {
                trustCompanyIDLists = value;
                trustCompanyIDs = string.Empty;
                if (trustCompanyIDLists != null && trustCompanyIDLists.Count > 0)
                {
                    trustCompanyIDs = string.Join("','", trustCompanyIDLists);
                    trustCompanyIDs = string.Format("'{0}'", trustCompanyIDs);
                }
            }
        }

        /// <summary>
        /// Read-only. It changes only when TrustCompanyIDLists is assigned.
        /// </summary>
        public static string TrustCompanyIDs
        {
            get { return Common.trustCompanyIDs; }
        }

        #endregion

        #region 公开方法实现

        /// <summary>
        /// 向日志文件。中写入异常信息
        /// </summary>
        /// <param name="err">异常信息</param>
        public static void WriteErrorLog(Exception err)
        {
            LogHelper.WriteErrorLog(err);
        }

        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="msg"></param>
        public static void WriteLog(string msg)
        {
            // Forwards with an empty file name to the two-argument overload.
            WriteLog(string.Empty, msg);
        }

        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="msg"></param>
        public static void WriteLog(string fileName, string msg)
        {
            LogHelper.WriteLog(fileName, msg);
        }

        /// <summary>
        /// 创建目录，如果存在不创建。返回目录是否创建成功
        /// </summary>
        /// <param name="path">字符串类型</param>
        /// <returns>目录是否创建(存在)成功</returns>
        public static bool CreateDirectory(string path)
        {
            // Returns true whether the directory already existed or was just created. Any
            // exception, such as a null path (ArgumentNullException from CreateDirectory) or
            // denied access, is swallowed and gives false without logging.
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return true;
            }
            catch
            {
                //这里就不需要打印日志了
                return false;
            }
        }

        /// <summary>
        ///  初始化窗口的关键字典集
        /// </summary>
        /// <param name="formModuleCode">窗口模块代码</param>
        public static void InitFormSelectLookUp(string formModuleCode)
        {
            // Always installs a new empty map, so any entries earlier stored for this module code
            // are discarded. A null module code throws from ContainsKey.
            Dictionary<string, object> mySearchLookUp = new Dictionary<string, object>(10);

            if (formSelectLookUpDic.ContainsKey(formModuleCode))
            {
                formSelectLookUpDic[formModuleCode] = mySearchLookUp;
            }
            else
            {
                formSelectLookUpDic.Add(formModuleCode, mySearchLookUp);
            }
        }

        /// <summary>
        ///  初始化窗口的关键字典集
        /// </summary>
        /// <param name="formModuleCode">窗口模块代码</param>
        public static void InitFormEditLookUp(string formModuleCode)
        {
            // Same replace-or-add rule as InitFormSelectLookUp, applied to the edit lookups.
            Dictionary<string, object> myEditLookUp = new Dictionary<string, object>(10);

            if (formEditLookUpDic.ContainsKey(formModuleCode))
            {
                formEditLookUpDic[formModuleCode] = myEditLookUp;
            }
            else
            {
                formEditLookUpDic.Add(formModuleCode, myEditLookUp);
            }
        }

        /// <summary>
        /// 设置窗口状态
        /// </summary>
        /// <param name="formModuleCode">窗口模块代码</param>
        /// <param name="formState">窗口状态,如果没有设置，则为FormStateEnum.None</param>
        public static void SetFormState(string formModuleCode, FormStateEnum formState)
        {
            // Add-or-replace, with the case-insensitive key rule of formStateDic.
            if (formStateDic.ContainsKey(formModuleCode))
            {
                formStateDic[formModuleCode] = formState;
            }
            else
            {
                formStateDic.Add(formModuleCode, formState);
            }
        }

        /// <summary>
        /// 设置查询条件中的公司代码
        /// </summary>
        /// <param name="formModuleCode">窗口模块代码</param>
        /// <param name="companyID">公司代码</param>
        public static void SetFormSelectCompany(string formModuleCode, string companyID)
        {
            // Add-or-replace. A null companyID is stored as is.
            if (formSelectCompanyDic.ContainsKey(formModuleCode))
            {
                formSelectCompanyDic[formModuleCode] = companyID;
            }
            else
            {
                formSelectCompanyDic.Add(formModuleCode, companyID);
            }
        }

        /// <summary>
        /// 设置编辑数据中的公司代码
        /// </summary>
        /// <param name="formModuleCode">窗口模块代码</param>
        /// <param name="companyID">公司代码</param>
        public static void SetFormEditCompany(string formModuleCode, string companyID)
        {
            if (formEditCompanyDic.ContainsKey(formModuleCode))
            {
                formEditCompanyDic[formModuleCode] = companyID;
            }
            else
            {
                formEditCompanyDic.Add(formModuleCode, companyID);
            }
        }

        /// <summary>
        /// 获取当前程序所在磁盘的空间
        /// </summary>
        /// <param name="totalSize">磁盘总大小，单位MB</param>
        public static double GetHardDiskSpace(out double totalSize)
        {
            double freeVolume = 0;
            totalSize = 0;

            // Takes the drive letter from the program's base directory. For example, "D:\App\bin\"
            // has ':' at index 1, so "D" is passed to the other overload. A UNC base path such as
            // \\server\share has no colon and throws.
            string sysUseFulDisk = AppDomain.CurrentDomain.BaseDirectory;
            int indexOfDisk = sysUseFulDisk.IndexOf(":");
            if (indexOfDisk < 0)
            {
                throw new Exception("找不到当前程序的盘符！");
            }

            string disksystem = sysUseFulDisk.Substring(0, indexOfDisk);
            freeVolume = Common.GetHardDiskSpace(disksystem, out totalSize);
            return freeVolume;
        }

        /// <summary>
        /// 获取指定磁盘的空间
        /// </summary>
        /// <param name="hardDiskName">磁盘名称，如 C:</param>
        /// <param name="totalSize">磁盘总大小，单位MB</param>
        public static double GetHardDiskSpace(string hardDiskName, out double totalSize)
        {
            // Returns free space in MB and sets totalSize in MB. If no drive matches, both stay 0
            // and no error is raised.
            totalSize = 0;
            double freeVolume = 0;
            try
            {
                if (string.IsNullOrEmpty(hardDiskName))
                {
                    throw new Exception("盘符名称不能为空！");
                }

                // Normalises to the "X:\" form that DriveInfo.Name uses. For example, " c: " trims
                // to "c:", loses the trailing ':' and becomes "c:\".
                hardDiskName = hardDiskName.Trim().TrimEnd(new char[] { ':', '\\' });
                hardDiskName += ":\\";
                DriveInfo[] di = System.IO.DriveInfo.GetDrives();
                foreach (DriveInfo dri in di)
                {
                    // The comparison ignores case, so "c:\" matches "C:\".
                    if (string.Compare(dri.Name, hardDiskName, true) == 0)
                    {
                        // The byte count is divided by oneMB and rounded to 3 places. For example,
                        // 500,107,862,016 bytes / 1,048,576 = 476940.0234375, which rounds to
                        // 476940.023. TotalFreeSpace counts all free space on the volume, not just
                        // the user's quota.
                        totalSize = Math.Round(dri.TotalSize / oneMB, 3);
                        freeVolume = Math.Round(dri.TotalFreeSpace / oneMB, 3);
                        break;
                    }
                }
            }
            catch (Exception exp)
            {
                // The empty-name exception thrown above is also caught here, so it is logged
                // before being thrown again.
                LogHelper.WriteExceptionLog(exp);
                throw exp;
            }

            return freeVolume;
        }

        /// <summary>
        /// 获得总物理内存大小和可用内存大小 注意返回的是MB意义单位为MB 1MB=1048576位  1MB=1048576Byte;
        /// 1 Byte = 8 Bit,如果是保存在数据库必须转化成位 .NET中属性返回的单位是Byte。下面的公式都是基于Byte
        /// </summary>
        /// <param name="totalMB">注意返回的是MB意义单位为MB</param>
        /// <param name="mi"></param>
        /// <returns>注意返回的是MB意义单位为MB</returns>
        public static double GetMemoryStatus(out double totalMB, out MemoryInfo mi)
        {
            // mi stays null unless every reading succeeds. Exceptions from GetPhisicalMemory were
            // already logged there, so they are logged a second time here.
            mi = null;
            try
            {
                double freeMB = GetPhisicalMemory(out totalMB);

                Process currentProcess = Process.GetCurrentProcess();
                // Process sizes are converted to MB and rounded to 3 places. MaxWorkingSet and
                // MinWorkingSet are passed on as raw IntPtr byte values without conversion.
                double virtualMemorySize = Math.Round(currentProcess.VirtualMemorySize64 / oneMB, 3);
                double workingSet = Math.Round(currentProcess.WorkingSet64 / oneMB, 3);
                double privateMemorySize = Math.Round(currentProcess.PrivateMemorySize64 / oneMB, 3);
                IntPtr maxWorkingSet = currentProcess.MaxWorkingSet;
                IntPtr minWorkingSet = currentProcess.MinWorkingSet;
                double peakVirtualMemorySize = Math.Round(currentProcess.PeakVirtualMemorySize64 / oneMB, 3);
                double peakWorkingSet = Math.Round(currentProcess.PeakWorkingSet64 / oneMB, 3);

                mi = new MemoryInfo(virtualMemorySize, workingSet,
                    privateMemorySize, maxWorkingSet, minWorkingSet, peakVirtualMemorySize, peakWorkingSet);

                return freeMB;//注意返回的是MB意义单位为MB
            }
            catch (Exception exp)
            {
                LogHelper.WriteExceptionLog(exp);
                throw exp;
            }
        }

        /// <summary>
        /// 通过使用 WMI 类获得物理内存的总体使用信息。托管的Win32.cs类,用来获取windows管理工具的信息
        /// 注意返回的是MB意义单位为MB 1MB=1048576位  1MB=1048576Byte;
        /// 1 Byte = 8 Bit,如果是保存在数据库必须转化成位 .NET中属性返回的单位是Byte。下面的公式都是基于Byte
        /// </summary> 	
        /// <param name="totalMB">物理内存总大小，单位为MB</param>
        /// <returns>注意返回的是MB意义单位为MB</returns>
        [System.Security.SecuritySafeCritical]
        public static double GetPhisicalMemory(out double totalMB)
        {
            // Runs two WMI queries one after the other. If the first fails, the second never runs.
            // Each query's objects are disposed in its finally block before any exception leaves.
            totalMB = 0;
            double freeMB = 0;

            double totalPhysMemory = 0f;
            double freePhysMemory = 0f;

            #region 计算总物理内存大小
            ManagementClass mc = null;
            ManagementObjectCollection moc = null;
            try
            {
                mc = new ManagementClass(Win32_PhysicalMemory_Const);
                moc = mc.GetInstances();

                foreach (ManagementObject mo in moc)
                {
                    // Sums Capacity in bytes over every memory module instance. For example, two 8
                    // GiB modules give 17,179,869,184 bytes, which is 16384 MB (not rounded).
                    totalPhysMemory = totalPhysMemory + double.Parse(mo.Properties[Capacity_FieldName_Const].Value.ToString());
                }

                totalMB = totalPhysMemory / oneMB;
            }
            catch (Exception exp)
            {
                LogHelper.WriteExceptionLog(exp);
                // Rethrown as a new exception that carries only the message text; the original is
                // not attached as the inner exception.
                throw new Exception(string.Format("获取获取总物理内存大小出错：{0}", exp.Message));
            }
            finally
            {
                if (moc != null)
                {
                    moc.Dispose();
                }

                if (mc != null)
                {
                    mc.Dispose();
                }
            }

            #endregion

            #region 计算可用物理内存大小
            ManagementClass memoryClass = null;
            ManagementObjectCollection moc2 = null;
            try
            {
                memoryClass = new ManagementClass(Win32_PerfFormattedData_PerfOS_Memory_Const);
                moc2 = memoryClass.GetInstances();

                foreach (ManagementObject mo in moc2)
                {
                    // AvailableMBytes is already in megabytes, so no division is applied before
                    // summing the instances.
                    freePhysMemory = freePhysMemory + double.Parse(mo.Properties[AvailableMBytes_FieldName_Const].Value.ToString());
                }

                freeMB = freePhysMemory;
            }
            catch (Exception exp)
            {
                LogHelper.WriteExceptionLog(exp);
                throw new Exception(string.Format("获取获取可用物理内存大小出错：{0}", exp.Message));
            }
            finally
            {
                if (memoryClass != null)
                {
                    memoryClass.Dispose();
                }

                if (moc2 != null)
                {
                    moc2.Dispose();
                }
            }
            #endregion

            return freeMB;
        }

        /// <summary>
        /// 获得CPU的实时使用情况
        /// </summary>
        /// <param name="decTotalCPUUse">总CPU使用情况，返回的-1表示获取不到CPU使用情况</param>
        /// <returns>当前程序的使用情况</returns>
        public static double GetCPUUse(out double decTotalCPUUse)
        {
            // -1 stays in decTotalCPUUse only if an exception leaves before the final reads.
            decTotalCPUUse = -1;

            #region 总CPU使用情况
            PerformanceCounter cpuCounter = null;
            try
            {
                // Percentage counters need two samples. The first NextValue only sets a baseline
                // (it returns 0), and the later read gives the average over the interval between
                // the two.
                cpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
                cpuCounter.NextValue();//类似与第一次读数，是为了计算真 正读数用的
            }
            catch (Exception exp)
            {
                // Unlike the process-counter failure below, this one is not logged.
                throw new Exception(string.Format("获取总CPU使用情况出错：{0}", exp.Message));
            }
            #endregion

            #region 获取当前进程的CPU使用情况
            double CPUUse = -1;
            Process p = Process.GetCurrentProcess();
            PerformanceCounter pc = null;
            try
            {
                // Instances in the "Process" category are named by process name, with #n suffixes
                // for duplicates. The instance is therefore found by matching its "ID Process"
                // value to this PID rather than by name.
                string instanceName = GetInstanceName("Process", "ID Process", Process.GetCurrentProcess());
                if (instanceName != null)
                {
                    pc = new PerformanceCounter("Process", "% Processor Time", instanceName);
                    pc.NextValue();//类似与第一次读数，是为了计算真 正读数用的
                }
            }
            catch (Exception exp)
            {
                LogHelper.WriteExceptionLog(exp);
                throw new Exception(string.Format("获取当前进程({0})CPU使用情况出错：{1}", p.ProcessName, exp.Message));
            }
            #endregion

            // Blocks the calling thread for 500 ms, which is the sampling interval for both
            // counters. On the UI thread, this freezes the form for that time.
            Thread.Sleep(500);

            // The process counter adds up time across all processors, so on a multi-core machine
            // it can exceed 100. The _Total value stays within 0–100.
            CPUUse = Math.Round((double)pc.NextValue(), 3);
            decTotalCPUUse = Math.Round((double)cpuCounter.NextValue(), 3); //总CPU使用情况            

            return CPUUse;
        }

        /// <summary>
        /// InstanceName获得方法 
        /// </summary>        
        /// <param name="p">获取指定的进程</param>
        /// <param name="categoryName">所需的类名</param>
        /// <param name="counterName">所需的计数器</param>
        /// <returns>InstanceName用来获得进程名称，从而查找该进程是否返回</returns>
        public static string GetInstanceName(string categoryName, string counterName, Process p)
        {
            try
            {
                // Reads each instance's counter once and returns the first name whose value equals
                // p.Id, or null if none matches.
                PerformanceCounterCategory pcc = new PerformanceCounterCategory(categoryName);
                string[] names = pcc.GetInstanceNames();

                foreach (string name in names)
                {
                    PerformanceCounter performanceCounter = new PerformanceCounter(categoryName, counterName, name);

                    // NextValue returns a float. For the "ID Process" counter, that is the raw
                    // PID, so comparing it with the int Id works.
                    if (performanceCounter.NextValue() == p.Id)
                    {
                        return name;
                    }
                }
            }
            catch (Exception exp)
            {
                LogHelper.WriteExceptionLog(exp);
                throw new Exception(string.Format("获取InstanceName出错，出错原因：{0}", exp.Message));
            }

            return null;
        }
        #endregion
    }
}
