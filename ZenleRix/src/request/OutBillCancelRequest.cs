/*
 * Names an order to cancel by warehouse, owner and order code or id, with a reason.
 * XmlRoot("request") lets XmlSerializer read it from a request root element.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;


namespace ZenleRix.request
{
    [DataContract(Namespace = "")]
    [XmlRoot("request")]
    public class OutBillCancelRequest
    {
        [DataMember]
        public string warehouseCode;
        [DataMember]
        public string ownerCode;
        [DataMember]
        public string orderCode;
        [DataMember]
        public string orderId;
        [DataMember]
        public string orderType;
        [DataMember]
        public string cancelReason;
    }
}
