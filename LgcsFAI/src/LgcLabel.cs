/*
 * Routes string labels to logic methods, passing positional string arguments from list by index.
 * Each dispatcher returns a BaseModel or TableModel. An unknown label yields IsOK false, with the
 * dispatcher name and label in Msg. The sync queries that take a ModifyDTM also return the
 * database time in Msg. DataTable2StringList flattens a table into a header row plus string rows.
 */
using DBACCESS;
using LgcsFAI.Model;
using System.Collections.Generic;
using System.Data;
using Utility;

namespace LgcsFAI
{
    public class LgcLabel : LgcBase
    {
        public static BaseModel ExcuteByLabel(string Label, List<string> list)
        {
            BaseModel re = new BaseModel();
            string[] arr = list.ToArray();
            switch (Label)
            {
                case "User_GetModuleRight":
                    // list[0] is CompanyID and list[1] is UserID. A list shorter than the indexes
                    // a case reads throws ArgumentOutOfRangeException, here and in the other
                    // dispatchers.
                    re = LgcUser.GetModuleRight2(list[0], list[1]);
                    break;
                default:
                    re.IsOK = false;
                    re.Msg = "ExcuteByLabel:标签不存在:" + Label;
                    break;
            }
            return re;
        }

        public static TableModel GetTableByLabel(string Label, List<string> list)
        {
            TableModel re = new TableModel();
            switch (Label)
            {
                case "DataSyn_GetPlanList":
                    re.table = LgcDataSyn.GetPlanList(list[0]);
                    break;
                case "DataSyn_GetBaseData_Personnel":
                    re.table = LgcDataSyn.GetBaseData_Personnel(list[0], list[1]);
                    // The database time is read after the table is loaded and returned in Msg, so
                    // the caller gets a server clock value alongside the changed rows.
                    re.Msg = LgcBase.GetDBTime();
                    break;
                case "DataSyn_GetBaseData_AssetCard":
                    re.table = LgcDataSyn.GetBaseData_AssetCard(list[0], list[1]);
                    re.Msg = LgcBase.GetDBTime();
                    break;
                default:
                    re.IsOK = false;
                    re.Msg = "GetTableByLabel:标签不存在:" + Label;
                    break;
            }
            return re;
        }

        public static TableModel GetTablesByLabel(string Label, List<string> list)
        {
            TableModel re = new TableModel();
            switch (Label)
            {
                case "DataSyn_GetBaseData1":
                    re.ds = LgcDataSyn.GetBaseData1(list[0], list[1]);
                    re.Msg = LgcBase.GetDBTime();
                    break;
                case "DataSyn_GetPlanDetail":
                    // No timestamp is returned here; list[1] is the comma-separated bill number
                    // string that GetBillNoParams splits.
                    re.ds = LgcDataSyn.GetPlanDetail(list[0], list[1]);
                    break;
                default:
                    re.IsOK = false;
                    re.Msg = "GetTablesByLabel:标签不存在:" + Label;
                    break;
            }
            return re;
        }

        public static BaseModel SubmitTableByLabel(string Label, List<string> list, List<string[]> table)
        {
            BaseModel re = new BaseModel();
            switch (Label)
            {
                case "Bill_CreateCardCheckBill":
                    // list[0] through list[2] and the submitted rows pass straight through, and
                    // the returned BaseModel replaces re.
                    re = LgcBill.CreateCardCheckBill(list[0], list[1], list[2], table);
                    break;
                default:
                    re.IsOK = false;
                    re.Msg = "SubmitTableByLabel:标签不存在:" + Label;
                    break;
            }
            return re;
        }

        public static BaseModel SubmitTablesByLabel(string Label, List<string> list, List<string[]> table0, List<string[]> table1, List<string[]> table2)
        {
            BaseModel re = new BaseModel();
            switch (Label)
            {
                case "aaa":
                    break;
                default:
                    re.IsOK = false;
                    re.Msg = "SubmitTablesByLabel:标签不存在:" + Label;
                    break;
            }
            return re;
        }



        public static void DataTable2StringList(List<string[]> list, DataTable dt)
        {
            // A null table or a null target list adds nothing.
            if (dt == null || null == dt.Columns)
            {
                return;
            }
            if (null == list)
            {
                return;
            }
            string[] columns = new string[dt.Columns.Count];
            int i = 0;
            foreach (DataColumn item in dt.Columns)
            {
                columns[i] = item.ColumnName;
                i++;
            }
            // The first array holds the column names, so a 2-column, 3-row table adds 4 arrays.
            // Each later array follows the table's column order.
            list.Add(columns);

            foreach (DataRow dr in dt.Rows)
            {
                string[] strs = new string[dt.Columns.Count];
                int ii = 0;
                foreach (object o in dr.ItemArray)
                {
                    // Each cell, DBNull values included, goes through Util.FormatDBdata to become
                    // text.
                    strs[ii] = Util.FormatDBdata(o);
                    ii++;
                }
                list.Add(strs);
            }
        }
    }
}
