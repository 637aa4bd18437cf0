/*
 * Reads card-check plans and master data for synchronization. Each query is scoped to one company,
 * and queries on language-specific tables are also scoped to LgcBase.SysLang. Plans come first as
 * a list of bill headers, then as header and detail result sets for chosen bills. GetBillNoParams
 * turns the chosen bills' comma-separated numbers into numbered parameters. Master data is fetched
 * either in full or only for rows changed after a given ModifyDTM string. Every query is built and
 * run through LgcBase's parameter and execution helpers.
 */
using DBACCESS;
using System.Collections.Generic;
using System.Data;

namespace LgcsFAI
{
    public class LgcDataSyn : LgcBase
    {
        public static DataTable GetPlanList(string CompanyID)
        {
            // Lists only headers whose BillStatus is '4', with the most recently modified first.
            string sql = "select BillNo,ccsCode,ccsName from FIFA_CHK_CardCheckScheme_M  where BillStatus = '4' and CompanyID = @CompanyID order by ModifyDTM desc";
            IDbDataParameter[] dbParameters = {
                                                LgcBase.GetDBParamString("@CompanyID", 50,CompanyID)
                                              };
            return LgcBase.ExecuteQuery(sql, dbParameters);
        }

        public static DataSet GetPlanDetail(string CompanyID, string ids)
        {
            // A list is used because GetBillNoParams appends one parameter per bill number after
            // @Lan and @CompanyID.
            List<IDbDataParameter> dbParameters = new List<IDbDataParameter>();
            dbParameters.Add(LgcBase.GetDBParamInt("@Lan", LgcBase.SysLang));
            dbParameters.Add(LgcBase.GetDBParamString("@CompanyID", 50, CompanyID));
            string idParams = GetBillNoParams(ids, dbParameters);
            // Returns two result sets in this order: the matching headers, then their detail lines
            // joined to vwFIFA_Card_Unique for card code and name in the current language. Both IN
            // lists reuse the same parameter names, so each bill parameter is bound once. The
            // inner join drops detail lines that have no card row in that view.
            string sql = "select BillNo,BillDate,ccsCode,ccsName,ModifyDTM from FIFA_CHK_CardCheckScheme_M "
                + " where BillNo in (" + idParams + ") and CompanyID = @CompanyID"
                + "\r\n"
                + "\r\nSELECT   a.BillNo, a.Sequence, a.AssetCardID, c.AssetCardCode, c.AssetCardName"
                 + "\r\nFROM     FIFA_CHK_CardCheckScheme_D a"
                 + "\r\n         INNER JOIN FIFA_CHK_CardCheckScheme_M b ON b.CompanyID = @CompanyID AND a.BillNo = b.BillNo"
                + "\r\n         INNER JOIN vwFIFA_Card_Unique c ON a.AssetCardID = c.AssetCardID AND c.Lan=@Lan AND c.CompanyID = @CompanyID"
                + "\r\nWHERE    a.CompanyID = @CompanyID AND b.BillNo in (" + idParams + ") ";
            return LgcBase.ExecDataSetQuery(sql, dbParameters.ToArray());
        }

        /// <summary>
        /// 将逗号分隔的单号转为参数列表
        /// </summary>
        /// <param name="ids">单号</param>
        /// <param name="dbParameters">参数</param>
        /// <returns></returns>
        private static string GetBillNoParams(string ids, List<IDbDataParameter> dbParameters)
        {
            // Builds the placeholders from a comma-separated string, trimming spaces and single
            // quotes from each item. For example, " A01, 'A02'" adds @BillNo0 = A01 and @BillNo1 =
            // A02 and returns "@BillNo0,@BillNo1". Duplicates and empty items still get their own
            // parameter.
            List<string> names = new List<string>();
            if (!isNull(ids))
            {
                foreach (string id in ids.Split(','))
                {
                    string billNo = id.Trim().Trim('\'').Trim();
                    string name = "@BillNo" + names.Count;
                    names.Add(name);
                    dbParameters.Add(LgcBase.GetDBParamString(name, 50, billNo));
                }
            }
            // When isNull rejects ids, no placeholders exist and the IN list becomes (NULL), which
            // matches no rows instead of leaving empty parentheses.
            if (names.Count == 0)
            {
                return "NULL";
            }
            return string.Join(",", names);
        }


        public static DataSet GetBaseData1(string CompanyID, string ModifyDTM)
        {
            // Returns four result sets in fixed order, each with ID, Code and Name: asset states,
            // asset types, departments, use states. A null or empty @ModifyDTM returns every row;
            // any other value returns only rows modified after it.
            string sql = @"
Select AssetStateID ID,AssetStateCode Code,AssetStateName Name From FIFA_Bas_AssetState where Lan=@Lan AND CompanyID = @CompanyID and (isnull(@ModifyDTM,'')='' or ModifyDTM>@ModifyDTM)
Select AssetTypeID ID,AssetTypeCode Code,AssetTypeName Name From FIFA_Bas_AssetType where Lan=@Lan AND CompanyID = @CompanyID and (isnull(@ModifyDTM,'')='' or ModifyDTM>@ModifyDTM)
Select DepartMentID ID,DepartMentCode Code,DepartMentName Name From Bas_DepartMent where Lan=@Lan AND CompanyID = @CompanyID and (isnull(@ModifyDTM,'')='' or ModifyDTM>@ModifyDTM)
Select UseStateID ID,UseStateCode Code,UseStateName Name From FIFA_Bas_UseState where Lan=@Lan AND CompanyID = @CompanyID and (isnull(@ModifyDTM,'')='' or ModifyDTM>@ModifyDTM)
";
            IDbDataParameter[] dbParameters = {
                                                LgcBase.GetDBParamInt("@Lan",LgcBase.SysLang),
                                                LgcBase.GetDBParamString("@CompanyID", 50,CompanyID),
                                                LgcBase.GetDBParamString("@ModifyDTM", 50,ModifyDTM)
                                              };
            return LgcBase.ExecDataSetQuery(sql, dbParameters);
        }

        public static DataTable GetBaseData_Personnel(string CompanyID, string ModifyDTM)
        {
            string sql = "Select PersonnelID ID,PersonnelCode Code,PersonnelName Name From Bas_Personnel where Lan=@Lan AND CompanyID = @CompanyID";
            // The filter is added only for strings longer than four characters, so "" or any value
            // of four characters or fewer returns all personnel. @ModifyDTM is bound either way
            // and is simply unreferenced when the clause is absent. ModifyDTM must not be null
            // here, since Length is read.
            if (ModifyDTM.Length > 4)
            {
                sql += " And ModifyDTM > @ModifyDTM ";
            }
            IDbDataParameter[] dbParameters = {
                                                LgcBase.GetDBParamInt("@Lan",LgcBase.SysLang),
                                                LgcBase.GetDBParamString("@CompanyID", 50,CompanyID),
                LgcBase.GetDBParamString("@ModifyDTM", 50,ModifyDTM)
                                              };
            return LgcBase.ExecuteQuery(sql, dbParameters);
        }


        public static DataTable GetBaseData_AssetCard(string CompanyID, string ModifyDTM)
        {
            // Uses the same incremental rule as GetBaseData_Personnel. It reads cards with their
            // type, departments, model, and keeper and location names from vwFIFA_Card_Unique.
            string sql = "Select AssetTypeID, AssetCardID ID,AssetCardCode Code,AssetCardName Name,AdscDpt,UseDept,Model,AdscDptName,KeepUserName,LocationName From vwFIFA_Card_Unique where Lan=@Lan AND CompanyID = @CompanyID";
            if (ModifyDTM.Length > 4)
            {
                sql += " And ModifyDTM > @ModifyDTM ";
            }
            IDbDataParameter[] dbParameters = {
                                                LgcBase.GetDBParamInt("@Lan",LgcBase.SysLang),
                                                LgcBase.GetDBParamString("@CompanyID", 50,CompanyID),
                LgcBase.GetDBParamString("@ModifyDTM", 50,ModifyDTM)
                                              };
            return LgcBase.ExecuteQuery(sql, dbParameters);
        }
    }
}
