/*
 * Reads and writes order bills and a user's favourites for an ordering meeting. Most methods pass
 * string parameters to stored procedures or inline SQL and shape the first returned value into a
 * result. Favourites and bill lines share one convention: an IsStyle of '1' files the ID under
 * StyleID, and any other value files it under MaterialID with the other column empty. NULL columns
 * are compared as empty strings. AddStyle is the heaviest path: it turns a grid of sizes and
 * colour rows into two session temp tables, then calls spOMS_Bill_AddStyle in the same
 * transaction. Status codes from the procedures are mapped to BaseModel messages.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Globalization;
using DBACCESS;
using ZalbeRen.Model;

namespace ZalbeRen
{
    /// <summary>
    /// 单据相关
    /// </summary>
    public class LgcBill : LgcBase
    {
        #region 归集相关
        /// <summary>
        /// 归集列表
        /// </summary>
        /// <returns></returns>
        public static DataTable GetCollectionList(string CompanyID, string ExhibitionID, string ExhibitionBatchID, string UserID, string UserType,
            string AndSql)
        {
            // Every argument goes in as a string parameter of length 50, including the AndSql
            // text, and ExhibitionBatchID travels as @BatchID.
            IDbDataParameter[] fParams = new IDbDataParameter[] { 
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@ExhibitionID", 50, ExhibitionID),
                GetDBParamString("@BatchID", 50, ExhibitionBatchID),
                GetDBParamString("@UserID", 50, UserID),
                GetDBParamString("@UserType", 50, UserType),
                GetDBParamString("@AndSql", 50, AndSql)};

            return RunProcTable("spOMS_Bas_GetCollectionList", fParams);
        }

        /// <summary>
        ///  加入归集
        /// </summary>
        /// <returns></returns>
        public static string Add2Collection(string CompanyID, string ExhibitionID, string ExhibitionBatchID, string UserID, string UserType,
            string StyleID, string IsStyle)
        {
            // Toggles a favourite: the SQL looks for a matching row and deletes it if found,
            // otherwise it inserts one stamped with getdate(). For IsStyle '1' the ID stays in
            // @StyleID and @MaterialID is blanked; otherwise the ID moves to @MaterialID and
            // @StyleID is blanked, which fits the isnull(...,'') comparisons so NULL columns count
            // as empty. The final SELECT yields the found row's ID after a delete; after an insert
            // @CollectID is still NULL and the isnull default comes back instead.
            const string strSql = @"
DECLARE @MaterialID VARCHAR( 50 )
DECLARE @CollectID INT

IF ( @IsStyle = '1' )
  BEGIN
    SET @MaterialID = '';
  END
ELSE
  BEGIN
    SET @MaterialID = @StyleID;
    SET @StyleID    = '';
  END

SELECT           @CollectID    = id
FROM             SD_Web_MyCollection
WHERE            CompanyID = @CompanyID
AND              ExhibitionID = @ExhibitionID
AND              UserID = @UserID
AND              SourceType = @UserType
AND              isnull( StyleID, '' ) = @StyleID
AND              isnull( MaterialID, '' ) = @MaterialID

IF ( isnull( @CollectID, '' ) = '' )
  BEGIN
    INSERT INTO SD_Web_MyCollection(CompanyID, ExhibitionID, UserID, SourceType, MaterialID,
                  StyleID, ModifyDTM )
    VALUES      ( @CompanyID, @ExhibitionID, @UserID, @UserType, @MaterialID, @StyleID, getdate( ) )
  END
ELSE
  Delete from SD_Web_MyCollection where ID = @CollectID

Select isnull( @CollectID, '' ) CollectID
";
            IDbDataParameter[] fParams = new IDbDataParameter[] { 
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@ExhibitionID", 50, ExhibitionID),
                GetDBParamString("@UserID", 50, UserID),
                GetDBParamString("@UserType", 50, UserType),
                GetDBParamString("@StyleID", 50, StyleID),
                GetDBParamString("@IsStyle", 50, IsStyle)};
            DataTable dtbl = ExecuteQuery(strSql, fParams);
            
            // An empty result, as judged by LgcBase.isNull, gives an empty string; otherwise the
            // first cell of the first row is returned as text.
            if (LgcBase.isNull(dtbl))
            {
                return "";
            }
            else
            {
                return dtbl.Rows[0][0].ToString();
            }
        }

        /// <summary>
        /// 取消归集
        /// </summary>
        /// <returns></returns>
        public static int DeleteCollection(string CompanyID, string ExhibitionID, string ExhibitionBatchID, string UserID, string UserType,
            string StyleID, string IsStyle)
        {
            // Unlike Add2Collection this only deletes. It removes every row that matches the user,
            // the source type and the style or material chosen by IsStyle, and returns the
            // affected-row count that ExecuteNonQuery reports.
            const string strSql = @"
DECLARE @MaterialID VARCHAR( 50 )
DECLARE @CollectID INT

IF ( @IsStyle = '1' )
  BEGIN
    SET @MaterialID = '';
  END
ELSE
  BEGIN
    SET @MaterialID = @StyleID;
    SET @StyleID    = '';
  END

DELETE FROM SD_Web_MyCollection
WHERE       CompanyID = @CompanyID
AND         ExhibitionID = @ExhibitionID
AND         UserID = @UserID
AND         SourceType = @UserType
AND         isnull( StyleID, '' ) = @StyleID
AND         isnull( MaterialID, '' ) = @MaterialID
";
            IDbDataParameter[] fParams = new IDbDataParameter[] { 
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@ExhibitionID", 50, ExhibitionID),
                GetDBParamString("@UserID", 50, UserID),
                GetDBParamString("@UserType", 50, UserType),
                GetDBParamString("@StyleID", 50, StyleID),
                GetDBParamString("@IsStyle", 50, IsStyle)};
            return ExecuteNonQuery(strSql, fParams);
        }
        #endregion

        #region 显示货品接口
        /// <summary>
        ///  展示货品主页面
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="ExhibitionID"></param>
        /// <param name="ExhibitionBatchID"></param>
        /// <param name="BillNo"></param>
        /// <returns></returns>
        public static DataSet GetUserOrder(string CompanyID, string ExhibitionID, string ExhibitionBatchID,
            string BillNo, string AndSql)
        {
            IDbDataParameter[] fParams = new IDbDataParameter[] { 
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@ExhibitionID", 50, ExhibitionID),
                GetDBParamString("@BatchID", 50, ExhibitionBatchID),
                GetDBParamString("@BillNo", 50, BillNo),
                GetDBParamString("@AndSql", 50, AndSql)};

            return RunProc("spOMS_Bill_GetUserOrder", fParams);
        }
        /// <summary>
        /// 删除货品
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="ExhibitionID"></param>
        /// <param name="ExhibitionBatchID"></param>
        /// <param name="BillNo"></param>
        /// <param name="StyleID"></param>
        /// <param name="IsStyle"></param>
        /// <returns></returns>
        public static int DeleteStyle(string CompanyID, string ExhibitionID, string ExhibitionBatchID,
            string BillNo, string StyleID, string IsStyle)
        {
            IDbDataParameter[] fParams = new IDbDataParameter[] { 
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@ExhibitionID", 50, ExhibitionID),
                GetDBParamString("@BillNo", 50, BillNo),
                GetDBParamString("@StyleID", 50, StyleID),
                GetDBParamString("@IsStyle", 50, IsStyle)};

            // The procedure's first value, read by GetFirst, is converted with Util.ToInt; a value
            // that LgcBase.isNull treats as empty yields 0.
            DataSet ds = RunProc("spOMS_Bill_DeleteStyle", fParams);
            
            string str = GetFirst(ds);
            if (!LgcBase.isNull(str))
            {
                return Util.ToInt(str);
            }
            return 0;
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' literal in the SQL text
        /// that AddStyle builds; null becomes an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Parses with invariant culture and NumberStyles.Number, so a sign, a decimal point and
        /// thousands separators are accepted, then writes the number back in invariant form:
        /// "1,200.50" becomes "1200.50". Anything unparsable, null included, becomes "0", which
        /// keeps the unquoted Qty slot of the INSERT numeric.
        /// </summary>
        private static string SqlNumber(string value)
        {
            decimal number;
            if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
            {
                return number.ToString(CultureInfo.InvariantCulture);
            }
            return "0";
        }

        /// <summary>
        ///  给单据添加货品
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="ExhibitionID"></param>
        /// <param name="ExhibitionBatchID"></param>
        /// <param name="BillNo"></param>
        /// <param name="StyleID"></param>
        /// <param name="IsStyle"></param>
        /// <returns></returns>
        public static BaseModel AddStyle(string CompanyID, string ExhibitionID, string ExhibitionBatchID,
            string BillNo, string StyleID, string IsStyle, string Price
            , string BalaPrice, string RetailPrice, string DisCount, List<string[]> table)
        {
            BaseModel bm = new BaseModel();

            // An empty discount is stored as "0" in the Discount column of every colour row.
            if (LgcBase.isNull(DisCount))
            {
                DisCount = "0";
            }
            
            // Both temp tables are created in this first batch on the transaction's connection, so
            // the later INSERT batch and spOMS_Bill_AddStyle, which run in the same session, can
            // see them.
            string strSql = @"

CREATE TABLE #StyleColor(
                          Sequence VARCHAR( 50 ), StyleID VARCHAR( 50 ),
                          MaterialID VARCHAR( 50 ), ColorID VARCHAR( 50 ), Qty int, PayAmount numeric(24,6),
                          Price VARCHAR( 50 ),RetailPrice VARCHAR( 50 ), BalaPrice VARCHAR( 50 ),
                          Discount VARCHAR( 50 ), Discount2 VARCHAR( 50 ));

CREATE TABLE #StyleColorSize(
                              StyleID VARCHAR( 50 ), MaterialID VARCHAR( 50 ),
                              ColorID VARCHAR( 50 ), SizeID VARCHAR( 50 ),
                              Qty INT );
";
            // One row per colour. Sequence is always '0'; the fifth value is the pay amount, and
            // Discount2 is left empty: no column of the table holds the remark.
            string insertStyleColor = "INSERT INTO #StyleColor VALUES ('0', '{0}', '{1}', '{2}', {3}, {4}, '{5}', '{6}', '{7}', '{8}', '{9}'); ";

            // One row per colour and size with a positive quantity; IsStyle decides whether the ID
            // lands in the first (StyleID) or second (MaterialID) slot.
            string insertStyleColorSize = "INSERT INTO #StyleColorSize VALUES ( '{0}', '{1}', '{2}', '{3}', {4} ); ";

            string sCommand = "";
            //尺码列表
            string[] sizes = table[0];

            // Column 0 is the colour, column 3 the colour quantity and column 5 the remark; size
            // quantities start at column 6, and table[0] holds the size ID at the same index. So
            // table needs a header row, and each data row needs at least six entries and no more
            // entries than the header.
            int sizeStartIndex = 6;

            //每条数据为一个颜色数量明细  颜色 SKU数 条码 数量
            int i = 1;
            // Data rows start at index 1. Example: with "S" at header index 6 and "M" at 7, a row
            // {"RED", .., .., "5", .., .., "3", "2"} adds size rows RED/S 3 and RED/M 2, then one
            // colour row RED with Qty 5, taken from column 3 and not from the size sum.
            while (i < table.Count)
            {
                string[] one = table[i];//1行
                string ColorID = one[0];//颜色ID
                string SKUCount = one[1];//每个颜色SKU数
                string BarCode = one[2];//BarCode
                string Qty = one[3];//数量
                string Remark = one[5];//备注
                decimal PayAmount = 0;//实付金额

                // A colour whose quantity is 0 or less after Util.ToInt is skipped entirely, so
                // none of its size cells are written either.
                if (Util.ToInt(Qty) <= 0)
                {
                    i++;
                    continue;
                }

                int rowlength = one.Length;
                //非颜色 尺码的列都是尺码
                for (int n = sizeStartIndex; n < rowlength; n++)
                {

                        string sizeid = sizes[n];
                        // Each size cell is the quantity for that size; a blank or non-numeric
                        // cell counts as 0 and adds no row.
                        int sizeqty1 = Util.ToInt(one[n]);
                        if (sizeqty1 <= 0)
                        {
                            continue;
                        }
                        sCommand += string.Format(insertStyleColorSize,
                              SqlText(IsStyle == "1" ? StyleID : ""),
                              SqlText(IsStyle == "1" ? "" : StyleID),
                              SqlText(ColorID), SqlText(sizeid), sizeqty1);


                }

                // The colour row is appended after its size rows. IsStyle again picks the StyleID
                // or MaterialID slot, Qty passes through SqlNumber unquoted, and PayAmount is
                // written as invariant text, here always 0.
                sCommand += string.Format(insertStyleColor, 
                    SqlText(IsStyle == "1" ? StyleID : ""),
                    SqlText(IsStyle != "1" ? StyleID : ""),
                    SqlText(ColorID), SqlNumber(Qty), PayAmount.ToString(CultureInfo.InvariantCulture),
                    SqlText(Price), SqlText(RetailPrice), SqlText(BalaPrice), SqlText(DisCount), ""
                    );

                i++;
            }

            DataSet ds2 = null;
            // One connection carries the temp-table batch, the inserts and the procedure call,
            // because session temp tables are not visible from another connection.
            IDbConnection con = DBACCESS.DataAccess.GetConn(LgcBase.ConnString);

            try
            {
                IDbTransaction tran = DBACCESS.DataAccess.OpenTrans(con);
                int colorNonQueryCount = 0;
               
                try
                {
                    // Order matters: the CREATE batch must run before the INSERT batch, and both
                    // must run before the procedure that follows.
                    colorNonQueryCount = DBACCESS.DataAccess.TranExecuteNonQuery(tran, strSql);
                    colorNonQueryCount += DBACCESS.DataAccess.TranExecuteNonQuery(tran, sCommand);

                    IDbDataParameter[] fParams = new IDbDataParameter[] { 
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@ExhibitionID", 50, ExhibitionID),
                GetDBParamString("@BillNo", 50, BillNo)};
                    
                    ds2 = DBACCESS.DataAccess.TranRunProc("spOMS_Bill_AddStyle", fParams, tran);

                    tran.Commit();
                }
                catch (Exception e)
                {
                    // Any failure rolls back the inserts and whatever the procedure did, then
                    // rethrows. The inner finally closes the connection, and the outer one
                    // disposes it even if opening the transaction fails.
                    tran.Rollback();
                    colorNonQueryCount = 0;
                    throw e;
                }
                finally
                {
                    DBACCESS.DataAccess.Close(con);
                }
            }
            finally
            {
                if (con != null)
                {
                    con.Dispose();
                }
            }




            // A non-empty first value from the procedure marks failure. "-1" means the bill was
            // not found and gets a message naming BillNo; other codes set IsOK false with no
            // message. An empty value returns bm as constructed.
            string str = GetFirst(ds2);
            if (!LgcBase.isNull(str))
            {
                bm.IsOK = false;
                switch (str)
                {
                    case "-1":
                        bm.Msg = "没有查询到客户订单[" + BillNo + "] 请尝试重新登录!";
                        break;
                }
                return bm;
            }

            return bm;
        }


        public static DataSet GetStyleSizeQtyWithUser(string CompanyID, string ExhibitionID, string ExhibitionBatchID,
            string BillNo, string StyleID, string IsStyle)
        {
            // Returns three result sets for one bill line: quantities per colour and size, their
            // total, and the user's favourite ID for the same style or material. The total is NULL
            // when nothing matches, since SUM over no rows is NULL. The favourite is found through
            // the bill master, matching its Operator and SourceType to the favourite's UserID and
            // SourceType. In material mode the second set reports an empty StyleID because
            // @StyleID was blanked.
            const string strSql = @"
DECLARE @MaterialID VARCHAR( 50 )

IF ( @IsStyle = '1' )
  BEGIN
    SET @MaterialID = '';
  END
ELSE
  BEGIN
    SET @MaterialID = @StyleID;
    SET @StyleID    = '';
  END

--输出1:颜色尺码数量
SELECT b.ColorID, a.SizeID, a.Qty
FROM   SD_Web_OrderSize a
       INNER JOIN SD_Web_OrderDetail b
         ON a.CompanyID = b.CompanyID AND a.BillNo = b.BillNo AND a.Sequence = b.Sequence
WHERE  b.CompanyID = @CompanyID
AND    b.ExhibitionID = @ExhibitionID
AND    b.BillNo = @BillNo
AND    isnull( b.MaterialID, '' ) = @MaterialID
AND    isnull( b.StyleID, '' ) = @StyleID

--输出2:总数量
SELECT @StyleID StyleID,Sum(a.Qty) Qty
FROM   SD_Web_OrderSize a
       INNER JOIN SD_Web_OrderDetail b
         ON a.CompanyID = b.CompanyID AND a.BillNo = b.BillNo AND a.Sequence = b.Sequence
WHERE  b.CompanyID = @CompanyID
AND    b.ExhibitionID = @ExhibitionID
AND    b.BillNo = @BillNo
AND    isnull( b.MaterialID, '' ) = @MaterialID
AND    isnull( b.StyleID, '' ) = @StyleID

--输出3:查询收藏状态
SELECT ID AS CollectID
FROM   SD_Web_MyCollection a
       INNER JOIN SD_Web_OrderMaster b
         ON a.CompanyID = b.CompanyID
         AND a.ExhibitionID = b.ExhibitionID
         AND a.UserID = b.Operator
         AND a.SourceType = b.SourceType
WHERE  a.CompanyID = @CompanyID
AND    b.BillNo = @BillNo
AND    a.ExhibitionID = @ExhibitionID
AND    isnull(StyleID, '') = @StyleID
AND    isnull(MaterialID, '') = @MaterialID
";

            IDbDataParameter[] fParams = new IDbDataParameter[] { 
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@ExhibitionID", 50, ExhibitionID),
                GetDBParamString("@BillNo", 50, BillNo),
                GetDBParamString("@StyleID", 50, StyleID),
                GetDBParamString("@IsStyle", 50, IsStyle)};

            return ExecDataSetQuery(strSql, fParams);
        }
        #endregion

        #region 订单查询
        /// <summary>
        /// 查询单号  包含创建
        /// </summary>
        /// <returns></returns>
        public static BaseModel GetUserBillNo(string CompanyID, string ExhibitionID, string ExhibitionBatchID,
            string UserID, string UserType,string VendCustID, string OperationAreaID)
        {
            BaseModel bm = new BaseModel();
            IDbDataParameter[] fParams = new IDbDataParameter[] { 
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@ExhibitionID", 50, ExhibitionID),
                GetDBParamString("@BatchID", 50, ExhibitionBatchID),
                GetDBParamString("@UserID", 50, UserID),
                GetDBParamString("@UserType", 50, UserType),
                GetDBParamString("@VendCustID", 50, VendCustID),
                GetDBParamString("@OperationAreaID", 50, OperationAreaID)};

            // The procedure's first value is either the user's bill number or a status code.
            DataSet ds = RunProc("spOMS_Bill_GetUserBillNo", fParams);
            string str = LgcBase.GetFirst(ds);
            if (LgcBase.isNull(str))
            {
                //没有获取到单号
                bm.IsOK = false;
                bm.Msg = "查询单号失败,位置错误";
                return bm;
            }
            else
            {
                // "-6" and "7" are failure codes with their own messages. Any other non-empty
                // value is taken as the bill number and returned in Msg, with IsOK left as
                // constructed.
                if (str == "-6")
                {
                    //客户未知.
                    bm.IsOK = false;
                    bm.Msg = str + " 客户类型未知";
                    return bm;
                }
                else if (str == "7")
                {
                    bm.IsOK = false;
                    bm.Msg = str + " 没有此订货会用户";
                    return bm;
                }
                else
                {
                    bm.Msg = str;
                    return bm;
                }
            }
        }

        public static DataTable GetUserBillCount(string CompanyID, string ExhibitionID, string ExhibitionBatchID,
            string BillNo)
        {
            IDbDataParameter[] fParams = new IDbDataParameter[] { 
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@ExhibitionID", 50, ExhibitionID),
                GetDBParamString("@BillNo", 50, BillNo)};

            return RunProcTable("spOMS_Bill_GetUserOrderCount", fParams);
        }
        #endregion
    }
}
