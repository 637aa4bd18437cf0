/*
 * Holds the sender's contact and address, split from country down to town, plus a detail line. It
 * has the same fields as ReceiverInfo minus the identity document pair. Being strings, zip codes
 * and phone numbers keep leading zeros and any formatting.
 */
using System;
using System.Runtime.Serialization;

namespace ZenleRix.request
{
    [Serializable]
    [DataContract(Namespace = "")]
    public class SenderInfo
    {
        [DataMember]
        public string company;
        [DataMember]
        public string name;
        [DataMember]
        public string zipCode;
        [DataMember]
        public string tel;
        [DataMember]
        public string mobile;
        [DataMember]
        public string email;
        [DataMember]
        public string countryCode;
        [DataMember]
        public string province;
        [DataMember]
        public string city;
        [DataMember]
        public string area;
        [DataMember]
        public string town;
        [DataMember]
        public string detailAddress;
    }
}
