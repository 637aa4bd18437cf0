/*
 * Carries the insurance type and amount for a delivery order; amount reads 0 when absent.
 */
using System;
using System.Runtime.Serialization;

namespace ZenleRix.request
{
    [Serializable]
    [DataContract(Namespace = "")]
    public class Insurance
    {
        [DataMember]
        public string type;
        [DataMember]
        public double amount;
    }
}
