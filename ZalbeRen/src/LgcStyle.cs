/*
 * Builds and runs SQL Server queries and stored-procedure calls that list, filter and look up
 * garment styles for one company and exhibition. Results come back as DataTable or DataSet through
 * helpers inherited from LgcBase. Paged listings either pass every input to a stored procedure or
 * build a filter string here, with single quotes doubled by EscapeSqlString. GetBasicData4Filter
 * gathers nine lookup tables, each with Value, Name and Code columns and each bound to company and
 * exhibition through GetFilterParams. QueryStyle turns a search key into a style and hands it to
 * GetStyleDetail, which appends the size-ratio table worked out by GetMatchSize, a chain of
 * lookups that returns null as soon as a step finds nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace ZalbeRen
{
    /// <summary>
    /// Style queries for the ordering screens; every member is static and uses the LgcBase
    /// data-access helpers, so the class holds no state between calls.
    /// </summary>
    public class LgcStyle:LgcBase
    {
        /// <summary>
        /// 获取款式列表分页数据
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="ExhibitionID">展会ID</param>
        /// <param name="ExhibitionBatchID">批次ID</param>
        /// <param name="VendCustID">客户ID</param>
        /// <param name="SortType">排序类型</param>
        /// <param name="PageIndex">页码</param>
        /// <param name="PageSize">页大小</param>
        /// <param name="SqlAnd">搜索条件</param>
        /// <returns>DataSet</returns>
        public static DataSet GetStyleListPagination(
            string CompanyID,
            string ExhibitionID,
            string ExhibitionBatchID,
            string VendCustID,
            string SortType,
            string SqlAnd,
            string PageIndex,
            string PageSize)
        {
            // Every value is sent as a string parameter of size 50, and the parameter named
            // @BatchID carries ExhibitionBatchID; any paging and filtering is done by
            // spOMS_Bas_GetStyleListPatition.
            IDbDataParameter[] ParamArray = new IDbDataParameter[]
            {
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@ExhibitionID", 50, ExhibitionID),
                GetDBParamString("@BatchID", 50, ExhibitionBatchID),
                GetDBParamString("@VendCustID", 50, VendCustID),
                GetDBParamString("@SortType", 50, SortType),
                GetDBParamString("@PageIndex", 50, PageIndex),
                GetDBParamString("@PageSize", 50, PageSize),
                GetDBParamString("@SqlAnd", 50, SqlAnd)
            };
            // Whatever result sets the procedure returns are handed back together as one DataSet.
            return RunProc("spOMS_Bas_GetStyleListPatition", ParamArray);
        }

        /// <summary>
        /// Returns the first page of 50 rows from vwOMS_Bas_Style2 through spPub_Pagination,
        /// filtered by company, exhibition and the extra AndStr condition, and sorted by OrderStr
        /// or by Seq.
        /// </summary>
        public static DataTable GetStyleList(string CompanyID, string ExhibitionID, string ExhibitionBatchID,string AndStr, string OrderStr)
        {


            // Quotes in the IDs are doubled so they stay inside their literals, but AndStr is
            // appended verbatim and must already be valid SQL with its own leading AND; for
            // example C1, E1 and " AND KindID='K'" give " CompanyID = 'C1' AND ExhibitionID = 'E1'
            // AND KindID='K'".
            string StrWhere = " CompanyID = '" + EscapeSqlString(CompanyID)
                              + "' AND ExhibitionID = '" + EscapeSqlString(ExhibitionID) + "' " + AndStr;

            // When LgcBase.isNull treats OrderStr as empty, the sort falls back to the Seq column.
            string StrOrder = LgcBase.isNull(OrderStr) ? "Seq" : OrderStr;
            
            // The batch passes spPub_Pagination its arguments by position (source, key, sort, page
            // 1, page size 50, all fields, filter, empty group, output total) and then selects the
            // total row count.
            string sSql = "DECLARE @TotalCount INT ;EXEC spPub_Pagination 'vwOMS_Bas_Style2', 'StyleID', @Sort, 1 , 50, '*', @Filter, '', @TotalCount OUTPUT ; SELECT @TotalCount";


            // @Sort and @Filter are sized to their own text length, so the whole sort and filter
            // strings reach the batch whatever their length.
            IDbDataParameter[] ParamArray = new IDbDataParameter[] 
            {
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@ExhibitionID", 50, ExhibitionID),
                GetDBParamString("@Sort", StrOrder.Length, StrOrder),
                GetDBParamString("@Filter", StrWhere.Length, StrWhere)
            };
            return ExecuteQuery(sSql, ParamArray);
        }


        /// <summary>
        /// 款式-
        /// </summary>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <returns></returns>
        public static DataSet GetStyleListPagination(string CompanyID, string ExhibitionID,string ExhibitionBatchID,
            string VendCustID,string AndStr, string OrderStr, string PageIndex, string PageSize,string tmp)
        {

            // The filter always pins CompanyID and ExhibitionID and then adds AndStr as given; the
            // customer condition below depends on VendCustID.
            string StrWhere ;

            // Without a customer only styles whose VendCustID is null or empty are listed; with
            // customer V1 the filter also admits rows where VendCustID = 'V1', so shared styles
            // and that customer's own styles appear together.
            if (LgcBase.isNull(VendCustID))
            {
                StrWhere = " CompanyID = '" + EscapeSqlString(CompanyID)
                           + "' AND ExhibitionID = '" + EscapeSqlString(ExhibitionID)
                           + "' " + AndStr + " And isnull(VendCustID,'') ='' ";
            }
            else
            {
                StrWhere = " CompanyID = '" + EscapeSqlString(CompanyID)
                           + "' AND ExhibitionID = '" + EscapeSqlString(ExhibitionID)
                           + "' " + AndStr + " And (isnull(VendCustID,'') ='' or VendCustID='" + EscapeSqlString(VendCustID) + "') ";

            }

            string StrOrder = OrderStr;
            

            // The view name, not OrderStr, decides the row order, because the sort passed to the
            // procedure is always the rowNum column.
            string strTables = "vwOMS_Bas_Style2OrderSeq";

            // Only a case-insensitive exact match of "TotalOrderQty desc" switches to the
            // order-quantity view; "totalorderqty DESC" matches, but any other text, even with an
            // extra space, keeps the default view. OrderStr must not be null, because ToLower is
            // called on it.
            if ("TotalOrderQty desc".ToLower() == OrderStr.ToLower())
            {
                strTables = "vwOMS_Bas_Style2OrderBillQty";
            }


            // spPub_Pagination gets named parameters here: the chosen view, StyleID as key, rowNum
            // as sort, the caller's page values, all columns, the built filter and an empty group.
            IDbDataParameter[] ParamArray = new IDbDataParameter[] 
            {
                GetDBParamString("@Tables", 50, strTables),
                GetDBParamString("@PrimaryKey", 50, "StyleID"),
                GetDBParamString("@Sort", 50, "rowNum"),
                GetDBParamString("@PageIndex", 50, PageIndex),
                GetDBParamString("@PageSize", 50, PageSize),
                GetDBParamString("@Fields", 50, "*"),
                GetDBParamString("@Filter", 50, StrWhere),
                GetDBParamString("@Group", 50, "")
            };
            // The procedure's result sets come back unchanged as a DataSet.
            return RunProc("spPub_Pagination", ParamArray);
        }


        /// <summary>
        /// 获取订单不存在的款式列表
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="ExhibitionID"></param>
        /// <param name="ExhibitionBatchID"></param>
        /// <param name="BillNo"></param>
        /// <param name="VendCustID"></param>
        /// <param name="SortType"></param>
        /// <param name="SqlAnd"></param>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <returns></returns>
        public static DataSet GetStyleListNoInOrderPagination(
            string CompanyID,
            string ExhibitionID,
            string ExhibitionBatchID,
            string BillNo,
            string VendCustID,
            string SortType,
            string SqlAnd,
            string PageIndex,
            string PageSize)
        {
            // Same parameter set as the first GetStyleListPagination plus @BillNo, passed to
            // spOMS_Bas_GetStyleList0QtyPatition; @BatchID again carries ExhibitionBatchID.
            IDbDataParameter[] ParamArray = new IDbDataParameter[]
            {
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@ExhibitionID", 50, ExhibitionID),
                GetDBParamString("@BatchID", 50, ExhibitionBatchID),
                GetDBParamString("@BillNo", 50, BillNo),
                GetDBParamString("@VendCustID", 50, VendCustID),
                GetDBParamString("@SortType", 50, SortType),
                GetDBParamString("@PageIndex", 50, PageIndex),
                GetDBParamString("@PageSize", 50, PageSize),
                GetDBParamString("@SqlAnd", 50, SqlAnd)
            };
            return RunProc("spOMS_Bas_GetStyleList0QtyPatition", ParamArray);
        }
        /// <summary>
        /// 获取基础信息过滤数据
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="ExhibitionID">展会ID</param>
        /// <param name="ExhibitionBatchID">批次ID</param>
        /// <returns>DataSet</returns>
        public static DataSet GetBasicData4Filter(string CompanyID, string ExhibitionID, string ExhibitionBatchID)
        {
            // The order of the Add calls fixes the table positions: card 0, clothes version 1, sex
            // 2, kind 3, series 4, model 5, season 6, item 7 and sale date 8. Each lookup runs its
            // own query, one after another.
            DataSet ds = new DataSet();
            ds.Tables.Add(LgcStyle.GetCard(CompanyID, ExhibitionID, ExhibitionBatchID));
            ds.Tables.Add(LgcStyle.GetClothesVersion(CompanyID, ExhibitionID, ExhibitionBatchID));
            ds.Tables.Add(LgcStyle.GetSex(CompanyID, ExhibitionID, ExhibitionBatchID));
            ds.Tables.Add(LgcStyle.GetKind(CompanyID, ExhibitionID, ExhibitionBatchID));
            ds.Tables.Add(LgcStyle.GetSeries(CompanyID, ExhibitionID, ExhibitionBatchID));
            ds.Tables.Add(LgcStyle.GetModel(CompanyID, ExhibitionID, ExhibitionBatchID));
            ds.Tables.Add(LgcStyle.GetSeason(CompanyID, ExhibitionID, ExhibitionBatchID));
            ds.Tables.Add(LgcStyle.GetItem(CompanyID, ExhibitionID, ExhibitionBatchID));
            ds.Tables.Add(LgcStyle.GetProSaleDate(CompanyID, ExhibitionID, ExhibitionBatchID));
            return ds;
        }

        /// <summary>
        /// 款式过滤-吊牌类型
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="ExhibitionID">展会ID</param>
        /// <param name="ExhibitionBatchID">批次ID</param>
        /// <returns>DataTable</returns>
        public static DataTable GetCard(string CompanyID, string ExhibitionID, string ExhibitionBatchID)
        {
            // The inner join keeps only cards used by at least one style of this company and
            // exhibition, and DISTINCT removes the repeats when many styles share a card.
            string sSql = @"
SELECT DISTINCT a.CardID AS Value, a.CardName AS Name, a.CardCode AS Code
FROM   SD_Mat_Card a INNER JOIN vwOMS_Bas_Style b ON a.CardID = b.CardID 
WHERE  b.CompanyID = @CompanyID AND b.ExhibitionID = @ExhibitionID";
            return ExecuteQuery(sSql, GetFilterParams(CompanyID, ExhibitionID));
        }
        /// <summary>
        /// 款式过滤-服装版型
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="ExhibitionID">展会ID</param>
        /// <param name="ExhibitionBatchID">批次ID</param>
        /// <returns>DataTable</returns>
        public static DataTable GetClothesVersion(string CompanyID, string ExhibitionID, string ExhibitionBatchID)
        {
            // Same pattern as GetCard, listing the clothes versions used by the exhibition's
            // styles.
            string sSql = @"
SELECT DISTINCT a.ClothesVersionID AS Value, a.ClothesVersionName AS Name, a.ClothesVersionCode AS Code
FROM   SD_Mat_ClothesVersion a INNER JOIN vwOMS_Bas_Style b ON a.ClothesVersionID = b.ClothesVersionID
WHERE  b.CompanyID = @CompanyID AND b.ExhibitionID = @ExhibitionID";
            return ExecuteQuery(sSql, GetFilterParams(CompanyID, ExhibitionID));
        }
        /// <summary>
        /// 款式过滤-适用性别
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="ExhibitionID">展会ID</param>
        /// <param name="ExhibitionBatchID">批次ID</param>
        /// <returns>DataTable</returns>
        public static DataTable GetSex(string CompanyID, string ExhibitionID, string ExhibitionBatchID)
        {
            // Same pattern as GetCard, listing the sex values used by the exhibition's styles.
            string sSql = @"
SELECT DISTINCT a.SexID AS Value, a.SexName AS Name, a.SexCode AS Code
FROM   SD_Mat_Sex a INNER JOIN vwOMS_Bas_Style b ON a.SexID = b.SexID
WHERE  b.CompanyID = @CompanyID AND b.ExhibitionID = @ExhibitionID";
            return ExecuteQuery(sSql, GetFilterParams(CompanyID, ExhibitionID));
        }
        /// <summary>
        /// 款式过滤-服装分类
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="ExhibitionID">展会ID</param>
        /// <param name="ExhibitionBatchID">批次ID</param>
        /// <returns>DataTable</returns>
        public static DataTable GetKind(string CompanyID, string ExhibitionID, string ExhibitionBatchID)
        {
            // Same pattern as GetCard, listing the kinds used by the exhibition's styles.
            string sSql = @"
SELECT DISTINCT a.KindID AS Value, a.KindName AS Name, a.KindCode AS Code
FROM   SD_Mat_Kind a INNER JOIN vwOMS_Bas_Style b ON a.KindID = b.KindID 
WHERE  b.CompanyID = @CompanyID AND b.ExhibitionID = @ExhibitionID";
            return ExecuteQuery(sSql, GetFilterParams(CompanyID, ExhibitionID));
        }
        /// <summary>
        /// 款式过滤-系列
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="ExhibitionID">展会ID</param>
        /// <param name="ExhibitionBatchID">批次ID</param>
        /// <returns>DataTable</returns>
        public static DataTable GetSeries(string CompanyID, string ExhibitionID, string ExhibitionBatchID)
        {
            // Same pattern as GetCard, listing the series used by the exhibition's styles.
            string sSql = @"
SELECT DISTINCT a.SeriesID AS Value, a.SeriesName AS Name, a.SeriesCode AS Code
FROM   SD_Mat_Series a INNER JOIN vwOMS_Bas_Style b ON a.SeriesID = b.SeriesID 
WHERE  b.CompanyID = @CompanyID AND b.ExhibitionID = @ExhibitionID";
            return ExecuteQuery(sSql, GetFilterParams(CompanyID, ExhibitionID));
        }
        /// <summary>
        /// 款式过滤-型号
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="ExhibitionID">展会ID</param>
        /// <param name="ExhibitionBatchID">批次ID</param>
        /// <returns>DataTable</returns>
        public static DataTable GetModel(string CompanyID, string ExhibitionID, string ExhibitionBatchID)
        {
            // Same pattern as GetCard, listing the models used by the exhibition's styles.
            string sSql = @"
SELECT DISTINCT a.ModelID AS Value, a.ModelName AS Name, a.ModelCode AS Code
FROM   SD_Mat_Model a INNER JOIN vwOMS_Bas_Style b ON a.ModelID = b.ModelID
WHERE  b.CompanyID = @CompanyID AND b.ExhibitionID = @ExhibitionID";
            return ExecuteQuery(sSql, GetFilterParams(CompanyID, ExhibitionID));
        }
        /// <summary>
        /// 款式过滤-当前年份
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="ExhibitionID">展会ID</param>
        /// <param name="ExhibitionBatchID">批次ID</param>
        /// <returns>DataTable</returns>
        public static DataTable GetSeason(string CompanyID, string ExhibitionID, string ExhibitionBatchID)
        {
            // Same pattern as GetCard, listing the seasons used by the exhibition's styles.
            string sSql = @"
SELECT DISTINCT a.SeasonID AS Value, a.SeasonName AS Name, a.SeasonCode AS Code
FROM   SD_Mat_Season a INNER JOIN vwOMS_Bas_Style b ON a.SeasonID = b.SeasonID
WHERE  b.CompanyID = @CompanyID AND b.ExhibitionID = @ExhibitionID";
            return ExecuteQuery(sSql, GetFilterParams(CompanyID, ExhibitionID));
        }
        /// <summary>
        /// 款式过滤-款式类别
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="ExhibitionID">展会ID</param>
        /// <param name="ExhibitionBatchID">批次ID</param>
        /// <returns>DataTable</returns>
        public static DataTable GetItem(string CompanyID, string ExhibitionID, string ExhibitionBatchID)
        {
            // Same pattern as GetCard, listing the items used by the exhibition's styles.
            string sSql = @"
SELECT DISTINCT a.ItemID AS Value, a.ItemName AS Name, a.ItemCode AS Code
FROM   SD_Mat_Item a INNER JOIN vwOMS_Bas_Style b ON a.ItemID = b.ItemID
WHERE  b.CompanyID = @CompanyID AND b.ExhibitionID = @ExhibitionID";
            return ExecuteQuery(sSql, GetFilterParams(CompanyID, ExhibitionID));
        }
        /// <summary>
        /// 款式过滤-上市日期
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="ExhibitionID">展会ID</param>
        /// <param name="ExhibitionBatchID">批次ID</param>
        /// <returns>DataTable</returns>
        public static DataTable GetProSaleDate(string CompanyID, string ExhibitionID, string ExhibitionBatchID)
        {
            // Convert style 111 turns the date into yyyy/mm/dd text, so one string serves as
            // Value, Name and Code, and DISTINCT merges styles that launch on the same day
            // whatever their time; null dates collapse into a single null row.
            string sSql = @"
SELECT DISTINCT convert(varchar,b.ProSaleDate,111) AS Value, convert(varchar,b.ProSaleDate,111) AS Name, convert(varchar,b.ProSaleDate,111) AS Code
FROM   vwOMS_Bas_Style b
WHERE  b.CompanyID = @CompanyID AND b.ExhibitionID = @ExhibitionID";
            return ExecuteQuery(sSql, GetFilterParams(CompanyID, ExhibitionID));
        }

        /// <summary>
        /// 款式过滤查询参数
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="ExhibitionID">展会ID</param>
        /// <returns>参数数组</returns>
        private static IDbDataParameter[] GetFilterParams(string CompanyID, string ExhibitionID)
        {
            // Null IDs become empty strings, so the queries compare against '' and match rows
            // holding an empty ID, where a null parameter would match no row under SQL equality.
            return new IDbDataParameter[]
            {
                GetDBParamString("@CompanyID", 50, CompanyID ?? string.Empty),
                GetDBParamString("@ExhibitionID", 50, ExhibitionID ?? string.Empty)
            };
        }

        /// <summary>
        /// SQL字符串转义（单引号加倍）
        /// </summary>
        /// <param name="value">原始值</param>
        /// <returns>转义后的值</returns>
        private static string EscapeSqlString(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal, turning
            // O'Neil into O''Neil; null stays null, and concatenating a null string adds nothing,
            // so it becomes an empty literal.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 获取款式搜索条件下拉框内容
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="ExhibitionID">展会ID</param>
        /// <param name="ExhibitionBatchID">批次ID</param>
        /// <param name="VendCustID">客户ID</param>
        /// <param name="OperationAreaID">厂区ID</param>
        /// <returns></returns>
        public static DataTable GetStyleParam(
            string CompanyID, 
            string ExhibitionID,
            string ExhibitionBatchID,
            string VendCustID,
            string OperationAreaID)
        {
            // Company, exhibition, customer and operation area are passed to
            // spOMS_Bas_GetStyleParam as strings of size 50.
            IDbDataParameter[] ParamArray = new IDbDataParameter[]
            {
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@ExhibitionID", 50, ExhibitionID),
                GetDBParamString("@VendCustID", 50, VendCustID),
                GetDBParamString("@OperationAreaID", 50, OperationAreaID)
            };
            // RunProcTable returns a single DataTable rather than a DataSet.
            return RunProcTable("spOMS_Bas_GetStyleParam", ParamArray);
        }
        /// <summary>
        /// 获取款式
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="ExhibitionID">展会ID</param>
        /// <param name="ExhibitionBatchID">批次ID</param>
        /// <returns>DataSet</returns>
        public static DataSet GetStyleDetail(string CompanyID, 
            string ExhibitionID,
            string ExhibitionBatchID,
            string UserID,
            string SourceType,
            string StyleID, 
            string IsStyle)
        {
            // @BatchID carries ExhibitionBatchID; UserID and SourceType are not sent to the
            // procedure and are used only by the size-ratio lookup.
            IDbDataParameter[] ParamArray = new IDbDataParameter[]
            {
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@ExhibitionID", 50, ExhibitionID),
                GetDBParamString("@BatchID", 50, ExhibitionBatchID),
                GetDBParamString("@StyleID", 50, StyleID),
                GetDBParamString("@IsStyle", 50, IsStyle)
            };

            // The size ratio is resolved by its own chain of queries before the detail procedure
            // runs, and it may come back null.
            DataTable dtMatchSize = GetMatchSize(CompanyID, ExhibitionID, ExhibitionBatchID, UserID, SourceType, StyleID, IsStyle);

            DataSet ds = RunProc("spOMS_Bas_GetStyleDetail", ParamArray);

            // When no ratio was found the DataSet holds only the procedure's tables, so callers
            // must check the table count before reading the extra table.
            if (dtMatchSize != null && null != ds)
            {
                // Copy gives a table that belongs to no DataSet, because DataTableCollection.Add
                // throws for a table that is already part of another DataSet.
                ds.Tables.Add(dtMatchSize.Copy());
            }

            return ds;
        }

        /// <summary>
        /// 获取款对应尺码配比
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="ExhibitionID">展会ID</param>
        /// <param name="ExhibitionBatchID">批次ID</param>
        /// <param name="UserID">当前登陆用户ID</param>
        /// <param name="SourceType">来源类型</param>
        /// <param name="StyleID">款ID</param>
        /// <param name="IsStyle">有无款式资料区分</param>
        /// <returns>DataTable</returns>
        public static DataTable GetMatchSize(
            string CompanyID,
            string ExhibitionID,
            string ExhibitionBatchID,
            string UserID,
            string SourceType,
            string StyleID,
            string IsStyle)
        {
            // Template with {0} as the company and {1} as an operation area: the three UNION ALL
            // branches map a level-1, level-2 or level-3 area to its level-1 ancestor. For
            // example, level-3 area C under B under A gives A.
            string strAreaID = @"
SELECT a.OperationAreaID
FROM   Bas_OperationArea a
WHERE  a.CompanyID = '{0}'
AND    a.[Level] = 1
AND    a.OperationAreaID = '{1}'
UNION ALL
SELECT a.OperationAreaID
FROM   Bas_OperationArea a
       INNER JOIN Bas_OperationArea b
         ON a.CompanyID = b.CompanyID
         AND b.[Level] = 2
         AND b.ParentID = a.OperationAreaID
WHERE  a.CompanyID = '{0}'
AND    a.[Level] = 1
AND    b.OperationAreaID = '{1}'
UNION ALL
SELECT a.OperationAreaID
FROM   Bas_OperationArea a
       INNER JOIN Bas_OperationArea b
         ON a.CompanyID = b.CompanyID
         AND b.[Level] = 2
         AND b.ParentID = a.OperationAreaID
       INNER JOIN Bas_OperationArea c
         ON a.CompanyID = c.CompanyID
         AND c.[Level] = 3
         AND c.ParentID = b.OperationAreaID
WHERE  a.CompanyID = '{0}'
AND    a.[Level] = 1
AND    c.OperationAreaID = '{1}'
";
            // Combines enabled match sizes (AllowUsed = 1) assigned to customers, tagged source
            // type 1, with those assigned to areas, tagged 3, each renamed to UserID; the WHERE on
            // b.AllowUsed drops unmatched rows of the LEFT JOIN, so it acts as an inner join.
            string strSqlMatchSize = @"
SELECT DISTINCT MatchSizeID
FROM   (SELECT a.CompanyID, a.MatchSizeID, a.VendCustID UserID, 1 SourceType
        FROM   SD_Web_Ordering_MatchSize_Customer a
               LEFT JOIN SD_Web_Ordering_MatchSize b
                 ON a.CompanyID = b.CompanyID
                 AND a.MatchSizeID = b.MatchSizeID
        WHERE  b.AllowUsed = 1
        UNION ALL
        SELECT a.CompanyID, a.MatchSizeID, a.AreaID UserID, 3 SourceType
        FROM   SD_Web_Ordering_MatchSize_Area a
               LEFT JOIN SD_Web_Ordering_MatchSize b
                 ON a.CompanyID = b.CompanyID
                 AND a.MatchSizeID = b.MatchSizeID
        WHERE  b.AllowUsed = 1) a
WHERE  CompanyID = '{0}'
AND    UserID = '{1}'
AND    SourceType = '{2}'
";
            // Reads the size type of the requested style, keyed by company, exhibition, style and
            // the IsStyle flag.
            string strSqlSizeType = @"
SELECT SizeTypeID
FROM   vwOMS_Bas_Style
WHERE  CompanyID = '{0}'
AND    ExhibitionID = '{1}'
AND    StyleID = '{2}'
AND    IsStyle = '{3}'
";
            string strSqlSequence = string.Empty;
            string strSqlMatchSizeRatio = string.Empty;

            // IsStyle "1" tests the stored style conditions against PM_Bas_Styles; any other value
            // tests the material conditions against SD_Mat_Material, with StyleID used as
            // MaterialID.
            if ("1" == IsStyle)
            {
                // The test > '' drops rows whose condition is null or empty, so only sequences
                // with a real condition become candidates.
                strSqlSequence= @"
SELECT DISTINCT Sequence, StyleConEN AS WhereStr
FROM   SD_Web_Ordering_MatchSize_Ratio
WHERE  CompanyID = '{0}'
AND    MatchSizeID = '{1}'
AND    SizeTypeID = '{2}'
AND    RatioType = 0
AND    StyleConEN > ''
";
                // Each probe returns its sequence number as a literal only when the style row
                // meets the stored condition {3}; that text follows the SizeTypeID test with no
                // connector, so it must supply its own leading operator.
                strSqlMatchSizeRatio = @" 
SELECT '{0}' Sequence
FROM   PM_Bas_Styles
WHERE  StyleID ='{1}' And SizeTypeID ='{2}' {3} 
";
            }
            else
            {
                strSqlSequence = @"
SELECT DISTINCT Sequence, MaterialConEN as WhereStr
FROM   SD_Web_Ordering_MatchSize_Ratio
WHERE  CompanyID = '{0}'
AND    MatchSizeID = '{1}'
AND    SizeTypeID = '{2}'
AND    RatioType = 0
AND    MaterialConEN > ''
";
                strSqlMatchSizeRatio = @" 
SELECT '{0}' Sequence
FROM   SD_Mat_Material
WHERE  MaterialID ='{1}' And SizeTypeID ='{2}' {3} 
";
            }
            // For source type 4 the user ID is replaced by the level-1 area above the user's area
            // before the match-size lookup.
            if (SourceType == "4")//通过员工所属厂区获取配比数据
            {
                UserID = ExecuteQueryString(string.Format(strAreaID, EscapeSqlString(CompanyID), EscapeSqlString(UserID)));
            }

            // The company, user and source type together pick the match size; when none is found
            // the method returns null before any later query runs.
            string MatchSizeID = ExecuteQueryString(string.Format(strSqlMatchSize, EscapeSqlString(CompanyID), EscapeSqlString(UserID), EscapeSqlString(SourceType)));

            if (isNull(MatchSizeID)) return null;

            // SizeTypeID and MatchSizeID come from earlier query results and are put into the
            // following templates as read.
            string SizeTypeID = ExecuteQueryString(string.Format(strSqlSizeType, EscapeSqlString(CompanyID), EscapeSqlString(ExhibitionID), EscapeSqlString(StyleID), EscapeSqlString(IsStyle)));
            DataTable dt5Sequence = ExecuteQuery(string.Format(strSqlSequence, EscapeSqlString(CompanyID), MatchSizeID, SizeTypeID));

            // Builds one UNION ALL query with a probe for each candidate sequence; rows 1 and 2
            // give "SELECT '1' ... cond1  Union ALL SELECT '2' ... cond2  Union ALL ".
            StringBuilder inSqlSb = new StringBuilder();
            string Sequence = string.Empty;
            string WhereStr = string.Empty;

            foreach (DataRow dr in dt5Sequence.Rows)
            {
                Sequence = dr["Sequence"].ToString();
                WhereStr = dr["WhereStr"].ToString();
                inSqlSb.Append(string.Format(strSqlMatchSizeRatio, Sequence, EscapeSqlString(StyleID), SizeTypeID, WhereStr));
                inSqlSb.Append("  Union ALL ");
            }

            // The separator "  Union ALL " is 12 characters, so a length above 12 means at least
            // one probe was appended; removing the last 11 characters leaves a single trailing
            // space.
            if (inSqlSb.Length > 12)
            {
                inSqlSb.Remove(inSqlSb.Length - 11, 11);
            }
            else
            {
                // No candidate sequences means no ratio can be chosen, so null is returned.
                return null;
            }

            // The combined probes return the sequence whose condition matches the style; null
            // means no stored condition matched and the method returns null.
            string strSequence = ExecuteQueryString(inSqlSb.ToString());

            if (isNull(strSequence)) return null;

            // Returns the SizeID and Ratio rows of the chosen match size and sequence.
            string strSql = "SELECT SizeID, Ratio FROM SD_Web_Ordering_MatchSize_Ratio WHERE  RatioType = 0 AND CompanyID = '{0}' AND MatchSizeID = '{1}' AND Sequence = '{2}'";
            return ExecuteQuery(string.Format(strSql, EscapeSqlString(CompanyID), MatchSizeID, strSequence));
        }
        /// <summary>
        /// 获取款式
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="ExhibitionID">展会ID</param>
        /// <param name="ExhibitionBatchID">批次ID</param>
        /// <param name="VendCustID">客户ID</param>
        /// <returns>DataSet</returns>
        public static DataSet QueryStyle(
            string CompanyID, 
            string ExhibitionID,
            string ExhibitionBatchID,
            string UserID, 
            string SourceType,
            string VendCustID,
            string SearchKey)
        {
            // Looks up non-cancelled styles in the batch whose StyleCode or ShortCode equals
            // SearchKey exactly, in the view without customer restriction; the search key is sent
            // as a parameter of size 50.
            string competitiveSql = @"
SELECT DISTINCT b.StyleID, b.IsStyle
FROM   vwOMS_Bas_BatchStyleColor b
       INNER JOIN vwOMS_Bas_StyleNoLimit a
         ON a.CompanyID = b.CompanyID
         AND a.ExhibitionID = b.ExhibitionID
         AND a.StyleID = b.StyleID
         AND a.IsStyle = b.IsStyle
WHERE  b.CompanyID = @CompanyID
AND    b.ExhibitionID = @ExhibitionID
AND    b.BatchID = @BatchID
AND    b.IsCancel = 0
AND    (a.StyleCode = @SearchKey
OR      a.ShortCode = @SearchKey)
";
            IDbDataParameter[] competitiveParms = new IDbDataParameter[]
            {
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@ExhibitionID", 50, ExhibitionID),
                GetDBParamString("@BatchID", 50, ExhibitionBatchID),
                GetDBParamString("@SearchKey", 50, SearchKey)
            };

            //主界面搜索的是竞品款
            DataTable dtCom = ExecuteQuery(competitiveSql, competitiveParms);

            // Only the first row is used when several styles match the key.
            if (!isNull(dtCom))
            {
                // string.Concat turns a DBNull cell into an empty string instead of throwing.
                string StyleID = string.Concat(dtCom.Rows[0][0]);
                string IsStyle = string.Concat(dtCom.Rows[0][1]);

                return GetStyleDetail(CompanyID, ExhibitionID, ExhibitionBatchID, UserID, SourceType, StyleID, IsStyle);
            }

            // The customer-restricted view is searched only when the unrestricted search found
            // nothing and a customer ID was supplied, and it also requires a.VendCustID to equal
            // that customer.
            if (!isNull(VendCustID))
            {
                string customerSql = @"
SELECT DISTINCT b.StyleID, b.IsStyle
FROM   vwOMS_Bas_BatchStyleColor b
       INNER JOIN vwOMS_Bas_StyleLimit a
         ON a.CompanyID = b.CompanyID
         AND a.ExhibitionID = b.ExhibitionID
         AND a.StyleID = b.StyleID
         AND a.IsStyle = b.IsStyle
WHERE  b.CompanyID = @CompanyID
AND    b.ExhibitionID = @ExhibitionID
AND    b.BatchID = @BatchID
AND    b.IsCancel = 0
AND    a.VendCustID = @VendCustID
AND    (a.StyleCode = @SearchKey
OR      a.ShortCode = @SearchKey)
";
                //主界面搜索是客户款
                IDbDataParameter[] customerParms = new IDbDataParameter[]
                {
                    GetDBParamString("@CompanyID", 50, CompanyID),
                    GetDBParamString("@ExhibitionID", 50, ExhibitionID),
                    GetDBParamString("@BatchID", 50, ExhibitionBatchID),
                    GetDBParamString("@VendCustID", 50, VendCustID),
                    GetDBParamString("@SearchKey", 50, SearchKey)
                };

                DataTable dtCus = ExecuteQuery(customerSql, customerParms);

                if (!isNull(dtCus))
                {
                    string StyleID = string.Concat(dtCus.Rows[0][0]);
                    string IsStyle = string.Concat(dtCus.Rows[0][1]);

                    return GetStyleDetail(CompanyID, ExhibitionID, ExhibitionBatchID, UserID, SourceType, StyleID, IsStyle);
                }
            }

            // Null means the key matched no style in either search, so callers must handle a
            // missing result.
            return null;
        }
    }
}
