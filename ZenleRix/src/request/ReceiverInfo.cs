/*
 * Holds the receiver's contact and address, split from country through province, city, area and
 * town, down to a detail line. Unlike SenderInfo, it also carries an identity document type and
 * number. All fields are strings, so zip codes and phone numbers keep leading zeros.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel.Web;

namespace ZenleRix.request
{
    [Serializable]
    [DataContract(Namespace="")]
    public class ReceiverInfo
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
        public string idType;
        [DataMember]
        public string idNumber;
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
