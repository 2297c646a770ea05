/*
 * Reads typed attribute values from an XmlElement. When an attribute is absent, it gives the given
 * default for Int32, an empty string for text and false for Boolean.
 */
using System.Xml;
namespace Com.XmlUtil {
    public static class XmlNodeAttribute {
        public static int GetInt32Attribute(XmlElement xmlNode, string attributeName, int defaultValue) {
            if (!xmlNode.HasAttribute(attributeName)) {
                return defaultValue;
            }
            // XmlConvert allows surrounding spaces, so " 42 " gives 42. Text such as "abc", or an
            // attribute present but empty, throws instead of returning the default.
            return XmlConvert.ToInt32(xmlNode.GetAttribute(attributeName));
        }

        public static string GetStringAttribute(XmlElement xmlNode, string attributeName) {
            if ((!xmlNode.HasAttribute(attributeName))) {
                return "";
            }

            return xmlNode.GetAttribute(attributeName);
        }

        public static bool GetBooleanAttribute(XmlElement xmlNode, string attributeName) {
            if (xmlNode.HasAttribute(attributeName)) {
                // Only values matching "true" or "false" in any case reach XmlConvert, lower-cased.
                // Values such as "1" or "0" give false instead of throwing.
                if ((string.Compare(xmlNode.GetAttribute(attributeName), "true", true) != 0 && string.Compare(xmlNode.GetAttribute(attributeName), "false", true) != 0)) {
                    return false;
                }

                return XmlConvert.ToBoolean(xmlNode.GetAttribute(attributeName).ToLowerInvariant());
            }

            return false;
        }
    }
}
