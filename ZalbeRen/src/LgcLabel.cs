/*
 * Routes client requests by an exact match on a label string to static methods of LgcBill,
 * LgcStyle, LgcUser, LgcOther and LgcReport, passing the three ID strings through unchanged. Extra
 * arguments come by position from list. The results are wrapped in a BaseModel or TableModel for
 * the caller. Unknown labels set IsOK to false and a Msg naming the entry method and the label, in
 * every entry point except GetTablesByTables. DataTable2StringList flattens a DataTable into
 * string arrays: one header row of column names, then one formatted array per data row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalbeRen.Model;
using System.Data;

namespace ZalbeRen
{
    /// <summary>
    /// 此文件按标签名区分不同的逻辑
    /// </summary>
    public class LgcLabel : LgcBase
    {
        /// <summary>
        /// 修改数据
        /// </summary>
        /// <param name="Label"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public static BaseModel ExcuteByLabel(String CompanyID, String ExID, String ExBatchID, String Label, List<string> list)
        {
            // The model starts empty; each case either sets fields on it or replaces it outright
            // with the model the callee returns.
            BaseModel model = new BaseModel();
            string[] param = list.ToArray();
            int ret = -1;
            DataTable dt = null;
            DataRow dr = null;
            // Matching is exact and case-sensitive. Arguments are read from list by index, so list
            // must hold at least as many items as the chosen case reads, or the List indexer
            // throws ArgumentOutOfRangeException.
            switch (Label) { 
                //提交合集
                case "Bill_Add2Collection":
                    // The string returned by Add2Collection becomes Msg directly; nothing here
                    // sets IsOK or IsAsk for this case.
                    model.Msg = LgcBill.Add2Collection(CompanyID, ExID, ExBatchID, list[0], list[1], list[2], list[3]);
                    break;
                //取消合集
                case "Bill_CancelCollection":
                    // A count of zero or less means nothing was deleted: IsAsk is raised and Msg
                    // says nothing was found. For example, ret = 0 gives IsAsk true and MsgList
                    // ["0"], while ret = 3 leaves IsAsk untouched and gives MsgList ["3"].
                    ret = LgcBill.DeleteCollection(CompanyID, ExID, ExBatchID, list[0], list[1], list[2], list[3]);
                    if (ret <= 0)
                    {
                        model.IsAsk = true;
                        model.Msg = "没有找到!";
                    }
                    // The count is appended whatever its value, so callers can always read it as
                    // MsgList[0].
                    model.MsgList.Add(ret + "");
                    break;
                case "Bill_DeleteStyle":
                    // Same handling as the collection cancel above, but DeleteStyle takes only
                    // three list items.
                    ret = LgcBill.DeleteStyle(CompanyID, ExID, ExBatchID, list[0], list[1], list[2]);
                    if (ret <= 0)
                    {
                        model.IsAsk = true;
                        model.Msg = "没有找到!";
                    }
                    model.MsgList.Add(ret + "");
                    break;
                case "Bill_GetUserBillNo":
                    // The model from GetUserBillNo replaces the one built above, so its flags and
                    // messages come entirely from LgcBill.
                    model = LgcBill.GetUserBillNo(CompanyID, ExID, ExBatchID, list[0], list[1], list[2], list[3]);
                    break;
                case "Bill_GetUserBillCount":
                    dt = LgcBill.GetUserBillCount(CompanyID, ExID, ExBatchID, list[0]);
                    // When isNull(dt) is true, three "0" entries are added so that MsgList has the
                    // same three-item shape as in the found case.
                    if (isNull(dt))
                    {
                        model.MsgList.Add("0");
                        model.MsgList.Add("0");
                        model.MsgList.Add("0");
                    }
                    else
                    {
                        // Only the first row is read. MsgList gets StyleCount, QtyAll and
                        // PayAmount in that order; concatenating with "" turns a DBNull value into
                        // an empty string.
                        dr = dt.Rows[0];
                        model.MsgList.Add(dr["StyleCount"] + "");
                        model.MsgList.Add(dr["QtyAll"] + "");
                        model.MsgList.Add(dr["PayAmount"] + "");
                    }
                    break;
                // Sets IsOK to false and Msg to the method-prefixed error text, so the caller can
                // tell which dispatcher rejected the label.
                default: model.IsOK = false;
                    model.Msg = "ExcuteByLabel:标签不存在:" + Label;
                    break;
            } 
            return model;
        }
        /// <summary>
        /// 查询单表数据
        /// </summary>
        /// <param name="Label"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public static TableModel GetTableByLabel(String CompanyID, String ExID, String ExBatchID, String Label, List<string> list)
        {
            // Most cases fill model.table. UserLogin instead replaces the whole model with the one
            // LgcUser returns.
            TableModel model = new TableModel();
            switch (Label)
            {
                //用户登录
                case "UserLogin":
                    // Reads exactly two list items; any further items are ignored.
                    model = LgcUser.UserLogin(CompanyID, ExID, ExBatchID, list[0], list[1]);
                    break;
                case "Style_GetCard":
                    model.table = LgcStyle.GetCard(CompanyID, ExID, ExBatchID);
                    break;
                case "Style_GetKind":
                    model.table = LgcStyle.GetKind(CompanyID, ExID, ExBatchID);
                    break;
                case "Style_GetSeries":
                    model.table = LgcStyle.GetSeries(CompanyID, ExID, ExBatchID);
                    break;
                case "Style_GetModel":
                    model.table = LgcStyle.GetModel(CompanyID, ExID, ExBatchID);
                    break;
                case "Style_GetSeason":
                    model.table = LgcStyle.GetSeason(CompanyID, ExID, ExBatchID);
                    break;
                case "Style_GetItem":
                    model.table = LgcStyle.GetItem(CompanyID, ExID, ExBatchID);
                    break;
                case "Style_GetStyleParam":
                    model.table = LgcStyle.GetStyleParam(CompanyID, ExID, ExBatchID, list[0], list[1]);
                    break;
                case "Base_GetCompanyList":
                    // GetCompanyList takes none of the IDs, and GetOrderingMeetingList below takes
                    // only CompanyID, so both can be called before the other IDs are known.
                    model.table = LgcOther.GetCompanyList();
                    break;
                case "Base_GetOrderingMeetingList":
                    model.table = LgcOther.GetOrderingMeetingList(CompanyID);
                    break;
                case "Style_GetStyleList":
                    model.table = LgcStyle.GetStyleList(CompanyID, ExID, ExBatchID, list[0], list[1]);
                    break;
                case "Bill_GetCollectionList":
                    model.table = LgcBill.GetCollectionList(CompanyID, ExID, ExBatchID, list[0], list[1], list[2]);
                    break;
                case "Report_OrderMatRate":
                    // This case needs six list items, list[0] through list[5], the most of any
                    // case in this method.
                    model.table = LgcReport.OrderMatRate(CompanyID, ExID, ExBatchID, list[0], list[1], list[2], list[3], list[4], list[5]);
                    break;
                case "Report_GetRankingInfo":
                    model.table = LgcReport.GetRankingInfo(CompanyID,ExID,ExBatchID,list[0], list[1], list[2], list[3]);
                    break;
                case "Other_GetNotify":
                    model.table = LgcOther.GetNotify(CompanyID, ExID, ExBatchID, list[0], list[1], list[2]);
                    break;

                case "Other_GetSDIConfig":
                    model.table = LgcOther.GetSDIConfig();
                    break;
                // Unknown labels set IsOK to false, with the message prefixed by GetTableByLabel.
                default: model.IsOK = false;
                    model.Msg = "GetTableByLabel:标签不存在:" + Label;
                    break;
            }
            return model;
        }
        /// <summary>
        /// 复杂但只返回一个表数据
        /// </summary>
        /// <param name="Label"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public static TableModel GetTablesByLabel(String CompanyID, String ExID, String ExBatchID, String Label, List<string> list)
        {
            // Unlike GetTableByLabel, every case here fills model.ds rather than model.table.
            TableModel model = new TableModel();
            //查询数据
            switch (Label)
            {
                case "Style_GetStyleListPagination":
                    model.ds = LgcStyle.GetStyleListPagination(CompanyID, ExID, ExBatchID, list[0], list[1], list[2], list[3], list[4]);
                    break;
                case "Style_GetStyleListNoInOrderPagination":
                    // Takes six list items, one more than the plain pagination case above.
                    model.ds = LgcStyle.GetStyleListNoInOrderPagination(CompanyID, ExID, ExBatchID, list[0], list[1], list[2], list[3], list[4], list[5]);
                    break;
                case "Style_QueryStyle":

                    model.ds = LgcStyle.QueryStyle(CompanyID, ExID, ExBatchID, list[0], list[1], list[2], list[3]);
                    break;
                case "Style_GetStyleDetailAll":
                    model.ds = LgcStyle.GetStyleDetail(CompanyID, ExID, ExBatchID, list[0], list[1], list[2], list[3]);
                    break;
                case "Style_GetBasicData4Filter":
                    // Needs no list items, so an empty list is enough for this label.
                    model.ds = LgcStyle.GetBasicData4Filter(CompanyID, ExID, ExBatchID);
                    break;
                case "Bill_GetMyOrder":
                    model.ds = LgcBill.GetUserOrder(CompanyID, ExID, ExBatchID, list[0], list[1]);
                    break;
                case "Bill_GetStyleSizeQtyWithUser":
                    model.ds = LgcBill.GetStyleSizeQtyWithUser(CompanyID, ExID, ExBatchID, list[0], list[1], list[2]);
                    break;
                case "Report_OrderDetailQuery":
                    model.ds = LgcReport.OrderDetailQuery(CompanyID, ExID, ExBatchID, list[0], list[1], list[2], list[3]);
                    break;
                // Unknown labels set IsOK to false, with the message prefixed by GetTablesByLabel.
                default: model.IsOK = false;
                    model.Msg = "GetTablesByLabel:标签不存在:" + Label;
                    break;
            }
            return model;
        }
        /// <summary>
        /// 此复杂逻辑段可能用到查询数据，传入单表
        /// </summary>
        /// <param name="Label"></param>
        /// <param name="list"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        public static BaseModel SubmitTableByLabel(String CompanyID, String ExID, String ExBatchID, String Label, List<string> list, List<String[]> table)
        {
            // Bill_Submit reads seven list items and passes the row list on to LgcBill.AddStyle,
            // whose returned model replaces this one.
            BaseModel model = new BaseModel();
            switch (Label)
            {
                case "Bill_Submit":
                    model = LgcBill.AddStyle(CompanyID, ExID, ExBatchID, list[0], list[1], list[2], list[3], list[4], list[5], list[6], table);
                    break;
                default:
                    model.IsOK = false;
                    model.Msg = "SubmitTableByLabel:标签不存在:" + Label;
                    break;
            }
            return model;
        }
        /// <summary>
        /// 此复杂逻辑段可能用到查询，传入多个数据表
        /// 
        /// </summary>
        /// <param name="Label"></param>
        /// <param name="list"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        public static BaseModel SubmitTablesByLabel(String CompanyID, String ExID, String ExBatchID,
            String Label, List<string> list, List<String[]> table0, List<String[]> table1, List<String[]> table2)
        {
            // The "aaa" label returns the model as constructed. Any other label sets IsOK to
            // false. table0, table1 and table2 are not read in this method.
            BaseModel model = new BaseModel();
            switch (Label)
            {
                case "aaa":
                    break;
                default:
                    model.IsOK = false;
                    model.Msg = "SubmitTablesByLabel:标签不存在:" + Label;
                    break;
            }
            return model;
        }
        /// <summary>
        /// 更新数据后返回表格式数据
        /// </summary>
        /// <param name="Label"></param>
        /// <param name="list"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        public static TableModel GetTablesByTables(String CompanyID, String ExID, String ExBatchID, 
            String Label, List<string> list, List<String[]> table0, List<String[]> table1, List<String[]> table2)
        {
            // No case is matched here, so any label returns a freshly constructed TableModel and
            // IsOK is not set to false.
            TableModel model = new TableModel();
            switch (Label)
            {
                default:
                    break;
            }
            return model;
        }
        /// <summary>
        /// DataTable2StringList
        /// </summary>
        /// <param name="list"></param>
        /// <param name="dt"></param>
        public static void DataTable2StringList(List<String[]> list, DataTable dt)
        {
            // When dt or list is null, nothing is added and the method simply returns. The list is
            // filled in place, so the caller supplies it and keeps it.
            if (dt == null || dt.Columns == null)
            {
                return;
            }
            if (list == null)
            {
                return;
            }
            //table head
            string[] head_arr = new string[dt.Columns.Count];
            int ix = 0;
            foreach (DataColumn dc in dt.Columns)
            {
                head_arr[ix] = dc.ColumnName;
                ix++;
            }
            list.Add(head_arr);
            //table data
            foreach (DataRow dr in dt.Rows)
            {
                //new list
                string[] arr = new string[dt.Columns.Count];
                //record
                int i = 0;
                // ItemArray yields values in column order, and each one is turned into a string by
                // Util.FormatDBdata. For example, columns A and B with two rows add three arrays:
                // ["A","B"], then one array per row.
                foreach (object item in dr.ItemArray)
                {
                    arr[i] = Util.FormatDBdata(item);
                    i++;
                }
                list.Add(arr);
            }
        }
    }
}
