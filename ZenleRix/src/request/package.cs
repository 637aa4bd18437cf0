/*
 * Describes one shipped package: carrier codes, package code, dimensions and weights as strings,
 * an optional material list and the items inside. packageMaterialList holds a single
 * packageMaterial rather than a collection, so each package carries at most one material type and
 * quantity.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Web;
using System.Xml.Serialization;
using ZenleRix.request;

namespace ZenleRix.request
{
    [Serializable]
    [DataContract(Namespace = "")]
    public class package
    {
        [DataMember]
        public string logisticsCode;
        [DataMember]
        public string logisticsName;
        [DataMember]
        public string expressCode;
        [DataMember]
        public string packageCode;
        [DataMember]
        public string length;
        [DataMember]
        public string width;
        [DataMember]
        public string height;
        [DataMember]
        public string theoreticalWeight;
        [DataMember]
        public string weight;
        [DataMember]
        public string volume;
        [DataMember]
        public string invoiceNo;
        [DataMember]
        public packageMaterialList packageMaterialList;  
        
        /// <summary>
        /// Has no DataMember, so DataContractSerializer leaves items out, while XmlSerializer still
        /// handles it as a public field.
        /// </summary>
        public List<Item> items; 
    }

    public class packageMaterial
    {
        [DataMember]
        public string type;
        [DataMember]
        public string quantity; 
    }

    [Serializable]
    public class packageMaterialList
    {
        [DataMember]
        public packageMaterial packageMaterial;
    }
}
