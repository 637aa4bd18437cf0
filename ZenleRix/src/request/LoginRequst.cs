/*
 * Adds the user code, password, and client device and version details to the common request
 * fields.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace ZenleRix.request
{
    public class LoginRequst : BaseRequest
    {
        public string UserCode;
        public string UserPassword;
        public string IMEI;
        public string ServiceIP;
        public string OSType;
        public string ClientVersion;
    }
}
