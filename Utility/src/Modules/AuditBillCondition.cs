/*
 * Carries the identifiers needed to act on one bill: the account company, language, user, module,
 * company and bill number. The class is marked serializable, so it can be copied across process or
 * remoting boundaries. Every value comes in through the constructor and can be changed later
 * through its property.
 */
using System;

namespace Utility.Modules
{
    /// <summary>
    /// 取消审核单据的条件
    /// </summary>
    [Serializable]
    public class AuditBillCondition
    {
        /// <summary>
        /// Every field starts as null; no value is checked or trimmed, so callers receive exactly
        /// what they passed in.
        /// </summary>
        private string accountCompanyID = null;

        private string sysLanguage = null;

        private string userID = null;

        private string moduleCode = null;

        private string companyID = null;


        private string billNo = null;




        /// <summary>
        /// There is no parameterless constructor, so every value must be supplied at creation, even
        /// when it is null.
        /// </summary>
        public AuditBillCondition(string accountCompanyID, string sysLanguage, string userID, string moduleCode, string companyID, string billNo)
        {
            this.accountCompanyID = accountCompanyID;
            this.sysLanguage = sysLanguage;
            this.userID = userID;
            this.moduleCode = moduleCode;
            this.companyID = companyID;

            this.billNo = billNo;
        }

        public string AccountCompanyID
        {
            get { return accountCompanyID; }
            set { accountCompanyID = value; }
        }
        public string SysLanguage
        {
            get { return sysLanguage; }
            set { sysLanguage = value; }
        }
        public string UserID
        {
            get { return userID; }
            set { userID = value; }
        }
        public string ModuleCode
        {
            get { return moduleCode; }
            set { moduleCode = value; }
        }
        public string CompanyID
        {
            get { return companyID; }
            set { companyID = value; }
        }


        public string BillNo
        {
            get { return billNo; }
            set { billNo = value; }
        }
    }
}
