/*
 * Plain data holders with public fields: LoginInfo bundles a user, companies, version rows and a
 * session key; BaseDataTable and BaseDataSet carry rows as string arrays; InvMoveSize holds one
 * quantity per bill line and size.
 */
using System.Collections.Generic;

namespace BrivoVio.Model
{
    public class LoginInfo : BaseModel
    {
        public Sys_User User;
        public List<Company> ListCompany;
        public List<string[]> ListVersionInfo;
        public string PersonnelID;
        public string PersonnelName;
        public string SessionKey;
    }

    public class BaseDataTable : BaseModel
    {
        public int totalCount;
        public List<string[]> list;
        public bool IsCut = false;
        /// <summary>
        /// Starts list empty, not null, so rows can be added at once; BaseDataSet's list0 to list9
        /// have no such setup and start null.
        /// </summary>
        public BaseDataTable()
        {
            list = new List<string[]>();
        }
    }

    public class InvMoveSize
    {
        public string CompanyID;
        public string BillNo;
        public string Sequence;
        public string MaterialID;
        public string SizeID;
        public int Qty;
    }
    public class BaseDataSet : BaseModel
    {
        public List<string[]> list0;
        public List<string[]> list1;
        public List<string[]> list2;
        public List<string[]> list3;
        public List<string[]> list4;
        public List<string[]> list5;
        public List<string[]> list6;
        public List<string[]> list7;
        public List<string[]> list8;
        public List<string[]> list9;
    }
}
