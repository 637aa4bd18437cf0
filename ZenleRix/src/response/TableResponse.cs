/*
 * Returns one table, or up to ten in TablesResponse, as string-array rows in the Convert2List
 * shape: column names first, then data rows. IsCut defaults to false, and table slots that are not
 * set stay null.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace ZenleRix.response
{
    public class TableResponse : BaseResponse
    {
        public int totalCount; //总行数，这是前端最重要的要求
        public List<string[]> table; //第二行开始是内容，第一行是标题

        public bool IsCut = false;

    }


    public class TablesResponse : BaseResponse
    {
        public List<string[]> table0;


        public List<string[]> table1;


        public List<string[]> table2;


        public List<string[]> table3;


        public List<string[]> table4;


        public List<string[]> table5;

        public List<string[]> table6;

        public List<string[]> table7;

        public List<string[]> table8;


        public List<string[]> table9;
    }
}
