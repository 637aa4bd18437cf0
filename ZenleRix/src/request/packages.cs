/*
 * Wraps a single package. The field has no DataMember, so DataContractSerializer skips it.
 */
using System;
using System.Runtime.Serialization;

namespace ZenleRix.request
{
    [Serializable]
    [DataContract(Namespace = "")]
    public class packages
    {
        public package package;
    }
}
