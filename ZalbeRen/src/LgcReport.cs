/*
 * Wraps report stored procedures, each receiving string parameters and returning a DataSet or a
 * single table. It covers order detail, order-rate and ranking reports. The two spSD_Web
 * procedures also receive a fixed module code, an empty user ID and the base class's SysLang.
 */
using System;
using System.Data;
using DBACCESS;

namespace ZalbeRen
{
    /// <summary>
    /// 报表类
    /// </summary>
    public class LgcReport : LgcBase
    {
        public static DataSet OrderDetailQuery(string CompanyID, string ExhibitionID, string ExhibitionBatchID,
            string OperatorID ,string AreaIDList, string VendCustIDList, string IsCancel)
        {
            // AreaIDList and VendCustIDList are passed with size 0, unlike the other strings at
            // 50, and the whole DataSet from the procedure is returned.
            IDbDataParameter[] fParams = new IDbDataParameter[] { 
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@ExhibitionID", 50, ExhibitionID),
                GetDBParamString("@OperatorID", 50, OperatorID),
                GetDBParamString("@AreaIDList", 0, AreaIDList),
                GetDBParamString("@VendCustIDList", 0, VendCustIDList),
                GetDBParamString("@IsCancel", 50, IsCancel)};

            return RunProc("spOMS_Rpt_OrderDetail", fParams);
        }
        
        public static DataTable OrderDetailQuery_OLD(string CompanyID, string ExhibitionID, string ExhibitionBatchID,
            string MaterialCon, string OperatorID ,string OperationAreaID,  string VendCustIDList, string IsSize, string IsCancel)
        {
            // ModuleCode is fixed to CRpt_Module_R10046, UserID is sent empty and Language takes
            // SysLang; OperationAreaID and VendCustIDList use size 0.
            IDbDataParameter[] fParams = new IDbDataParameter[] { 
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@ExhibitionID", 50, ExhibitionID),
                GetDBParamString("@ModuleCode", 50, "CRpt_Module_R10046"),
                GetDBParamString("@MaterialCon", 50, MaterialCon),
                GetDBParamString("@OperatorID", 50, OperatorID),
                GetDBParamString("@OperationAreaID", 0, OperationAreaID),
                GetDBParamString("@VendCustIDList", 0, VendCustIDList),
                GetDBParamString("@UserID", 50, ""),
                GetDBParamString("@IsSize", 50, IsSize),
                GetDBParamString("@IsCancel", 50, IsCancel),
                GetDBParamString("@Language", 50, SysLang) };

            return RunProcTable("spSD_Web_OrderDetailQuery", fParams);
        }

        /// <summary>
        /// 订货率分析
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="ExhibitionID"></param>
        /// <param name="ExhibitionBatchID"></param>
        /// <param name="SearchType"></param>
        /// <param name="OperationAreaID"></param>
        /// <param name="VendCustIDList"></param>
        /// <param name="CardID"></param>
        /// <param name="KindID"></param>
        /// <returns></returns>
        public static DataTable OrderMatRate(string CompanyID, string ExhibitionID, string ExhibitionBatchID,
            string OperatorID, string OperationAreaID, string VendCustIDList,string CardID, string KindID, string SearchType)
        {
            // Same shape as the older order-detail call, but with module CRpt_Module_R10047 and
            // GroupFlag fixed to "1"; card, kind and search type are passed through.
            IDbDataParameter[] fParams = new IDbDataParameter[] { 
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@ExhibitionID", 50, ExhibitionID),
                GetDBParamString("@ModuleCode", 50, "CRpt_Module_R10047"),
                GetDBParamString("@OperatorID", 50, OperatorID),
                GetDBParamString("@OperationAreaID", 0, OperationAreaID),
                GetDBParamString("@VendCustIDList", 0, VendCustIDList),
                GetDBParamString("@CardID", 50, CardID),
                GetDBParamString("@KindID", 50, KindID),
                GetDBParamString("@UserID", 50, ""),
                GetDBParamString("@GroupFlag", 50, "1"),
                GetDBParamString("@SearchType", 50, SearchType),
                GetDBParamString("@Language", 50, SysLang) };

            return RunProcTable("spSD_Web_OrderMatRate", fParams);
        }

        

        public static DataTable GetRankingInfo(string CompanyID, string ExhibitionID, string ExhibitionBatchID
            ,string RankingType, string RankingID, string RankingSize, string Season)
        {
            // Builds parameters directly with DataAccess.CreateInParam at size 100 instead of
            // GetDBParamString, and Season is sent as @SeasonID.
            IDbDataParameter[] fParams = new IDbDataParameter[] { 
                DataAccess.CreateInParam<string>("@CompanyID", System.Data.DbType.String, 100, CompanyID),
                DataAccess.CreateInParam<string>("@ExhibitionID", System.Data.DbType.String, 100, ExhibitionID),
                DataAccess.CreateInParam<string>("@BatchID", System.Data.DbType.String, 100, ExhibitionBatchID),
                DataAccess.CreateInParam<string>("@RankingType", System.Data.DbType.String, 100, RankingType),
                DataAccess.CreateInParam<string>("@RankingID", System.Data.DbType.String, 100, RankingID),
                DataAccess.CreateInParam<string>("@RankingSize", System.Data.DbType.String, 100, RankingSize),
                DataAccess.CreateInParam<string>("@SeasonID", System.Data.DbType.String, 100, Season)
            };
            DataSet ds = DataAccess.RunProc(ConnString, fParams, "spOMS_Oth_OrderingMonitor");
            // Only the first table is returned, so the procedure must produce at least one result
            // set or this indexing throws.
            return ds.Tables[0];
        }
    }
}
