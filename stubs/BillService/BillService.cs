// Bill service stand-in (stubs/BillService): the ZenvivelI_Bill operations, each handed to the
// ExecEspecialOperate2 hook of the LgcWMS class the module names ("Wms_ScanPublic" ->
// LgcWMS.LgcWms_ScanPublic, "WMS_TaskList" -> LgcWMS.LgcWMS_TaskList).
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;
using DBACCESS;

namespace BillServiceStandIn
{
    /// <summary>
    /// 单据服务: 按模块找 LgcWMS 的逻辑类执行操作
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class BillService : BrivoVio.WmsService.ZenvivelI_Bill
    {
        /// <summary>
        /// 本服务所连的库
        /// </summary>
        public static string ConnString;

        #region 操作
        public byte[] SelectNextData(int tableIndex)
        {
            // Every reply is sent whole, so there is never a further part to fetch.
            return null;
        }

        public DataSet ExecEspecialOperate1(string connString, string sysLang, string prgmLibrary, string modulecode, string optionType, DataSet dsParameter)
        {
            return GetLogic(modulecode).ExecEspecialOperate2(GetConnString(connString), sysLang, optionType, dsParameter);
        }

        public DataSet ExecEspecialOperate2(string connString, string sysLang, string prgmLibrary, string modulecode, string optionType, string[] arParameter)
        {
            return GetLogic(modulecode).ExecEspecialOperate2(GetConnString(connString), sysLang, optionType, arParameter);
        }

        public DataSet ExecEspecialOperate5(string connString, string sysLang, string prgmLibrary, string modulecode, string optionType, string[] arParameter, DataSet dsParameter)
        {
            return GetLogic(modulecode).ExecEspecialOperate2(GetConnString(connString), sysLang, optionType, arParameter, dsParameter);
        }

        public byte[] ExecEspecialOperate3(string connString, string sysLang, string prgmLibrary, string modulecode, string optionType, DataSet dsParameter)
        {
            return DataSetToByte(ExecEspecialOperate1(connString, sysLang, prgmLibrary, modulecode, optionType, dsParameter));
        }

        public byte[] ExecEspecialOperate4(string connString, string sysLang, string prgmLibrary, string modulecode, string optionType, string[] arParameter)
        {
            return DataSetToByte(ExecEspecialOperate2(connString, sysLang, prgmLibrary, modulecode, optionType, arParameter));
        }

        public byte[] ExecEspecialOperate6(string connString, string sysLang, string prgmLibrary, string modulecode, string optionType, string[] arParameter, DataSet dsParameter)
        {
            return DataSetToByte(ExecEspecialOperate5(connString, sysLang, prgmLibrary, modulecode, optionType, arParameter, dsParameter));
        }
        #endregion

        #region 模块和库
        /// <summary>
        /// 模块对应的逻辑类: "Lgc" + 模块名(不分大小写)
        /// </summary>
        private static LgcPUB.LgcBase GetLogic(string modulecode)
        {
            Type type = typeof(LgcWMS.LgcWms_Base).Assembly.GetType("LgcWMS.Lgc" + modulecode, false, true);
            if (type == null || !typeof(LgcPUB.LgcBase).IsAssignableFrom(type))
            {
                throw new FaultException("模块不存在:" + modulecode);
            }
            return (LgcPUB.LgcBase)Activator.CreateInstance(type);
        }

        /// <summary>
        /// 客户端传来的是库的 DBID(Wms_UseStock.DBID); 只服务本服务所连的库
        /// </summary>
        private static string GetConnString(string dbID)
        {
            int found = DataAccess.ExecuteScalar<int>(ConnString, "SELECT COUNT(*) FROM Wms_UseStock WHERE DBID = @DBID",
                new IDbDataParameter[] { DataAccess.CreateInParam<string>("@DBID", DbType.String, 50, dbID ?? "") });
            if (found == 0)
            {
                throw new FaultException("数据库不存在:" + dbID);
            }
            return ConnString;
        }

        /// <summary>
        /// 数据集序列化后压缩(客户端用 Util.ByteToDataSet 解开)
        /// </summary>
        private static byte[] DataSetToByte(DataSet ds)
        {
            MemoryStream data = new MemoryStream();
            new BinaryFormatter().Serialize(data, ds);
            MemoryStream compressed = new MemoryStream();
            using (DeflateStream deflate = new DeflateStream(compressed, CompressionMode.Compress, true))
            {
                deflate.Write(data.ToArray(), 0, (int)data.Length);
            }
            return compressed.ToArray();
        }
        #endregion
    }
}
