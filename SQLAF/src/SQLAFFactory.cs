/*
 * Creates a SQL script generator by name. It builds "SQLAF.SQLBase_AF_" plus the class name, and
 * optionally "_" plus a type name, creates that type by reflection and casts it to SQLBase_AF.
 */
using System;
using System.Runtime.Remoting;

namespace SQLAF
{
    public class SQLAFFactory
    {
        public SQLAFFactory()
        {
        }

        public virtual SQLBase_AF Factory(string ClassName)
        {
            // A null assembly name makes Activator search the executing assembly. For example,
            // "AuditModule" resolves to SQLAF.SQLBase_AF_AuditModule.
            ObjectHandle h = Activator.CreateInstance(null, "SQLAF.SQLBase_AF_" + ClassName);
            return ((SQLBase_AF)(h.Unwrap()));
        }

        public virtual SQLBase_AF Factory(string ClassName, string TypeName)
        {
            ObjectHandle h = Activator.CreateInstance(null, "SQLAF.SQLBase_AF_" + ClassName + "_" + TypeName);
            return ((SQLBase_AF)(h.Unwrap()));
        }
    }
}
