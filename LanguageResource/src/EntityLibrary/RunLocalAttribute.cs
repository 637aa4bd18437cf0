/*
 * Marker attribute for methods only; it carries no data.
 */
using System;

namespace LanguageResource.EntityLibrary
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class RunLocalAttribute : Attribute
    {
        public RunLocalAttribute()
        {
        }
    }
}
