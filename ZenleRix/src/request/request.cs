/*
 * Declares an empty request contract and a small response with flag, code and message. This
 * response is distinct from the fuller class of the same name in ZenleRix.response.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Xml.Serialization;


namespace ZenleRix.request
{
    [DataContract(Namespace = "")]
    public class request
    {
       
    }

    public class response
    {
        [DataMember]
        public string flag;
        [DataMember]
        public string code;
        [DataMember]
        public string message;
    }
}
