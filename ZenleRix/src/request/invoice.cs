/*
 * Describes one invoice on a delivery order and, in Item, one billed line; package reuses Item for
 * its contents. Item has no DataContract, so its fields are taken by name. price and amount are
 * doubles, while quantity is an int.
 */
using System;
using System.Runtime.Serialization;

namespace ZenleRix.request
{
    [Serializable]
    [DataContract(Namespace = "")]
    public class invoice
    {
        [DataMember]
        public string type;
        [DataMember]
        public string header;
        [DataMember]
        public double amount;
        [DataMember]
        public string content;
        
        [DataMember]
        public Detail detail;
    }

    [Serializable]
    public class Item
    {
        public string itemName;
        public string itemCode;
        public string itemId;
        public string unit;
        public double price;
        public int quantity;
        public double amount;
    }
}
