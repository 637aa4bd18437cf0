/*
 * Holds the delivery schedule for an order: an integer type that reads 0 when absent, plus the day
 * and time window as strings.
 */
using System;
using System.Runtime.Serialization;

namespace ZenleRix.request
{
    [Serializable]
    [DataContract(Namespace = "")]
    public class DeliveryRequirements
    {
        [DataMember]
        public int scheduleType;
        [DataMember]
        public string scheduleDay;
        [DataMember]
        public string scheduleStartTime;
        [DataMember]
        public string scheduleEndTime;
        [DataMember]
        public string deliveryType; 
    }
}
