/*
 * Adds a label and two string lists to the common request fields. The constructor creates list but
 * leaves listDetail null.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace ZenleRix.request
{
    public class BaseLabelRequest : BaseRequest
    {

        public string label;        //验证码 token
        public List<string> list;       //单个参数使用
        public List<string> listDetail;       //单个参数使用

        public BaseLabelRequest()
        {
            list = new List<string>();
        }
    }
}
