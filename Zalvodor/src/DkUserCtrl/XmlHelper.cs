/*
 * Reads typed values out of the XML the engine sends: a value is the text of the child element of
 * that name, or else the attribute of that name. A missing or malformed value throws, so no answer
 * is ever taken as a default.
 */
using System;
using System.Globalization;
using System.Xml;

namespace DkUserCtrl
{
    public static class XmlHelper
    {
        private static string GetXmlStringValue(XmlNode node, string name)
        {
            XmlNode value = (XmlNode)node[name] ?? (node.Attributes != null ? node.Attributes[name] : null);
            if (value == null)
                throw new FormatException("Missing XML value: " + name);
            return value.InnerText;
        }

        public static uint GetXmlUInt32Value(XmlNode node, string name)
        {
            return UInt32.Parse(GetXmlStringValue(node, name).Trim(), CultureInfo.InvariantCulture);
        }
    }
}
