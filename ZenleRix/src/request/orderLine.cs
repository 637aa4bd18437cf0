/*
 * Describes one line of a delivery order: owner and item identity, inventory type, planned
 * quantity, prices, and batch and production data. Every value, including planQty and the prices,
 * is a string. No numeric parsing happens while reading, so an empty or malformed number shows up
 * only where a caller converts it.
 */
using System;
using System.Runtime.Serialization;

namespace ZenleRix.request
{
    [Serializable]
    [DataContract(Namespace = "")]
    public class orderLine
    {
        [DataMember]
        public string orderLineNo;
        [DataMember]
        public string sourceOrderCode;
        [DataMember]
        public string subSourceOrderCode;
        [DataMember]
        public string payNo;
        [DataMember]
        public string ownerCode;
        [DataMember]
        public string itemCode;
        [DataMember]
        public string itemId;
        [DataMember]
        public string inventoryType;
        [DataMember]
        public string itemName;
        [DataMember]
        public string extCode;
        [DataMember]
        public string planQty;
        [DataMember]
        public string retailPrice;
        [DataMember]
        public string actualPrice;
        [DataMember]
        public string discountAmount;
        [DataMember]
        public string batchCode;
        [DataMember]
        public string produceCode;
        [DataMember]
        public string productDate;
        [DataMember]
        public string expireDate;

    }
}
