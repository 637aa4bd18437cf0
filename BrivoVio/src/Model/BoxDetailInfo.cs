/*
 * Plain request models for box and bill operations: identifiers are strings that start empty, and
 * the cross-stock and in-bill requests carry lists of detail rows holding a barcode, plus a
 * quantity for bills.
 */
using System.Collections.Generic;

namespace BrivoVio.Model
{
    public class BoxDetails
    {
        //明细barcode
        public string Barcode = "";
        
    }

    public class URCheckPickBox
    {
        //公司ID
        public string CompanyID = "";

        //StockID
        public string StockID = "";

        //箱码
        public string BoxCode = "";

    }

   


    public class URCrossStockSubmit
    {

        /// <summary>
        /// Starts null because no list is created here, so callers must assign one before use.
        /// </summary>
        public List<BoxDetails> ListBoxDetail;
        //公司ID
        public string CompanyID = "";

        
        //转出仓库ID
        public string StockID = "";

        //转入仓库
        public string InStockID = "";

        /// <summary>
        /// 任务单ID
        /// </summary>
        public string TaskNo = "";

    }

    public class URInBill
    {
        /// <summary>
        /// Like ListBoxDetail, this stays null until assigned.
        /// </summary>
        public List<BillDetail> ListBillDetail;

        //公司ID
        public string CompanyID = "";

        //仓库ID
        public string StockID = "";

        //单号
        public string BillNo = "";
    }

    public class BillDetail
    {
        //明细条码
        public string Barcode = "";

        //数量
        public int Qty = 0;
    }

}
