/*
 * Holds the paging and identity values used to ask for bills awaiting audit. It is serializable
 * and can be built empty and filled later through its properties, or all at once through the
 * constructor.
 */
using System;

namespace Utility.Modules
{
    /// <summary>
    /// 查询待审核单据的条件
    /// </summary>
    [Serializable]
    public class QueryNeedAuditBillCondition
    {
        /// <summary>
        /// Leaves the strings null and both page values at 0.
        /// </summary>
        public QueryNeedAuditBillCondition()
        { 
        
        }

        /// <summary>
        /// Paging values are stored without range checks, so a zero or negative page size or index
        /// is kept as given.
        /// </summary>
        public QueryNeedAuditBillCondition(string accountCompanyID, string sysLanguage, string userID, int pageSize, int pageIndex)
        {
            this.accountCompanyID = accountCompanyID;
            this.sysLanguage = sysLanguage;
            this.userID = userID;
            this.pageSize = pageSize;
            this.pageIndex = pageIndex;
        }
        
        string accountCompanyID;

        public string AccountCompanyID
        {
            get { return accountCompanyID; }
            set { accountCompanyID = value; }
        }
        string sysLanguage;

        public string SysLanguage
        {
            get { return sysLanguage; }
            set { sysLanguage = value; }
        }
        string userID;

        public string UserID
        {
            get { return userID; }
            set { userID = value; }
        }

        int pageSize;

        public int PageSize
        {
            get { return pageSize; }
            set { pageSize = value; }
        }


        /// <summary>
        /// Whether the first page is 0 or 1 is not fixed here; the reader of this object decides.
        /// </summary>
        int pageIndex;

        public int PageIndex
        {
            get { return pageIndex; }
            set { pageIndex = value; }
        }

    }
}
