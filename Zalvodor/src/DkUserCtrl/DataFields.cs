using System;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using Zalvodor.Core;

namespace DkUserCtrl
{
    /// <summary>
    /// Reads the engine's XML answers: each child element fills the public field or property of the same name.
    /// </summary>
    internal static class DataFields
    {
        /// <summary>
        /// Root element of an answer, or null when the XML is unreadable or its Status element holds an error code.
        /// </summary>
        public static XElement Parse(DkUIEventArgs args)
        {
            XElement root;
            try
            {
                root = XElement.Parse(args.CmdXml);
            }
            catch (Exception ex)
            {
                LogHelper.Log(ex, "Unreadable engine answer for command " + args.CmdId);
                return null;
            }
            var status = (string)root.Element("Status");
            if (!string.IsNullOrEmpty(status) && status.Trim() != "0")
            {
                LogHelper.Log(string.Format("Engine answer for command {0} failed with status {1}", args.CmdId, status));
                return null;
            }
            return root;
        }

        /// <summary>
        /// Sets each member of target named by a child element of source; members without an element (or with an empty one) keep their value.
        /// </summary>
        public static T Fill<T>(T target, XElement source)
        {
            foreach (var element in source.Elements())
            {
                var name = element.Name.LocalName;
                var field = typeof(T).GetField(name, BindingFlags.Public | BindingFlags.Instance);
                var property = field == null ? typeof(T).GetProperty(name, BindingFlags.Public | BindingFlags.Instance) : null;
                var type = field != null ? field.FieldType : property != null && property.CanWrite ? property.PropertyType : null;
                if (type == null || element.Value.Trim().Length == 0)
                    continue;
                var value = Convert(element.Value, type);
                if (field != null)
                    field.SetValue(target, value);
                else
                    property.SetValue(target, value, null);
            }
            return target;
        }

        private static object Convert(string text, Type type)
        {
            if (type == typeof(bool))
                return text.Trim() == "1" || string.Equals(text.Trim(), "true", StringComparison.OrdinalIgnoreCase);
            if (type == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type.IsEnum)
                return Enum.Parse(type, text.Trim());
            return System.Convert.ChangeType(text.Trim(), type, CultureInfo.InvariantCulture);
        }
    }
}
