/*
 * Describes one outbound delivery order as a data contract: codes, times, money amounts, logistics
 * details, and nested schedule, sender, receiver, invoice and insurance objects. Namespace = ""
 * keeps its serialized elements free of an XML namespace. All times are plain strings, so no date
 * parsing happens while reading.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZenleRix.request
{
    [Serializable]
    [DataContract(Namespace = "")]
    public class DeliveryOrder
    {
        /// <summary>
        /// An explicit Name keeps the wire name fixed even if the field is renamed. Members below
        /// with a bare [DataMember] take their wire name from the field name, so renaming them
        /// changes the contract.
        /// </summary>
        [DataMember(Name = "deliveryOrderCode")]
        public string deliveryOrderCode;
        [DataMember(Name = "preDeliveryOrderCode")]
        public string preDeliveryOrderCode;
        [DataMember(Name = "preDeliveryOrderId")]
        public string preDeliveryOrderId;
        [DataMember(Name = "orderType")]
        public string orderType;
        [DataMember(Name = "warehouseCode")]
        public string warehouseCode;
        [DataMember(Name = "orderFlag")]
        public string orderFlag;
        [DataMember(Name = "sourcePlatformCode")]
        public string sourcePlatformCode;
        [DataMember(Name = "sourcePlatformName")]
        public string sourcePlatformName;
        [DataMember]
        public string createTime; 
        [DataMember]
        public string placeOrderTime;
        [DataMember]
        public string payTime; 
        [DataMember]
        public string payNo; 
        [DataMember]
        public string operatorCode; 
        [DataMember]
        public string operatorName; 
        [DataMember]
        public string operateTime;
        [DataMember]
        public string shopNick;
        /// <summary>
        /// Has no DataMember, so DataContractSerializer neither writes nor reads sellerNick.
        /// XmlSerializer still handles it as a public field.
        /// </summary>
        public string sellerNick;
        [DataMember]
        public string buyerNick; 
        /// <summary>
        /// The amounts are doubles, so a missing element reads as 0 and cannot be told apart from
        /// an explicit 0.
        /// </summary>
        [DataMember]
        public double totalAmount;
        [DataMember]
        public double itemAmount;
        [DataMember]
        public double discountAmount;
        [DataMember]
        public double freight;       
        [DataMember]
        public double arAmount;
        [DataMember]
        public double gotAmount;
        [DataMember]
        public double serviceFee;       
        [DataMember]
        public string logisticsCode; 
        [DataMember]
        public string logisticsName; 
        [DataMember]
        public string expressCode;
        [DataMember]
        public string logisticsAreaCode;
        /// <summary>
        /// The nested objects stay null when their elements are absent, so readers must check
        /// before using them.
        /// </summary>
        [DataMember]
        public DeliveryRequirements deliveryRequirements;
        [DataMember]
        public SenderInfo senderInfo;
        [DataMember]
        public ReceiverInfo receiverInfo;
        [DataMember]
        public string isUrgency; 
        [DataMember]
        public string invoiceFlag;
        [DataMember]
        public List<invoice> invoices;
        [DataMember]
        public string insuranceFlag;
        [DataMember]
        public Insurance insurance;
        [DataMember]
        public string buyerMessage;
        [DataMember]
        public string sellerMessage;
        [DataMember]
        public string remark;
        [DataMember]
        public string status;
        [DataMember]
        public string deliveryOrderId;
        [DataMember]
        public string outBizCode;
        [DataMember]
        public string confirmType;
        [DataMember]
        public string orderConfirmTime;
        /// <summary>
        /// Unlike the other money fields, storageFee is a string and is not parsed here.
        /// </summary>
        [DataMember]
        public string storageFee; 
    }
}
