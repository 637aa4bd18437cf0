/*
 * Reads and writes weighing records for outbound boxes, grouped by wave and consignee.
 * GetWaveBillNo4Weight and GetConsignee list waves and consignees from box data, and
 * GetWaveBillNo4Weight_OLD lists waves from pick-task state instead. GetWeightList, GetWeightInfo
 * and GetCartList read back weighings and carts. PostWeight keeps one Wms_MaterialWeightMaster
 * bill per company, wave and consignee: it creates the bill on the first call, reuses it
 * afterwards, and appends a numbered detail line each time. DeleteWeightDetail removes single
 * detail lines, and the write methods report failure as IsOK false with a message.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBACCESS;
using LanguageResource;
using LgcWMS;
using BrivoVio.Model;

namespace BrivoVio
{
    public class Lgc_WMS_Weight : LgcBase
    {
        /// <summary>
        ///  获取称重波次数据
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="stockID"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public static DataTable GetWaveBillNo4Weight(string companyID, string stockID, string beginDate, string endDate)
        {
            // Lists waves that have boxes of BoxType '3' whose master was modified within the
            // range, newest wave number first; CheckTime is the latest ModifyDTM among those
            // boxes. The dates arrive as strings that SQL Server converts for the comparison. Both
            // ends are inclusive, so an end value without a time part stops at the start of that
            // day.
            string strSql = @"
SELECT   b.WaveBillNo, max(a.ModifyDTM) CheckTime
FROM     Wms_MaterialBoxMaster a
         INNER JOIN Wms_MaterialBoxDetail b
           ON a.CompanyID = b.CompanyID
           AND a.BoxID = b.BoxID
WHERE    a.CompanyID = @CompanyID
AND      a.StockID = @StockID
AND      a.ModifyDTM >= @BeginDate
AND      a.ModifyDTM <= @EndDate
AND      b.BoxType = '3'
GROUP BY b.WaveBillNo
ORDER BY b.WaveBillNo DESC
";
            IDbDataParameter[] paras = new IDbDataParameter[]
            {
                GetDBParamString("@CompanyID", 50, companyID),
                GetDBParamString("@StockID", 50, stockID),
                GetDBParamString("@BeginDate", 50, beginDate),
                GetDBParamString("@EndDate", 50, endDate)
            };
            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, strSql, paras);
            // Returns null rather than an empty table whenever isNull flags the DataSet.
            if (!isNull(ds)) { return ds.Tables[0]; }
            return null;
        }

        /// <summary>
        ///  获取称重波次数据
        /// </summary>
        /// <param name="_CompanyID"></param>
        /// <param name="_StockID"></param>
        /// <returns></returns>
        public static DataTable GetWaveBillNo4Weight_OLD(string _CompanyID, string _StockID)
        {
            // Chooses waves by pick-task and shipment state rather than by box data. It returns
            // wave header columns with no CheckTime, so its result is not interchangeable with
            // GetWaveBillNo4Weight.
            string strSql = @"
-- 点数完成,当前波次全部收货确认,没有出库交接的波次
SELECT DISTINCT a.CompanyID, a.BillNo, a.BillDate, a.CreateBoxType, a.ProjectType, a.PickType, a.Classify, a.InRule
FROM   Wms_PickTaskMaster a
WHERE  a.CompanyID = @CompanyID
AND    (a.ProjectType = '1'
OR      a.ProjectType = '2')
AND    a.StockID = @StockID
AND --1,存在没有出货确认的波次,就显示出来
   (   EXISTS
         (SELECT TOP 1 1
          FROM   Wms_PickTaskPickDetail
          WHERE  CompanyID = a.CompanyID
          AND    BillNo = a.BillNo
          AND    IsNull(OutStatus, '0') = '0')
OR     EXISTS
         (SELECT TOP 1 1
          FROM   Wms_PickTaskOutDetail
          WHERE  CompanyID = a.CompanyID
          AND    BillNo = a.BillNo
          AND    IsNull(OutStatus, '0') = '0'))
AND --2,波次里存在点数完成的任务,就显示出来
   EXISTS
         (SELECT TOP 1 1
          FROM   Wms_PickTaskPerson
          WHERE  CompanyID = a.CompanyID
          AND    BillNo = a.BillNo
          AND    TaskType = '5'
          AND    IsNull(TaskStatus, '0') = '2')
AND --3,不是[一般出]时,必须收货确认的波次才能显示出来0.
   (   a.ProjectType = '2'
OR     NOT EXISTS
         (SELECT TOP 1 1
          FROM   Wms_PickTaskReceiptDetail
          WHERE  CompanyID = a.CompanyID
          AND    BillNo = a.BillNo
          AND    IsNull(ReceiptStatus, '0') <> '2'))
AND --4,比对所有的波次来源单和装车的波次来源单，没有出库完成来源单的波次才显示出来
   EXISTS
         (SELECT sa.CompanyID, sa.BillNo
          FROM   Wms_PickTaskContainBillList sa
                 LEFT JOIN Wms_MaterialOutTranMaster sb
                   ON sa.CompanyID = sb.CompanyID
                   AND sa.BillNo = sb.WaveBillNo
                   AND sa.SourceBillNo = sb.SourceBillNo
                   AND sa.SourceBillTypeID = sb.SourceBillTypeID
                   AND sb.TaskStatus = '1'
          WHERE  sa.Direction = '1'
          AND    sb.CompanyID IS NULL
          AND    a.CompanyID = sa.CompanyID
          AND    a.BillNo = sa.BillNo
          AND    NOT EXISTS
                   (SELECT TOP 1 1
                    FROM   SD_Sal_ShipMaster
                    WHERE  CompanyID = sa.CompanyID
                    AND    BillNo = sa.SourceBillNo
                    AND    BillTypeID = sa.SourceBillTypeID
                    AND    BillStatus <> 4))
";
            IDbDataParameter[] paras = new IDbDataParameter[]
            {
                GetDBParamString("@CompanyID", 50, _CompanyID),
                GetDBParamString("@StockID", 50, _StockID)
            };
            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, strSql, paras);
            if (!isNull(ds)) { return ds.Tables[0]; }
            return null;
        }
        public static DataTable GetConsignee(string CompanyID, string WaveBillNo)
        {
            // The DISTINCT inner query reduces detail lines to one row per consignee and box, so
            // BoxCount counts boxes, not lines. A box with three detail lines for the same
            // consignee counts once; a box whose lines map to two consignees counts once for each.
            string strSql = @"
SELECT   ConsigneeID, ConsigneeName, ConsigneeType, count(BoxID) AS BoxCount
FROM     (SELECT distinct  c.ConsigneeID, c.ConsigneeName, c.ConsigneeType, a.BoxID
          FROM     vwWMS_WaveBillConsignee c
                   INNER JOIN Wms_MaterialBoxDetail b
                     ON b.CompanyID = c.CompanyID
                     AND b.SourceBillNo = c.SourceBillNo
                     AND b.SourceBillTypeID = c.SourceBillTypeID
                     AND b.BoxType = '3'
                   INNER JOIN Wms_MaterialBoxMaster a
                     ON a.CompanyID = b.CompanyID
                     AND a.BoxID = b.BoxID
          WHERE    c.CompanyID = @CompanyID
          AND      c.BillNo = @WaveBillNo) a
GROUP BY ConsigneeID, ConsigneeName, ConsigneeType
";
            IDbDataParameter[] paras = new IDbDataParameter[]
            {
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@WaveBillNo", 50, WaveBillNo)
            };
            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, strSql, paras);
            if (!isNull(ds)) { return ds.Tables[0]; }
            return null;
        }

        public static DataSet GetWeightList(string CompanyID, string StockID, string WaveBillNo, string ConsigneeID, string ConsigneeType)
        {
            // Returns three result sets in this order: Tables[0] the master rows, Tables[1] the
            // detail lines with RowNumber ordered by Sequence, and Tables[2] a single totals row.
            // Because of isnull, the totals read 0, 0, 0 before the first PostWeight for this wave
            // and consignee.
            string strSql = @"
SELECT *
FROM   Wms_MaterialWeightMaster
WHERE  CompanyID = @CompanyID
AND    StockID = @StockID
AND    WaveBillNo = @WaveBillNo
AND    ConsigneeID = @ConsigneeID
AND    ConsigneeType = @ConsigneeType

SELECT ROW_NUMBER() OVER (ORDER BY Sequence) RowNumber,a.BillNo, b.Sequence, b.Weight, b.BoxCount
FROM   Wms_MaterialWeightMaster a
       INNER JOIN Wms_MaterialWeightDetail b
         ON a.CompanyID = b.CompanyID
         AND a.BillNo = b.BillNo
WHERE  a.CompanyID = @CompanyID
AND    a.StockID = @StockID
AND    a.WaveBillNo = @WaveBillNo
AND    a.ConsigneeID = @ConsigneeID
AND    a.ConsigneeType = @ConsigneeType

SELECT Count(1) AS SeqCount, isnull(Sum(b.Weight),0) AS WeightSum, isnull(Sum(b.BoxCount),0) AS BoxSum
FROM   Wms_MaterialWeightMaster a
       INNER JOIN Wms_MaterialWeightDetail b
         ON a.CompanyID = b.CompanyID
         AND a.BillNo = b.BillNo
WHERE  a.CompanyID = @CompanyID
AND    a.StockID = @StockID
AND    a.WaveBillNo = @WaveBillNo
AND    a.ConsigneeID = @ConsigneeID
AND    a.ConsigneeType = @ConsigneeType;
";
            IDbDataParameter[] paras = new IDbDataParameter[]
            {
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@StockID", 50, StockID),
                GetDBParamString("@WaveBillNo", 50, WaveBillNo),
                GetDBParamString("@ConsigneeID", 50, ConsigneeID),
                GetDBParamString("@ConsigneeType", 50, ConsigneeType)
            };
            // Unlike the other readers here, the DataSet is returned as is, without an isNull
            // check.
            return DataAccess.ExecDataSetQuery(ConnString, strSql, paras);
        }

        /// <summary>
        /// 箱数较验
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="StockID"></param>
        /// <param name="WaveBillNo"></param>
        /// <param name="ConsigneeID"></param>
        /// <param name="ConsigneeType"></param>
        /// <returns></returns>
        public static DataTable GetWeightInfo(string CompanyID, string StockID, string WaveBillNo, string ConsigneeID, string ConsigneeType)
        {
            // These sums have no isnull and are grouped by BillNo, so with no detail lines the
            // table has no rows at all instead of a zero row.
            string strSql = @"
SELECT a.BillNo, Count(1) AS SeqCount, Sum(b.Weight) AS WeightSum, Sum(b.BoxCount) AS BoxSum
FROM   Wms_MaterialWeightMaster a
       INNER JOIN Wms_MaterialWeightDetail b
         ON a.CompanyID = b.CompanyID
         AND a.BillNo = b.BillNo
WHERE  a.CompanyID = @CompanyID
AND    a.StockID = @StockID
AND    a.WaveBillNo = @WaveBillNo
AND    a.ConsigneeID = @ConsigneeID
AND    a.ConsigneeType = @ConsigneeType
Group By a.BillNo
";
            IDbDataParameter[] paras = new IDbDataParameter[]
            {
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@StockID", 50, StockID),
                GetDBParamString("@WaveBillNo", 50, WaveBillNo),
                GetDBParamString("@ConsigneeID", 50, ConsigneeID),
                GetDBParamString("@ConsigneeType", 50, ConsigneeType)
            };
            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, strSql, paras);
            if (!isNull(ds)) { return ds.Tables[0]; }
            return null;
        }

        public static DataTable GetCartList(string CompanyID, string StockID, string WaveBillNo, string ConsigneeID, string ConsigneeType)
        {
            // Lists every enabled cart of the company with the latest time it appears on any
            // weight detail, filtered by CompanyID only. Carts never used have a NULL CreateTime,
            // which SQL Server sorts last in descending order, so recently used carts come first.
            string strSql = @"
SELECT a.*, b.CreateTime
  FROM Wms_Bas_Cart a
       LEFT JOIN (SELECT CartID, Max(CreateTime) CreateTime FROM Wms_MaterialWeightDetail WHERE CompanyID = @CompanyID GROUP BY CartID) b
          ON a.CartID = b.CartID
 WHERE a.CompanyID = @CompanyID AND a.AllowUsed = 1
ORDER BY b.CreateTime DESC
";
            IDbDataParameter[] paras = new IDbDataParameter[]
            {
                GetDBParamString("@CompanyID", 50, CompanyID)
            };
            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, strSql, paras);
            if (!isNull(ds)) { return ds.Tables[0]; }
            return null;
        }

        public static BaseModel PostWeight(string CompanyID, string StockID, string OperatorID, string WaveBillNo, string ConsigneeID, string ConsigneeType, string SourceBoxSum, string BillNo, string Weight, string BoxCount, string CartID)
        {
            BaseModel baseModel = new BaseModel();
            // Without a BillNo, the existing master is found by company, wave and consignee;
            // StockID is not part of this match.
            if (isNull(BillNo))
            {
                string sql1 = @"
SELECT a.BillNo
FROM   Wms_MaterialWeightMaster a
WHERE  a.CompanyID = @CompanyID
AND    a.WaveBillNo = @WaveBillNo
AND    a.ConsigneeID = @ConsigneeID
AND    a.ConsigneeType = @ConsigneeType
";
                IDbDataParameter[] param1 = new IDbDataParameter[]
                {
                    GetDBParamString("@CompanyID", 50, CompanyID),
                    GetDBParamString("@WaveBillNo", 100, WaveBillNo),
                    GetDBParamString("@ConsigneeID", 50, ConsigneeID),
                    GetDBParamString("@ConsigneeType", 50, ConsigneeType)
                };
                BillNo = ExecuteQueryString(sql1, param1);
            }
            // Still empty means no master exists yet. spSys_GetMaxBillNo issues a new number with
            // prefix W for Wms_MaterialWeightMaster through the @NewBillNo output parameter, and
            // the master row is then inserted with PrintTime set to now.
            if (isNull(BillNo))
            {
                IDbDataParameter[] param2 = new IDbDataParameter[]
                {
                    GetDBParamString("@CompanyID", 50, CompanyID),
                    GetDBParamString("@TableName", 100, "Wms_MaterialWeightMaster"),
                    GetDBParamString("@BillNoFeildName", 50, "BillNo"),
                    GetDBParamString("@BillNoPrefix", 50, "W"),
                    GetDBParamString("@UserCode", 50, OperatorID),
                    DataAccess.CreateOutParam<string>("@NewBillNo", System.Data.DbType.String, 50)
                };
                BillNo = DataAccess.RunProc(ConnString, "spSys_GetMaxBillNo", param2, "@NewBillNo");
                // IsPrint starts at 0.
                string sql2 = @"
INSERT INTO Wms_MaterialWeightMaster(CompanyID, BillNo, StockID, WaveBillNo, ConsigneeID, ConsigneeType, OperatorID, IsPrint, PrintTime, SourceBoxSum)
VALUES      (@CompanyID, @BillNo, @StockID, @WaveBillNo, @ConsigneeID, @ConsigneeType, @OperatorID, 0, getdate(), @SourceBoxSum)
";
                IDbDataParameter[] param3 = new IDbDataParameter[]
                {
                    GetDBParamString("@CompanyID", 50, CompanyID),
                    GetDBParamString("@BillNo", 50, BillNo),
                    GetDBParamString("@StockID", 50, StockID),
                    GetDBParamString("@WaveBillNo", 50, WaveBillNo),
                    GetDBParamString("@ConsigneeID", 50, ConsigneeID),
                    GetDBParamString("@ConsigneeType", 50, ConsigneeType),
                    GetDBParamString("@OperatorID", 50, OperatorID),
                    GetDBParamString("@SourceBoxSum", 50, SourceBoxSum)
                };
                int r1 = DataAccess.ExecuteNonQuery(ConnString, sql2, param3);
                // If the master insert changes no rows, the method returns before any detail is
                // written.
                if (!(r1 > 0))
                {
                    baseModel.IsOK = false;
                    baseModel.Msg = "插入主记录失败!";
                    return baseModel;
                }
            }
            // 获得明细行号
            string sql3 = "Select isnull(Max(Sequence),0)+1 From Wms_MaterialWeightDetail where BillNo = @BillNo";
            IDbDataParameter[] param4 = new IDbDataParameter[]
                {
                    GetDBParamString("@BillNo", 50, BillNo)
                };
            // Because of isnull(...)+1, the scalar is at least 1 even for a bill with no lines.
            int iSequence = DataAccess.ExecuteScalar<int>(ConnString, sql3, param4);
            // 添加一行明细记录
            string sql4 = @"
INSERT INTO dbo.Wms_MaterialWeightDetail(CompanyID, BillNo, Sequence, Weight, BoxCount, CartID)
VALUES      (@CompanyID, @BillNo, @Sequence, @Weight, @BoxCount, @CartID)
";
            // Weight and BoxCount are sent as string parameters and converted by the server to the
            // column types.
            IDbDataParameter[] param5 = new IDbDataParameter[]
                {
                    GetDBParamString("@CompanyID", 50, CompanyID),
                    GetDBParamString("@BillNo", 50, BillNo),
                    GetDBParamInt("@Sequence", iSequence),
                    GetDBParamString("@Weight", 50, Weight),
                    GetDBParamString("@BoxCount", 50, BoxCount),
                    GetDBParamString("@CartID", 50, CartID)
                };
            int r2 = DataAccess.ExecuteNonQuery(ConnString, sql4, param5);
            if (!(r2 > 0))
            {
                baseModel.IsOK = false;
                baseModel.Msg = "插入明细记录失败!";
                return baseModel;
            }
            // Only the two failed-insert checks above set IsOK to false; otherwise the model is
            // returned as constructed.
            return baseModel;
        }

        /// <summary>
        ///  删除称重明细数据
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="OperatorID">操作员ID</param>
        /// <param name="BillNo">单据号</param>
        /// <param name="Sequence">序列号</param>
        /// <returns></returns>
        public static BaseModel DeleteWeightDetail(string CompanyID, string OperatorID, string BillNo, string Sequence)
        {
            BaseModel baseModel = new BaseModel();
            // Removes one detail line by company, bill and sequence. The master stays even after
            // its last line is gone, so the next PostWeight for that wave and consignee finds it
            // again and starts back at Sequence 1.
            string sql4 = "Delete From Wms_MaterialWeightDetail Where CompanyID=@CompanyID And BillNo=@BillNo And Sequence=@Sequence";
            IDbDataParameter[] param5 = new IDbDataParameter[]
                {
                    GetDBParamString("@CompanyID", 50, CompanyID),
                    GetDBParamString("@BillNo", 50, BillNo),
                    GetDBParamString("@Sequence", 50, Sequence)
                };
            int r2 = DataAccess.ExecuteNonQuery(ConnString, sql4, param5);
            // Zero affected rows, for example a sequence that was already deleted, is reported as
            // a failure.
            if (!(r2 > 0))
            {
                baseModel.IsOK = false;
                baseModel.Msg = "删除记录失败!";
                return baseModel;
            }
            return baseModel;
        }
    }
}
