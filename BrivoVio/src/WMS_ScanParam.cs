/*
 * Validates scan tasks and looks up data for the warehouse scanning screens. Most methods build
 * SQL against the pick-task, box, storer and material tables, run it through LgcBase.ExecutQuery
 * or DataAccess, and turn the row count into a bool or a small int code. CheckCallProjectTask and
 * CheckFinishProjectTask are the entry points: they read the wave's settings through
 * GetProjectParamValue, branch on the task type code, and call the Check* helpers in order,
 * stopping at the first failure. Failures leave their text in the shared static Msg. isAsk marks a
 * true result that still needs the operator's confirmation. Msg and isAsk are static, so every
 * caller in the process shares them and must read them right after the call.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using LgcBase = BrivoVio.LgcBase;
using BaseModel = BrivoVio.Model.BaseModel;
using DBACCESS;
namespace BrivoVio
{
/// <summary>
/// Every member is static. The base class is reached only through its static members ConnString,
/// ExecutQuery, ExecuteQueryString and SPF, either qualified with LgcBase or, as in
/// CheckSowTaskIsFinished, inherited without qualification.
/// </summary>
public class WMS_ScanParam : BrivoVio.LgcBase
{

    /// <summary>
    /// Converts a scalar read from a query to decimal. GetRecBoxQtyAndSumQty and GetStorerQty pass
    /// it the text form of a column.
    /// </summary>
    public static decimal ToDecimal(object str)
    {
        return BrivoVio.Util.ToDecimal(str);
    }

    public static string GetLang()
    {
        // Always returns the fixed language code "CN". No setting or argument is consulted.
        return "CN";
    }

    /// <summary>
    /// Despite its name, this only stores the text in the static Msg and returns the same text.
    /// Callers use it to leave the failure reason in Msg just before they return false. Each call
    /// overwrites the previous message.
    /// </summary>
    public static string ShowAndPlayAsterisk(string str)
    {
        // Assigning instead of appending means that in a chain of checks only the last message set
        // survives.
        Msg = str;
        return str;

    }

    /// <summary>
    /// The last message produced by any check. CheckCallProjectTask and CheckFinishProjectTask
    /// clear it to an empty string at their start. Helpers then overwrite it, either through
    /// ShowAndPlayAsterisk or by direct assignment.
    /// </summary>
    public static string Msg = "";
    /// <summary>
    /// Set to true together with a return value of true when a check passes only conditionally, so
    /// the caller should ask the operator before going on. Only the two entry points reset it to
    /// false, so a caller of any other method sees whatever value the last call left.
    /// </summary>
    public static bool isAsk = false;

    /// <summary>
    /// Resolves a message text by its resource key through FrmWMS_GetRes. Several keys used here
    /// are passed to string.Format, so their placeholders must match the arguments supplied at each
    /// call.
    /// </summary>
    public static string GetInfo(string str1)
    {
        return BrivoVio.FrmWMS_GetRes.GetInfo(str1);
    }

    /// <summary>
    /// Doubles every single quote so that the value can stand between quotes in a concatenated SQL
    /// literal; for example O'Neil becomes O''Neil. Null stays null, and concatenating null into
    /// the SQL text yields an empty literal ''.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    #region 公用方法

    /// <summary>
    /// 获取仓位名称
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_StockID"></param>
    /// <returns></returns>
    public static string GetStockName(string CompanyID, string _StockID)
    {
        // Unlike most methods here, this one binds CompanyID and StockID as parameters instead of
        // concatenating them. The result feeds the stock name into the stock-mismatch message of
        // CheckProjectBillIsExists.
        string sql = "Select StockName From Bas_Stock where CompanyID=@CompanyID and StockID=@StockID";
        IDbDataParameter[] paramArr = new IDbDataParameter[2];
        paramArr[0] = DataAccess.CreateInParam("@CompanyID", System.Data.DbType.String, 0, CompanyID);
        paramArr[1] = DataAccess.CreateInParam("@StockID", System.Data.DbType.String, 0, _StockID);

        // ExecuteScalar<string> yields the first column of the first matching row.
        string dt = DataAccess.ExecuteScalar<string>(BrivoVio.LgcBase.ConnString, sql, paramArr);

        return dt;
    }
    /// <summary>
    /// 获取操作人名称
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_PersonnelID"></param>
    /// <returns></returns>
    public static string GetPersonnelName(string CompanyID, string _PersonnelID)
    {
        // Same parameterised pattern as GetStockName. CheckProjectBillIsExists uses the name for
        // the WMS_MaterialRec20 message when the operator is not assigned to the wave.
        string sql = "Select PersonnelName From Bas_Personnel where CompanyID=@CompanyID and PersonnelID=@PersonnelID";
        IDbDataParameter[] paramArr = new IDbDataParameter[2];
        paramArr[0] = DataAccess.CreateInParam("@CompanyID", System.Data.DbType.String, 0, CompanyID);
        paramArr[1] = DataAccess.CreateInParam("@PersonnelID", System.Data.DbType.String, 0, _PersonnelID);

        string dt = DataAccess.ExecuteScalar<string>(BrivoVio.LgcBase.ConnString, sql, paramArr);

        return dt;
    }
    /// <summary>
    /// Counts null, empty and whitespace-only strings as missing. A value of "  " therefore fails
    /// the required-argument checks of the entry points.
    /// </summary>
    public static bool isNull(string str)
    {
        if (string.IsNullOrWhiteSpace(str))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 检查拣货任务(单)是否存在
    /// </summary>
    /// <param name="_project"></param>
    /// <returns></returns>
    public static bool CheckProjectBillIsExists(string CompanyID, string _PersonnelID, string _StockID, string _ProjectNo, string tasktype)
    {
        // Checks run in a fixed order: operator, stock, wave exists, wave belongs to the stock,
        // operator assigned for this task name, then task-specific completion rules. Each failure
        // stops the sequence and leaves its message. Later messages rely on earlier checks, e.g.
        // the stock message assumes the wave exists. IsNullOrEmpty is used here, so a whitespace
        // ID passes this first test.
        if (string.IsNullOrEmpty(_PersonnelID))
        {
            ShowAndPlayAsterisk(GetInfo("LoginPersonnelIDIsNull"));
            return false;
        }
        else if (string.IsNullOrEmpty(_StockID))
        {
            // An empty stock ID is reported with the LoginPersonnelIDIsNull3 text.
            ShowAndPlayAsterisk(GetInfo("LoginPersonnelIDIsNull3"));
            return false;
        }
        else if (!CheckProjectBillNoIsExists(CompanyID, _ProjectNo))
        {
            // The wave number is echoed in brackets so the operator sees which scanned value
            // failed.
            ShowAndPlayAsterisk(GetInfo("TitleWaveNo") + "[" + _ProjectNo + "]" + BrivoVio.FrmWMS_GetRes.GetInfo("IsNotExists"));
            return false;
        }
        else if (!CheckProjectBillNoIsStockExists(CompanyID, _ProjectNo, _StockID))
        {
            // GetStockName runs an extra query only to put the stock's name into this message.
            ShowAndPlayAsterisk(BrivoVio.FrmWMS_GetRes.GetInfo("StockName") + "[" + GetStockName(CompanyID, _StockID) + "]" + BrivoVio.FrmWMS_GetRes.GetInfo("NotExists") + GetInfo("TitleWaveNo") + "[" + _ProjectNo + "]!");
            return false;
        }
        else if (!CheckProjectBillNoIsPerExists(CompanyID, _ProjectNo, _PersonnelID, tasktype))
        {
            // The resource text takes the wave number as {0} and the operator name as {1}. The
            // name costs one more query through GetPersonnelName.
            ShowAndPlayAsterisk(string.Format(GetInfo("WMS_MaterialRec20"), _ProjectNo, GetPersonnelName(CompanyID, _PersonnelID))); //掃描的波次【{0}】沒有當前登錄的操作人員【{1}】
            return false;
        }
        // Both sides are upper-cased, so the comparison ignores case. OutTran passes only when
        // CheckProjectInvBillFin finds every receipt line of the wave at ReceiptStatus '2'. A wave
        // with no receipt lines passes as well.
        if (tasktype.ToUpper() == "OutTran".ToUpper())
        {
            if (!CheckProjectInvBillFin(CompanyID, _ProjectNo))
            {
                ShowAndPlayAsterisk(GetInfo("TitleWaveNo") + "[" + _ProjectNo + "]" + BrivoVio.FrmWMS_GetRes.GetInfo("WMS_MaterialRec43"));
                return false;
            }

        }
        // For In, a result of 1 from CheckProjectBillInIsFinied rejects the wave. That result
        // means no receipt line is left at ReceiptStatus '0', null counted as '0'. Results 2 and 0
        // both pass.
        if (tasktype.ToUpper() == "In".ToUpper())
        {
            if (CheckProjectBillInIsFinied(CompanyID, _ProjectNo) == 1)
            {
                ShowAndPlayAsterisk(GetInfo("TitleWaveNo") + "[" + _ProjectNo + "]" + BrivoVio.FrmWMS_GetRes.GetInfo("WMS_MaterialRec21"));
                return false;
            }
        }
        //收载上架独立调用了此公用方法导致收货上架验证有误
        if (!tasktype.ToUpper().Equals("In".ToUpper())
                    && !tasktype.ToUpper().Equals("Meg".ToUpper())
                    && !tasktype.ToUpper().Equals("PutShelf".ToUpper())
                    && !tasktype.ToUpper().Equals("check".ToUpper())
                    && !tasktype.ToUpper().Equals("LoadCardTran".ToUpper())
                    && !tasktype.ToUpper().Equals("crStock".ToUpper()))
        {
            // Task names outside the six listed above are rejected when no out or pick detail line
            // of the wave is still at OutStatus '0'. This covers Pick, Sowing, packbox, OutTran
            // and OutMove. A wave with no such lines at all also gives 1 and is rejected.
            if (CheckProjectBillOutAndPickIsFinied(CompanyID, _ProjectNo) == 1)
            {
                ShowAndPlayAsterisk(GetInfo("TitleWaveNo") + "[" + _ProjectNo + "]" + BrivoVio.FrmWMS_GetRes.GetInfo("WMS_MaterialPick7"));
                return false;
            }
        }

        // Reached only when every applicable check passed; Msg keeps whatever earlier calls left
        // in it.
        return true;
    }

    /// <summary>
    /// Returns 1 when the wave has no receipt line for this source bill still at ReceiptStatus '0'
    /// (null counted as '0'), otherwise 0. A source bill with no receipt lines at all also gives 1,
    /// so it is treated the same as a fully received one.
    /// </summary>
    public static int CheckProjectSourceBillInIsFinied(string CompanyID, string _BillNo, string _SourceBillNo, string _SourceBillTypeID)
    {

        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select Top 1 1 ");
        sql.Append(" From Wms_PickTaskMaster a ");
        sql.Append(" Inner Join Wms_PickTaskReceiptDetail b ON a.CompanyID = b.CompanyID and a.BillNo = b.BillNo ");
        sql.Append(" Where a.CompanyID = '" + EscapeSql(CompanyID) + "' and a.BillNo = '" + EscapeSql(_BillNo) + "' and IsNull(b.ReceiptStatus,'0') = '0' ");
        sql.Append(" and b.SourceBillNo = '" + EscapeSql(_SourceBillNo) + "' and b.SourceBillTypeID = '" + EscapeSql(_SourceBillTypeID) + "' ");

        // ExecutQuery returns a DataTable, and only its row count is used; TOP 1 caps it at one
        // row.
        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count == 0)
        {
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// 检查拣货任务任务(行)是否存在
    /// </summary>
    /// <param name=""></param>
    /// <returns></returns>
    public static bool CheckPickTaskIsExists(string CompanyID, string _BillNo, string _SourceBillNo, string _SourceBillTypeID, string _PersonnelID, string _TaskType)
    {
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select Top 1 1 ");
        sql.Append(" From Wms_PickTaskPerson ");
        sql.Append(" Where CompanyID = '" + EscapeSql(CompanyID) + "' and BillNo = '" + EscapeSql(_BillNo) + "'  ");
        sql.Append(" and TaskType = '" + EscapeSql(_TaskType) + "' ");
        // Only the source bill number decides whether the source filter is added; the type ID
        // alone is never used.
        if (!string.IsNullOrEmpty(_SourceBillNo))
        {
            sql.Append(" and SourceBillNo = '" + EscapeSql(_SourceBillNo) + "'  and SourceBillTypeID = '" + EscapeSql(_SourceBillTypeID) + "'   ");
        }
        if (!string.IsNullOrEmpty(_PersonnelID))
        {
            sql.Append(" and PersonnelID = '" + EscapeSql(_PersonnelID) + "'  ");
        }
        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 获取拣货任务(单)
    /// </summary>
    /// <param name="_project"></param>
    /// <returns></returns>
    public static DataTable GetProjectBill(string CompanyID, string _modulecode, string _personnelID, string _StockID)
    {

        // Starts as null and is returned only when the operation produced exactly one table.
        DataTable dt = null;

        // Arguments are passed positionally: company, module code, personnel, stock. Their order
        // must match what the WMS_GetTaskProjectBillNo operation expects.
        DataSet ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_GetTaskProjectBillNo", CompanyID, _modulecode, _personnelID, _StockID);
        // Zero tables, or more than one, give null rather than the first table.
        if (ds != null && ds.Tables.Count == 1)
        {
            dt = ds.Tables[0];
            return dt;
        }
        return null;

    }
    ///<summary>
    ///获取拣货复核可复核的来源单号
    ///</summary>
    ///<param name=""></param>
    ///<returns></returns>

    public static DataTable GetPickTaskCheckData(string CompanyID, string BillTypeID, string PersonnelID, string StockID)
    {

        DataTable dt = null;

        // Unlike GetProjectBill, any positive table count is accepted and only the first table is
        // returned.
        DataSet ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_GetPickTaskCheckData", CompanyID, BillTypeID, PersonnelID, StockID);
        if (ds != null && ds.Tables.Count > 0)
        {
            dt = ds.Tables[0];
            return dt;
        }
        return null;
    }
    ///<summary>
    ///获取拣货复核来源单
    ///</summary>
    ///<param name="CompanyID,BillNo,billtypeid,personnelid,stockid"></param>
    ///<returns></returns>

    public static DataTable GetCheckSourceBillNo(string CompanyID, string BillNo, string BillTypeID, string PersonnelID, string StockID)
    {

        DataTable dt = null;

        // Sends company, wave, bill type, personnel and stock to WMS_GetCheckSourceBillNo. A null
        // DataSet or one without tables gives null.
        DataSet ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_GetCheckSourceBillNo", CompanyID, BillNo, BillTypeID, PersonnelID, StockID);
        if (ds != null && ds.Tables.Count > 0)
        {
            dt = ds.Tables[0];
            return dt;
        }
        return null;
    }

    /// <summary>
    /// 获取拣货任务(单)
    /// </summary>
    /// <param name="_project"></param>
    /// <returns></returns>
    public static DataTable GetProjectSourceBill(string CompanyID, string _StockID, string _modulecode, string _ProjectNo, string _personnelID)
    {
        // The box-up module is routed through the seven-argument overload with an empty sowing
        // storer and the flag off. That overload then sends "" and "0", exactly what the else
        // branch passes directly, so both paths call the operation with the same arguments.
        if (_modulecode.ToUpper() == "WMS_MaterialBoxUp".ToUpper())
        {
            return GetProjectSourceBill(CompanyID, _StockID, _modulecode, _ProjectNo, _personnelID, "", false);
        }
        else
        {
            DataTable dt = null;

            // Position matters: an empty sowing storer and "0" sit between personnel and stock,
            // matching the seven-argument overload.
            DataSet ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_GetTaskProjectSourceBillNo", CompanyID, _ProjectNo, _modulecode, _personnelID, "", "0", _StockID);
            if (ds != null && ds.Tables.Count == 1)
            {
                dt = ds.Tables[0];
                return dt;
            }
            return null;
        }
    }

    /// <summary>
    /// 获取拣货任务(单)
    /// </summary>
    /// <param name="_project"></param>
    /// <returns></returns>
    public static DataTable GetProjectSourceBill(string CompanyID, string _StockID, string _modulecode, string _ProjectNo, string _personnelID, string _SowingStorerID, bool _IsNeedSowingStorer)
    {
        DataTable dt = null;
        // The bool is sent to the operation as the text "1" or "0".
        string sowingParamValue = "0";
        if (_IsNeedSowingStorer)
        {
            sowingParamValue = "1";
        }
        DataSet ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_GetTaskProjectSourceBillNo", CompanyID, _ProjectNo, _modulecode, _personnelID, _SowingStorerID, sowingParamValue, _StockID);
        // As in GetProjectBill, only a single-table result is accepted.
        if (ds != null && ds.Tables.Count == 1)
        {
            dt = ds.Tables[0];
            return dt;
        }
        return null;
    }
    /// <summary>
    /// 检查拣货任务(行)来源单是否已完成
    /// </summary>
    /// <param name="_projectSourceBillNo"></param>
    /// <returns></returns>
    public static bool CheckProjectSourceBillIsFinished(string CompanyID, string _BillNo, string _SoueceBillNo, string _SourceBillTypeID, bool isshow)
    {
        // The sense is inverted. The result is false when any out or pick detail line of this
        // source bill has an OutStatus other than '0'. It is true when all such lines are at '0'
        // or null, or when there are none. The UNION ALL of two TOP 1 queries gives 0, 1 or 2
        // rows, and any row means false.
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select Top 1 1 ");
        sql.Append(" From Wms_PickTaskMaster a ");
        sql.Append(" Inner Join Wms_PickTaskOutDetail b ON a.CompanyID = b.CompanyID and a.BillNo = b.BillNo ");
        sql.Append(" Where a.CompanyID = '" + EscapeSql(CompanyID) + "' and a.BillNo = '" + EscapeSql(_BillNo) + "' and IsNull(b.OutStatus,'0') <> '0' and  b.SourceBillNo = '" + EscapeSql(_SoueceBillNo) + "' and b.SourceBillTypeID = '" + EscapeSql(_SourceBillTypeID) + "' ");
        sql.Append(" Union All ");
        sql.Append(" Select Top 1 1 ");
        sql.Append(" From Wms_PickTaskMaster a ");
        sql.Append(" Inner Join Wms_PickTaskPickDetail b ON a.CompanyID = b.CompanyID and a.BillNo = b.BillNo ");
        sql.Append(" Where a.CompanyID = '" + EscapeSql(CompanyID) + "' and a.BillNo = '" + EscapeSql(_BillNo) + "' and IsNull(b.OutStatus,'0') <> '0' and  b.SourceBillNo = '" + EscapeSql(_SoueceBillNo) + "' and b.SourceBillTypeID = '" + EscapeSql(_SourceBillTypeID) + "' ");
        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count > 0)
        {
            if (isshow)
            {
                // The resource text is formatted with the wave number as {0} and the source bill
                // as {1}. The message is set only when isshow is true; the false result is
                // returned either way.
                ShowAndPlayAsterisk(string.Format(GetInfo("CheckSourceBillNoFin"), _BillNo, _SoueceBillNo));
            }
            return false;
        }
        return true;
    }
    /// <summary>
    /// 检查拣货任务(行)来源单是否已出差异
    /// </summary>
    /// <param name="_projectSourceBillNo"></param>
    /// <returns></returns>
    public static bool CheckProjectSourceBillIsOutTran(string CompanyID, string _BillNo, string _SoueceBillNo, string _SourceBillTypeID, bool isshow)
    {
        // An empty source bill returns false at once, without a query and without a message, even
        // when isshow is true.
        if (string.IsNullOrEmpty(_SoueceBillNo))
        {
            return false;
        }
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        // Reads the rows of the table function fnWMS_GetNoOutTranSourceBillNo for this company and
        // wave. The result is true only when this source bill and type appear among them.
        sql.Append("Select Top 1 1 From fnWMS_GetNoOutTranSourceBillNo('" + EscapeSql(CompanyID) + "','" + EscapeSql(_BillNo) + "') ");
        sql.Append(" Where SourceBillNo = '" + EscapeSql(_SoueceBillNo) + "' and SourceBillTypeID = '" + EscapeSql(_SourceBillTypeID) + "' ");
        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count == 0)
        {
            if (isshow)
            {
                ShowAndPlayAsterisk(string.Format(GetInfo("CheckSourceBillNoOutTran"), _BillNo, _SoueceBillNo));
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Reads the wave header's ProjectType, PickType, Classify, InRule and SowingType columns. Both
    /// entry points copy these into local flags before branching. When the wave is missing the
    /// result is null, the flags stay empty, and every branch that compares them to "0", "1" or "2"
    /// is skipped.
    /// </summary>
    public static DataRow GetProjectParamValue(string CompanyID, string _ProjectNo)
    {

        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select ProjectType, PickType,Classify, InRule,SowingType From Wms_PickTaskMaster ");
        sql.Append(" Where CompanyID = '" + EscapeSql(CompanyID) + "' and BillNo = '" + EscapeSql(_ProjectNo) + "' ");

        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count > 0)
        {
            // Only the first row is used; TOP is not applied here, so the query relies on BillNo
            // matching one header row.
            return dt.Rows[0];
        }
        return null;
    }
    /// <summary>
    /// 校验拣货任务(单)是否存在
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_BillNo"></param>
    /// <returns></returns>
    public static bool CheckProjectBillNoIsExists(string CompanyID, string _BillNo)
    {
        // True when a header row exists for this company and wave number.
        string sql = " Select Top 1 1 From Wms_PickTaskMaster Where CompanyID = '" + EscapeSql(CompanyID) + "' and BillNo = '" + EscapeSql(_BillNo) + "' ";
        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql);
        if (dt.Rows.Count > 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 校验拣货任务(单)所属仓位是否存在
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_BillNo"></param>
    /// <returns></returns>
    public static bool CheckProjectBillNoIsStockExists(string CompanyID, string _BillNo, string _StockID)
    {
        // Same lookup narrowed to the stock, so a wave that exists under another stock gives
        // false.
        string sql = " Select Top 1 1 From Wms_PickTaskMaster Where CompanyID = '" + EscapeSql(CompanyID) + "' and BillNo = '" + EscapeSql(_BillNo) + "' and StockID = '" + EscapeSql(_StockID) + "' ";
        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql);
        if (dt.Rows.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 拣货任务(单)操作人员是否存在
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_BillNo"></param>
    /// <param name="_PersonID"></param>
    /// <returns></returns>
    public static bool CheckProjectBillNoIsPerExists(string CompanyID, string _BillNo, string _PersonID, string tasktype)
    {
        // Requires a Wms_PickTaskPerson row linking this operator to the wave for the task code
        // that the task name selects below.
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select Top 1 1 ");
        sql.Append(" From Wms_PickTaskMaster a ");
        sql.Append(" Inner Join Wms_PickTaskPerson b ON a.CompanyID = b.CompanyID and a.BillNo = b.BillNo ");
        sql.Append(" Where a.CompanyID = '" + EscapeSql(CompanyID) + "' and a.BillNo = '" + EscapeSql(_BillNo) + "' and b.PersonnelID = '" + EscapeSql(_PersonID) + "' ");
        // Each task name, compared without regard to case, maps to the TaskType code stored on
        // Wms_PickTaskPerson. The codes are In '0', Meg '1', Pick '2', Sowing '3', PutShelf '4',
        // packbox '5', check '11' and crstock '13'.
        if (tasktype.ToUpper() == "In".ToUpper())
        {
            sql.Append(" and b.TaskType in ('0') ");
        }
        else if (tasktype.ToUpper() == "Meg".ToUpper())
        {
            sql.Append(" and b.TaskType in ('1') ");
        }
        else if (tasktype.ToUpper() == "Pick".ToUpper())
        {
            sql.Append(" and b.TaskType in ('2') ");
        }
        else if (tasktype.ToUpper() == "Sowing".ToUpper())
        {
            sql.Append(" and b.TaskType in ('3') ");
        }
        else if (tasktype.ToUpper() == "PutShelf".ToUpper())
        {
            sql.Append(" and b.TaskType in ('4') ");
        }
        else if (tasktype.ToUpper() == "packbox".ToUpper())
        {
            sql.Append(" and b.TaskType in ('5') ");
        }
        else if (tasktype.ToUpper() == "check".ToUpper())
        {
            sql.Append(" and b.TaskType in ('11') ");
        }
        else if (tasktype.ToUpper() == "LoadCardTran".ToUpper() || tasktype.ToUpper() == "OutTran".ToUpper() || tasktype.ToUpper() == "OutMove".ToUpper())
        {
            // LoadCardTran, OutTran and OutMove skip the query and pass. For them
            // CheckProjectBillIsExists never reports the operator as unassigned.
            return true;
        }
        else if (tasktype.ToUpper() == "crstock".ToUpper())
        {
            sql.Append(" and b.TaskType in ('13') ");
        }
        else
        {
            // An unrecognised task name fails without a message of its own. The caller then shows
            // its WMS_MaterialRec20 text.
            return false;
        }
        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count > 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 收货拣货任务(单)是否完成
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_BillNo"></param>
    /// <returns></returns>
    public static bool CheckProjectInvBillFin(string CompanyID, string _BillNo)
    {
        // Compares two counts in SQL: receipt lines of the wave with ReceiptStatus '2' against all
        // receipt lines of the wave. It selects 1 only when they are equal, so 5 of 5 gives true
        // and 4 of 5 gives false. A wave with no receipt lines compares 0 with 0 and also gives
        // true.
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" If ( ");
        sql.Append(" (Select Count(1) ");
        sql.Append(" From Wms_PickTaskReceiptDetail ");
        sql.Append(" Where CompanyID = '" + EscapeSql(CompanyID) + "' and BillNo = '" + EscapeSql(_BillNo) + "' and IsNull(ReceiptStatus,'0') = '2' ");
        sql.Append(" ) = ");
        sql.Append(" ( ");
        sql.Append(" Select Count(1) ");
        sql.Append(" From Wms_PickTaskReceiptDetail ");
        sql.Append(" Where CompanyID = '" + EscapeSql(CompanyID) + "' and BillNo = '" + EscapeSql(_BillNo) + "' ");
        sql.Append(" )) Select 1 Else Select 0 ");
        // ExecuteQueryString returns the selected value as text, so the result is compared with
        // the string "1".
        string cou = BrivoVio.LgcBase.ExecuteQueryString(sql.ToString());
        if (cou == "1")
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 获取系统参数值
    /// </summary>
    /// <param name="_SysParaCode"></param>
    /// <returns></returns>
    public static string GetWmsSysParamValue(string CompanyID, string _SysParaCode)
    {
        // Returns the first SysParaValue for this parameter code, or an empty string when the
        // company has no row. Callers compare the result with "1", so a missing parameter acts
        // like any value other than "1".
        string sql = " Select SysParaValue From Sys_ParameterDetail Where CompanyID = '" + EscapeSql(CompanyID) + "' and SysParaCode = '" + EscapeSql(_SysParaCode) + "'";
        string str = string.Empty;
        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql);
        if (dt.Rows.Count > 0)
        {
            str = dt.Rows[0]["SysParaValue"].ToString();
        }
        return str;
    }

    /// <summary>
    /// Returns one of three codes. It gives 1 when no receipt line is at ReceiptStatus '0' (null
    /// counted as '0'), which includes a wave with no receipt lines. It gives 2 when at least one
    /// line is at '0' and at least one is not, and 0 when every line is at '0'. For example,
    /// statuses '0','2' give 2 and '0','0' give 0.
    /// </summary>
    public static int CheckProjectBillInIsFinied(string CompanyID, string _BillNo)
    {

        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select Top 1 1 ");
        sql.Append(" From Wms_PickTaskMaster a ");
        sql.Append(" Inner Join Wms_PickTaskReceiptDetail b ON a.CompanyID = b.CompanyID and a.BillNo = b.BillNo ");
        sql.Append(" Where a.CompanyID = '" + EscapeSql(CompanyID) + "' and a.BillNo = '" + EscapeSql(_BillNo) + "' and IsNull(b.ReceiptStatus,'0') = '0' ");

        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count == 0)
        {
            return 1;
        }
        else
        {
            // The builder is cleared and reused, so the second query replaces the first. It runs
            // only when an open line was found.
            sql.Clear();
            sql.Append(" Select Top 1 1 ");
            sql.Append(" From Wms_PickTaskMaster a ");
            sql.Append(" Inner Join Wms_PickTaskReceiptDetail b ON a.CompanyID = b.CompanyID and a.BillNo = b.BillNo ");
            sql.Append(" Where a.CompanyID = '" + EscapeSql(CompanyID) + "' and a.BillNo = '" + EscapeSql(_BillNo) + "' and IsNull(b.ReceiptStatus,'0') <> '0' ");

            dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
            if (dt.Rows.Count > 0)
            {
                return 2;
            }

        }

        return 0;

    }
    /// <summary>
    /// Returns 1 when neither Wms_PickTaskOutDetail nor Wms_PickTaskPickDetail has a line of the
    /// wave at OutStatus '0' (null counted as '0'), otherwise 0. A wave with no lines in either
    /// table also returns 1.
    /// </summary>
    public static int CheckProjectBillOutAndPickIsFinied(string CompanyID, string _BillNo)
    {

        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select Top 1 1 ");
        sql.Append(" From Wms_PickTaskMaster a ");
        sql.Append(" Inner Join Wms_PickTaskOutDetail b ON a.CompanyID = b.CompanyID and a.BillNo = b.BillNo ");
        sql.Append(" Where a.CompanyID = '" + EscapeSql(CompanyID) + "' and a.BillNo = '" + EscapeSql(_BillNo) + "' and IsNull(b.OutStatus,'0') = '0' ");
        sql.Append(" Union All ");
        sql.Append(" Select Top 1 1 ");
        sql.Append(" From Wms_PickTaskMaster a ");
        sql.Append(" Inner Join Wms_PickTaskPickDetail b ON a.CompanyID = b.CompanyID and a.BillNo = b.BillNo ");
        sql.Append(" Where a.CompanyID = '" + EscapeSql(CompanyID) + "' and a.BillNo = '" + EscapeSql(_BillNo) + "' and IsNull(b.OutStatus,'0') = '0' ");

        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count == 0)
        {
            return 1;
        }
        return 0;

    }

    #endregion

    #region 调拨拣货扫描任务调用检查

    /// <summary>
    /// 校验任务
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_UserID"></param>
    /// <param name="_PersonnelID"></param>
    /// <param name="_StockID"></param>
    /// <param name="_TaskType"></param>
    /// <param name="_ProjectBillNo"></param>
    /// <returns></returns>
    public static bool CheckCallProjectTask(string CompanyID, string _UserID, string _PersonnelID, string _StockID, string _TaskType, string _ProjectBillNo, string _SourceBillNo, string _SourceBillTypeID, string calltype, string sourcebillparamtype = "0")
    {
        // Called before a scan task is opened. It returns false with the reason in Msg, true to
        // proceed, or true with isAsk set when the operator must confirm. The shared Msg and isAsk
        // are cleared first so that text from an earlier call is not taken as this call's result.
        isAsk = false;
        Msg = "";
        // Every argument except the two source-bill fields must be non-blank. An empty
        // _SourceBillNo is allowed, and several branches then check the whole wave instead of one
        // source bill.
        if (isNull(CompanyID) || isNull(_UserID) || isNull(_PersonnelID) || isNull(_StockID) || isNull(_TaskType) || isNull(_ProjectBillNo) || isNull(calltype))
        {
            Msg = "必填参数不能为空";
            return false;
        }

        string taskPerson1ClassifyValue = string.Empty;  //拣货管理 产能计算方式

        string taskPerson2PickTypeValue = string.Empty; //拣货管理 拣货方式

        string stockParamValue05 = string.Empty; //进出仓规则

        string prjectTypeParamValue = string.Empty; //波次类型
        string sowingParamValue = string.Empty; //播种方式
        string _VendCustID = string.Empty;
        string _SowingStorerID = string.Empty;
        // All later branches read the wave's settings from these locals. With no header row they
        // stay empty and the settings-based branches are skipped.
        DataRow dr = GetProjectParamValue(CompanyID, _ProjectBillNo);
        if (dr != null)
        {
            prjectTypeParamValue = dr["ProjectType"].ToString();
            taskPerson2PickTypeValue = dr["PickType"].ToString();
            taskPerson1ClassifyValue = dr["Classify"].ToString();
            stockParamValue05 = dr["InRule"].ToString();
            sowingParamValue = dr["SowingType"].ToString();
        }

        // Only pick (2) and box-up (5) tasks on a wave with SowingType "1" need a vendor/customer
        // and sowing storer. With sourcebillparamtype "0" these are looked up from the source
        // bill. With any other value the caller has already passed the vendor/customer ID in
        // _SourceBillNo and the storer ID in _SourceBillTypeID, so those are taken as they are.
        if ((_TaskType == "2" || _TaskType == "5") && sowingParamValue == "1")
        {
            if (sourcebillparamtype == "0")
            {
                GetSourceBillToVendCustID(CompanyID, _PersonnelID, _StockID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID, out _VendCustID, out _SowingStorerID);
            }
            else
            {
                _VendCustID = _SourceBillNo;
                _SowingStorerID = _SourceBillTypeID;
            }
        }
        // An unknown task type code reaches default and returns false without any message.
        switch (_TaskType)
        {
            case "0":  //收货上架任务
                // A calltype of "0" adds the full wave, stock and operator check of
                // CheckProjectBillIsExists. Other call types go straight to the task-specific
                // checks that follow.
                if (calltype == "0")
                {
                    if (!CheckProjectBillIsExists(CompanyID, _PersonnelID, _StockID, _ProjectBillNo, "In"))
                    {
                        return false;
                    }
                }

                if (!string.IsNullOrEmpty(_SourceBillNo))
                {
                    // A given source bill with no receipt line left at ReceiptStatus '0' is
                    // rejected with WMS_MaterialRec98.
                    if (CheckProjectSourceBillInIsFinied(CompanyID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID) == 1)
                    {
                        ShowAndPlayAsterisk(BrivoVio.FrmWMS_GetRes.GetInfo("WMS_MaterialRec98"));
                        return false;
                    }
                }
                // Applies when ProjectType is "1" and PickType is "1". If the wave has sowing
                // (type 3) rows and none of them is off TaskStatus '2' (whole-wave mode returns
                // 3), the receiving task is refused.
                if (prjectTypeParamValue == "1")
                {
                    if (taskPerson2PickTypeValue == "1")
                    {
                        if (CheckPickTaskIsExists(CompanyID, _ProjectBillNo, "", "", "", "3"))
                        {
                            if (CheckPickTaskIsFinished(CompanyID, _ProjectBillNo, "", "", "", "3", false, true) == 3)
                            {
                                ShowAndPlayAsterisk(BrivoVio.FrmWMS_GetRes.GetInfo("WMS_MaterialSowPutSelfScan29"));
                                return false;
                            }
                        }
                    }
                }

                break;
            case "1":  //整托收货任务
                if (calltype == "0")
                {
                    if (!CheckProjectBillIsExists(CompanyID, _PersonnelID, _StockID, _ProjectBillNo, "Meg"))
                    {
                        return false;
                    }
                }
                break;
            case "2": //拣货调拨任务
                if (calltype == "0")
                {
                    if (!CheckProjectBillIsExists(CompanyID, _PersonnelID, _StockID, _ProjectBillNo, "Pick"))
                    {
                        return false;
                    }
                }

                // Applies when PickType is "0" and sowing is on. WMS_CheckPickTask is asked in
                // turn with OperType "0", "1", "2" and "3". The first two stop with the
                // operation's own ErrorMsg, and a failing "2" has its text replaced by
                // WMS_MaterialPick49. The "3" check runs with isshow false, so the H0039 logic
                // below chooses the message.
                if (taskPerson2PickTypeValue == "0" && sowingParamValue == "1")
                {

                    if (!CheckProjectVendCustPick(CompanyID, _UserID, _StockID, _PersonnelID, "WMS_MaterialPick_Cust", _ProjectBillNo, _VendCustID, _SowingStorerID, "0", "2", true))
                    {
                        return false;
                    }
                    if (!CheckProjectVendCustPick(CompanyID, _UserID, _StockID, _PersonnelID, "WMS_MaterialPick_Cust", _ProjectBillNo, _VendCustID, _SowingStorerID, "1", "2", true))
                    {
                        return false;
                    }
                    if (!CheckProjectVendCustPick(CompanyID, _UserID, _StockID, _PersonnelID, "WMS_MaterialPick_Cust", _ProjectBillNo, _VendCustID, _SowingStorerID, "2", "5", true))
                    {
                        ShowAndPlayAsterisk(GetInfo("WMS_MaterialPick49")); //資源客戶不能空
                        return false;
                    }
                    if (!CheckProjectVendCustPick(CompanyID, _UserID, _StockID, _PersonnelID, "WMS_MaterialPick_Cust", _ProjectBillNo, _VendCustID, _SowingStorerID, "3", "2", false)) //有撿貨差異數
                    {
                        // A failed OperType "3" check is softened only when system parameter H0039
                        // is "1" and the WMS_MaterialPickIsNotDif_Cust search returns rows. The
                        // result is then true with isAsk set; every other case stops with
                        // WMS_MaterialPick50.
                        string IsNotDifParamV = GetWmsSysParamValue(CompanyID, "H0039");
                        if (IsNotDifParamV == "1")
                        {
                            DataSet ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_GetScanTaskSearchData", CompanyID, _ProjectBillNo, "WMS_MaterialPickIsNotDif_Cust", _VendCustID, _SowingStorerID, _PersonnelID, "", _StockID);
                            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                isAsk = true;
                                ShowAndPlayAsterisk(GetInfo("WMS_MaterialPick48")); //有撿貨差異數是否繼續！
                                return true;
                            }
                            else
                            {
                                ShowAndPlayAsterisk(GetInfo("WMS_MaterialPick50")); // 該波次下任廠商撿貨任務未完成！
                                return false;
                            }
                        }
                        else
                        {
                            ShowAndPlayAsterisk(GetInfo("WMS_MaterialPick50")); // 該波次下任廠商撿貨任務未完成！
                            return false;
                        }

                    }
                }
                else
                {
                    // Without sowing, a given source bill must pass three checks. All its out and
                    // pick lines must still be at OutStatus '0'. It must be listed by
                    // fnWMS_GetNoOutTranSourceBillNo. It must have no box-up (type 5) row at
                    // TaskStatus '2', whoever owns that row. Each failing helper leaves its own
                    // message.
                    if (!string.IsNullOrEmpty(_SourceBillNo))
                    {
                        if (!CheckProjectSourceBillIsFinished(CompanyID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID, true))
                        {
                            return false;
                        }
                        if (!CheckProjectSourceBillIsOutTran(CompanyID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID, true))
                        {
                            return false;
                        }
                        if (CheckPickTaskIsFinished(CompanyID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID, "", "5", false, false) == 1) //如果有裝箱任務則不能反向操作拣货任务
                        {
                            ShowAndPlayAsterisk(GetInfo("WMS_MaterialPick37"));
                            return false;
                        }

                    }

                    // This operator's pick row already at TaskStatus '2' goes through the same
                    // H0039 decision as the sowing branch. That covers the source bill given, or
                    // any row when the bill is empty. It uses the WMS_MaterialPickIsNotDif search
                    // and the WMS_MaterialPick46 or WMS_MaterialPick43 texts.
                    if (CheckPickTaskIsFinished(CompanyID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID, _PersonnelID, _TaskType, false, false) == 1)
                    {
                        string IsNotDifParamV = GetWmsSysParamValue(CompanyID, "H0039");
                        if (IsNotDifParamV == "1")
                        {
                            DataSet ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_GetScanTaskSearchData", CompanyID, _ProjectBillNo, "WMS_MaterialPickIsNotDif", _SourceBillNo, _SourceBillTypeID, _PersonnelID, "", _StockID);
                            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                isAsk = true;
                                ShowAndPlayAsterisk(GetInfo("WMS_MaterialPick46")); //有撿貨差異數是否繼續！
                                return true;
                            }
                            else
                            {
                                ShowAndPlayAsterisk(GetInfo("WMS_MaterialPick43"));
                                return false;
                            }
                        }
                        else
                        {
                            ShowAndPlayAsterisk(GetInfo("WMS_MaterialPick43"));
                            return false;
                        }

                    }



                }
                break;
            case "3":  //播种任务
                if (calltype == "0")
                {
                    if (!CheckProjectBillIsExists(CompanyID, _PersonnelID, _StockID, _ProjectBillNo, "Sowing"))
                    {
                        return false;
                    }
                }
                // Sowing is refused when this operator already has a type 3 row at TaskStatus '2'
                // on the wave. Blank source arguments make the search cover the whole wave.
                if (CheckPickTaskIsFinished(CompanyID, _ProjectBillNo, "", "", _PersonnelID, _TaskType, false, false) == 1)
                {
                    ShowAndPlayAsterisk(BrivoVio.FrmWMS_GetRes.GetInfo("WMS_MaterialSowPutSelfScan24")); //已經完成播種
                    return false;
                }
                break;
            case "4":  //上架任务
                // Put-away (4) always runs the full wave check, whatever calltype is.
                if (!CheckProjectBillIsExists(CompanyID, _PersonnelID, _StockID, _ProjectBillNo, "PutShelf"))
                {
                    return false;
                }
                break;
            case "5": //拣货装箱任务
                if (calltype == "0")
                {
                    if (!CheckProjectBillIsExists(CompanyID, _PersonnelID, _StockID, _ProjectBillNo, "packbox"))
                    {
                        return false;
                    }
                }


                // With sowing on, OperType "0", "1" and "2" are checked against task type "5". For
                // ProjectType "1" with Classify "0", OperType "6" is also checked against type "2"
                // and OperType "3" against type "3". Every one runs with isshow true, so a failure
                // keeps the operation's ErrorMsg.
                if (sowingParamValue == "1")
                {
                    if (!CheckProjectVendCustPick(CompanyID, _UserID, _StockID, _PersonnelID, "WMS_MaterialBoxUp_Cust", _ProjectBillNo, _VendCustID, _SowingStorerID, "0", "5", true))
                    {
                        return false;
                    }
                    if (!CheckProjectVendCustPick(CompanyID, _UserID, _StockID, _PersonnelID, "WMS_MaterialBoxUp_Cust", _ProjectBillNo, _VendCustID, _SowingStorerID, "1", "5", true))
                    {
                        return false;
                    }
                    if (!CheckProjectVendCustPick(CompanyID, _UserID, _StockID, _PersonnelID, "WMS_MaterialBoxUp_Cust", _ProjectBillNo, _VendCustID, _SowingStorerID, "2", "5", true))
                    {
                        return false;
                    }

                    if (prjectTypeParamValue == "1" && taskPerson1ClassifyValue == "0")
                    {
                        if (!CheckProjectVendCustPick(CompanyID, _UserID, _StockID, _PersonnelID, "WMS_MaterialBoxUp_Cust", _ProjectBillNo, _VendCustID, _SowingStorerID, "6", "2", true))
                        {
                            return false;
                        }
                        if (!CheckProjectVendCustPick(CompanyID, _UserID, _StockID, _PersonnelID, "WMS_MaterialBoxUp_Cust", _ProjectBillNo, _VendCustID, _SowingStorerID, "3", "3", true))
                        {
                            return false;
                        }

                    }
                }
                else
                {
                    // Without sowing, a given source bill gets the same two status checks as the
                    // pick branch. Then this operator's own box-up row must not already be at
                    // TaskStatus '2'.
                    if (!string.IsNullOrEmpty(_SourceBillNo))
                    {
                        if (!CheckProjectSourceBillIsFinished(CompanyID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID, true))
                        {
                            return false;
                        }
                        if (!CheckProjectSourceBillIsOutTran(CompanyID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID, true))
                        {
                            return false;
                        }
                    }

                    if (CheckPickTaskIsFinished(CompanyID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID, _PersonnelID, _TaskType, false, false) == 1)
                    {
                        ShowAndPlayAsterisk(BrivoVio.FrmWMS_GetRes.GetInfo("WMS_MaterialBoxUp31")); //拣货箱赋值标签来源单已完成
                        return false;
                    }

                    // Applies when ProjectType is "2", or "1" with Classify "1". In source mode
                    // CheckPickTaskIsFinished returns 0 while any pick (type 2) row of the source
                    // bill is off TaskStatus '2', and 2 when none is. A 0 therefore blocks the box
                    // label.
                    if (prjectTypeParamValue == "2" || (prjectTypeParamValue == "1" && taskPerson1ClassifyValue == "1"))
                    {
                        if (CheckPickTaskIsFinished(CompanyID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID, "", "2", true, false) == 0)
                        {
                            ShowAndPlayAsterisk(BrivoVio.FrmWMS_GetRes.GetInfo("WMS_MaterialBoxUp38")); //拣货任务未完成，不能打印装箱赋值标签
                            return false;
                        }
                    }
                    // For ProjectType "1" with Classify "0", picking must be complete in the same
                    // way. In whole-wave mode every sowing (type 3) row must also be at TaskStatus
                    // '2'. A wave with no sowing rows returns 3 and passes.
                    if (prjectTypeParamValue == "1" && taskPerson1ClassifyValue == "0")
                    {
                        if (CheckPickTaskIsFinished(CompanyID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID, "", "2", true, false) == 0)
                        {
                            ShowAndPlayAsterisk(BrivoVio.FrmWMS_GetRes.GetInfo("WMS_MaterialBoxUp38")); //拣货任务未完成，不能打印装箱赋值标签
                            return false;
                        }
                        if (CheckPickTaskIsFinished(CompanyID, _ProjectBillNo, "", "", "", "3", false, true) == 0)
                        {
                            ShowAndPlayAsterisk("当前波次没有播种完成，不能点数复核!");
                            return false;
                        }
                    }
                }
                break;
            case "6": //箱内码点数复核
                // Task 6 uses the OutTran name. That skips the operator check but requires every
                // receipt line at ReceiptStatus '2' and at least one out or pick line still at
                // OutStatus '0'.
                if (!CheckProjectBillIsExists(CompanyID, _PersonnelID, _StockID, _ProjectBillNo, "OutTran"))
                {
                    return false;
                }
                if (!string.IsNullOrEmpty(_SourceBillNo))
                {
                    if (!CheckProjectSourceBillIsFinished(CompanyID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID, true))
                    {
                        return false;
                    }
                    if (!CheckProjectSourceBillIsOutTran(CompanyID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID, true))
                    {
                        return false;
                    }
                }
                break;
            case "7": //整托复核
                // The LoadCardTran name skips both the operator check and the out/pick completion
                // check inside CheckProjectBillIsExists.
                if (!CheckProjectBillIsExists(CompanyID, _PersonnelID, _StockID, _ProjectBillNo, "LoadCardTran"))
                {
                    return false;
                }
                break;
            case "11":

                // The check name maps to TaskType '11' and is exempt from the out/pick completion
                // check.
                if (!CheckProjectBillIsExists(CompanyID, _PersonnelID, _StockID, _ProjectBillNo, "check"))
                {
                    return false;
                }
                break;
            case "13": //跨仓调整
                // For cross-stock (13), the wave check comes first. Then the source bill must have
                // no Wms_PickTaskCrStockDetail line with OutStatus other than '0', and this
                // operator's type 13 row must not be at TaskStatus '2'. The detail lookup matches
                // an empty _SourceBillNo literally as ''.
                if (!CheckProjectBillIsExists(CompanyID, _PersonnelID, _StockID, _ProjectBillNo, "crstock"))
                {
                    return false;
                }
                if (!CheckProjectCrStockSourceBillIsFinished(CompanyID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID, true))
                {
                    return false;
                }
                if (CheckPickTaskIsFinished(CompanyID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID, _PersonnelID, _TaskType, false, false) == 1)
                {
                    ShowAndPlayAsterisk("当前来源单已经完成!");
                    return false;
                }
                break;
            default:
                return false;
        }
        // Reached only when the selected branch raised no failure.
        return true;
    }
    /// <summary>
    /// 确认任务
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_UserID"></param>
    /// <param name="_PersonnelID"></param>
    /// <param name="_StockID"></param>
    /// <param name="_TaskType"></param>
    /// <param name="_ProjectBillNo"></param>
    /// <returns></returns>
    public static bool CheckFinishProjectTask(string CompanyID, string _UserID, string _PersonnelID, string _StockID, string _TaskType, string _ProjectBillNo, string _SourceBillNo, string _SourceBillTypeID, string sourcebillparamtype = "0")
    {
        // Called before a task is confirmed as finished. It has the same return contract as
        // CheckCallProjectTask but no calltype. Task types 0, 1, 4, 6, 7 and 11, and unknown codes
        // too, pass without checks here, because default only breaks.
        isAsk = false;
        Msg = "";
        if (isNull(CompanyID) || isNull(_UserID) || isNull(_PersonnelID) || isNull(_StockID) || isNull(_TaskType) || isNull(_ProjectBillNo))
        {
            Msg = "必填参数不能为空";
            return false;
        }

        string taskPerson1ClassifyValue = string.Empty;  //拣货管理 产能计算方式

        string taskPerson2PickTypeValue = string.Empty; //拣货管理 拣货方式

        string stockParamValue05 = string.Empty; //进出仓规则

        string prjectTypeParamValue = string.Empty; //波次类型
        string sowingParamValue = string.Empty; //播种方式
        string _VendCustID = string.Empty;
        string _SowingStorerID = string.Empty;
        DataRow dr = GetProjectParamValue(CompanyID, _ProjectBillNo);
        if (dr != null)
        {
            prjectTypeParamValue = dr["ProjectType"].ToString();
            taskPerson2PickTypeValue = dr["PickType"].ToString();
            taskPerson1ClassifyValue = dr["Classify"].ToString();
            stockParamValue05 = dr["InRule"].ToString();
            sowingParamValue = dr["SowingType"].ToString();
        }

        // Resolves the vendor/customer and sowing storer the same way CheckCallProjectTask does.
        if ((_TaskType == "2" || _TaskType == "5") && sowingParamValue == "1")
        {
            if (sourcebillparamtype == "0")
            {
                GetSourceBillToVendCustID(CompanyID, _PersonnelID, _StockID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID, out _VendCustID, out _SowingStorerID);
            }
            else
            {
                _VendCustID = _SourceBillNo;
                _SowingStorerID = _SourceBillTypeID;
            }
        }
        switch (_TaskType)
        {
            case "0":  //收货上架任务

                break;
            case "1":  //整托收货任务

                break;
            case "2": //拣货调拨任务

                if (taskPerson2PickTypeValue == "0" && sowingParamValue == "1")
                {
                    // With sowing on, OperType "6" must pass or confirmation stops with
                    // WMS_MaterialPick50. A failure of "4" or "5" still returns true, but with
                    // isAsk set. "4" is checked first, so when both would fail, only the
                    // WMS_MaterialPick51 text is produced.
                    if (!CheckProjectVendCustPick(CompanyID, _UserID, _StockID, _PersonnelID, "WMS_MaterialPick_Cust", _ProjectBillNo, _VendCustID, _SowingStorerID, "6", "2", false)) //有撿貨下架記錄數
                    {
                        ShowAndPlayAsterisk(GetInfo("WMS_MaterialPick50")); // 該波次下任廠商撿貨任務未完成！
                        return false;
                    }
                    if (!CheckProjectVendCustPick(CompanyID, _UserID, _StockID, _PersonnelID, "WMS_MaterialPick_Cust", _ProjectBillNo, _VendCustID, _SowingStorerID, "4", "2", false)) //有挂起的任務
                    {
                        isAsk = true;
                        ShowAndPlayAsterisk(GetInfo("WMS_MaterialPick51")); //有挂起的任務是否繼續！
                        return true;
                    }

                    if (!CheckProjectVendCustPick(CompanyID, _UserID, _StockID, _PersonnelID, "WMS_MaterialPick_Cust", _ProjectBillNo, _VendCustID, _SowingStorerID, "5", "2", false))//撿貨明細沒有記錄
                    {
                        isAsk = true;
                        // This branch sets Msg directly, with the same effect as
                        // ShowAndPlayAsterisk.
                        Msg = BrivoVio.FrmWMS_GetRes.GetInfo("WMS_MaterialPick45"); //任務沒有撿貨完成,不能確認完成是否繼續！
                        return true;
                    }
                }
                else
                {
                    // Without sowing, a row already at TaskStatus '2' for this operator and source
                    // bill stops confirmation with WMS_MaterialPick43.
                    if (CheckPickTaskIsFinished(CompanyID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID, _PersonnelID, _TaskType, false, false) == 1)
                    {
                        ShowAndPlayAsterisk(GetInfo("WMS_MaterialPick43"));
                        return false;
                    }


                    // Type "0" looks for lines of this operator with PickQty above zero. Finding
                    // none means nothing has been picked, and the call returns true with isAsk and
                    // WMS_MaterialPick51.
                    if (!CheckMaterialPickQtyIsCanFinished(CompanyID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID, _PersonnelID, "0")) //检查撿貨明細的是否产生任务.
                    {
                        isAsk = true;
                        ShowAndPlayAsterisk(GetInfo("WMS_MaterialPick51"));
                        return true;
                    }

                    // Type "1" looks for lines with PickQty below Qty; picking 8 of 10 is such a
                    // line. Finding one turns the result into a confirmation request with
                    // WMS_MaterialPick45.
                    if (CheckMaterialPickQtyIsCanFinished(CompanyID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID, _PersonnelID, "1"))  //判断撿貨數量
                    {
                        isAsk = true;
                        Msg = BrivoVio.FrmWMS_GetRes.GetInfo("WMS_MaterialPick45");
                        return true;
                    }

                }

                break;
            case "3":  //播种任务
                if (taskPerson2PickTypeValue == "1")
                {
                    // When PickType is "1", every pick (type 2) row of the wave must be at
                    // TaskStatus '2'. Whole-wave mode ignores the personnel argument, so rows of
                    // all operators count.
                    if (CheckPickTaskIsFinished(CompanyID, _ProjectBillNo, "", "", _PersonnelID, "2", false, true) != 3)
                    {
                        ShowAndPlayAsterisk("当前波次的拣货还没有完成，不能确认播种完成");
                        return false;
                    }
                }
                // Refused when this operator's sowing row is already at TaskStatus '2'.
                if (CheckPickTaskIsFinished(CompanyID, _ProjectBillNo, "", "", _PersonnelID, _TaskType, false, false) == 1)
                {
                    ShowAndPlayAsterisk(BrivoVio.FrmWMS_GetRes.GetInfo("WMS_MaterialSowPutSelfScan24")); //已經完成播種
                    return false;
                }

                if (prjectTypeParamValue == "1")
                {
                    // For ProjectType "1", every receiving (type 0) row of the wave must be at
                    // TaskStatus '2' before sowing can be confirmed.
                    if (CheckPickTaskIsFinished(CompanyID, _ProjectBillNo, "", "", "", "0", false, true) != 3)
                    {
                        ShowAndPlayAsterisk(BrivoVio.FrmWMS_GetRes.GetInfo("WMS_MaterialSowPutSelfScan30"));//波次【{0}】没有完成, 不能确认播种完成【存在先上货后播种,所以收货任务必须完成.】
                        return false;
                    }
                }

                // The WMS_MaterialSowingIsStart search must return rows. A null DataSet, no tables
                // or an empty first table all count as sowing not started.
                DataSet ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_GetScanTaskSearchData", CompanyID, _ProjectBillNo, "WMS_MaterialSowingIsStart", "", "", _PersonnelID, "", _StockID);

                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)//检查是否开始播种
                {

                }
                else
                {
                    ShowAndPlayAsterisk("当前波次还没有开始播种!");
                    return false;
                }
                // Rows from WMS_MaterialSowingIsNotDif, and from WMS_MaterialSowingIspicksowfin
                // below, stop confirmation with WMS_MaterialSowPutSelfScan25 set directly in Msg.
                ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_GetScanTaskSearchData", CompanyID, _ProjectBillNo, "WMS_MaterialSowingIsNotDif", "", "", _PersonnelID, "", _StockID); //检查是否有播种差异数
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    Msg = BrivoVio.FrmWMS_GetRes.GetInfo("WMS_MaterialSowPutSelfScan25"); //有播种差异数
                    return false;
                }

                ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_GetScanTaskSearchData", CompanyID, _ProjectBillNo, "WMS_MaterialSowingIspicksowfin", "", "", _PersonnelID, "", _StockID); //检查是否有播种差异数
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    Msg = BrivoVio.FrmWMS_GetRes.GetInfo("WMS_MaterialSowPutSelfScan25"); //拣货播种数量差异数
                    return false;
                }


                // Rows from WMS_MaterialSowingIsNotfeihuo make this a confirm-to-continue result.
                // Because this search runs last, it is reached only after every blocking check has
                // passed.
                ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_GetScanTaskSearchData", CompanyID, _ProjectBillNo, "WMS_MaterialSowingIsNotfeihuo", "", "", _PersonnelID, "", _StockID);//检查是否需要扔货区暂存
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    isAsk = true;
                    Msg = BrivoVio.FrmWMS_GetRes.GetInfo("WMS_MaterialSowPutSelfScan26");
                    return true;
                }

                break;
            case "4":  //上架任务

                break;
            case "5": //拣货装箱任务

                // Box-up confirmation always starts with CheckSowTaskIsFinished for the whole
                // wave, whether sowing is on or not. That method sets its own message.
                if (!CheckSowTaskIsFinished(CompanyID, _ProjectBillNo))
                {
                    return false;
                }
                if (sowingParamValue == "1")
                {
                    // With sowing on, OperType "2", "7" and "8" against task type "5" must pass. A
                    // failing "8" has its text replaced by WMS_MaterialBoxUp44.
                    if (!CheckProjectVendCustPick(CompanyID, _UserID, _StockID, _PersonnelID, "WMS_MaterialBoxUp_Cust", _ProjectBillNo, _VendCustID, _SowingStorerID, "2", "5", true))
                    {
                        return false;
                    }

                    if (!CheckProjectVendCustPick(CompanyID, _UserID, _StockID, _PersonnelID, "WMS_MaterialBoxUp_Cust", _ProjectBillNo, _VendCustID, _SowingStorerID, "7", "5", true))
                    {
                        return false;
                    }

                    if (!CheckProjectVendCustPick(CompanyID, _UserID, _StockID, _PersonnelID, "WMS_MaterialBoxUp_Cust", _ProjectBillNo, _VendCustID, _SowingStorerID, "8", "5", true))
                    {
                        ShowAndPlayAsterisk(GetInfo("WMS_MaterialBoxUp44"));
                        return false;
                    }


                    // For ProjectType "2", a failing OperType "9" does not block; it asks with
                    // WMS_MaterialBoxUp45.
                    if (prjectTypeParamValue == "2")
                    {
                        if (!CheckProjectVendCustPick(CompanyID, _UserID, _StockID, _PersonnelID, "WMS_MaterialBoxUp_Cust", _ProjectBillNo, _VendCustID, _SowingStorerID, "9", "5", true))
                        {
                            isAsk = true;
                            Msg = BrivoVio.FrmWMS_GetRes.GetInfo("WMS_MaterialBoxUp45"); //还没有装箱完成,不能确认完成是否继续!
                            return true;
                        }
                    }

                }
                else
                {
                    // Without sowing, a box-up row already at TaskStatus '2' for this operator and
                    // source bill stops confirmation with WMS_MaterialBoxUp15.
                    if (CheckPickTaskIsFinished(CompanyID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID, _PersonnelID, _TaskType, false, false) == 1)
                    {
                        ShowAndPlayAsterisk(GetInfo("WMS_MaterialBoxUp15"));
                        return false;
                    }


                    // The count comes from fnWms_GetBoxCount. A result of 0 stops confirmation.
                    int BoxCount = GetBoxCount(CompanyID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID);//来源单是否有装箱任务
                    if (BoxCount == 0)
                    {
                        ShowAndPlayAsterisk(GetInfo("WMS_MaterialBoxUp18")); //该来源单没两产生装箱任务不能确认!
                        return false;
                    }

                    // Any box line of types 1, 2, 4 or 5 whose SowingQty exceeds its SowBoxQty
                    // blocks confirmation with WMS_MaterialBoxUp33.
                    if (!CheckBoxUpAndBoxQtyIsFiniehd(CompanyID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID)) //检查装箱数量是否全部装箱
                    {
                        Msg = BrivoVio.FrmWMS_GetRes.GetInfo("WMS_MaterialBoxUp33"); //当前来源单没有点数复核完成不能确定
                        return false;
                    }

                    if (prjectTypeParamValue == "2")
                    {
                        // Type "2" drops the operator filter. Any pick line with PickQty below
                        // Qty, from any operator, asks for confirmation.
                        if (CheckMaterialPickQtyIsCanFinished(CompanyID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID, "", "2")) //判断撿貨數量你
                        {
                            isAsk = true;
                            Msg = BrivoVio.FrmWMS_GetRes.GetInfo("WMS_MaterialPick45"); //任務沒有撿貨完成,不能確認完成是否繼續！
                            return true;
                        }
                    }
                }
                break;
            case "6": //箱内码点数复核

                break;
            case "7": //整托复核

                break;
            case "11":


                break;
            case "13":
                // Cross-stock confirmation rejects a row already at TaskStatus '2'. It then needs
                // at least one detail line with ConfirmQty above zero. A line with Qty above
                // ConfirmQty turns the result into a confirmation request: Qty 10 with ConfirmQty
                // 6 asks, while 10 with 10 passes without a question.
                if (CheckPickTaskIsFinished(CompanyID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID, _PersonnelID, _TaskType, false, false) == 1)
                {
                    ShowAndPlayAsterisk("当前来源单已经完成!");
                    return false;
                }
                if (!CheckCrStockMoveInvDif(CompanyID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID, 0))
                {
                    ShowAndPlayAsterisk("当前来源单没有做跨仓调整!");
                    return false;
                }
                if (CheckCrStockMoveInvDif(CompanyID, _ProjectBillNo, _SourceBillNo, _SourceBillTypeID, 1))
                {
                    isAsk = true;
                    Msg = GetInfo("WMS_MaterialSowPutSelfScan33");// 跨仓调整任务没有跨仓调整完成不能确认！
                    return true;
                }
                break;
            default:
                break;
        }
        // Task types without checks in this method, and any unknown code, arrive here and pass.
        return true;

    }


    ///<summary>
    ///播种任务完成检查
    ///</summary>
    ///<param name="CompanyID,BillNo"></param>
    ///<returns></returns>
    public static bool CheckSowTaskIsFinished(string CompanyID, string _BillNo)
    {

        // The first test blocks when any sowing (type 3) row of the wave has TaskStatus '1'. The
        // "(001)" and "(002)" suffixes on the same message tell the two causes apart.
        string strSql = "Select top 1 1 From Wms_PickTaskPerson with(nolock) where CompanyID = '{0}' AND BillNo = '{1}' AND TaskType = '3' AND TaskStatus = '1' ";
        // TOP 1 1 yields the scalar 1 on a hit; any other result counts as no hit.
        int cou = DataAccess.ExecuteScalar<int>(ConnString, string.Format(strSql, SF(CompanyID), SF(_BillNo)));
        if (cou == 1)
        {
            ShowAndPlayAsterisk(GetInfo("SowNotFinish4BoxUp") + "(001)"); //当前波次的播种任务没有完成，不能操作装箱任务！
            return false;
        }

        // This test applies only to waves with PickType '1'. Any pick line with PickQty greater
        // than SowingQty, e.g. picked 10 but sown 8, means sowing is incomplete.
        strSql = @"
SELECT TOP 1 1
FROM   Wms_PickTaskMaster a
       INNER JOIN Wms_PickTaskPickDetail b
         ON a.CompanyID = b.CompanyID
         AND a.BillNo = b.BillNo
WHERE  a.CompanyID = '{0}'
AND    a.BillNo = '{1}'
AND    a.PickType = '1'
AND    b.PickQty > b.SowingQty
";
        cou = DataAccess.ExecuteScalar<int>(ConnString, string.Format(strSql, SF(CompanyID), SF(_BillNo)));
        if (cou == 1)
        {
            ShowAndPlayAsterisk(GetInfo("SowNotFinish4BoxUp") + "(002)"); //当前波次的播种任务没有完成，不能操作装箱任务！
            return false;
        }

        return true;

    }


    /// <summary>
    /// 检查拣货任务是否完成检查
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_BillNo"></param>
    /// <param name="_SourceBillNo"></param>
    /// <param name="_SourceBillTypeID"></param>
    /// <param name="_PersonnelID"></param>
    /// <param name="_TaskType"></param>
    /// <returns></returns>
    public static int CheckPickTaskIsFinished(string CompanyID, string _BillNo, string _SourceBillNo, string _SourceBillTypeID, string _PersonnelID, string _TaskType, bool _IsAllSourceFinished, bool _IsAllProjectFinished)
    {
        // Three modes share one query over Wms_PickTaskPerson for the wave and task type.
        // Whole-wave mode looks for any row off TaskStatus '2' and returns 0 if found, 3 if not.
        // Source mode does the same for the source bill and returns 0 or 2. Default mode looks for
        // a row at '2' for the optional source bill and operator and returns 1 or 0.
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select Top 1 1 ");
        sql.Append(" From Wms_PickTaskPerson ");
        sql.Append(" Where CompanyID = '" + EscapeSql(CompanyID) + "' and BillNo = '" + EscapeSql(_BillNo) + "'  ");
        sql.Append(" and TaskType = '" + EscapeSql(_TaskType) + "' ");
        // When both flags are true, whole-wave mode wins. It ignores the source bill and personnel
        // arguments.
        if (_IsAllProjectFinished)
        {
            sql.Append(" and TaskStatus <> '2' ");
        }
        else if (_IsAllSourceFinished)
        {
            if (!string.IsNullOrEmpty(_SourceBillNo))
            {
                sql.Append(" and SourceBillNo = '" + EscapeSql(_SourceBillNo) + "'  and SourceBillTypeID = '" + EscapeSql(_SourceBillTypeID) + "'   ");
            }
            sql.Append(" and TaskStatus <> '2' ");

        }
        else
        {
            if (!string.IsNullOrEmpty(_SourceBillNo))
            {
                sql.Append(" and SourceBillNo = '" + EscapeSql(_SourceBillNo) + "'  and SourceBillTypeID = '" + EscapeSql(_SourceBillTypeID) + "'   ");
            }
            // Only the default mode filters by operator. In the other two modes an operator
            // argument has no effect.
            if (!string.IsNullOrEmpty(_PersonnelID))
            {
                sql.Append(" and PersonnelID = '" + EscapeSql(_PersonnelID) + "'  ");
            }
            sql.Append(" and TaskStatus = '2' ");

        }
        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count > 0)
        {
            if (_IsAllProjectFinished)
            {
                return 0;
            }
            else if (_IsAllSourceFinished)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
        else
        {
            // A wave or source bill with no rows of this task type at all also returns 3 or 2.
            // Callers that test for completion therefore pass when there is nothing to finish.
            if (_IsAllProjectFinished)
            {
                return 3;
            }
            else if (_IsAllSourceFinished)
            {
                return 2;
            }
            return 0;
        }
    }

    /// <summary>
    /// 检查拣货任务是否完成检查
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_BillNo"></param>
    /// <param name="_SourceBillNo"></param>
    /// <param name="_SourceBillTypeID"></param>
    /// <param name="_PersonnelID"></param>
    /// <param name="_TaskType"></param>
    /// <returns></returns>
    public static bool CheckMaterialPickQtyIsCanFinished(string CompanyID, string _BillNo, string _SourceBillNo, string _SourceBillTypeID, string _PersonnelID, string type)
    {
        // Unions two lookups on Wms_PickTaskPickDetail. One covers waves with PickType '0',
        // filtered by source bill. The other covers waves with PickType '1', over the whole wave
        // with no source filter. Type "0" looks for PickQty above zero; any other type looks for
        // PickQty below Qty. Type "2" also drops the operator filter. A row from either part gives
        // true.
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select Top 1 1 cou ");
        sql.Append(" From Wms_PickTaskPickDetail a ");
        sql.Append(" Inner join Wms_PickTaskMaster b ON a.CompanyID = b.CompanyID and a.BillNo = b.BillNo ");
        sql.Append(" Where a.CompanyID = '" + EscapeSql(CompanyID) + "' and a.BillNo = '" + EscapeSql(_BillNo) + "' ");
        sql.Append(" and a.SourceBillNo = '" + EscapeSql(_SourceBillNo) + "' and a.SourceBillTypeID = '" + EscapeSql(_SourceBillTypeID) + "' and b.PickType = '0' ");
        if (type != "2")
        {
            sql.Append(" and a.PersonnelID = '" + EscapeSql(_PersonnelID) + "' ");
        }
        if (type == "0")
        {
            sql.Append(" and a.PickQty > 0 ");
        }
        else
        {
            sql.Append(" and a.PickQty < a.Qty ");
        }
        sql.Append(" union all ");
        sql.Append(" Select Top 1 1 cou ");
        sql.Append(" From Wms_PickTaskPickDetail a ");
        sql.Append(" Inner join Wms_PickTaskMaster b ON a.CompanyID = b.CompanyID and a.BillNo = b.BillNo ");
        sql.Append(" Where a.CompanyID = '" + EscapeSql(CompanyID) + "' and a.BillNo = '" + EscapeSql(_BillNo) + "' ");
        sql.Append(" and b.PickType = '1' ");
        if (type != "2")
        {
            sql.Append(" and a.PersonnelID = '" + EscapeSql(_PersonnelID) + "' ");
        }
        if (type == "0")
        {
            sql.Append(" and a.PickQty > 0 ");
        }
        else
        {
            sql.Append(" and a.PickQty < a.Qty ");
        } DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count > 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 拣货任务是否已经完成
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_BillNo"></param>
    /// <param name="_SourceBillNo"></param>
    /// <param name="_SourceBillTypeID"></param>
    /// <param name="_PersonnelID"></param>
    /// <param name="_TaskType"></param>
    /// <returns></returns>
    public static bool CheckProjectVendCustPick(string CompanyID, string _UserID, string _StockID, string _PersonnelID, string _moduleCode, string _BillNo, string _VendCustID, string _SowingStorerID, string _OperType, string _TaskType, bool isshow)
    {

        // Calls WMS_CheckPickTask with _OperType selecting which rule to test. The check fails
        // only when the first table has at least one row and both the DataType and ErrorMsg
        // columns. A null DataSet, an empty first table or other columns all count as a pass.
        DataSet ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_CheckPickTask", CompanyID, _BillNo, _moduleCode, _VendCustID, _SowingStorerID, _OperType, _TaskType, _StockID, _PersonnelID, _UserID);
        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
        {
            // Once those columns are present, the result is false even when ErrorMsg is empty.
            // ErrorMsg is copied into Msg only when it is non-empty and isshow is true.
            if (ds.Tables[0].Columns.Contains("DataType") && ds.Tables[0].Columns.Contains("ErrorMsg"))
            {
                if (!string.IsNullOrEmpty(ds.Tables[0].Rows[0]["ErrorMsg"].ToString()))
                {
                    if (isshow)
                    {
                        ShowAndPlayAsterisk(ds.Tables[0].Rows[0]["ErrorMsg"].ToString());
                        return false;

                    }
                }
                return false;
            }


        }
        return true;
    }

    public static void GetSourceBillToVendCustID(string CompanyID, string _PersonnelID, string _StockID, string _BillNo, string _SourceBillNo, string _SourceBillTypeID, out string _VendCustID, out string _SowingStorerID)
    {
        // Both outputs start empty and stay empty when the WMS_SourceBillToVendCustID search finds
        // nothing or lacks either column. Each output is filled only from a non-empty value in the
        // first row.
        _VendCustID = string.Empty;
        _SowingStorerID = string.Empty;
        DataSet ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_GetScanTaskSearchData", CompanyID, _BillNo, "WMS_SourceBillToVendCustID", _SourceBillNo, _SourceBillTypeID, _PersonnelID, "", _StockID);
        if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
        {
            if (ds.Tables[0].Columns.Contains("VendCustID") && ds.Tables[0].Columns.Contains("SowingStorerID"))
            {
                if (!string.IsNullOrEmpty(ds.Tables[0].Rows[0]["VendCustID"].ToString()))// 資源客戶不能空
                {
                    _VendCustID = ds.Tables[0].Rows[0]["VendCustID"].ToString();                 
                }
                if (!string.IsNullOrEmpty(ds.Tables[0].Rows[0]["SowingStorerID"].ToString()))//上架儲位ID不能空
                {
                    _SowingStorerID = ds.Tables[0].Rows[0]["SowingStorerID"].ToString();                 
                }
            }

        }
    }

    /// <summary>
    /// 检查拣货任务(行)来源单是否已完成
    /// </summary>
    /// <param name="_projectSourceBillNo"></param>
    /// <returns></returns>
    public static bool CheckProjectCrStockSourceBillIsFinished(string CompanyID, string _BillNo, string _SoueceBillNo, string _SourceBillTypeID, bool isshow)
    {
        // Returns false when any cross-stock detail line of the source bill has OutStatus other
        // than '0' (null counted as '0'). With isshow, Msg names the wave and source bill. Unlike
        // the other source-bill checks, an empty source bill is matched literally.
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select Top 1 1 ");
        sql.Append(" From Wms_PickTaskMaster a ");
        sql.Append(" Inner Join Wms_PickTaskCrStockDetail b ON a.CompanyID = b.CompanyID and a.BillNo = b.BillNo ");
        sql.Append(" Where a.CompanyID = '" + EscapeSql(CompanyID) + "' and a.BillNo = '" + EscapeSql(_BillNo) + "' and IsNull(b.OutStatus,'0') <> '0' and  b.SourceBillNo = '" + EscapeSql(_SoueceBillNo) + "' and b.SourceBillTypeID = '" + EscapeSql(_SourceBillTypeID) + "' ");

        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count > 0)
        {
            if (isshow)
            {
                ShowAndPlayAsterisk(string.Format("当前波次[{0}]来源单号[{1}]已经调整确认!", _BillNo, _SoueceBillNo));
            }
            return false;
        }
        return true;
    }
    /// <summary>
    /// 跨仓调整拣货任务明细是否已经完成
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_BillNo"></param>
    /// <param name="_SourceBillNo"></param>
    /// <param name="_SourceBillTypeID"></param>
    /// <returns></returns>
    public static bool CheckCrStockMoveInvDif(string CompanyID, string _BillNo, string _SourceBillNo, string _SourceBillTypeID, int type)
    {
        // Type 0 asks whether any line has ConfirmQty above zero. Type 1 asks whether any line has
        // Qty above ConfirmQty, with nulls counted as 0. Any other type adds no quantity filter
        // and only tests that the source bill has detail lines.
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select Top 1 1 ");
        sql.Append(" From Wms_PickTaskCrStockDetail   ");
        sql.Append(" Where CompanyID = '" + EscapeSql(CompanyID) + "' and BillNo = '" + EscapeSql(_BillNo) + "' ");
        sql.Append(" and SourceBillNo = '" + EscapeSql(_SourceBillNo) + "' and SourceBillTypeID = '" + EscapeSql(_SourceBillTypeID) + "' ");
        if (type == 0)
        {
            sql.Append(" and  IsNull(ConfirmQty,0) > 0 ");
        }
        else if (type == 1)
        {
            sql.Append(" and  IsNull(Qty,0) > IsNull(ConfirmQty,0) ");//未调整完成
        }
        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt != null && dt.Rows.Count > 0)
        {
            return true;
        }
        return false;
    }

    #endregion

    #region 调拨拣货扫描任务数据

    /// <summary>
    /// 检查装箱数量是否全部装箱
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_BillNo"></param>
    /// <param name="_SourceBillNo"></param>
    /// <param name="_SourceBillTypeID"></param>
    /// <returns></returns>
    public static bool CheckBoxUpAndBoxQtyIsFiniehd(string CompanyID, string _BillNo, string _SourceBillNo, string _SourceBillTypeID)
    {
        // The result is inverted: it is false as soon as one box line of types 1, 2, 4 or 5 for
        // the source bill has SowingQty above SowBoxQty, nulls counted as 0 (e.g. 12 against 10).
        // It is true otherwise, including when there are no box lines.
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select Top 1 1 ");
        sql.Append(" From Wms_MaterialBoxDetail a  ");
        sql.Append(" Inner Join Wms_MaterialBoxMaster b On a.CompanyID = b.CompanyID and a.BoxID = b.BoxID  ");
        sql.Append(" Where a.CompanyID = '" + EscapeSql(CompanyID) + "' and a.WaveBillNo = '" + EscapeSql(_BillNo) + "' ");
        sql.Append(" and a.SourceBillNo = '" + EscapeSql(_SourceBillNo) + "' and a.SourceBillTypeID = '" + EscapeSql(_SourceBillTypeID) + "' ");
        sql.Append(" and a.BoxType in ('1','2','4','5') and IsNull(a.SowingQty,0) > IsNull(a.SowBoxQty,0) ");

        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt != null && dt.Rows.Count > 0)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// 获取当前来源单的装箱数量
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_BillNo"></param>
    /// <param name="_SourceBillNo"></param>
    /// <param name="_SourceBillTypeID"></param>
    /// <returns></returns>
    public static int GetBoxCount(string CompanyID, string _BillNo, string _SourceBillNo, string _SourceBillTypeID)
    {
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        // The counting rule is in the database function fnWms_GetBoxCount; the method only reads
        // its scalar.
        sql.Append(" Select [dbo].[fnWms_GetBoxCount]('" + EscapeSql(CompanyID) + "','" + EscapeSql(_BillNo) + "','" + EscapeSql(_SourceBillNo) + "','" + EscapeSql(_SourceBillTypeID) + "') cou ");

        int cou = DataAccess.ExecuteScalar<int>(BrivoVio.LgcBase.ConnString, sql.ToString());
        return cou;
    }
    #endregion



    #region 装箱标签数据

    ///<summary>
    ///检查[箱编码]是否存在
    ///</summary>
    ///<param name=""></param>
    ///<returns></returns>
    public static int CheckRecBoxIsExists(string CompanyID, string _BoxCode, string _StockID)
    {

        // Returns 2 when the box code exists in this stock and 1 when it exists only under another
        // stock. An unknown code goes to CreateBoxCode, which returns 0 or 2, so a result of 2
        // means either found or just created.
        DataTable dt = new DataTable();
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select Top 1 1 From Wms_Bas_BoxDetail ");
        sql.Append(" Where CompanyID = '" + EscapeSql(CompanyID) + "' ");
        sql.Append(" and BoxCode = '" + EscapeSql(_BoxCode) + "' ");

        dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count == 0)
        {

            return CreateBoxCode(CompanyID, _StockID, _BoxCode); //箱编码不存在
        }
        else
        {
            sql.Clear();
            sql.Append(" Select Top 1 1 From Wms_Bas_BoxDetail ");
            sql.Append(" Where CompanyID = '" + EscapeSql(CompanyID) + "' ");
            sql.Append(" and StockID = '" + EscapeSql(_StockID) + "' ");
            sql.Append(" and BoxCode = '" + EscapeSql(_BoxCode) + "' ");

            dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
            if (dt.Rows.Count == 0)
            {
                return 1; //不属于当前仓
            }
            return 2;
        }
    }

    /// <summary>
    /// 生成箱编码 自动生成
    /// </summary>
    /// <param name="_BoxCode"></param>
    /// <param name="_StockID"></param>
    /// <returns></returns>
    private static int CreateBoxCode(string CompanyID, string StockID, string BoxCode)
    {
        // Blank codes, and codes of five characters or fewer, return 0 without any query.
        if (isNull(BoxCode))
        {
            return 0;
        }
        if (BoxCode.Length <= 5)
        {
            return 0;
        }
        // The first two characters are the prefix; e.g. AB12345 gives AB. That prefix must exist
        // in Wms_Bas_BoxPrefix for the company and stock with AllowUsed = 1 and BoxPrefixType 2 or
        // 4.
        string NewBoxCode = BoxCode.Substring(0, 2);
        string strSqlCheckBoxPrefix = "Select BoxPrefixCode From Wms_Bas_BoxPrefix where CompanyID = {0} and StockID = {1} and BoxPrefixCode = {2} And AllowUsed = 1 And BoxPrefixType in (2,4) ";
        string DtCheckBoxPrefix = BrivoVio.LgcBase.ExecuteQueryString(string.Format(strSqlCheckBoxPrefix, BrivoVio.LgcBase.SPF(CompanyID), BrivoVio.LgcBase.SPF(StockID), BrivoVio.LgcBase.SPF(NewBoxCode)));


        if (isNull(DtCheckBoxPrefix))
        {
            return 0;//箱前缀不可用
        }
        string strSqlCreateBoxCode = @"
INSERT INTO Wms_Bas_BoxDetail(CompanyID, BoxCode, StockID, PrintStatus, PrintCount, BoxStatus, BoxType, Operator, ModifyDTM)
VALUES      ({0}, {1}, {2}, 0, 0, 0, 0, 'AUTO', getdate())
";
        // Stores the code upper-cased, with zero print count and zero status and type, and 'AUTO'
        // as operator. The prefix above was taken before upper-casing.
        DataAccess.ExecuteNonQuery(BrivoVio.LgcBase.ConnString, string.Format(strSqlCreateBoxCode, BrivoVio.LgcBase.SPF(CompanyID), BrivoVio.LgcBase.SPF(BoxCode.ToUpper()), BrivoVio.LgcBase.SPF(StockID)));
        return 2;

    }

    /// <summary>
    /// 检查编码是否已经做过装箱作业
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_BoxCode"></param>
    /// <returns></returns>
    public static bool CheckStyleRecBoxCode(string CompanyID, string _BoxCode)
    {
        // True when a Wms_MaterialBoxMaster row already carries this code for the company.
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select Top 1 1 From Wms_MaterialBoxMaster Where CompanyID = '" + EscapeSql(CompanyID) + "' and BoxCode = '" + EscapeSql(_BoxCode) + "' ");
        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 检查入库拣货任务是否生成了收货任务
    /// </summary>
    /// <param name="_project"></param>
    /// <returns></returns>
    public static bool CheckProjectBillIsHaveReceipt(string CompanyID, string _BillNo)
    {
        DataTable dt = new DataTable();
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select Top 1 1 ");
        sql.Append(" From Wms_PickTaskReceiptDetail ");
        // Rows with a null SourceBillTypeID fail the <> comparison in SQL and are not counted.
        sql.Append(" Where CompanyID = '" + EscapeSql(CompanyID) + "' and BillNo = '" + EscapeSql(_BillNo) + "' and SourceBillTypeID <> 'Pur_Receipt' and CreateType = '0' ");
        dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 装箱标签数据
    /// </summary>
    /// <param name="_project"></param>
    /// <returns></returns>
    public static DataSet GetPrintBoxLabelData(string CompanyID, string _moduleCode, string _BillNo, string _SourceBillNo, string _SourceBillType, string _BoxCode, string _MaterialID)
    {
        // The operation receives company, wave, module code, source bill, source type, box code
        // and material in that order, which differs from this method's parameter order. The
        // DataSet is returned without checks, null included.
        return Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_GetPrintBoxLabelData", CompanyID, _BillNo, _moduleCode, _SourceBillNo, _SourceBillType, _BoxCode, _MaterialID);
    }

    public static void GetRecBoxQtyAndSumQty(string CompanyID, string _BillNo, string _SourceBillNo, string _SourceBillTypeID, out decimal _SumQty, out decimal _Qty, out decimal _BoxQty)
    {
        // All three outputs start at zero so that they are assigned even when the first query
        // returns nothing.
        _Qty = 0;
        _SumQty = 0;
        _BoxQty = 0;
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        // Sums InQty into _Qty and Qty into _SumQty over the wave's receipt lines, narrowed to one
        // source bill when one is given. The outer IsNull turns an empty sum into 0.
        sql.Append(" Select IsNull(SUM(IsNull(InQty,0)),0) InQty,IsNull(SUM(IsNull(Qty,0)),0) Qty ");
        sql.Append(" From Wms_PickTaskReceiptDetail ");
        sql.Append(" Where CompanyID = '" + EscapeSql(CompanyID) + "' and BillNo = '" + EscapeSql(_BillNo) + "' ");
        if (!string.IsNullOrEmpty(_SourceBillNo))
        {
            sql.Append(" and SourceBillNo = '" + EscapeSql(_SourceBillNo) + "' and SourceBillTypeID = '" + EscapeSql(_SourceBillTypeID) + "' ");
        }
        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count > 0)
        {
            _Qty = ToDecimal(dt.Rows[0]["InQty"].ToString());
            _SumQty = ToDecimal(dt.Rows[0]["Qty"].ToString());
        }
        sql.Clear();
        // _BoxQty counts distinct BoxIDs of box types 0, 1, 6 and 7 on the wave. With a source
        // bill, it filters on the box master's RecSourceBillNo and RecSourceBillTypeID rather than
        // on the detail's source columns.
        sql.Append(" Select COUNT(1) ");
        sql.Append(" From  ");
        sql.Append(" ( ");
        sql.Append(" Select Distinct b.BoxID ");
        sql.Append(" From Wms_MaterialBoxDetail a ");
        sql.Append(" Inner join Wms_MaterialBoxMaster b On a.CompanyID = b.CompanyID and a.BoxID = b.BoxID ");
        sql.Append(" Where a.CompanyID = '" + EscapeSql(CompanyID) + "' and a.WaveBillNo = '" + EscapeSql(_BillNo) + "' and BoxType in ('0','1','6','7') ");
        if (!string.IsNullOrEmpty(_SourceBillNo))
        {
            sql.Append(" and b.RecSourceBillNo = '" + EscapeSql(_SourceBillNo) + "' and b.RecSourceBillTypeID = '" + EscapeSql(_SourceBillTypeID) + "' ");
        }
        sql.Append(" ) a ");
        _BoxQty = DataAccess.ExecuteScalar<int>(BrivoVio.LgcBase.ConnString, sql.ToString());

    }
    public static bool CheckProjectBillIsCanMoreRec(string CompanyID, string _BillNo)
    {
        DataTable dt = new DataTable();
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select Top 1 1 ");
        sql.Append(" From Wms_PickTaskReceiptDetail ");
        // True when any receipt line of the wave comes from a Pur_Receipt or Inv_MovOut source
        // bill.
        sql.Append(" Where CompanyID = '" + EscapeSql(CompanyID) + "' and BillNo = '" + EscapeSql(_BillNo) + "' and SourceBillTypeID in ('Pur_Receipt','Inv_MovOut') ");
        dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count > 0)
        {
            return true;
        }
        return false;
    }
    #endregion

    #region 整箱上架页面数据

    ///<summary>
    ///检查箱编码是否做过装箱
    ///</summary>
    ///<param name="_BoxCode"></param>
    ///<returns></returns>
    public static bool CheckMaterialPutShelfBoxCode(string CompanyID, string _BoxCode, string _StockID, string _BillNo, out string boxID)
    {
        // boxID stays empty unless a type '0' box with this code, stock and wave is found. In that
        // case it receives the trimmed BoxID of the first row and the result is true.
        boxID = string.Empty;
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select Top 1 Isnull(a.BoxID,'') As BoxID ");
        sql.Append(" From Wms_MaterialBoxDetail a ");
        sql.Append(" Inner Join Wms_MaterialBoxMaster f On a.CompanyID = f.CompanyID and a.BoxID = f.BoxID ");
        sql.Append(" Where f.CompanyID = '" + EscapeSql(CompanyID) + "' and f.BoxCode = '" + EscapeSql(_BoxCode) + "' and  f.StockID = '" + EscapeSql(_StockID) + "' And a.WaveBillNo='" + EscapeSql(_BillNo) + "' ");
        sql.Append(" and a.BoxType = '0' ");
        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count > 0)
        {
            boxID = dt.Rows[0][0].ToString().Trim();

            return true;
        }
        return false;
    }
    ///<summary>
    ///获取箱码明细
    ///</summary>
    public static DataTable GetPutShelfMaterialDetailBox(string CompanyID, string StockID, string _waveBillNo, string boxID)
    {
        // Joins each material and size to its lowest-Sequence line in Wms_PickTaskInDetail, so a
        // material with several wave lines appears once per box detail row. Storer d supplies
        // TmpStorerID and TmpStorerCode from StorerKind '0' storers of the stock. It is not tied
        // to the line itself, so each such storer pairs with every row.
        DataTable dt;
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append("Select a.Sequence,x.Sequence As BoxSequence,b.BarCode,a.MaterialID,a.MaterialCode,a.MaterialShortName,a.UnitID,a.SizeID,c.SizeName,");
        sql.Append("Isnull(d.StorerID,'') As TmpStorerID,Isnull(d.StorerCode,'') As TmpStorerCode,");
        sql.Append("Isnull(e.StorerID,'') As ExpStorerID,Isnull(e.StorerCode,'') As ExpStorerCode,");
        // StorerID and StorerCode are empty varchar(20) placeholders, and PutShelfQty starts at 0,
        // for the screen to fill in.
        sql.Append("Cast('' As Varchar(20)) As StorerID,Cast('' As Varchar(20)) As StorerCode,");
        sql.Append("x.Qty,x.SowingQty As InQty,0 As PutShelfQty ");
        sql.Append("From Wms_PickTaskInDetail a ");
        sql.Append("Inner Join (Select CompanyID,BillNo,MaterialID,SizeID,Min(Sequence) As Sequence From Wms_PickTaskInDetail Where CompanyID='" + EscapeSql(CompanyID) + "' And BillNo='" + EscapeSql(_waveBillNo) + "' Group By CompanyID,BillNo,MaterialID,SizeID) w ");
        sql.Append("On a.CompanyID=w.CompanyID And a.BillNo=w.BillNo And a.Sequence=w.Sequence ");
        sql.Append("Inner Join Wms_MaterialBoxDetail x On a.CompanyID=x.CompanyID And a.BillNo=x.WaveBillNo And a.MaterialID=x.MaterialID And a.SizeID=x.SizeID ");
        sql.Append("Inner Join SD_Mat_MaterialSize b On a.MaterialID=b.MaterialID And a.SizeID=b.SizeID ");
        sql.Append("Inner Join SD_Mat_Size c On b.SizeID=c.SizeID ");
        sql.Append("Inner Join Wms_Bas_Storer d On a.CompanyID=d.CompanyID And d.StockID='" + EscapeSql(StockID) + "' And d.StorerKind='0' ");
        sql.Append("Left Join Wms_Bas_Storer e On a.CompanyID=e.CompanyID And a.ExpStorerID1=e.StorerID ");
        sql.Append("Where a.CompanyID='" + EscapeSql(CompanyID) + "' And a.BillNo='" + EscapeSql(_waveBillNo) + "' And x.BoxID='" + EscapeSql(boxID) + "' And x.BoxType='0'");
        dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        return dt; ;
    }

    #endregion

    #region 码垛数据


    public static bool CheckOutSourceBillNoBillStatus(string CompanyID, string _SourceBillNo, string _SourceBillTypeID)
    {
        // Sal_Ship, Pur_Reject and Inv_MovReq source bills need their master row at BillStatus '4'
        // (null counted as '0'). Any other source type returns true without a query. The
        // comparisons ignore case.
        if (_SourceBillTypeID.ToUpper() == "Sal_Ship".ToUpper())
        {
            System.Text.StringBuilder sql = new System.Text.StringBuilder();
            sql.Clear();
            sql.Append(" Select Top 1 1 From SD_Sal_ShipMaster ");
            sql.Append(" Where CompanyID = '" + EscapeSql(CompanyID) + "' and BillNo = '" + EscapeSql(_SourceBillNo) + "'  and BillTypeID = '" + EscapeSql(_SourceBillTypeID) + "' and IsNull(BillStatus,'0') = '4'  ");
            DataTable dtSalShipMaster = BrivoVio.LgcBase.ExecutQuery(sql.ToString());

            if (dtSalShipMaster.Rows.Count == 0)
            {
                return false;
            }
        }
        else if (_SourceBillTypeID.ToUpper() == "Pur_Reject".ToUpper())
        {
            System.Text.StringBuilder sql = new System.Text.StringBuilder();
            sql.Clear();
            sql.Append(" Select Top 1 1 From SD_Pur_RejectMaster ");
            sql.Append(" Where CompanyID = '" + EscapeSql(CompanyID) + "' and BillNo = '" + EscapeSql(_SourceBillNo) + "'  and BillTypeID = '" + EscapeSql(_SourceBillTypeID) + "' and IsNull(BillStatus,'0') = '4'  ");
            DataTable dtPurRejectMaster = BrivoVio.LgcBase.ExecutQuery(sql.ToString());

            if (dtPurRejectMaster.Rows.Count == 0)
            {
                return false;
            }
        }
        else if (_SourceBillTypeID.ToUpper() == "Inv_MovReq".ToUpper())
        {
            System.Text.StringBuilder sql = new System.Text.StringBuilder();
            sql.Clear();
            sql.Append(" Select Top 1 1 From SD_Inv_MoveReqMaster ");
            sql.Append(" Where CompanyID = '" + EscapeSql(CompanyID) + "' and BillNo = '" + EscapeSql(_SourceBillNo) + "'  and BillTypeID = '" + EscapeSql(_SourceBillTypeID) + "' and IsNull(BillStatus,'0') = '4'  ");
            DataTable dtInvMoveReqMaster = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
            if (dtInvMoveReqMaster.Rows.Count == 0)
            {
                return false;
            }
        }
        return true;
    }


    /// <summary>
    /// 检查是否未出差异确认
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_BillNo"></param>
    /// <param name="_SourceBillNo"></param>
    /// <param name="_SourceBillTypeID"></param>
    /// <returns></returns>
    public static bool ChecktPickTaskOutState(string CompanyID, string _BillNo, string _SourceBillNo, string _SourceBillTypeID)
    {
        // Returns false when any out or pick detail line of the source bill has OutStatus '2'. It
        // returns true otherwise, including when the source bill has no lines.
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select Top 1 1 Cou ");
        sql.Append(" From Wms_PickTaskOutDetail ");
        sql.Append(" Where CompanyID = '" + EscapeSql(CompanyID) + "' and BillNo = '" + EscapeSql(_BillNo) + "'  and SourceBillNo = '" + EscapeSql(_SourceBillNo) + "' and SourceBillTypeID = '" + EscapeSql(_SourceBillTypeID) + "' and IsNull(OutStatus,'0') = '2'  ");
        sql.Append(" Union All ");
        sql.Append(" Select Top 1 1 Cou ");
        sql.Append(" From Wms_PickTaskPickDetail ");
        sql.Append(" Where CompanyID = '" + EscapeSql(CompanyID) + "' and BillNo = '" + EscapeSql(_BillNo) + "'  and SourceBillNo = '" + EscapeSql(_SourceBillNo) + "' and SourceBillTypeID = '" + EscapeSql(_SourceBillTypeID) + "' and IsNull(OutStatus,'0') = '2'  ");
        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count > 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 检查是否已经打印过标签
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_BillNo"></param>
    /// <param name="_SourceBillNo"></param>
    /// <param name="_SourceBillTypeID"></param>
    /// <returns></returns>
    public static bool ChecktPickTaskOutQty(string CompanyID, string _BillNo, string _SourceBillNo, string _SourceBillTypeID)
    {
        // True when a type '3' box for this wave and source bill has Qty above zero, null counted
        // as 0.
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select Top 1 1 ");
        sql.Append(" From Wms_MaterialBoxMaster pa  ");
        sql.Append(" Inner Join Wms_MaterialBoxDetail pb On pa.CompanyID = pb.CompanyID and pa.BoxID = pb.BoxID  ");
        sql.Append(" Where pa.CompanyID = '" + EscapeSql(CompanyID) + "' and pb.WaveBillNo = '" + EscapeSql(_BillNo) + "'   ");
        sql.Append(" and pb.SourceBillNo = '" + EscapeSql(_SourceBillNo) + "' and pb.SourceBillTypeID = '" + EscapeSql(_SourceBillTypeID) + "'  ");
        sql.Append(" and pb.BoxType ='3' and IsNull(pb.Qty,0) > 0 ");
        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 检查是否已经打印过标签
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_BillNo"></param>
    /// <param name="_SourceBillNo"></param>
    /// <param name="_SourceBillTypeID"></param>
    /// <returns></returns>
    public static bool ChecktPickTaskOutTranQty(string CompanyID, string _BillNo, string _SourceBillNo, string _SourceBillTypeID, bool IsShowmsg)
    {
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();

        // H0036 decides where the type '3' boxes must appear. With "1" that is
        // Wms_MaterialLoadCardTranDetail; otherwise it is Wms_MaterialOutTranDetail.
        string paramValueH0036 = GetWmsSysParamValue(CompanyID, "H0036");//复核需要扫描整理箱上架储位
        sql.Clear();
        sql.Append(" Select Top 1 1 ");
        sql.Append(" from Wms_MaterialBoxMaster A ");
        sql.Append(" Inner Join Wms_MaterialBoxDetail B On a.CompanyID = b.CompanyID and a.BoxID = b.BoxID ");
        if (paramValueH0036 == "1")
        {
            sql.Append(" Inner Join Wms_MaterialLoadCardTranDetail d On a.CompanyID = d.CompanyID and a.BoxID = d.BoxID  ");
        }
        else
        {
            sql.Append(" Inner Join Wms_MaterialOutTranDetail c On a.CompanyID = c.CompanyID and a.BoxID = c.BoxID  ");
        }
        sql.Append(" Where b.CompanyID = '" + EscapeSql(CompanyID) + "' and b.WaveBillNo = '" + EscapeSql(_BillNo) + "'   ");
        sql.Append(" and b.SourceBillNo = '" + EscapeSql(_SourceBillNo) + "' and b.SourceBillTypeID = '" + EscapeSql(_SourceBillTypeID) + "'  ");
        sql.Append(" and  b.BoxType = '3' and b.Qty > 0  ");
        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        // One box with Qty above zero found in the chosen log is enough for true.
        if (dt.Rows.Count > 0)
        {
            return true;
        }
        // On failure with IsShowmsg, Msg receives the message that matches the same H0036 choice,
        // formatted with the source bill number. The result is false either way.
        if (IsShowmsg)
        {
            if (paramValueH0036 == "1")
            {
                Msg = string.Format(BrivoVio.FrmWMS_GetRes.GetInfo("WMS_MaterialOutConfirm12"), _SourceBillNo);
            }
            else
            {
                Msg = string.Format(BrivoVio.FrmWMS_GetRes.GetInfo("WMS_MaterialOutConfirm11"), _SourceBillNo);
            }
        }
        return false;
    }

    /// <summary>
    /// 检查来源单码垛记录是否存在
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_BillNo"></param>
    /// <param name="_SourceBillNo"></param>
    /// <param name="_SourceBillTypeID"></param>
    /// <param name="_BoxCode"></param>
    /// <returns></returns>
    public static bool CheckMaterialOutTranData(string CompanyID, string _BillNo, string _SourceBillNo, string _SourceBillTypeID, string _BoxCode)
    {

        // The result is inverted: true when this box code has not yet been recorded under the wave
        // and source bill in the out-tran log, false when it has.
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Append(" Select Top 1 1 ");
        sql.Append(" From Wms_MaterialOutTranMaster a ");
        sql.Append(" Inner Join Wms_MaterialOutTranDetail b ON a.CompanyID = b.CompanyID and a.LogID = b.LogID ");
        sql.Append(" Where a.CompanyID = '" + EscapeSql(CompanyID) + "' ");
        sql.Append(" and a.WaveBillNo = '" + EscapeSql(_BillNo) + "' and a.SourceBillNo = '" + EscapeSql(_SourceBillNo) + "' ");
        sql.Append(" and a.SourceBillTypeID = '" + EscapeSql(_SourceBillTypeID) + "'  ");
        sql.Append(" and b.BoxCode = '" + EscapeSql(_BoxCode) + "' ");

        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 检查来源单码垛记录是否存在
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_BillNo"></param>
    /// <param name="_SourceBillNo"></param>
    /// <param name="_SourceBillTypeID"></param>
    /// <param name="_BoxCode"></param>
    /// <returns></returns>
    public static bool CheckMaterialOutTranSourceBillNo(string CompanyID, string _BillNo, string _SourceBillNo, string _SourceBillTypeID)
    {

        // False when an out-tran master for the source bill has TaskStatus '1'. True otherwise,
        // including when no master exists.
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Append(" Select Top 1 1 ");
        sql.Append(" From Wms_MaterialOutTranMaster a ");
        sql.Append(" Where a.CompanyID = '" + EscapeSql(CompanyID) + "' ");
        sql.Append(" and a.WaveBillNo = '" + EscapeSql(_BillNo) + "' and a.SourceBillNo = '" + EscapeSql(_SourceBillNo) + "' ");
        sql.Append(" and a.SourceBillTypeID = '" + EscapeSql(_SourceBillTypeID) + "' and  a.TaskStatus = '1' ");
        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count > 0)
        {
            return false;
        }
        return true;
    }

    public static int GetSowingType(string CompanyID, string _BillNo)
    {
        // Encodes two yes/no lookups as one number. PickType '1' pick detail present adds 1, and
        // out detail present adds 2. So both give 3, pick only gives 1, out only gives 2, and
        // neither gives 0.
        int hasSowingPick = 0;
        int hasOutDetail = 0;
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select Top 1 1  ");
        sql.Append(" From Wms_PickTaskMaster a ");
        sql.Append(" Inner join Wms_PickTaskPickDetail b On a.CompanyID = b.CompanyID and a.BillNo = b.BillNo ");
        sql.Append(" Where a.CompanyID = '" + EscapeSql(CompanyID) + "' and a.BillNo = '" + EscapeSql(_BillNo) + "' and a.PickType = '1' ");
        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        // TOP 1 limits each lookup to at most one row, so a count of 1 means at least one line
        // exists.
        if (dt.Rows.Count == 1)
        {
            hasSowingPick = 1;
        }
        sql.Clear();
        sql.Append(" Select Top 1 1  ");
        sql.Append(" From Wms_PickTaskMaster a ");
        sql.Append(" Inner join Wms_PickTaskOutDetail b On a.CompanyID = b.CompanyID and a.BillNo = b.BillNo ");
        sql.Append(" Where a.CompanyID = '" + EscapeSql(CompanyID) + "' and a.BillNo = '" + EscapeSql(_BillNo) + "'  ");
        dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count == 1)
        {
            hasOutDetail = 1;
        }
        if (hasSowingPick == 1 && hasOutDetail == 1)
        {
            return 3;
        }
        else if (hasSowingPick == 1 && hasOutDetail == 0)
        {
            return 1;
        }
        else if (hasSowingPick == 0 && hasOutDetail == 1)
        {
            return 2;
        }
        return 0;
    }
    #endregion
    #region 库位调整数据获取


    public static System.Data.DataTable GetStoreMoveDownData(string CompanyID, string _PersonnelID, string _UserID, string _StorerID, string _StockID, string _OperType)
    {
        // Groups the positive stock of one storer and stock by material and size. OperType,
        // PersonnelID and Operator are echoed back as constant columns, and NewStorerID starts
        // empty for the screen to fill.
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select a.CompanyID,'" + EscapeSql(_OperType) + "' OperType, a.StorerID,a.StockID,'" + EscapeSql(_PersonnelID) + "' PersonnelID,'" + EscapeSql(_UserID) + "' Operator,");
        sql.Append(" '' NewStorerID, ");
        sql.Append(" b.BarCode,a.MaterialID,c.MaterialCode,c.MaterialShortName,a.SizeID,d.SizeName,Sum(IsNull(a.StorerQty,0)) Qty ");
        // OperType "2" preloads DwUpQty with the full quantity. Other types start it at 0, typed
        // numeric(24,6) so the column has the same type either way.
        if (_OperType == "2")
        {
            sql.Append(" , Sum(IsNull(a.StorerQty,0)) DwUpQty ");
        }
        else
        {
            sql.Append(" , Cast(0 as numeric(24,6)) DwUpQty ");
        }
        sql.Append(" From Wms_Inv_MaterialStorer a ");
        sql.Append(" Left Join SD_Mat_MaterialSize b On a.MaterialID = b.MaterialID and a.SizeID = b.SizeID ");
        sql.Append(" Left Join SD_Mat_Material c On a.MaterialID = c.MaterialID ");
        sql.Append(" Left Join SD_Mat_Size d On a.SizeID = d.SizeID ");
        sql.Append(" Where a.CompanyID = '" + EscapeSql(CompanyID) + "' and a.StorerID = '" + EscapeSql(_StorerID) + "' and a.StockID = '" + EscapeSql(_StockID) + "' and a.StorerQty > 0 ");
        sql.Append(" Group by a.CompanyID,a.StorerID,a.StockID,b.BarCode,a.MaterialID,c.MaterialCode,c.MaterialShortName,a.SizeID,d.SizeName ");

        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        return dt;
    }


    #region 储位数据

    /// <summary>
    /// 检查储位是否存在
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_StockID"></param>
    /// <param name="_StorerLabel">页面显示的储位TAG</param>
    /// <param name="_storerCode"></param>
    /// <param name="_StorerID"></param>
    /// <returns></returns>
    public static bool CheckMaterialStoreCode(string CompanyID, string _StockID, string _StorerLabel, string _storerCode, out string _StorerID, out string _StorerKind)
    {
        // Both outputs start empty and are filled only when the storer is found, allowed and not
        // frozen. Only the empty string is caught before the query.
        _StorerID = string.Empty;
        _StorerKind = string.Empty;
        if (_storerCode == string.Empty)
        {
            Msg = "参数不能为空!";
            return false;
        }
        DataTable dt = GetStoreCodeData(CompanyID, _storerCode, _StockID);

        if (dt.Rows.Count > 0)
        {
            // An empty AllowUsed (a database null) counts as not allowed, as does "False". The
            // "False" and "True" texts are how a bit column's boolean value prints through
            // ToString.
            if (string.IsNullOrEmpty(dt.Rows[0]["AllowUsed"].ToString()))
            {
                ShowAndPlayAsterisk(_StorerLabel + "[" + _storerCode + "]" + BrivoVio.FrmWMS_GetRes.GetInfo("IsNotAllowUsed"));
                return false;
            }
            if (dt.Rows[0]["AllowUsed"].ToString() == "False")
            {
                ShowAndPlayAsterisk(_StorerLabel + "[" + _storerCode + "]" + BrivoVio.FrmWMS_GetRes.GetInfo("IsNotAllowUsed"));
                return false;
            }
            if (dt.Rows[0]["IsFrozen"].ToString() == "True")
            {
                ShowAndPlayAsterisk(_StorerLabel + "[" + _storerCode + "]" + BrivoVio.FrmWMS_GetRes.GetInfo("IsFrozen"));
                return false;
            }
            // StorerKind is passed back so that the caller can test it with CheckIsTaskTypeStorer.
            _StorerID = dt.Rows[0]["StorerID"].ToString();
            _StorerKind = dt.Rows[0]["StorerKind"].ToString();
        }
        else
        {

            ShowAndPlayAsterisk(_StorerLabel + "[" + _storerCode + "]" + BrivoVio.FrmWMS_GetRes.GetInfo("IsNotExists"));
            return false;
        }
        return true;
    }

    public static bool CheckIsTaskTypeStorer(string CompanyID, string _Type, string _StorerKind)
    {
        // For _Type "0", storer kinds "2", "8" and "9" are allowed, plus kind "0" when system
        // parameter H0040 is "1". For _Type "1", only kind "2" is allowed. Any other _Type fails
        // with its own message.
        bool ishave = false;
        if (_Type == "0")
        {
            if (_StorerKind.ToUpper() == "2")
            {
                ishave = true;
            }
            // The H0040 lookup runs on every call with _Type "0", whatever the storer kind is.
            if (GetWmsSysParamValue(CompanyID, "H0040") == "1")
            {
                if (_StorerKind.ToUpper() == "0")
                {
                    ishave = true;
                }
            }
            if (_StorerKind.ToUpper() == "8")
            {
                ishave = true;
            }
            if (_StorerKind.ToUpper() == "9")
            {
                ishave = true;
            }
        }
        else if (_Type == "1")
        {
            if (_StorerKind.ToUpper() == "2")
            {
                ishave = true;
            }
        }
        else
        {
            ShowAndPlayAsterisk("调整类型不存在");
            return false;
        }

        // A kind that matched none of the allowed values fails with a second, separate message.
        if (!ishave)
        {
            ShowAndPlayAsterisk("当前储位不能做储位调整");
            return false;
        }
        return true;
    }
    /// <summary>
    /// 检查储位编码是否存在
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_StorerID"></param>
    /// <param name="_MaterialID"></param>
    /// <param name="_SizeID"></param>
    /// <returns></returns>
    public static bool CheckStorerCodePutSelf(string CompanyID, int type, string _StorerID, string _MaterialID, string _SizeID)
    {
        // Passes when the material exists in SD_Mat_Material. The query filters on MaterialID
        // alone and has no company condition.
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select a.CardID,a.KindID,a.ModelID,a.MaterialCode ");
        sql.Append(" From SD_Mat_Material a ");
        sql.Append(" Where a.MaterialID = '" + EscapeSql(_MaterialID) + "' ");

        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count > 0)
        {
            return true;
        }
        ShowAndPlayAsterisk(BrivoVio.FrmWMS_GetRes.GetInfo("MaterialID") + "[" + _MaterialID + "]不存在");
        return false;
    }
    /// <summary>
    /// 检查储位编码是否属于当前仓位
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_StorerID"></param>
    /// <param name="_MaterialID"></param>
    /// <param name="_SizeID"></param>
    /// <returns></returns>
    public static bool CheckStorerCodePutSelf2(string CompanyID, string _OldStorerID, string _NewStorerID)
    {
        // Looks up _OldStorerID within the company. Left joins keep the storer even when its card,
        // kind or model name is missing.
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();

        sql.Append(" Select a.*,b.CardName,c.KindName,d.ModelName ");
        sql.Append(" From Wms_Bas_Storer a ");
        sql.Append(" Left join SD_Mat_Card b On a.CardID = b.CardID ");
        sql.Append(" Left join SD_Mat_Kind c On a.KindID = c.KindID ");
        sql.Append(" Left join SD_Mat_Model d On a.ModelID = d.ModelID ");
        sql.Append(" Where a.CompanyID = '" + EscapeSql(CompanyID) + "' and a.StorerID = '" + EscapeSql(_OldStorerID) + "' ");

        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count > 0)
        {
            return true;
        }

        ShowAndPlayAsterisk(BrivoVio.FrmWMS_GetRes.GetInfo("PutselfStorerIsnotExists2"));
        return false;
    }

    /// <summary>
    /// 检查储位编码是否属于当前仓位
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_StorerID"></param>
    /// <param name="_MaterialID"></param>
    /// <param name="_SizeID"></param>
    /// <returns></returns>
    public static bool CheckMvCNBoxCodeIsMoreSourceBillNo(string CompanyID, string _BoxCode)
    {
        // True when the box code's detail lines span more than one distinct pair of source bill
        // and type. One pair, or none, gives false.
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Append(" Select Distinct b.SourceBillNo,b.SourceBillTypeID ");
        sql.Append(" From Wms_MaterialBoxMaster a ");
        sql.Append(" Inner Join Wms_MaterialBoxDetail b On a.CompanyID = b.CompanyID and a.BoxID = b.BoxID ");
        sql.Append(" Where a.CompanyID = '" + EscapeSql(CompanyID) + "' and a.BoxCode = '" + EscapeSql(_BoxCode) + "' ");

        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count > 1)
        {
            return true;
        }

        return false;
    }
    #endregion

    #region 库位调整上架 相关数据

    ///<summary>
    ///获取库位调整上架数据
    ///</summary>
    ///<param name=""></param>
    ///<returns></returns>
    public static System.Data.DataTable GetStoreMoveUpData(string CompanyID, string _PersonnelID, string _StockID, string _UserID)
    {
        // Outstanding quantity per material and size is Qty minus PutQty over the operator's
        // MoveType '0' log rows in the stock; moving 10 and putting away 4 leaves 6. The outer
        // query drops groups with nothing left.
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select * from ( ");
        // Rows carry OperType '1', empty StorerID and NewStorerID, and a zero DwUpQty for the
        // put-away screen.
        sql.Append(" Select a.CompanyID,'1' OperType, '' StorerID,'' NewStorerID,a.StockID,'" + EscapeSql(_PersonnelID) + "' PersonnelID,'" + EscapeSql(_UserID) + "' Operator,b.BarCode,a.MaterialID,c.MaterialCode,c.MaterialShortName,a.SizeID,d.SizeName,IsNull(Sum(IsNull(a.Qty,0)) - Sum(IsNull(a.PutQty,0)),0) Qty, Cast(0 as numeric(24,6)) DwUpQty ");
        sql.Append(" From Wms_MaterialStoreMoveLog a ");
        sql.Append(" Left Join SD_Mat_MaterialSize b On a.MaterialID = b.MaterialID and a.SizeID = b.SizeID ");
        sql.Append(" Left Join SD_Mat_Material c On a.MaterialID = c.MaterialID ");
        sql.Append(" Left Join SD_Mat_Size d On a.SizeID = d.SizeID ");
        sql.Append(" Where a.CompanyID = '" + EscapeSql(CompanyID) + "' and a.PersonnelID = '" + EscapeSql(_PersonnelID) + "' and a.StockID = '" + EscapeSql(_StockID) + "' and MoveType = '0' ");
        sql.Append(" Group by a.CompanyID,a.StockID,b.BarCode,a.MaterialID,c.MaterialCode,c.MaterialShortName,a.SizeID,d.SizeName ");
        sql.Append(" ) a Where Qty > 0  ");
        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        return dt;
    }

    ///<summary>
    ///库位调整上架 商品上架数量
    ///</summary>
    ///<param name="CompanyID,MaterialID,SizeID,_StorerID,_PersonnelID,_StockID"></param>
    ///<returns></returns>
    public static decimal GetStoreMoveUpQty(string CompanyID, string _PersonnelID, string _StockID, string _MaterialID, string _SizeID)
    {
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();

        // Same Qty minus PutQty calculation for one material and size. An aggregate always returns
        // one row, and with no log rows the outer IsNull makes it 0.
        sql.Append(" Select IsNull(SUM(IsNull(Qty,0)) - SUM(IsNull(PutQty,0)),0) Qty ");
        sql.Append(" From Wms_MaterialStoreMoveLog ");
        sql.Append(" Where CompanyID = '" + EscapeSql(CompanyID) + "' and PersonnelID = '" + EscapeSql(_PersonnelID) + "' and StockID = '" + EscapeSql(_StockID) + "' and MaterialID = '" + EscapeSql(_MaterialID) + "' and SizeID = '" + EscapeSql(_SizeID) + "' and MoveType = '0' ");//商品没有储位 都为0
        DataTable dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count > 0)
        {
            // The first row always exists for an aggregate without GROUP BY, so the fallback
            // return below is reached only if the query returns no table rows.
            return BrivoVio.Util.ToDecimal(dt.Rows[0][0]);
        }
        return 0;
    }

    #endregion



    #region 商品数据
    ///<summary>
    ///通过商品条码获取商品数量
    ///</summary>
    ///<param name=""></param>
    ///<returns></returns>
    public static System.Data.DataTable GetMatSizeByBarcode(string CompanyID, string _ProBillNo, string _BarCode)
    {
        // First tries the standard barcode table for materials with AllowUsed = 1 for the company.
        // Only when that finds nothing and a wave number is given does it fall back to NewBarCode
        // entries of that wave.
        DataTable dt = new DataTable();
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select a.MaterialID,a.MaterialCode,a.MaterialShortName,a.CardID,d.CardName,b.SizeID,c.SizeName,b.BarCode");
        sql.Append(" From SD_Mat_Material a ");
        sql.Append(" Inner Join SD_Mat_MaterialParam pa ON a.MaterialID = pa.MaterialID ");
        sql.Append(" Inner Join SD_Mat_MaterialSize b ON a.MaterialID = b.MaterialID ");
        sql.Append(" Inner Join SD_Mat_Size c ON b.SizeID = c.SizeID ");
        sql.Append(" Left Join SD_Mat_Card d ON a.CardID = d.CardID ");
        sql.Append(" Where pa.CompanyID = '" + EscapeSql(CompanyID) + "' and b.BarCode = '" + EscapeSql(_BarCode) + "' and pa.AllowUsed=1");
        dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count == 0 && !string.IsNullOrEmpty(_ProBillNo))
        {
            sql.Clear();
            // The fallback renames NewBarCode to BarCode, so callers read both results through the
            // same column name.
            sql.Append(" Select a.MaterialID,a.MaterialCode,a.MaterialShortName,a.CardID,d.CardName,b.SizeID,c.SizeName,b.NewBarCode BarCode ");
            sql.Append(" From SD_Mat_Material a ");
            sql.Append(" Inner Join Wms_MaterialSizeBarDetail b ON a.MaterialID = b.MaterialID ");
            sql.Append(" Inner Join SD_Mat_Size c ON b.SizeID = c.SizeID ");
            sql.Append(" Left Join SD_Mat_Card d ON a.CardID = d.CardID ");
            sql.Append(" Where b.NewBarCode = '" + EscapeSql(_BarCode) + "' ");
            sql.Append(" and b.CompanyID = '" + EscapeSql(CompanyID) + "' and b.WaveBillNo = '" + EscapeSql(_ProBillNo) + "' ");
            dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        }
        return dt;
    }

    /// <summary>
    /// 获取商品明细，type为1是src
    /// </summary>
    public static System.Data.DataTable GetMaterialData(string CompanyID, string _ProBillNo, int type, string _BarCode)
    {
        // Same two-step barcode lookup as GetMatSizeByBarcode but without the AllowUsed filter.
        // The wave fallback runs only for type 1, and Qty and PageQty are zero numeric columns for
        // the caller to fill.
        DataTable dt = new DataTable();
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select a.CardID,a.KindID,a.SeriesID,a.ItemID,a.ModelID,a.SeasonID,d.CardName,a.MaterialID,a.MaterialCode,a.MaterialShortName,b.SizeID,b.BarCode,c.SizeName,a.UnitID, Cast(0 as numeric(24,6)) Qty, Cast(0 as numeric(24,6)) PageQty ");
        sql.Append(" From SD_Mat_Material a ");
        sql.Append(" Inner Join SD_Mat_MaterialParam pa ON a.MaterialID = pa.MaterialID ");
        sql.Append(" Inner Join SD_Mat_MaterialSize b ON a.MaterialID = b.MaterialID ");
        sql.Append(" Inner Join SD_Mat_Size c ON b.SizeID = c.SizeID ");
        sql.Append(" Left Join SD_Mat_Card d ON a.CardID = d.CardID ");
        sql.Append(" Where pa.CompanyID = '" + EscapeSql(CompanyID) + "' and b.BarCode = '" + EscapeSql(_BarCode) + "' ");
        dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count == 0 && !string.IsNullOrEmpty(_ProBillNo) && type == 1)
        {

            sql.Clear();
            sql.Append(" Select a.CardID,a.KindID,a.SeriesID,a.ItemID,a.ModelID,a.SeasonID,d.CardName,a.MaterialID,a.MaterialCode,a.MaterialShortName,b.SizeID,b.NewBarCode BarCode,c.SizeName,a.UnitID, Cast(0 as numeric(24,6)) Qty, Cast(0 as numeric(24,6)) PageQty ");
            sql.Append(" From SD_Mat_Material a ");
            sql.Append(" Inner Join Wms_MaterialSizeBarDetail b ON a.MaterialID = b.MaterialID ");
            sql.Append(" Inner Join SD_Mat_Size c ON b.SizeID = c.SizeID ");
            sql.Append(" Left Join SD_Mat_Card d ON a.CardID = d.CardID ");
            sql.Append(" Where b.NewBarCode = '" + EscapeSql(_BarCode) + "' ");
            sql.Append(" and b.CompanyID = '" + EscapeSql(CompanyID) + "' and b.WaveBillNo = '" + EscapeSql(_ProBillNo) + "' ");
            dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        }
        return dt;
    }


    /// <summary>
    /// 获取商品明细
    /// </summary>
    public static System.Data.DataTable GetMaterialData(string _MaterialID, string _SizeID)
    {
        // Looks up one material and size through the standard barcode table without a company
        // filter. The column layout matches the other GetMaterialData overload.
        DataTable dt = new DataTable();
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select a.CardID,a.KindID,a.SeriesID,a.ItemID,a.ModelID,a.SeasonID,d.CardName,a.MaterialID,a.MaterialCode,a.MaterialShortName,b.SizeID,b.BarCode,c.SizeName,a.UnitID, Cast(0 as numeric(24,6)) Qty, Cast(0 as numeric(24,6)) PageQty ");
        sql.Append(" From SD_Mat_Material a ");
        sql.Append(" Inner Join SD_Mat_MaterialSize b ON a.MaterialID = b.MaterialID ");
        sql.Append(" Inner Join SD_Mat_Size c ON b.SizeID = c.SizeID ");
        sql.Append(" Left Join SD_Mat_Card d ON a.CardID = d.CardID ");
        sql.Append(" Where a.MaterialID = '" + EscapeSql(_MaterialID) + "' and b.SizeID= '" + EscapeSql(_SizeID) + "' ");
        dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        return dt;
    }
    /// <summary>
    /// 获取专门判断参数设置里面商品状态
    /// </summary>
    /// <param name="_MaterialID"></param>
    /// <param name="_SizeID"></param>
    /// <returns></returns>
    public static System.Data.DataTable GetMaterialData_Pro(string CompanyID, string _ProBillNo, string _MaterialID, string _SizeID)
    {
        // The priority is the reverse of GetMaterialData: when a wave is given, its NewBarCode
        // entry for the material and size is preferred. The standard barcode row is used only when
        // that returns nothing, or when no wave is given.
        DataTable dt = new DataTable();
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        if (!string.IsNullOrEmpty(_ProBillNo))
        {
            sql.Clear();
            sql.Append(" Select a.CardID,a.KindID,a.SeriesID,a.ItemID,a.ModelID,a.SeasonID,d.CardName,a.MaterialID,a.MaterialCode,a.MaterialShortName,b.SizeID,b.NewBarCode BarCode,c.SizeName,a.UnitID, Cast(0 as numeric(24,6)) Qty, Cast(0 as numeric(24,6)) PageQty ");
            sql.Append(" From SD_Mat_Material a ");
            sql.Append(" Inner Join Wms_MaterialSizeBarDetail b ON a.MaterialID = b.MaterialID ");
            sql.Append(" Inner Join SD_Mat_Size c ON b.SizeID = c.SizeID ");
            sql.Append(" Left Join SD_Mat_Card d ON a.CardID = d.CardID ");
            sql.Append(" Where a.MaterialID = '" + EscapeSql(_MaterialID) + "' and b.SizeID= '" + EscapeSql(_SizeID) + "' ");
            sql.Append(" and b.CompanyID = '" + EscapeSql(CompanyID) + "' and b.WaveBillNo = '" + EscapeSql(_ProBillNo) + "' ");
            dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
            if (dt.Rows.Count > 0)
            {
                return dt;
            }

        }

        sql.Clear();
        sql.Append(" Select a.CardID,a.KindID,a.SeriesID,a.ItemID,a.ModelID,a.SeasonID,d.CardName,a.MaterialID,a.MaterialCode,a.MaterialShortName,b.SizeID,b.BarCode,c.SizeName,a.UnitID, Cast(0 as numeric(24,6)) Qty, Cast(0 as numeric(24,6)) PageQty ");
        sql.Append(" From SD_Mat_Material a ");
        sql.Append(" Inner Join SD_Mat_MaterialSize b ON a.MaterialID = b.MaterialID ");
        sql.Append(" Inner Join SD_Mat_Size c ON b.SizeID = c.SizeID ");
        sql.Append(" Left Join SD_Mat_Card d ON a.CardID = d.CardID ");
        sql.Append(" Where a.MaterialID = '" + EscapeSql(_MaterialID) + "' and b.SizeID= '" + EscapeSql(_SizeID) + "' ");
        dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        return dt;
    }

    /// <summary>
    /// 获取商品尺码数据，供条码解析
    /// </summary>
    public static System.Data.DataTable GetMaterialSizeData(string _MaterialID)
    {
        // Returns every size of the material with its barcode and names, without a company filter.
        DataTable dt = new DataTable();
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select a.CardID,a.KindID,a.SeriesID,a.ItemID,a.ModelID,a.SeasonID,d.CardName,a.MaterialID,a.MaterialCode,a.MaterialShortName,b.SizeID,b.BarCode,c.SizeName,a.UnitID ");
        sql.Append(" From SD_Mat_Material a ");
        sql.Append(" Inner Join SD_Mat_MaterialSize b ON a.MaterialID = b.MaterialID ");
        sql.Append(" Inner Join SD_Mat_Size c ON b.SizeID = c.SizeID ");
        sql.Append(" Left Join SD_Mat_Card d ON a.CardID = d.CardID ");
        sql.Append(" Where a.MaterialID = '" + EscapeSql(_MaterialID) + "' ");
        dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        return dt;
    }


    /// <summary>
    /// 获取储位数据
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <returns></returns>
    public static System.Data.DataTable GetStoreData(string CompanyID, string whereList)
    {
        // whereList is appended verbatim after the company filter, so it must begin with a
        // connector such as " and ". Only the empty string is skipped.
        DataTable dt = new DataTable();
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select * ");
        sql.Append(" From Wms_Bas_Storer  ");
        sql.Append(" Where CompanyID = '" + EscapeSql(CompanyID) + "' ");
        if (whereList != string.Empty)
        {
            sql.Append(whereList);
        }
        dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        return dt;
    }
    /// <summary>
    /// 获取储位编码
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_StoreID"></param>
    /// <returns></returns>
    public static System.Data.DataTable GetStoreCodeData(string CompanyID, string _StoreCode, string _StockID)
    {
        // Returns every column of the matching storers. CheckMaterialStoreCode reads AllowUsed,
        // IsFrozen, StorerID and StorerKind from the first row, and GetStorerID reads StorerID.
        DataTable dt = new DataTable();
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select * ");
        sql.Append(" From Wms_Bas_Storer  ");
        sql.Append(" Where CompanyID = '" + EscapeSql(CompanyID) + "' and StockID = '" + EscapeSql(_StockID) + "' and StorerCode = " + BrivoVio.LgcBase.SPF(_StoreCode));
        dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        return dt;
    }
    /// <summary>
    /// 获取储位ID
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_StoreID"></param>
    /// <returns></returns>
    public static System.Data.DataTable GetStoreIDData(string CompanyID, string _StorerID)
    {
        // Looks up a storer by ID within the company rather than by code and stock.
        DataTable dt = new DataTable();
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select * ");
        sql.Append(" From Wms_Bas_Storer  ");
        sql.Append(" Where CompanyID = '" + EscapeSql(CompanyID) + "' and StorerID = '" + EscapeSql(_StorerID) + "' ");
        dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        return dt;
    }

    /// <summary>
    /// 获取储位数据
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <returns></returns>
    public static string GetStorerID(string CompanyID, string _StoreCode, string _StockID)
    {
        // Empty when no storer in the stock has the code; otherwise the first row's StorerID.
        string StorerID = string.Empty;
        DataTable dt = GetStoreCodeData(CompanyID, _StoreCode, _StockID);

        if (dt.Rows.Count > 0)
        {
            StorerID = dt.Rows[0]["StorerID"].ToString();
        }
        return StorerID;
    }


    public static string GetStorerCode(string CompanyID, string _StoreID)
    {
        // Empty when the ID is unknown; otherwise the first row's StorerCode.
        string storerCode = string.Empty;
        DataTable dt = GetStoreIDData(CompanyID, _StoreID);

        if (dt.Rows.Count > 0)
        {
            storerCode = dt.Rows[0]["StorerCode"].ToString();
        }
        return storerCode;
    }

    /// <summary>
    ///储位商品储位库存数量
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_StoreID"></param>
    ///<param name="_StoreID"></param>
    ///<param name="_MaterialID"></param>
    ///<param name="_SizeID"></param>
    /// <returns></returns>
    public static decimal GetStorerQty(string CompanyID, string _StoreID, string _StockID, string _MaterialID, string _SizeID)
    {
        // with(nolock) makes SQL Server read without taking shared locks. A blank or missing
        // result gives 0 instead of a conversion.
        string sql = "Select StorerQty From Wms_Inv_MaterialStorer with(nolock) Where CompanyID='{0}' And StockID='{1}' And StorerID='{2}' And MaterialID='{3}' And SizeID='{4}' ";
        string result = BrivoVio.LgcBase.ExecuteQueryString(string.Format(sql, EscapeSql(CompanyID), EscapeSql(_StockID), EscapeSql(_StoreID), EscapeSql(_MaterialID), EscapeSql(_SizeID)));
        if (isNull(result))
        {
            return 0;
        }
        return ToDecimal(result);
    }

    /// <summary>
    ///获取储位库存数据
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_StoreID"></param>
    /// <param name="_StoreID"></param>
    /// <returns></returns>
    public static System.Data.DataTable GetStorerQtyData(string CompanyID, string _StorerID, string _StockID)
    {
        DataTable dt = new DataTable();
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        // Sums StorerQty per material and size for one storer of the stock, nulls counted as 0.
        sql.Append(" Select MaterialID,SizeID,sum(IsNull(StorerQty,0)) StorerQty ");
        sql.Append(" From Wms_Inv_MaterialStorer  ");
        sql.Append(" Where CompanyID = '" + EscapeSql(CompanyID) + "' and StockID='" + EscapeSql(_StockID) + "' and StorerID = '" + EscapeSql(_StorerID) + "'  ");
        sql.Append(" Group by MaterialID,SizeID ");
        dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        return dt;
    }



    /// <summary>
    /// 获取仓位合格区ID
    /// </summary>
    /// <param name="CompanyID"></param>
    /// <param name="_StockID"></param>
    /// <returns></returns>
    public static string GetCNStorerID(string CompanyID, string _StockID)
    {
        // Returns the StorerID of a StorerKind '4' storer in the stock, or an empty string. With
        // several such storers, the query sets no order for which one comes first.
        System.Data.DataTable dt = new System.Data.DataTable();
        System.Text.StringBuilder sql = new System.Text.StringBuilder();


        sql.Clear();
        sql.Append(" Select StorerID ");
        sql.Append(" From Wms_Bas_Storer  ");
        sql.Append(" Where CompanyID = '" + EscapeSql(CompanyID) + "' ");
        sql.Append(" and StorerKind = '4' and StockID = '" + EscapeSql(_StockID) + "' ");
        dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt.Rows.Count > 0)
        {
            return dt.Rows[0]["StorerID"].ToString();
        }
        else
        {
            return string.Empty;
        }

    }


    public static System.Data.DataTable GetStoreMaterialData(string CompanyID, string _StoreCodeID, string _StockID)
    {
        // Inner joins drop stock rows whose material, size or storer is missing from the master
        // tables.
        DataTable dt = new DataTable();
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        sql.Clear();
        sql.Append(" Select a.CompanyID,a.StockID,a.StorerID,e.StorerCode,a.MaterialID,c.MaterialCode, b.BarCode, c.MaterialName, c.MaterialShortName, b.SizeID,d.SizeName,a.StorerQty,c.UnitID ");
        sql.Append(" From Wms_Inv_MaterialStorer a ");
        sql.Append(" Inner join SD_Mat_MaterialSize b On a.MaterialID = b.MaterialID and a.SizeID = b.SizeID ");
        sql.Append(" Inner Join SD_Mat_Material c On b.MaterialID = c.MaterialID ");
        sql.Append(" Inner join SD_Mat_Size d On b.SizeID = d.SizeID ");
        sql.Append(" Inner join Wms_Bas_Storer e On a.CompanyID = e.CompanyID and a.StorerID = e.StorerID ");
        sql.Append(" Where a.CompanyID = '" + EscapeSql(CompanyID) + "' and a.StorerID = '" + EscapeSql(_StoreCodeID) + "' and a.StockID = '" + EscapeSql(_StockID) + "' ");
        dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        return dt;
    }

    #endregion

    #endregion
    #region 库存盘点扫描--查找储位相关数据
    /// <summary>
    /// 获取盘点参数
    /// </summary>
    public static System.Data.DataRow GetCheckBoundAndCondition(string CompanyID, string sourceBillNo)
    {
        // Reads CheckBound and CheckMaterialPropertyEN from the check project behind a check bill.
        // An empty result makes Rows[0] throw, so the bill must exist with a linked project.
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        System.Data.DataTable checkTable = null;
        sql.Append("Select b.CheckBound,b.CheckMaterialPropertyEN From SD_Inv_CheckMaster a ");
        sql.Append("Inner Join SD_Inv_CheckProjectMaster b ");
        sql.Append("On a.CompanyID=b.CompanyID And a.SourceBillNo=b.BillNo ");
        sql.Append("Where a.CompanyID='" + EscapeSql(CompanyID) + "' And a.BillNo='" + EscapeSql(sourceBillNo) + "'");
        checkTable = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        return checkTable.Rows[0];
    }
    /// <summary>
    /// 获取大盘点参数
    /// </summary>
    public static System.Data.DataRow GetCheckBoundAndConditionByBig(string CompanyID, string sourceBillNo)
    {
        // Same two values, reached through Wms_PickTaskStockCheckSourceBillNo. When several link
        // rows match, only the first row is returned.
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        System.Data.DataTable checkTable = null;
        sql.Append("Select g.CheckBound,g.CheckMaterialPropertyEN From SD_Inv_CheckMaster a ");
        sql.Append("Inner Join Wms_PickTaskStockCheckSourceBillNo b ");
        sql.Append("On a.CompanyID=b.CompanyID And b.SourceBillNo=a.BillNo ");
        sql.Append("INNER JOIN SD_Inv_CheckProjectMaster g ON g.CompanyID = a.CompanyID AND g.BillNo = a.SourceBillNo ");
        sql.Append("Where a.CompanyID='" + EscapeSql(CompanyID) + "' And a.BillNo='" + EscapeSql(sourceBillNo) + "'");
        checkTable = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        return checkTable.Rows[0];
    }
    /// <summary>
    /// 匹配储位编码,相关单据参数校验
    /// </summary>
    public static System.Data.DataTable GetProjectCheckStorer(string CompanyID, string billno, string checkType, string checkBound, string personnelID, string sourceBillNo)
    {
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        System.Data.DataTable dt = null;
        // With CheckBound "0", every storer assigned on the check detail is listed. Flag is 1 when
        // the operator has already logged it and 0 otherwise, with the parent storer's code
        // alongside. Rows are ordered by the parent code, or by the storer's own code when it has
        // no parent, which keeps children next to their parent.
        if (checkBound == "0")
        {
            // The script drops #StorerList first when it already exists in the session, so the
            // SELECT INTO does not fail on a leftover table. The caller receives the final
            // SELECT's result.
            sql.Append(@"
--临时表
IF OBJECT_ID('tempdb..#StorerList') IS NOT NULL
  DROP TABLE #StorerList

SELECT   a.StorerID,
         a.StorerCode,
         CASE Isnull(b.StorerCode, '') WHEN '' THEN 0 ELSE 1 END AS Flag,
         CASE WHEN isnull(d.StorerCode, '') = '' THEN '' ELSE d.StorerCode END AS ParentStorerCode,
         CASE WHEN isnull(d.StorerCode, '') = '' THEN a.StorerCode ELSE d.StorerCode END AS OrderCode
INTO     #StorerList
FROM     Wms_PickTaskCheckDetail a
         LEFT JOIN (SELECT   StorerID, StorerCode
                    FROM     Wms_MaterialCheckLog
                    WHERE    CompanyID = '{0}'
                    AND      WaveBillNo = '{1}'
                    AND      SourceBillNo = '{2}'
                    AND      PersonnelID = '{3}'
                    GROUP BY StorerID, StorerCode) b
           ON a.StorerID = b.StorerID
         LEFT JOIN WMS_Bas_Storer c
           ON a.CompanyID = c.CompanyID
           AND a.StorerID = c.StorerID
         LEFT JOIN WMS_Bas_Storer d
           ON a.CompanyID = d.CompanyID
           AND c.ParentStorerID = d.StorerID
WHERE    a.CompanyID = '{4}'
AND      a.BillNo = '{5}'
AND      a.SourceBillNo = '{6}'
AND      a.PersonnelID = '{7}'
ORDER BY OrderCode

--角色输出的字段,达到减少输出的数据量的目的
SELECT StorerID, StorerCode, Flag, ParentStorerCode FROM #StorerList
");
            // Company, wave, source bill and operator appear twice in the arguments. The script
            // uses them as {0}-{3} in the log subquery and as {4}-{7} in the outer filter.
            dt = BrivoVio.LgcBase.ExecutQuery(string.Format(sql.ToString(), EscapeSql(CompanyID), EscapeSql(billno), EscapeSql(sourceBillNo), EscapeSql(personnelID), EscapeSql(CompanyID), EscapeSql(billno), EscapeSql(sourceBillNo), EscapeSql(personnelID)));
        }
        else
        {
            // Any other bound lists only the storers already logged by the operator, all with Flag
            // 1, ordered by code.
            sql.Append("Select StorerID,StorerCode,1 As Flag From Wms_MaterialCheckLog Where CompanyID='{0}' And WaveBillNo='{1}' And SourceBillNo='{2}' And PersonnelID='{3}' Group By StorerID,StorerCode Order by StorerCode");
            dt = BrivoVio.LgcBase.ExecutQuery(string.Format(sql.ToString(), EscapeSql(CompanyID), EscapeSql(billno), EscapeSql(sourceBillNo), EscapeSql(personnelID)));

        }
        return dt;
    }
    /// <summary>
    /// 匹配储位编码,相关单据参数校验
    /// </summary>
    public static System.Data.DataTable GetProjectCheckStorerByBig(string CompanyID, string billno, string checkType, string checkBound, string personnelID, string sourceBillNo)
    {
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        System.Data.DataTable dt = null;
        // Same listing built on the large stock count tables. With CheckBound "0", it also returns
        // the logged Qty per storer (0 when none) and orders the output by that Qty, so storers
        // not yet counted come first.
        if (checkBound == "0")
        {
            sql.Append(@"
--临时表
IF OBJECT_ID('tempdb..#StorerList') IS NOT NULL
  DROP TABLE #StorerList

SELECT   a.StorerID,
         a.StorerCode,
         CASE Isnull(b.StorerCode, '') WHEN '' THEN 0 ELSE 1 END AS Flag,
         CASE Isnull(b.Qty, '') WHEN '' THEN 0 ELSE b.Qty END AS Qty,
         CASE WHEN isnull(d.StorerCode, '') = '' THEN '' ELSE d.StorerCode END AS ParentStorerCode,
         CASE WHEN isnull(d.StorerCode, '') = '' THEN a.StorerCode ELSE d.StorerCode END AS OrderCode
INTO     #StorerList
FROM     wms_picktaskstockcheckperson a
         INNER JOIN Wms_PickTaskStockCheckSourceBillNo x on a.CompanyID = x.CompanyID and a.BillNo = x.BillNo
         LEFT JOIN (SELECT   a.StorerID, a.StorerCode, IsNull(Sum(a.Qty),0) as Qty
                    FROM     Wms_PickTaskStockCheckLog a
                    INNER JOIN Wms_PickTaskStockCheckSourceBillNo b 
                    on a.CompanyID = b.CompanyID and a.WaveBillNo = b.BillNo
                    INNER JOIN wms_picktaskstockcheckperson c 
                    on a.CompanyID = b.CompanyID and a.WaveBillNo = c.BillNo and a.StorerID = c.StorerID
                    WHERE    a.CompanyID = '{0}'
                    AND      a.WaveBillNo = '{1}'
                    AND      b.SourceBillNo = '{2}'
                    AND      c.PersonnelID = '{3}'
                    GROUP BY a.StorerID, a.StorerCode) b
           ON a.StorerID = b.StorerID
         LEFT JOIN WMS_Bas_Storer c
           ON a.CompanyID = c.CompanyID
           AND a.StorerID = c.StorerID
         LEFT JOIN WMS_Bas_Storer d
           ON a.CompanyID = d.CompanyID
           AND c.ParentStorerID = d.StorerID
WHERE    a.CompanyID = '{4}'
AND      a.BillNo = '{5}'
AND      x.SourceBillNo = '{6}'
AND      a.PersonnelID = '{7}'
ORDER BY OrderCode

--角色输出的字段,达到减少输出的数据量的目的
SELECT StorerID, StorerCode, Flag, ParentStorerCode, Qty FROM #StorerList Order By Qty
");
            // As in GetProjectCheckStorer, the four values are passed twice to fill {0}-{7}.
            dt = BrivoVio.LgcBase.ExecutQuery(string.Format(sql.ToString(), EscapeSql(CompanyID), EscapeSql(billno), EscapeSql(sourceBillNo), EscapeSql(personnelID), EscapeSql(CompanyID), EscapeSql(billno), EscapeSql(sourceBillNo), EscapeSql(personnelID)));
        }
        else
        {
            sql.Append("Select a.StorerID,a.StorerCode,1 As Flag From Wms_PickTaskStockCheckLog a\r\n" +
"INNER JOIN Wms_PickTaskStockCheckSourceBillNo b on a.CompanyID = b.CompanyID and a.WaveBillNo = b.BillNo\r\n" +
"INNER JOIN wms_picktaskstockcheckperson c on a.CompanyID = b.CompanyID and a.WaveBillNo = c.BillNo and a.StorerID = c.StorerID\r\n" +
"Where a.CompanyID='{0}' And a.WaveBillNo='{1}' And b.SourceBillNo='{2}' And c.PersonnelID='{3}' \r\n" +
"Group By a.StorerID,a.StorerCode Order by a.StorerCode");
            dt = BrivoVio.LgcBase.ExecutQuery(string.Format(sql.ToString(), EscapeSql(CompanyID), EscapeSql(billno), EscapeSql(sourceBillNo), EscapeSql(personnelID)));

        }
        return dt;
    }
    /// <summary>
    /// 检查商品条件
    /// </summary>
    public static bool CheckCheckMaterialCondition(string CompanyID, string materialID, string materialCondition)
    {
        // materialCondition is appended verbatim after the MaterialID filter, so it must be empty
        // or begin with a connector such as " And ". The result is true when vwSD_MaterialView
        // returns a row.
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        System.Data.DataTable dt = null;
        sql.Append("Select Top 1 1 From vwSD_MaterialView ");
        sql.Append("Where CompanyID='" + EscapeSql(CompanyID) + "' And MaterialID='" + EscapeSql(materialID) + "' " + materialCondition);
        dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        if (dt != null && dt.Rows.Count > 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 获取储位对应的商品记录
    /// </summary>
    public static System.Data.DataTable GetStorerCheckDetail(string CompanyID, string PersonnelID, string waveBillNo, string sourceBillNo, string storerCode)
    {
        // Sums the logged Qty per storer, material and size for one operator's counts on the wave
        // and source bill. An empty storerCode returns every storer, and left joins keep log rows
        // whose barcode or size record is missing.
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        System.Data.DataTable dt = null;
        sql.Append("Select a.StorerCode,a.MaterialID,a.MaterialCode,a.MaterialShortName,b.BarCode,a.SizeID,c.SizeName,Sum(a.Qty) As Qty ");
        sql.Append("From Wms_MaterialCheckLog a ");
        sql.Append("Left Join SD_Mat_MaterialSize b On a.MaterialID=b.MaterialID And a.SizeID=b.SizeID ");
        sql.Append("Left Join SD_Mat_Size c On b.SizeID=c.SizeID ");
        sql.Append("Where a.CompanyID='" + EscapeSql(CompanyID) + "' And a.WaveBillNo='" + EscapeSql(waveBillNo) + "' ");
        sql.Append("And a.SourceBillNo='" + EscapeSql(sourceBillNo) + "' And a.PersonnelID='" + EscapeSql(PersonnelID) + "' ");
        if (storerCode != string.Empty)
        {
            sql.Append("And a.StorerCode='" + EscapeSql(storerCode) + "' ");
        }
        sql.Append("Group By a.StorerCode,a.MaterialID,a.MaterialCode,a.MaterialShortName,b.BarCode,a.SizeID,c.SizeName ");
        sql.Append("Order by a.StorerCode,a.MaterialID,a.MaterialCode,a.MaterialShortName,b.BarCode,a.SizeID,c.SizeName ");
        dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        return dt;
    }
    /// <summary>
    /// 获取储位对应的商品记录
    /// </summary>
    public static System.Data.DataTable GetStorerCheckDetailByBig(string CompanyID, string PersonnelID, string waveBillNo, string sourceBillNo, string storerCode)
    {
        // Same summary built from Wms_PickTaskStockCheckLog, filtered by company, wave, operator
        // and optional storer code. Material names come from a left join to SD_Mat_Material.
        System.Text.StringBuilder sql = new System.Text.StringBuilder();
        System.Data.DataTable dt = null;
        sql.Append("Select a.StorerCode,a.MaterialID,d.MaterialCode,d.MaterialShortName,b.BarCode,a.SizeID,c.SizeName,Sum(a.Qty) As Qty ");
        sql.Append("From Wms_PickTaskStockCheckLog a ");
        sql.Append("Left Join SD_Mat_MaterialSize b On a.MaterialID=b.MaterialID And a.SizeID=b.SizeID ");
        sql.Append("Left Join SD_Mat_Size c On b.SizeID=c.SizeID ");
        sql.Append("Left Join SD_Mat_Material d On a.MaterialID=d.MaterialID ");
        sql.Append("Where a.CompanyID='" + EscapeSql(CompanyID) + "' And a.WaveBillNo='" + EscapeSql(waveBillNo) + "' ");
        sql.Append(" And a.PersonnelID='" + EscapeSql(PersonnelID) + "' ");
        if (storerCode != string.Empty)
        {
            sql.Append("And a.StorerCode='" + EscapeSql(storerCode) + "' ");
        }
        sql.Append("Group By a.StorerCode,a.MaterialID,d.MaterialCode,d.MaterialShortName,b.BarCode,a.SizeID,c.SizeName ");
        sql.Append("Order by a.StorerCode,a.MaterialID,d.MaterialCode,d.MaterialShortName,b.BarCode,a.SizeID,c.SizeName ");
        dt = BrivoVio.LgcBase.ExecutQuery(sql.ToString());
        return dt;
    }
    #endregion

    #region 运输配送单接口使用的SP的调用
    //插入订单配送要求
    public static BrivoVio.Model.BaseModel InsertOrderDeliveryRequirement(string OutBillID,
                                                                        string ScheduleType,
                                                                        string ScheduleDay,
                                                                        string ScheduleStartTime,
                                                                        string ScheduleEndTime,
                                                                        string DeliveryType)
    {
        BrivoVio.Model.BaseModel baseModel = new BrivoVio.Model.BaseModel();
        // The insert names no columns, so the six values must follow the table's own column order.
        string sql = "INSERT INTO EWS_Out_OrderDeliveryRequirement values('{0}','{1}','{2}','{3}','{4}','{5}' )";
        int i = DataAccess.ExecuteNonQuery(BrivoVio.LgcBase.ConnString, string.Format(sql.ToString(),
                                                                                                    EscapeSql(OutBillID),
                                                                                                    EscapeSql(ScheduleType),
                                                                                                    EscapeSql(ScheduleDay),
                                                                                                    EscapeSql(ScheduleStartTime),
                                                                                                    EscapeSql(ScheduleEndTime),
                                                                                                    EscapeSql(DeliveryType)
                                                                                                    ));
        // IsOK is set once ExecuteNonQuery returns, whatever row count it reports. An exception
        // from the insert propagates to the caller instead.
        baseModel.IsOK = true;
        return baseModel;
    }

    //插入明细
    public static BrivoVio.Model.BaseModel InsertOrderLine(string OutBillNo,
                                                                    string OrderLineNo,
                                                                    string SourceOrderCode,
                                                                    string SubSourceOrderCode,
                                                                    string PayNo,
                                                                    string OwnerCode,
                                                                    string ItemCode,
                                                                    string ItemId,
                                                                    string InventoryType,
                                                                    string ItemName,
                                                                    string ExtCode,
                                                                    string PlayQty,
                                                                    string RetailPrice,
                                                                    string ActualPrice,
                                                                    string DiscountAmount,
                                                                    string BatchCode,
                                                                    string ProduceCode,
                                                                    string ProductDate,
                                                                    string ExpireDate)
    {
        BrivoVio.Model.BaseModel baseModel = new BrivoVio.Model.BaseModel();
        // Positional insert of nineteen quoted values. Quantities, prices and dates reach SQL as
        // string literals that the server converts to the column types.
        string sql = @"INSERT INTO EWS_Out_OrderLine values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}',
'{10}','{11}','{12}','{13}','{14}','{15}','{16}','{17}','{18}')";
        int i = DataAccess.ExecuteNonQuery(BrivoVio.LgcBase.ConnString, string.Format(sql.ToString(),
                                                                                                        EscapeSql(OutBillNo),
                                                                                                        EscapeSql(OrderLineNo),
                                                                                                        EscapeSql(SourceOrderCode),
                                                                                                        EscapeSql(SubSourceOrderCode),
                                                                                                        EscapeSql(PayNo),
                                                                                                        EscapeSql(OwnerCode),
                                                                                                        EscapeSql(ItemCode),
                                                                                                        EscapeSql(ItemId),
                                                                                                        EscapeSql(InventoryType),
                                                                                                        EscapeSql(ItemName),
                                                                                                        EscapeSql(ExtCode),
                                                                                                        EscapeSql(PlayQty),
                                                                                                        EscapeSql(RetailPrice),
                                                                                                        EscapeSql(ActualPrice),
                                                                                                        EscapeSql(DiscountAmount),
                                                                                                        EscapeSql(BatchCode),
                                                                                                        EscapeSql(ProduceCode),
                                                                                                        EscapeSql(ProductDate),
                                                                                                        EscapeSql(ExpireDate)
                                                                                                      ));
        return baseModel;
    }


    //插入明细
    public static BrivoVio.Model.BaseModel InsertOrderLines(System.Data.DataTable dt)
    {
        BrivoVio.Model.BaseModel baseModel = new BrivoVio.Model.BaseModel();

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            string OutBillNo = dt.Rows[i]["OutBillNo"].ToString();
            string OrderLineNo = dt.Rows[i]["OrderLineNo"].ToString();
            string SourceOrderCode = dt.Rows[i]["SourceOrderCode"].ToString();
            string SubSourceOrderCode = dt.Rows[i]["SubSourceOrderCode"].ToString();
            string PayNo = dt.Rows[i]["PayNo"].ToString();
            string OwnerCode = dt.Rows[i]["OwnerCode"].ToString();
            string ItemCode = dt.Rows[i]["ItemCode"].ToString();
            string ItemId = dt.Rows[i]["ItemId"].ToString();
            string InventoryType = dt.Rows[i]["InventoryType"].ToString();
            string ItemName = dt.Rows[i]["ItemName"].ToString();
            string ExtCode = dt.Rows[i]["ExtCode"].ToString();
            string PlayQty = dt.Rows[i]["PlayQty"].ToString();
            string RetailPrice = dt.Rows[i]["RetailPrice"].ToString();
            string ActualPrice = dt.Rows[i]["ActualPrice"].ToString();
            string DiscountAmount = dt.Rows[i]["DiscountAmount"].ToString();
            string BatchCode = dt.Rows[i]["BatchCode"].ToString();
            string ProduceCode = dt.Rows[i]["ProduceCode"].ToString();
            string ProductDate = dt.Rows[i]["ProductDate"].ToString();
            string ExpireDate = dt.Rows[i]["ExpireDate"].ToString();
        }
        return baseModel;
    }








    #endregion


}
}
