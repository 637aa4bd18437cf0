/*
 * Reply contract that pairs flag, code and message with order identifiers and a list of
 * DeliveryOrder records. Namespace = "" keeps the elements unqualified. Inside ZenleRix.response,
 * the name response resolves to this class rather than the same-named class in ZenleRix.request.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Xml.Serialization;
using ZenleRix.request;


namespace ZenleRix.response
{
    [DataContract(Namespace = "")]
    public class response
    {
        [DataMember]
        public string flag;
        [DataMember]
        public string code;
        [DataMember]
        public string message;

        [DataMember]
        public string createTime;
        [DataMember]
        public string deliveryOrderId;
        [DataMember]
        public string warehouseCode;
        [DataMember]
        public string logisticsCode;

        [DataMember]
        public List<DeliveryOrder> deliveryOrders;
    }
}
