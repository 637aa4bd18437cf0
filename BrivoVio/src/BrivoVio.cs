using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using DBACCESS;
using BrivoVio.Model;
using System.IO;
using System.Xml.Serialization;
using System.Net;
using System.Net.Sockets;

namespace BrivoVio
{
    /// <summary>
    /// 测试数据准备
    /// </summary>
    public class Lgc_Test : LgcBase
    {
        /// <summary>
        /// Serialises an XMLInfo to XML, turns it into ASCII bytes, then Base64, then URL-encodes
        /// the result and appends it in double quotes to the query string. It POSTs to that URL and
        /// reads the response body line by line.
        /// </summary>
        public static string GetEms()
        {
            string URL = "http://os.ems.com.cn:8081/zkweb/bigaccount/getBigAccountDataAction.do?method=getBillNumBySys&xml=";
            XMLInfo xmlInfo = new XMLInfo();
            xmlInfo.sysAccount = "A1234567890Z";
            xmlInfo.passWord = "<PASSWORD>";
            xmlInfo.billNoAmount = "1";
            xmlInfo.appKey = "<APP_KEY>";
            xmlInfo.businessType = "1";

            // The XML declaration string is prepended as literal text to the serialised body, so
            // the Base64 payload covers both.
            string strXML = "<? xml version = \"1.0\" encoding = \"UTF-8\" ?>" + XmlHelper.XmlSerialize(xmlInfo, Encoding.UTF8);
            Encoding code = Encoding.ASCII;
            byte[] bytes = code.GetBytes(strXML);
            string strEncode = Convert.ToBase64String(bytes);
            //转换为URLEncode
            String strUrlEncoding = System.Web.HttpUtility.UrlEncode(strEncode, Encoding.UTF8);

            // The encoded value is wrapped in literal double-quote characters after "xml=", and
            // UrlEncode does not escape those quotes.
            URL = URL + "\"" + strUrlEncoding + "\"";
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(URL);
            webRequest.Method = "post";
            webRequest.ContentType = "text/xml";
            webRequest.Headers.Add("charset:utf-8");

            Encoding sendEnc = Encoding.GetEncoding("utf-8");
            string str = "";

            using (MemoryStream ms = new MemoryStream())
            {
                // GetResponse sends the request here. For an HTTP error status it throws
                // WebException, and nothing in this method catches it.
                HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
                Stream webStream = webResponse.GetResponseStream();
                string sLine = "";
                string ret = "";
                StreamReader Reader = new StreamReader(webStream, Encoding.UTF8);
                // Each line is appended with "\r\n", so the collected text uses CRLF endings and
                // ends with one trailing CRLF even when the body had none.
                while ((sLine = Reader.ReadLine()) != null)
                {
                    ret = ret + sLine + "\r\n";
                }
                str = ret;
            }
            return "";
        }
    }

    /// <summary>
    /// 收货单 2015-7-20
    /// </summary>
    public class Lgc_WMS_Receipt : LgcBase
    {
        /// <summary>
        /// 获取单据收货明细
        /// </summary>
        /// <param name="_CompanyID"></param>
        /// <param name="BillNo"></param>
        /// <param name="SourceBillNo"></param>
        /// <param name="SourceBillTypeID"></param>
        /// <returns></returns>
        public static DataTable GetTaskDetail(string _CompanyID, string BillNo, string SourceBillNo, string SourceBillTypeID)
        {
            // Both branches query Wms_PickTaskReceiptDetail rows with CreateType '0' and differ
            // only in the source-bill filter. When isNull reports SourceBillNo as empty,
            // SourceBillTypeID is ignored entirely. Returns null when the query yields no table.
            DataTable dtDetail;

            if (isNull(SourceBillNo))
            {
                // The LEFT JOINs keep detail rows that have no size barcode or size record, with
                // BarCode or SizeName coming back as DBNull. Rows are ordered by MaterialID, then
                // by SizeName as text.
                string strSql = @"
SELECT   a.*, b.BarCode, c.SizeName
FROM     Wms_PickTaskReceiptDetail a
         LEFT JOIN SD_Mat_MaterialSize b
           ON a.MaterialID = b.MaterialID
           AND a.SizeID = b.SizeID
         LEFT JOIN SD_Mat_Size c ON a.SizeID = c.SizeID
WHERE    a.CompanyID = @CompanyID
AND      a.BillNo = @BillNo
AND      a.CreateType = '0'
ORDER BY a.MaterialID, c.SizeName
";

                IDbDataParameter[] idp = new IDbDataParameter[2];
                idp[0] = DataAccess.CreateInParam("@CompanyID", DbType.String, 0, _CompanyID);
                idp[1] = DataAccess.CreateInParam("@BillNo", DbType.String, 0, BillNo);
                DataSet ds = DataAccess.ExecDataSetQuery(ConnString, strSql, idp);
                dtDetail = null;
                if (ds != null && ds.Tables.Count > 0)
                {
                    dtDetail = ds.Tables[0];
                }

                return dtDetail;
            }
            else
            {
                string strSql = @"
SELECT   a.*, b.BarCode, c.SizeName
FROM     Wms_PickTaskReceiptDetail a
         LEFT JOIN SD_Mat_MaterialSize b
           ON a.MaterialID = b.MaterialID
           AND a.SizeID = b.SizeID
         LEFT JOIN SD_Mat_Size c ON a.SizeID = c.SizeID
WHERE    a.CompanyID = @CompanyID
AND      a.BillNo = @BillNo
AND      a.CreateType = '0'
AND      a.SourceBillNo = @SourceBillNo
AND      a.SourceBillTypeID = @SourceBillTypeID
ORDER BY a.MaterialID, c.SizeName
";

                // Four parameters are needed here, because the extra filter requires both
                // SourceBillNo and SourceBillTypeID to match.
                IDbDataParameter[] idp = new IDbDataParameter[4];
                idp[0] = DataAccess.CreateInParam("@CompanyID", DbType.String, 0, _CompanyID);
                idp[1] = DataAccess.CreateInParam("@BillNo", DbType.String, 0, BillNo);
                idp[2] = DataAccess.CreateInParam("@SourceBillNo", DbType.String, 0, SourceBillNo);
                idp[3] = DataAccess.CreateInParam("@SourceBillTypeID", DbType.String, 0, SourceBillTypeID);

                DataSet ds = DataAccess.ExecDataSetQuery(ConnString, strSql, idp);

                dtDetail = null;
                if (ds != null && ds.Tables.Count > 0)
                {
                    dtDetail = ds.Tables[0];
                }

                return dtDetail;
            }
        }

        /// <summary>
        /// 设置接口选择单据之后的相关处理
        /// </summary>
        /// <param name="_CompanyID"></param>
        /// <param name="ProBillNo"></param>
        /// <returns></returns>
        public static BaseModel SetSelProBillType(string _CompanyID, string ProBillNo)
        {
            // Only IsOK carries the answer; Msg is never set, so a rejected bill gives the caller
            // no reason text.
            BaseModel bm = new BaseModel();
            
            // An empty bill number counts as acceptable, so clearing a selection passes.
            if (isNull(ProBillNo))
            {
                bm.IsOK = true;
                return bm;
            }

            //---------启用检查入库单是否已经生成收货单--------
            string strSysParam = WMS_ScanParam.GetWmsSysParamValue(_CompanyID, "WM0001");
            // The "already has a receipt" check runs only when system parameter WM0001 equals "1".
            // Any other value, including empty, skips it.
            if (strSysParam == "1")
            {
                bool blnFlag = WMS_ScanParam.CheckProjectBillIsHaveReceipt(_CompanyID, ProBillNo);
                if (blnFlag == true)
                {
                    bm.IsOK = false;
                    return bm;
                }
            }
            //------------------------------------------------


            int intCheckFlag = WMS_ScanParam.CheckProjectBillInIsFinied(_CompanyID, ProBillNo);
            // Only a return of 2 rejects the bill. Every other value from
            // CheckProjectBillInIsFinied lets it through.
            if (intCheckFlag == 2)
            {
                bm.IsOK = false;
                return bm;
            }

            bm.IsOK = true;
            return bm;
        }

        /// <summary>
        /// 是否可以多次收货
        /// </summary>
        /// <param name="_CompanyID"></param>
        /// <param name="WaveBillNo"></param>
        /// <param name="SourceBillTypeID"></param>
        /// <returns></returns>
        public static BaseModel IsMoreRec(string _CompanyID, string WaveBillNo, string SourceBillTypeID)
        {
            // The answer goes in Msg as "1" (repeat receipt allowed) or "0". IsOK is set true on
            // every path, so callers must read Msg.
            BaseModel bm = new BaseModel();

            // Parameter WM0002 must equal "1" for repeat receipt to be possible at all. Otherwise
            // the answer is "0" whatever the bill.
            if (LgcComm.GetParameter(_CompanyID, "WM0002") == "1")
            {
                // A wave bill number takes precedence. SourceBillTypeID is consulted only when
                // WaveBillNo is empty.
                if (!isNull(WaveBillNo))
                {
                    if (WMS_ScanParam.CheckProjectBillIsCanMoreRec(_CompanyID, WaveBillNo))
                    {
                        bm.Msg  = "1";
                    }
                    else
                    {
                        bm.Msg = "0";
                    }
                }
                else if (!isNull(SourceBillTypeID))
                {
                    // The comparison is case-insensitive through ToUpper. For example
                    // "pur_receipt" or "INV_MOVOUT" yields "1", while any other type yields "0".
                    if (SourceBillTypeID.ToUpper() == "Pur_Receipt".ToUpper() || SourceBillTypeID.ToUpper() == "Inv_MovOut".ToUpper())
                    {
                        bm.Msg = "1";
                    }
                    else
                    {
                        bm.Msg = "0";
                    }
                }
                else
                {
                    bm.Msg = "0";
                }
            }
            else
            {
                bm.Msg = "0";
            }

            bm.IsOK = true;
            return bm;
        }


        /// <summary>
        /// 验证箱码是否已经存在
        /// </summary>
        /// <param name="_CompanyID"></param>
        /// <param name="_StockID"></param>
        /// <param name="type">0 表示收货单是否存在箱码 1 表示档口收货是否存在箱码</param>
        /// <param name="_BoxCode"></param>
        /// <returns></returns>
        public static BaseModel CheckBoxCodeIsExists(string _CompanyID, string _StockID, string type, string _BoxCode)
        {
            // Validation happens only for type "0" with a non-empty box code. Any other type
            // value, including "1", falls straight through to IsOK = true.
            BaseModel bm = new BaseModel();

            //如果存在当前单头的箱码
            if (type == "0" && _BoxCode != string.Empty)
            {
                // The flag from CheckRecBoxIsExists is read as follows: 0 fails with the
                // "IsNotExists" text, 1 fails with the WMS_MaterialRec41 text, and any other value
                // moves on to the style-receipt check.
                int nFlag = WMS_ScanParam.CheckRecBoxIsExists(_CompanyID, _BoxCode, _StockID);

                if (nFlag == 0)
                {
                    bm.Msg = WMS_ScanParam.ShowAndPlayAsterisk("箱号[" + _BoxCode + "]" + FrmWMS_GetRes.GetInfo("IsNotExists"));
                    bm.IsOK = false;
                    return bm;
                }

                if (nFlag == 1)
                {
                    bm.Msg = WMS_ScanParam.ShowAndPlayAsterisk("箱号[" + _BoxCode + "]" + FrmWMS_GetRes.GetInfo("WMS_MaterialRec41"));
                    bm.IsOK = false;
                    return bm;
                }

                if (WMS_ScanParam.CheckStyleRecBoxCode(_CompanyID, _BoxCode))
                {
                    bm.Msg = WMS_ScanParam.ShowAndPlayAsterisk(GetInfo("BoxCode") + "[" + _BoxCode + "]" + GetInfo("IsExists"));
                    bm.IsOK = false;
                    return bm;
                }
            }

            bm.IsOK = true;
            return bm;
        }



        /// <summary>
        /// 收货单更新
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static BaseModel SumConsignee(List<string[]> list)
        {
            // Only the first row is read for the validation fields. It must have at least 22
            // entries: index 0 company, 12 box code, 18 stock, 21 IsSysBoxCode. An empty list
            // makes list[0] throw.
            string[] arrList = list[0];

            string _CompanyID = arrList[0];
            string _StockID = arrList[18];
            string type = "0";
            string _BoxCode = arrList[12];
            string _IsSysBoxCode = arrList[21];

            // User-entered box codes are validated only when IsSysBoxCode is "false", compared
            // case-insensitively. If a box code is present and index 21 is null, ToLower throws.
            if (!isNull(_BoxCode) && _IsSysBoxCode.ToLower() == "false".ToLower())
            {
                BaseModel bModel = CheckBoxCodeIsExists(_CompanyID, _StockID, type, _BoxCode);

                if (!bModel.IsOK)
                {
                    return bModel;
                }
            }

            // The 23 columns must stay in this order, because their positions match the array
            // indexes read above: BoxCode is column 12, StockID 18, IsSysBoxCode 21. InRule is the
            // last column, at index 22.
            DataTable dt = new DataTable();
            
            dt.Columns.Add("CompanyID", typeof(string));
            dt.Columns.Add("BillNo", typeof(string));
            dt.Columns.Add("MaterialID", typeof(string));
            dt.Columns.Add("MaterialCode", typeof(string));
            dt.Columns.Add("MaterialShortName", typeof(string));
            dt.Columns.Add("SizeID", typeof(string));
            dt.Columns.Add("BarCode", typeof(string));
            dt.Columns.Add("SizeName", typeof(string));
            dt.Columns.Add("UnitID", typeof(string));
            dt.Columns.Add("Qty", typeof(string));
            dt.Columns.Add("PageQty", typeof(string));
            dt.Columns.Add("BoxID", typeof(string));
            dt.Columns.Add("BoxCode", typeof(string));
            dt.Columns.Add("Materialtype", typeof(string));
            dt.Columns.Add("VendCustID", typeof(string));
            dt.Columns.Add("SourceBillNo", typeof(string));
            dt.Columns.Add("SourceBillTypeID", typeof(string));
            dt.Columns.Add("ReceiptType", typeof(string));
            dt.Columns.Add("StockID", typeof(string));

            dt.Columns.Add("PersonnelID", typeof(string));
            dt.Columns.Add("Operator", typeof(string));
            dt.Columns.Add("IsSysBoxCode", typeof(string));
            dt.Columns.Add("InRule", typeof(string));

            //将list数据插入表格
            string strResult = Convert2TableOnlyValue(dt, list);

            // Convert2TableOnlyValue reports success with the string "0". Any other return is
            // treated as the error text and passed back unchanged in Msg.
            if (!"0".Equals(strResult))
            {
                BaseModel retBM = new BaseModel();
                retBM.IsOK = false;
                retBM.Msg = strResult;
                return retBM;
            }

            return SumConsignee(dt);
        }

        /// <summary>
        /// 收货单更新(收货单更新存储过程 需要增加 入仓规则字段)
        /// </summary>
        /// <param name="dtSum"></param>
        /// <returns></returns>
        public static BaseModel SumConsignee(DataTable dtSum)
        {
            // A null or row-less table is rejected before any database call, with the "parameters
            // cannot be empty" message.
            BaseModel bm = new BaseModel();

            if (dtSum != null && dtSum.Rows.Count > 0)
            {
                string strBoxID = string.Empty;
                string type = "0";
                try
                {
                    DataSet ds = new DataSet();
                    // A DataTable can belong to only one DataSet. A table that is already inside
                    // another DataSet makes Add throw, and the catch below returns its message.
                    ds.Tables.Add(dtSum);
                    DataSet dsBack = new DataSet();

                    // type is set to "0" above, which selects spWMS_UpdateReceiptDetail.
                    if (type == "0")
                    {
                        dsBack = Lgc_WMS_ScanPublic.ExecEspecialOperate2("spWMS_UpdateReceiptDetail", ds);
                    }
                    else
                    {
                        dsBack = Lgc_WMS_ScanPublic.ExecEspecialOperate2("spWMS_UpdateStyleRecDetail", ds);
                    }

                    // The stored procedure's first result table decides the outcome. A BoxID
                    // column means success. A table without it carries an error text in its first
                    // cell. No table at all also counts as success.
                    if (dsBack != null && dsBack.Tables.Count > 0)
                    {
                        if (dsBack.Tables[0].Columns.Contains("BoxID"))
                        {
                            // If the BoxID column is present but the table has no rows, Rows[0]
                            // throws, and the catch turns that into IsOK = false with the
                            // exception message.
                            strBoxID = dsBack.Tables[0].Rows[0]["BoxID"].ToString();

                            bm.IsOK = true;
                            return bm;
                        }
                        else
                        {
                            if (dsBack.Tables[0].Columns.Count > 0)
                            {
                                string strErr = dsBack.Tables[0].Rows[0][0].ToString();
                                // A failure whose text names the unique index
                                // IX_WMS_MaterialBoxCodeIsExists is replaced by the localised
                                // WMS_MaterialRec42 message. Other error texts are shown as
                                // returned.
                                if (strErr.IndexOf("IX_WMS_MaterialBoxCodeIsExists") >= 0)
                                {
                                    bm.Msg = WMS_ScanParam.ShowAndPlayAsterisk(FrmWMS_GetRes.GetInfo("WMS_MaterialRec42"));
                                }
                                else
                                {
                                    bm.Msg = WMS_ScanParam.ShowAndPlayAsterisk(strErr);
                                }
                            }

                            bm.IsOK = false;

                            return bm;
                        }
                    }
                    else
                    {
                        bm.IsOK = true;
                    }
                }
                catch (Exception ex)
                {
                    bm.IsOK = false;
                    bm.Msg = ex.Message;
                }
            }
            else
            {
                bm.IsOK = false;
                bm.Msg = "参数不能为空";
            }

            return bm;
        }


        /// <summary>
        /// 刷新箱码数据
        /// </summary>
        /// <param name="_CompanyID"></param>
        /// <param name="ProBillNo"></param>
        /// <param name="_BoxCode"></param>
        /// <returns></returns>
        public static DataTable RefreshBoxData(string _CompanyID, string ProBillNo, string _BoxCode)
        {
            // The print-label data set for WMS_MaterialRecDel is fetched, and only its second
            // table holds the box rows. Fewer than two tables gives null.
            DataSet ds = WMS_ScanParam.GetPrintBoxLabelData(_CompanyID, "WMS_MaterialRecDel", ProBillNo, "", "", _BoxCode, "");
            if (ds != null && ds.Tables.Count >= 2)
            {
                return ds.Tables[1];
            }

            return null;
        }


        /// <summary>
        /// 删除箱子
        /// </summary>
        /// <param name="_CompanyID"></param>
        /// <param name="ProBillNo"></param>
        /// <param name="BoxCode"></param>
        /// <param name="_PersonnelID"></param>
        /// <param name="_UserID"></param>
        /// <returns></returns>
        public static BaseModel DeleteBoxResult(string _CompanyID, string ProBillNo, string BoxCode, string _PersonnelID, string _UserID)
        {
            BaseModel bm = new BaseModel();

            // The stored procedure's parameters are passed in this fixed order: company, bill, box
            // code, personnel, user.
            DataSet ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_DeleteStyleRecDetail", new string[] { _CompanyID, ProBillNo, BoxCode, _PersonnelID, _UserID });
            // Any returned row means the delete failed. An empty or missing result means success.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                // A single-column result is taken as the procedure's own error text. Wider results
                // are reported with the generic WMS_MaterialStyleRecDel5 message.
                if (ds.Tables[0].Columns.Count == 1)
                {
                    bm.IsOK = false;
                    bm.Msg = WMS_ScanParam.ShowAndPlayAsterisk(ds.Tables[0].Rows[0][0].ToString());
                }
                else
                {
                    bm.IsOK = false;
                    bm.Msg = WMS_ScanParam.ShowAndPlayAsterisk(FrmWMS_GetRes.GetInfo("WMS_MaterialStyleRecDel5"));
                }
            }
            else
            {
                bm.IsOK = true;
            }

            return bm;
        }

        /// <summary>
        /// 获取箱码统计
        /// </summary>
        /// <param name="_CompanyID"></param>
        /// <param name="ProBillNo"></param>
        /// <param name="SourceBillNo"></param>
        /// <param name="SourceBillTypeID"></param>
        /// <returns></returns>
        public static List<string> GetSumBoxQty(string _CompanyID, string ProBillNo, string SourceBillNo, string SourceBillTypeID)
        {
            decimal boxQty = 0, recBoxQty = 0, recQty = 0, noRecBoxQty = 0;
            // GetRecBoxQtyAndSumQty fills the total box count, the received box count and the
            // received quantity through out parameters.
            WMS_ScanParam.GetRecBoxQtyAndSumQty(_CompanyID, ProBillNo, SourceBillNo, SourceBillTypeID, out boxQty, out recBoxQty, out recQty);

            // The unreceived box count is clamped at zero. For example, 10 boxes with 12 received
            // gives -2, which becomes 0.
            noRecBoxQty = boxQty - recBoxQty;
            if (noRecBoxQty < 0)
            {
                noRecBoxQty = 0;
            }

            // The list order is total boxes, received quantity, received boxes, unreceived boxes,
            // which is not the order the values were computed in. Callers index by this position.
            // The decimals are formatted with the current culture.
            List<string> lsBack = new List<string>();
            lsBack.Add(boxQty + "");
            lsBack.Add(recQty + "");
            lsBack.Add(recBoxQty + "");
            lsBack.Add(noRecBoxQty + "");

            return lsBack;
        }

        /// <summary>
        /// 插入条码换码记录表
        /// </summary>
        /// <param name="_CompanyID"></param>
        /// <param name="_PersonnelID"></param>
        /// <param name="_UserID"></param>
        /// <param name="WaveBillNo"></param>
        /// <param name="NewBarCode"></param>
        /// <param name="MaterialCode"></param>
        /// <param name="MaterialID"></param>
        /// <param name="SizeID"></param>
        /// <param name="SizeName"></param>
        /// <param name="BarCode"></param>
        /// <returns></returns>
        public static BaseModel InsertMaterialSizeBarDetail(string _CompanyID, string _PersonnelID, string _UserID, string WaveBillNo,
            string NewBarCode, string MaterialCode, string MaterialID, string SizeID, string SizeName, string BarCode, string isCheck)
        {
            BaseModel bm = new BaseModel();

            // NewBarCode is the only argument checked for emptiness. Null or "" fails before any
            // database access.
            if (string.IsNullOrEmpty(NewBarCode))
            {
                bm.IsOK = false;
                bm.Msg = "参数不能为空!";
                return bm;
            }

            // With isCheck "1", an existing mapping for the same wave, material and size is not
            // overwritten. Instead the method returns IsAsk = true with a confirmation text
            // showing the material, the size, the old new-barcode and the proposed one. Any other
            // isCheck value skips this check.
            if (isCheck == "1")
            {
                string strSql = "Select Top 1 NewBarCode From Wms_MaterialSizeBarDetail Where CompanyID = @CompanyID and WaveBillNo = @WaveBillNo"
                    + " and MaterialID = @MaterialID and SizeID = @SizeID ";
                IDbDataParameter[] idp = new IDbDataParameter[4];
                idp[0] = DataAccess.CreateInParam("@CompanyID", DbType.String, 0, _CompanyID);
                idp[1] = DataAccess.CreateInParam("@WaveBillNo", DbType.String, 0, WaveBillNo);
                idp[2] = DataAccess.CreateInParam("@MaterialID", DbType.String, 0, MaterialID);
                idp[3] = DataAccess.CreateInParam("@SizeID", DbType.String, 0, SizeID);
                DataTable dt = QueryTable(strSql, idp);
                if (dt.Rows.Count > 0)
                {                   
                    bm.Msg = WMS_ScanParam.ShowAndPlayAsterisk(string.Format(FrmWMS_GetRes.GetInfo("MaterialBarConfirm2"), MaterialCode, SizeName, dt.Rows[0]["NewBarCode"].ToString(), NewBarCode));
                    bm.IsOK = false;
                    bm.IsAsk = true;
                    return bm;
                }
            }

            try
            {
                StringBuilder sb = new StringBuilder();
                // The delete and the insert go to the server as one batch, so each
                // wave/material/size combination keeps at most one mapping from this method.
                sb.Append(" Delete From Wms_MaterialSizeBarDetail Where CompanyID = @CompanyID and WaveBillNo = @WaveBillNo and MaterialID = @MaterialID and SizeID = @SizeID ");
                sb.Append(" Insert into Wms_MaterialSizeBarDetail(CompanyID, WaveBillNo, Sequence, MaterialID, SizeID, BarCode, NewBarCode, PersonnelID, Operator, ModifyDTM,AllowUsed) ");
                sb.Append("  Select @CompanyID CompanyID, @WaveBillNo WaveBillNo,  ");
                // Sequence is one more than the highest Sequence across the whole company, not
                // just the wave. For example, a current maximum of 41 gives 42, and an empty table
                // gives 1.
                sb.Append(" IsNull((Select MAX(Sequence) From Wms_MaterialSizeBarDetail Where CompanyID = @CompanyID),0) + 1 Sequence,  ");
                sb.Append(" @MaterialID MaterialID, @SizeID SizeID, @BarCode BarCode, @NewBarCode NewBarCode, @PersonnelID PersonnelID, @Operator Operator, Getdate() ModifyDTM,1 ");
                IDbDataParameter[] idpSave = new IDbDataParameter[8];
                idpSave[0] = DataAccess.CreateInParam("@CompanyID", DbType.String, 0, _CompanyID);
                idpSave[1] = DataAccess.CreateInParam("@WaveBillNo", DbType.String, 0, WaveBillNo);
                idpSave[2] = DataAccess.CreateInParam("@MaterialID", DbType.String, 0, MaterialID);
                idpSave[3] = DataAccess.CreateInParam("@SizeID", DbType.String, 0, SizeID);
                idpSave[4] = DataAccess.CreateInParam("@BarCode", DbType.String, 0, BarCode);
                idpSave[5] = DataAccess.CreateInParam("@NewBarCode", DbType.String, 0, NewBarCode);
                idpSave[6] = DataAccess.CreateInParam("@PersonnelID", DbType.String, 0, _PersonnelID);
                idpSave[7] = DataAccess.CreateInParam("@Operator", DbType.String, 0, _UserID);
                // ExecDataSetQuery is used only to run the batch. Its result is not read.
                DataAccess.ExecDataSetQuery(ConnString, sb.ToString(), idpSave);
            }
            catch (Exception ex)
            {
                // The error text joins the exception's Source and Message with " ; ".
                bm.Msg = ex.Source + " ; " + ex.Message;
                bm.IsOK = false;
                return bm;
            }

            return bm;
        }

        /// <summary>
        /// 验证单据是否可操作并返回单据信息
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="BillNo"></param>
        /// <param name="StockID"></param>
        /// <returns></returns>
        public static TableModel GetBillInfo(string CompanyID, string BillNo, string StockID)
        {
            TableModel model = new TableModel();

            // The bill qualifies only if it appears in vwWMS_InBill for this company and stock
            // with BillStatus 4 and a WmsStatus of '1' or lower, compared as text, with a null
            // WmsStatus counted as '0'. The LEFT JOIN does not remove any rows.
            string sql = @"
SELECT a.BillNo
FROM   vwWMS_InBill a
       LEFT JOIN Wms_PickTaskContainBillList b
         ON b.CompanyID = a.CompanyID
         AND b.SourceBillNo = a.BillNo
         AND b.SourceBillTypeID = a.BillTypeID
WHERE  a.CompanyID = {0}
AND    a.BillNo = {1}
AND    a.StockID = {2}
AND    a.BillStatus = 4
AND    Isnull(a.WmsStatus, '0') <= '1'
";

            sql = string.Format(
                     sql,
                     SPF(CompanyID),
                     SPF(BillNo),
                     SPF(StockID)
                     );

            try
            {
                //检验单据是否存在
                String lb_str = DataAccess.ExecuteScalar<String>(ConnString, sql);
                //获取复核设置
                String lc_str_wma = LgcComm.GetParameter(CompanyID, "WM0002");

                if (isNull(lb_str))
                {
                    model.IsOK = false;
                    model.Msg = "当前单号不能进行收货操作!";
                    return model;
                }

                // Detail quantities are summed per material and size into InQty, while Qty starts
                // at 0 for the client to count against. Here the placeholders sit inside single
                // quotes in the template, unlike the first query, and values pass through SF
                // instead of SPF.
                sql = @"
SELECT a.MaterialID, a.SizeID, a.Qty, a.InQty, b.BarCode, d.MaterialCode, d.MaterialShortName, e.SizeName
FROM   (SELECT   c.MaterialID, c.SizeID, 0 AS Qty, SUM(isnull(c.Qty, 0)) AS InQty
        FROM     vwWMS_InBillDetail c
        WHERE    c.CompanyID = '{0}'
        AND      c.BillNo = '{1}'
        GROUP BY c.MaterialID, c.SizeID) a
       LEFT JOIN SD_Mat_MaterialSize b
         ON a.MaterialID = b.MaterialID
         AND a.SizeID = b.SizeID
       LEFT JOIN SD_Mat_Material d ON a.MaterialID = d.MaterialID
       LEFT JOIN SD_Mat_Size e ON a.SizeID = e.SizeID
";

                sql = string.Format(sql, SF(CompanyID), SF(BillNo));

                DataTable dt = DataAccess.ExecDataTableQuery(ConnString, sql);

                // On success Msg does not hold an error. It carries the WM0002 parameter value for
                // the caller.
                model.Msg = lc_str_wma;
                model.table = dt;
            }
            catch (Exception ex)
            {
                model.IsOK = false;
                model.Msg = ex.Message;
            }

            return model;
        }

        /// <summary>
        /// 提交箱码信息到收货订
        /// </summary>
        /// <param name="MasterTbale"></param>
        /// <param name="DetailTable"></param>
        /// <returns></returns>
        public static BaseModel SubmitBoxDetail(List<string[]> MasterTbale, List<string[]> DetailTable)
        {
            URInBoxDetail model = new URInBoxDetail();
            List<BoxDetail> listBoxDetail = new List<BoxDetail>();

            // Only the first master row is read, in this order: company, bill number, personnel,
            // box code. InRule is fixed to "0".
            model.CompanyID = MasterTbale[0][0];
            model.BillNo = MasterTbale[0][1];
            model.PersonnelID = MasterTbale[0][2];
            model.BoxCode = MasterTbale[0][3];
            model.InRule = "0";

            // Each detail row must hold a barcode at index 0 and an integer quantity at index 1.
            // int.Parse throws on anything else, and that exception propagates to the caller.
            foreach (string[] dt in DetailTable)
            {
                BoxDetail detail = new BoxDetail();
                detail.Barcode = dt[0];
                detail.Qty = int.Parse(dt[1]);
                listBoxDetail.Add(detail);
            }

            model.ListBoxDetail = listBoxDetail;
            return Lgc_WMS_URRFID.SaveBoxDetail2InBill(model);
        }


        /// <summary>
        /// 获取物流单签收明细
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="StockID"></param>
        /// <param name="LogisticsBillNo"></param>
        /// <returns></returns>
        public static DataTable GetSignBillDetail(string CompanyID, string StockID, string LogisticsBillNo)
        {
            // A logistics bill that already has a FollowState 5 record returns null, which callers
            // can tell apart from an empty table (no matching movement).
            string sql1 = @" SELECT TOP 1 1 FROM SD_Inv_FollowMoveReqMaster  WHERE  CompanyID = @CompanyID AND FollowBillNo =@FollowBillNo AND FollowState =@FollowState";
            IDbDataParameter[] idpCheck = new IDbDataParameter[3];
            idpCheck[0] = DataAccess.CreateInParam("@CompanyID", DbType.String, 0, CompanyID);
            idpCheck[1] = DataAccess.CreateInParam("@FollowBillNo", DbType.String, 0, LogisticsBillNo);
            idpCheck[2] = DataAccess.CreateInParam("@FollowState", DbType.Int32, 0, 5);
            DataTable dt = QueryTable(sql1, idpCheck);
            if (dt.Rows.Count > 0)
            {
                return null;
            }
            // The query selects outbound-confirmed movements (OutBillStatus 4) linked to this
            // logistics bill in FollowState 1, whose in-stock belongs to the requested stock group
            // and whose out-stock does not. Qty comes from OutQty and BoxQty from the logistics
            // record's BoxNum.
            string sql = @"
      SELECT log.BoxNum BoxQty,a.*,log.*, d.MaterialCode, d.Materialshortname, e.SizeName, f.barcode, g.StockName, c.OutQty as Qty
      FROM SD_Inv_MoveMaster a
      INNER JOIN SD_Inv_MoveSize c on c.CompanyID = a.CompanyID and c.BillNo = a.BillNo
      INNER JOIN SD_Mat_Material d on c.materialid = d.materialid
      INNER JOIN SD_Mat_size e on c.Sizeid= e.SizeID
      INNER JOIN SD_mat_materialsize f on c.MaterialID = f.MaterialID and e.SizeID = f.SizeID 
      INNER JOIN bas_Stock g on a.OutStockid = g.Stockid
      INNER JOIN SD_Inv_FollowMoveReqMaster log
       ON a.CompanyID=log.CompanyID AND a.BillNo = log.ReqBillNO
      INNER JOIN vwWMS_StockDetail S ON a.InStockID = S.SDStockID 
      LEFT JOIN Bas_Stock t ON a.OutStockID = t.StockID AND a.CompanyID = t.CompanyID  
WHERE  a.CompanyID = @CompanyID
AND    s.StockID = @StockID
AND    a.OutBillStatus = 4
AND    log.FollowState = 1
AND    log.FollowBillNo = @LogisticsBillNo
AND    NOT EXISTS 
(SELECT SDStockID 
FROM   vwWMS_StockDetail 
WHERE  StockID = S.StockID 
AND    SDStockID = a.OutStockID) ";

            IDbDataParameter[] idp = new IDbDataParameter[3];
            idp[0] = DataAccess.CreateInParam("@CompanyID", DbType.String, 0, CompanyID);
            idp[1] = DataAccess.CreateInParam("@StockID", DbType.String, 0, StockID);
            idp[2] = DataAccess.CreateInParam("@LogisticsBillNo", DbType.String, 0, LogisticsBillNo);

            DataTable bm = QueryTable(sql, idp);


            return bm;

        }


        /// <summary>
        /// 物流单签收
        /// </summary>
        /// <param name="arr">公司ID, 调拨物流单号, 调拨单, 出库检查员, 箱数, 备注</param>
        /// <returns></returns>
        public static TableModel CreateSpringlogistics(string[] arr)
        {
            // arr must hold at least six entries in this order: company, logistics bill, movement
            // bill, checker user ID, box count, remark.
            TableModel model = new TableModel();
            string CompanyID = arr[0];
            string logBillNo = arr[1];
            string BillNo = arr[2];
            string OutchecekID = arr[3];
            string BoxQty = arr[4];
            string OutRemark = arr[5];



            // The "already signed" test looks for a FollowState 5 record with this follow bill
            // number. It runs before the transaction is opened.
            string sql = @" SELECT TOP 1 1 FROM SD_Inv_FollowMoveReqMaster  WHERE  CompanyID = @CompanyID AND FollowBillNo =@FollowBillNo AND FollowState =@FollowState";
            string sql1 = @" SELECT UserCode from Sys_User where UserID=@UserID";
            try
            {
                IDbDataParameter[] idpCheck = new IDbDataParameter[3];
                idpCheck[0] = DataAccess.CreateInParam("@CompanyID", DbType.String, 0, CompanyID);
                idpCheck[1] = DataAccess.CreateInParam("@FollowBillNo", DbType.String, 0, logBillNo);
                idpCheck[2] = DataAccess.CreateInParam("@FollowState", DbType.Int32, 0, 5);
                DataTable dt = QueryTable(sql, idpCheck);
                if (dt.Rows.Count <= 0)
                {
                    IDbDataParameter[] idpUser = new IDbDataParameter[1];
                    idpUser[0] = DataAccess.CreateInParam("@UserID", DbType.String, 0, OutchecekID);
                    DataTable dtuser = QueryTable(sql1, idpUser);
                    // A user ID with no Sys_User row stops the signing before any transaction is
                    // opened.
                    if (dtuser.Rows.Count <= 0)
                    {
                        model.IsOK = false;
                        model.Msg = "获取用户代码失败！";
                        return model;
                    }
                    string UserCode = dtuser.Rows[0]["UserCode"].ToString();
                    IDbConnection idbConn = DataAccess.GetConn(ConnString);
                    // The bill number generation, the insert and the update share this
                    // transaction. A failure in any of them rolls back all three.
                    IDbTransaction tran = DataAccess.OpenTrans(idbConn);
                    try
                    {
                        string[] strReturn;
                        // @BillNo is declared as an input/output parameter, and TranRunProc
                        // returns its value in strReturn, so strReturn[0] is the newly generated
                        // bill number.
                        string[] outParam ={ "@BillNo" };
                        IDbDataParameter[] idp = new IDbDataParameter[6];
                        idp[0] = DataAccess.CreateInParam("@TableName", DbType.String, 0, "SD_Inv_FollowMoveReqMaster");
                        idp[1] = DataAccess.CreateInParam("@FieldName", DbType.String, 0, "BillNO");
                        idp[2] = DataAccess.CreateInParam("@Head", DbType.String, 0, "WL");
                        idp[3] = DataAccess.CreateInParam("@Operator", DbType.String, 0,UserCode );
                        idp[4] = DataAccess.CreateInParam("@len", DbType.Int32, 0, 3);
                        idp[5] = DataAccess.CreateInOutParam("@BillNo", DbType.String, 64, "");
                        DataSet ds = DataAccess.TranRunProc("spSys_GetBillNo", idp, tran, outParam, 0, out strReturn);
                        string GetLogBillNo = strReturn[0];
                        // The insert copies LogisticsCompany, OutChecker and OutRemark from the
                        // movement row and writes FollowState 5. The update then stamps the
                        // movement with the new bill number, the box count and FollowState 5. This
                        // marks the bill as signed for later calls.
                        string sql2 = @"INSERT INTO SD_Inv_FollowMoveReqMaster(CompanyID,BillNo,ReqBillNo, BoxNum,FollowState,DakID, 
                        ExpressCompanyID, Operator, ModifyPersonID,BillDate, ModifyDate, SourceData, Remark,BillStatus,FollowBillNo,ISLock)
                        SELECT @CompanyID, @BillNo, @ReqBillNo,@BoxQty, 5 ,''
                        ,LogisticsCompany,@Operator, OutChecker,GETDATE(),GETDATE(), 3, OutRemark,0,@FollowBillNo,1 FROM   SD_Inv_MoveMaster
                        WHERE  CompanyID = @CompanyID AND BillNo = @ReqBillNo
                        UPDATE SD_Inv_MoveMaster set LogisticsBillNo=@BillNo,BoxQty=@BoxQty,FollowState=5
                        WHERE CompanyID=@CompanyID and BillNo=@ReqBillNo";
                        IDbCommand dbCmd = idbConn.CreateCommand();
                        dbCmd.Transaction = tran;
                        dbCmd.CommandText = sql2;
                        AddParam(dbCmd, "@CompanyID", CompanyID);
                        AddParam(dbCmd, "@BillNo", GetLogBillNo);
                        AddParam(dbCmd, "@ReqBillNo", BillNo);
                        AddParam(dbCmd, "@BoxQty", BoxQty);
                        // The insert's Operator gets the user ID, while the bill-number procedure
                        // above was given the user code.
                        AddParam(dbCmd, "@Operator", OutchecekID);
                        AddParam(dbCmd, "@FollowBillNo", logBillNo);
                        int cmd = dbCmd.ExecuteNonQuery();
                        model.IsOK = true;
                        model.IsAsk = true;
                        model.Msg = "已完成签收操作！";
                        // Commit runs after the success fields are set. If it throws, the catch
                        // below rolls back and overwrites the model with IsOK = false and the
                        // exception message.
                        tran.Commit();
                        return model;
                    }

                    catch (Exception ex)
                    {
                        tran.Rollback();

                        model.IsOK = false;
                        model.Msg = ex.Message;


                        return model;

                    }
                    finally
                    {
                        // The connection is closed on every path out of the transaction block,
                        // including the returns inside try and catch.
                        DataAccess.Close(idbConn);

                    }


                }
                else
                {
                    model.IsOK = false;
                    model.Msg = "已签收，不能重复签收";
                    return model;
                }

            }

            catch (Exception ex)
            {
                // This outer catch covers failures in the pre-checks and in opening the connection
                // or transaction, before the inner handler applies.
                model.IsOK = false;
                model.Msg = ex.Message;
                return model;
            }


        }

        /// <summary>
        /// 执行参数化查询并返回第一个结果表
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="idp"></param>
        /// <returns></returns>
        private static DataTable QueryTable(string sql, IDbDataParameter[] idp)
        {
            // Returns an empty DataTable instead of null when no table comes back, so callers can
            // read Rows.Count directly.
            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, sql, idp);
            if (ds != null && ds.Tables.Count > 0)
            {
                return ds.Tables[0];
            }

            return new DataTable();
        }

        /// <summary>
        /// 给命令添加参数
        /// </summary>
        /// <param name="command"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        private static void AddParam(IDbCommand command, string name, object value)
        {
            IDbDataParameter param = command.CreateParameter();
            param.ParameterName = name;
            // A null value is converted to DBNull.Value, because ADO.NET providers such as
            // SqlClient do not send a plain null as SQL NULL.
            param.Value = value ?? DBNull.Value;
            command.Parameters.Add(param);
        }


    }
}
