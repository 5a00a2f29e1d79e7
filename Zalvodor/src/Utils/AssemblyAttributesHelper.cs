using System;
using System.Reflection;

namespace Zalvodor.Utils
{
    /// <summary>
    /// Static helper class to provide convenient access to assembly attributes.
    /// </summary>
    public static class AssemblyAttributesHelper
    {
        private static Assembly assembly_;

        /// <summary>
        /// Convenience method to read a particular assembly attribute.
        /// </summary>
        /// <typeparam name="T">The assembly attribute type.</typeparam>
        /// <param name="prop">The property to read from the assembly attribute object.</param>
        /// <returns>The assembly attribute value as a string.</returns>
        private static string Get<T>(string prop) where T : Attribute
        {
            if (assembly_ == null)
            {
                assembly_ = Assembly.GetExecutingAssembly();
            }

            var attrs = assembly_.GetCustomAttributes(typeof(T), true);

            if (attrs == null || attrs.Length == 0)
            {
                throw new Exception("Attempted to read unknown assembly attribute");
            }

            var attr = (T)attrs[0];

            var propInfo = attr.GetType().GetProperty(prop);
            if (propInfo == null)
            {
                throw new Exception("Attempted to read assembly attribute with incorrect property name");
            }

            return propInfo.GetValue(attr, null).ToString();
        }

        /// <summary>
        /// Returns the AssemblyTile attribute of the currently executing assembly.
        /// </summary>
        public static string Title
        {
            get
            {
                return Get<AssemblyTitleAttribute>("Title");
            }
        }

        /// <summary>
        /// Returns the AssemblyDescription attribute of the currently executing assembly.
        /// </summary>
        public static string Description
        {
            get
            {
                return Get<AssemblyDescriptionAttribute>("Description");
            }
        }

        /// <summary>
        /// Returns the AssemblyProduct attribute of the currently executing assembly.
        /// </summary>
        public static string Product
        {
            get
            {
                return Get<AssemblyProductAttribute>("Product");
            }
        }

        /// <summary>
        /// Returns the AssemblyConfiguration attribute of the currently executing assembly.
        /// </summary>
        public static string Configuration
        {
            get
            {
                return Get<AssemblyConfigurationAttribute>("Configuration");
            }
        }

        /// <summary>
        /// Returns the AssemblyCompany attribute of the currently executing assembly.
        /// </summary>
        public static string Company
        {
            get
            {
                return Get<AssemblyCompanyAttribute>("Company");
            }
        }

        /// <summary>
        /// Returns the AssemblyCopyright attribute of the currently executing assembly.
        /// </summary>
        public static string Copyright
        {
            get
            {
                return Get<AssemblyCopyrightAttribute>("Copyright");
            }
        }

        /// <summary>
        /// Returns the AssemblyVersion attribute of the currently executing assembly.
        /// </summary>
        public static string Version
        {
            get
            {
                if (assembly_ == null)
                {
                    assembly_ = Assembly.GetExecutingAssembly();
                }
                return assembly_.GetName().Version.ToString();
            }
        }
    }
}
