using Zalvodor.Properties;

namespace Zalvodor.ViewModels
{
    /// <summary>
    /// Byte counts as display sizes (1024 steps: bytes, KB, MB, GB, TB, PB, EB).
    /// </summary>
    public static class FileSizeExtensions
    {
        private static string[] Units
        {
            get { return new[] { Resources.Common_Bytes, Resources.Common_KB, Resources.Common_MB, Resources.Common_GB, Resources.Common_TB, Resources.Common_PB, Resources.Common_EB }; }
        }

        private static int UnitIndex(long bytes, out double value)
        {
            value = bytes;
            int index = 0;
            while (System.Math.Abs(value) >= 1024 && index < Units.Length - 1)
            {
                value /= 1024;
                index++;
            }
            return index;
        }

        /// <summary>
        /// The size with up to two decimals and its unit, e.g. 1536 is "1.5 KB".
        /// </summary>
        public static string ToFileSize(this long bytes)
        {
            double value;
            int index = UnitIndex(bytes, out value);
            return value.ToString("0.##") + " " + Units[index];
        }

        /// <summary>
        /// The unit ToFileSize shows the size in.
        /// </summary>
        public static string ToFileSizeUnit(this long bytes)
        {
            double value;
            return Units[UnitIndex(bytes, out value)];
        }
    }
}
