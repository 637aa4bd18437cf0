/*
 * A static pass-through from the logic layer to a shared LgcWMS.LgcWms_ScanPublic object. Each
 * public method forwards the caller's operation type and parameters, adding the connection string
 * and language from the inherited ConnString and sysLang. The object is created on first use of
 * ERPScanPublic and reused afterwards, so all three methods work through one instance.
 */
using System.Data;
using DBACCESS;

namespace BrivoVio
{
    /// <summary>
    /// 逻辑公用类
    /// </summary>
    public class Lgc_WMS_ScanPublic : LgcBase
    {
        #region 全局
        static LgcWMS.LgcWms_ScanPublic erpScanPublic;
        public static LgcWMS.LgcWms_ScanPublic ERPScanPublic
        {
            get
            {
                // The object is built only on the first read, and every later caller gets that
                // same instance, so any state it holds is shared by all calls.
                if (erpScanPublic == null)
                {
                    erpScanPublic = new LgcWMS.LgcWms_ScanPublic();
                }
                return erpScanPublic;
            }
        }
        #endregion

        #region 公用方法

        #region 配置类
        /// <summary>
        /// 操作特殊条码相关操作
        /// </summary>
        /// <param name="optionType">操作类型</param>
        /// <param name="arParameter">参数</param>
        /// <returns></returns>
        public static string ExecEspecialOperate(string optionType, string[] arParameter)
        {
            // This returns the string result of the LgcWMS call unchanged.
            return ERPScanPublic.ExecEspecialOperate(ConnString, sysLang, optionType, arParameter);
        }
        /// <summary>
        /// 操作特殊条码相关操作
        /// </summary>
        /// <param name="optionType">操作类型</param>
        /// <param name="arParameter">参数</param>
        /// <returns></returns>
        public static DataSet ExecEspecialOperate2(string optionType, params string[] arParameter)
        {
            // Because of the params modifier, callers can list the values inline instead of
            // building an array.
            return ERPScanPublic.ExecEspecialOperate2(ConnString, sysLang, optionType, arParameter);
        }
        /// <summary>
        /// 操作特殊条码相关操作
        /// </summary>
        /// <param name="optionType">操作类型</param>
        /// <param name="dsParma">参数</param>
        /// <returns></returns>
        public static DataSet ExecEspecialOperate2(string optionType, DataSet dsParma)
        {
            // This overload passes a whole DataSet as the parameters and returns the LgcWMS result
            // as it is.
            return ERPScanPublic.ExecEspecialOperate2(ConnString, sysLang, optionType, dsParma);
        }

        #endregion

        #endregion
    }
}
