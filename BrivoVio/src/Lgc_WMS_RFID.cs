/*
 * Tracks RFID binding records in WMS_RFID_StorerBindState for storer codes within a stock.
 * SaveStorerBindState inserts or updates a record keyed by BindID. MoveStorerQuery4StorerUp4RFID
 * returns a storer's details only when the latest unshelved record for that stock and storer has
 * state Y. UpdateStorerUpShelfState marks records as shelved, which takes them out of that check.
 * Results are the string "1" or a filled TableModel, and failed checks come back as a message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DBACCESS;
using LanguageResource;
using LgcWMS;
using BrivoVio.Model;

namespace BrivoVio
{
    public class Lgc_WMS_RFID : LgcBase
    {
        /// <summary>
        /// Decides between UPDATE and INSERT with a lookup on BindID, and both branches return "1"
        /// when at least one row changed, otherwise a message ending in the BindID. The update
        /// rewrites stock, storer, state and BindTime but leaves IsPutShelf and PutShelfTime as
        /// they were, so rebinding a record that is already shelved keeps it out of the unshelved
        /// check in MoveStorerQuery4StorerUp4RFID.
        /// </summary>
        public static string SaveStorerBindState(string BindID, string StorerCode, string BindState, string StockID)
        {
            string strSql = @"Select BindID From WMS_RFID_StorerBindState where BindID = @BindID";
            IDbDataParameter[] paras = new IDbDataParameter[]
            {
                GetDBParamString("@BindID", 100, BindID)
            };
            string exsit = DataAccess.ExecuteScalar<string>(ConnString, strSql, paras);
            // Any result other than the same BindID, including no matching row, falls through to
            // the insert.
            if (BindID == exsit)
            {
                string strSqlUpdate = @"
UPDATE WMS_RFID_StorerBindState
SET StockID = @StockID, StorerCode = @StorerCode, BindState = @BindState, ModifyDTM = getdate( ), BindTime = getdate( )
WHERE BindID = @BindID
";
                IDbDataParameter[] parasUpdate = new IDbDataParameter[]
                {
                    GetDBParamString("@BindID", 100, BindID),
                    GetDBParamString("@StorerCode", 100, StorerCode),
                    GetDBParamString("@BindState", 100, BindState),
                    GetDBParamString("@StockID", 100, StockID)
                };
                int r = DataAccess.ExecuteNonQuery(ConnString, strSqlUpdate, parasUpdate);
                if (r > 0)
                {
                    return "1";
                }
                else
                {
                    return "插入数据失败:" + BindID;
                }
            }
            else
            {
                // New rows start with IsPutShelf 0 and all three timestamps set to now, so they
                // qualify for the latest-unshelved lookup straight away.
                string strSqlInsert = @"
INSERT INTO WMS_RFID_StorerBindState( BindID, StockID, StorerCode, BindState, IsPutShelf, BindTime, PutShelfTime, ModifyDTM )
  SELECT @BindID BindID, @StockID StockID, @StorerCode StorerCode, @BindState BindState, 0 IsPutShelf, getdate( ) BindTime, getdate( ) PutShelfTime, getdate( ) ModifyDTM
";
                IDbDataParameter[] parasInsert = new IDbDataParameter[]
                {
                    GetDBParamString("@BindID", 100, BindID),
                    GetDBParamString("@StorerCode", 100, StorerCode),
                    GetDBParamString("@BindState", 100, BindState),
                    GetDBParamString("@StockID", 100, StockID)
                };
                int r = DataAccess.ExecuteNonQuery(ConnString, strSqlInsert, parasInsert);
                if (r > 0)
                {
                    return "1";
                }
                else
                {
                    return "插入数据失败:" + BindID;
                }
            }
        }

        /// <summary>
        /// 库存转移确认查询转储信息
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="UserID"></param>
        /// <param name="StockID"></param>
        /// <param name="StorerCode"></param>
        /// <returns></returns>
        public static TableModel MoveStorerQuery4StorerUp4RFID(string CompanyID, string UserID, string StockID, string StorerCode)
        {
            TableModel table = new TableModel();
            // The storer must exist and be enabled (AllowUsed = 1) for this company and stock;
            // otherwise the caller gets IsOK false and the bind check is never reached.
            string strSql1 = "Select StorerID From Wms_Bas_Storer where CompanyID = @CompanyID and StockID = @StockID and StorerCode = @StorerCode and AllowUsed = 1 ";
            IDbDataParameter[] paras1 = new IDbDataParameter[]
            {
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@StockID", 100, StockID),
                GetDBParamString("@StorerCode", 100, StorerCode)
            };
            string storerID = DataAccess.ExecuteScalar<string>(ConnString, strSql1, paras1);
            if (isNull(storerID))
            {
                table.IsOK = false;
                table.Msg = "储位[" + StorerCode + "]不存在或者储位不可用!";
                return table;
            }
            // The subquery finds the newest BindTime for the stock and storer, and the outer
            // filter keeps a row at that time only if it is still unshelved. If the newest bind is
            // already shelved, the scalar is empty and the check below fails even when an older
            // unshelved row exists.
            string strSql2 = @"
SELECT BindState
  FROM WMS_RFID_StorerBindState
 WHERE IsPutShelf = 0 And BindTime =
          (SELECT max (BindTime)
             FROM WMS_RFID_StorerBindState
            WHERE     StockID = @StockID
                  AND StorerCode = @StorerCode)
";
            IDbDataParameter[] paras2 = new IDbDataParameter[]
            {
                GetDBParamString("@StockID", 100, StockID),
                GetDBParamString("@StorerCode", 100, StorerCode)
            };
            string strBindState = DataAccess.ExecuteScalar<string>(ConnString, strSql2, paras2);
            // isNull is tested first so ToUpper is never called on a missing value, and the
            // comparison accepts either y or Y.
            if (isNull(strBindState) || "Y" != strBindState.ToUpper())
            {
                table.IsOK = false;
                table.Msg = "胶框[" + StorerCode + "]没有完成RFID绑定!";
                return table;
            }
            // The self-join adds the parent storer's code as ParentStorerCode, and a storer
            // without a parent gets NULL there.
            string strSql = @"
SELECT a.*,b.StorerCode As ParentStorerCode
FROM   Wms_Bas_Storer a LEFT JOIN Wms_Bas_Storer b ON a.ParentStorerID = b.StorerID
WHERE  a.CompanyID = @CompanyID
AND    a.StockID = @StockID
AND    a.StorerCode = @StorerCode
";
            IDbDataParameter[] paras = new IDbDataParameter[]
            {
                GetDBParamString("@CompanyID", 50, CompanyID),
                GetDBParamString("@StockID", 100,StockID),
                GetDBParamString("@StorerCode",50,StorerCode)
            };
            table.table = LgcBase.ExecutQuery(strSql, paras);
            return table;
        }

        /// <summary>
        /// 更新上架状态
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="StockID"></param>
        /// <param name="StoreCodeList"></param>
        /// <returns></returns>
        public static string UpdateStorerUpShelfState(string CompanyID, string StockID, string StoreCodeList)
        {
            string strSql = @"
UPDATE WMS_RFID_StorerBindState
SET IsPutShelf = 1, ModifyDTM = getdate(), PutShelfTime = getdate()
WHERE StockID = @StockID and StorerCode in ({0})
";
            // Example: "'A01', A02,," trims to "'A01', A02" and splits into "'A01'" and " A02".
            // Each piece loses its spaces and single quotes, which gives @StorerCode0 = A01,
            // @StorerCode1 = A02 and the clause IN (@StorerCode0,@StorerCode1).
            StoreCodeList = StoreCodeList.Trim(',');
            List<IDbDataParameter> paraList = new List<IDbDataParameter>();
            paraList.Add(GetDBParamString("@StockID", 100, StockID));
            List<string> paraNames = new List<string>();
            foreach (string code in StoreCodeList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Names are numbered from the running count, so every code gets its own parameter
                // and no code text is placed into the SQL itself.
                string paraName = "@StorerCode" + paraNames.Count;
                paraNames.Add(paraName);
                paraList.Add(GetDBParamString(paraName, 100, code.Trim().Trim('\'')));
            }
            int r = 0;
            // With no codes the statement is skipped and r stays 0, so an empty list returns the
            // failure message.
            if (paraNames.Count > 0)
            {
                r = DataAccess.ExecuteNonQuery(ConnString, string.Format(strSql, string.Join(",", paraNames.ToArray())), paraList.ToArray());
            }
            // One updated row is enough for "1"; codes that match nothing are not reported.
            if (r > 0)
            {
                return "1";
            }
            else
            {
                return "插入数据失败";
            }
        }

    }
}
