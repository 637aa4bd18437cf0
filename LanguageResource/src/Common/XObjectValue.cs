/*
 * Extension helpers that read typed values from XML nodes that may be missing, and build nodes
 * only when a value is worth writing. Readers accept a null XElement or XAttribute and return
 * null, zero, false, Guid.Empty or a supplied default. They also fall back that way when text does
 * not parse, except the Guid readers, which throw. Builders return null when the value, or any
 * listed compare value, equals its type's default from the constants below. Adding that null to an
 * XContainer writes nothing, and reading the absent node later brings the same default back.
 */
using System;
using System.Xml.Linq;

namespace LanguageResource.Common
{
    public static class XObjectValue
    {
        /// <summary>
        /// Defaults that builders treat as "omit" and readers return for missing nodes. Changing
        /// one changes both what is written and what is read back.
        /// </summary>
        public const int INTVALUE = 0;
        public const string STRINGVALUE = "";
        public const bool BOOLEANVALUE = false;
        public const float FLOATVALUE = (float)0;
        public const decimal DECIMALVALUE = 0m;


        #region XElement

        /// <summary>
        /// As an extension it can be called on a null reference, e.g.
        /// doc.Root.Element("X").IsNull(), because the call does not dereference its receiver.
        /// </summary>
        public static bool IsNull(this XElement element)
        {
            if (element == null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null for a missing element but an empty string for an element with no text, so
        /// callers can tell the two apart.
        /// </summary>
        public static string GetString(this XElement element)
        {
            if (IsNull(element))
            {
                return null;
            }

            return element.Value;
        }

        /// <summary>
        /// Parses with the current culture. A missing element or text such as "abc" or "3.5" gives
        /// 0.
        /// </summary>
        public static int GetInt(this XElement element)
        {
            if (IsNull(element))
            {
                return 0;
            }
            int intValue = 0;
            if (int.TryParse(element.Value, out intValue))
            {
                return intValue;
            }
            return 0;
        }
        /// <summary>
        /// Same parse, but the caller's default replaces 0 for both missing and unparseable values,
        /// e.g. a missing element with default 10 returns 10.
        /// </summary>
        public static int GetInt(this XElement element, int defaultValue)
        {
            if (IsNull(element))
            {
                return defaultValue;
            }
            int intValue = 0;
            if (int.TryParse(element.Value, out intValue))
            {
                return intValue;
            }
            return defaultValue;
        }

        /// <summary>
        /// Culture-sensitive parse, so where the decimal separator is a comma, text "1.5" fails and
        /// returns 0.
        /// </summary>
        public static float GetFloat(this XElement element)
        {
            if (IsNull(element))
            {
                return 0;
            }

            float decimalValue = 0;

            if (float.TryParse(element.Value, out decimalValue))
            {
                return decimalValue;
            }

            return 0;
        }

        public static float GetFloat(this XElement element, float defaultValue)
        {
            if (IsNull(element))
            {
                return defaultValue;
            }

            float decimalValue = 0;

            if (float.TryParse(element.Value, out decimalValue))
            {
                return decimalValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// bool.TryParse accepts only "true" or "false" in any case, with surrounding whitespace
        /// allowed. Text such as "1" or "yes" reads as false.
        /// </summary>
        public static bool GetBoolean(this XElement element)
        {
            if (IsNull(element))
            {
                return false;
            }
            bool boolValue = false;

            if (bool.TryParse(element.Value, out boolValue))
            {
                return boolValue;
            }
            return false;
        }

        public static Guid GetGuid(this XElement element)
        {
            if (IsNull(element))
            {
                return Guid.Empty;
            }
            // No fallback here: text that is not a valid Guid throws FormatException, and empty
            // text throws too.
            return new Guid(element.Value);
        }
        #endregion

        #region XAttribute

        /// <summary>
        /// Attribute counterpart of IsNull above, equally callable on a null reference.
        /// </summary>
        public static bool IsNull(this XAttribute attribute)
        {
            if (attribute == null)
            {
                return true;
            }
            return false;
        }

        public static string GetString(this XAttribute attribute)
        {
            if (IsNull(attribute))
            {
                return null;
            }

            return attribute.Value;
        }

        /// <summary>
        /// Missing or unparseable attributes give 0, as with GetInt on elements.
        /// </summary>
        public static int GetInt(this XAttribute attribute)
        {
            if (IsNull(attribute))
            {
                return 0;
            }
            int intValue = 0;
            if (int.TryParse(attribute.Value, out intValue))
            {
                return intValue;
            }
            return 0;
        }

        /// <summary>
        /// Same "true"/"false"-only rule as the element version.
        /// </summary>
        public static bool GetBoolean(this XAttribute attribute)
        {
            if (IsNull(attribute))
            {
                return false;
            }
            bool boolValue = false;

            if (bool.TryParse(attribute.Value, out boolValue))
            {
                return boolValue;
            }
            return false;
        }

        public static Guid GetGuid(this XAttribute attribute)
        {
            if (IsNull(attribute))
            {
                return Guid.Empty;
            }
            // Malformed or empty attribute text throws FormatException instead of returning
            // Guid.Empty.
            return new Guid(attribute.Value);
        }
        #endregion

        #region Build XML

        #region XElement

        /// <summary>
        /// Returns null, so nothing is written, when value is null or equals its type's default: 0,
        /// 0f, 0m, empty string, false or Guid.Empty. For example, GetXElement("Width", 0) gives
        /// null and GetXElement("Width", 5) gives &lt;Width&gt;5&lt;/Width&gt;.
        /// </summary>
        public static XElement GetXElement(string name, object value)
        {
            if (value is int)
            {
                // The int constant's Equals(object) is true only for a boxed int of equal value.
                // This is why types must match exactly: a long 0 or double 0 still produces an
                // element.
                if (INTVALUE.Equals(value))
                {
                    return null;
                }
            }
            else if (value is float)
            {
                if (FLOATVALUE.Equals(value))
                {
                    return null;
                }
            }
            else if (value is decimal)
            {
                if (DECIMALVALUE.Equals(value))
                {
                    return null;
                }
            }
            else if (value is string)
            {
                if (STRINGVALUE.Equals(value))
                {
                    return null;
                }
            }
            else if (value is bool)
            {
                if (BOOLEANVALUE.Equals(value))
                {
                    return null;
                }
            }
            else if (value is Guid)
            {
                Guid emptyGuid = Guid.Empty;
                if (emptyGuid.Equals(value))
                {
                    return null;
                }
            }
            else if (value == null)
            {
                return null;
            }
            // XElement converts non-XML content to its text form, e.g. true becomes "true" and
            // 12.5m becomes "12.5".
            XElement element = new XElement(name, value);
            return element;
        }

        /// <summary>
        /// Skips the element when any compare value is null or equals its type's default. The value
        /// itself is not examined here, and compares of other types, such as long or Guid, never
        /// suppress. An empty compares array always produces an element. Example:
        /// GetXElement("Name", name, id) gives null whenever id is 0.
        /// </summary>
        public static XElement GetXElement(string name, object value, params object[] compares)
        {
            if (compares == null)
            {
                return GetXElement(name, value);
            }
            foreach (object compare in compares)
            {
                if (compare is int)
                {
                    if (!INTVALUE.Equals(compare))
                    {
                        continue;
                    }
                    return null;
                }
                else if (compare is float)
                {
                    if (!FLOATVALUE.Equals(compare))
                    {
                        continue;
                    }
                    return null;
                }
                else if (compare is decimal)
                {
                    if (!DECIMALVALUE.Equals(compare))
                    {
                        continue;
                    }
                    return null;
                }
                else if (compare is string)
                {
                    if (!STRINGVALUE.Equals(compare))
                    {
                        continue;
                    }
                    return null;
                }
                else if (compare is bool)
                {
                    if (!BOOLEANVALUE.Equals(compare))
                    {
                        continue;
                    }
                    return null;
                }
                else if (compare == null)
                {
                    return null;
                }
            }
            XElement element = new XElement(name, value);
            return element;
        }
        /// <summary>
        /// Wrapping the single compare in an array means a null argument is tested as a compare,
        /// which suppresses the element, instead of binding as a null params array.
        /// </summary>
        public static XElement GetXElement(string name, object value, object compare)
        {
            return GetXElement(name, value, new object[] { compare });
        }

        public static XElement GetXElement(string name, object value, object compare1, object compare2)
        {
            return GetXElement(name, value, new object[] { compare1, compare2 });
        }

        public static XElement GetXElement(string name, object value, object compare1, object compare2, object compare3)
        {
            return GetXElement(name, value, new object[] { compare1, compare2, compare3 });
        }

        #endregion

        #region XAttribute

        /// <summary>
        /// Same omission rule as GetXElement, except Guid.Empty is not treated as a default here,
        /// so an empty Guid is still written as an attribute.
        /// </summary>
        public static XAttribute GetXAttribute(string name, object value)
        {
            if (value is int)
            {
                if (INTVALUE.Equals(value))
                {
                    return null;
                }
            }
            else if (value is float)
            {
                if (FLOATVALUE.Equals(value))
                {
                    return null;
                }
            }
            else if (value is decimal)
            {
                if (DECIMALVALUE.Equals(value))
                {
                    return null;
                }
            }
            else if (value is string)
            {
                if (STRINGVALUE.Equals(value))
                {
                    return null;
                }
            }
            else if (value is bool)
            {
                if (BOOLEANVALUE.Equals(value))
                {
                    return null;
                }
            }
            else if (value == null)
            {
                return null;
            }
            // Unlike XElement, the XAttribute constructor throws when given a null value, but the
            // null check above already returned first.
            XAttribute element = new XAttribute(name, value);
            return element;
        }

        /// <summary>
        /// Same any-compare rule as the element version: the first null or default-valued compare
        /// returns null, and a null array falls back to checking value itself.
        /// </summary>
        public static XAttribute GetXAttribute(string name, object value, params object[] compares)
        {
            if (compares == null)
            {
                return GetXAttribute(name, value);
            }
            foreach (object compare in compares)
            {
                if (compare is int)
                {
                    if (!INTVALUE.Equals(compare))
                    {
                        continue;
                    }
                    return null;
                }
                else if (compare is float)
                {
                    if (!FLOATVALUE.Equals(compare))
                    {
                        continue;
                    }
                    return null;
                }
                else if (compare is decimal)
                {
                    if (!DECIMALVALUE.Equals(compare))
                    {
                        continue;
                    }
                    return null;
                }
                else if (compare is string)
                {
                    if (!STRINGVALUE.Equals(compare))
                    {
                        continue;
                    }
                    return null;
                }
                else if (compare is bool)
                {
                    if (!BOOLEANVALUE.Equals(compare))
                    {
                        continue;
                    }
                    return null;
                }
                else if (compare == null)
                {
                    return null;
                }
            }
            XAttribute element = new XAttribute(name, value);
            return element;
        }

        /// <summary>
        /// These fixed-arity overloads build the compares array for callers, as the element
        /// versions do.
        /// </summary>
        public static XAttribute GetXAttribute(string name, object value, object compare)
        {
            return GetXAttribute(name, value, new object[] { compare });
        }

        public static XAttribute GetXAttribute(string name, object value, object compare1, object compare2)
        {
            return GetXAttribute(name, value, new object[] { compare1, compare2 });
        }

        public static XAttribute GetXAttribute(string name, object value, object compare1, object compare2, object compare3)
        {
            return GetXAttribute(name, value, new object[] { compare1, compare2, compare3 });
        }
        #endregion
        #endregion
    }
}
