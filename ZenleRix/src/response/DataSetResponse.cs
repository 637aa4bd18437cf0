/*
 * Returns up to ten row lists, list0 to list9, each in the string-array shape Convert2List
 * produces. Unused slots stay null.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace ZenleRix.response
{
    public class DataSetResponse : BaseResponse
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
