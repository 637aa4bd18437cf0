/*
 * Groups a delivery order, its order lines and its packages under a request root for
 * XmlSerializer. OutBillRequest instead carries a single string field.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ZenleRix.request;

namespace ZenleRix.request
{
    [Serializable]
    [DataContract(Namespace = "")]
    [XmlRoot("request")]
    public class OutBillCreateRequest
    {
        [DataMember]
        public DeliveryOrder deliveryOrder;
        [DataMember]
        public List<orderLine> orderLines;
        [DataMember]
        public packages packages;
    }

    public class OutBillRequest
    {
        public string xml;
    }

}
