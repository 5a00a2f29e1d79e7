/*
 * Turns unsigned counts into short display strings with three fractional digits and a localized
 * unit word. Byte counts are divided by 1024, and plain numbers by 1000, until the value drops
 * below a threshold. The last step goes to format3Digits1024 or format3Digits, which divide once
 * more while printing, so the suffix chosen is one unit above the scaled value's own unit. The
 * suffix strings come from resources with a leading space and fill two ordered tables indexed by
 * the loop counter.
 */
using System;
using System.Linq;
using Zalvodor.Properties;

namespace Zalvodor.Utils
{
    public class FormatNumbers
    {
        //what the different numbers mean
        private static readonly string SuffixBytes = " " + Resources.Common_Bytes;
        private static readonly string SuffixKB = " " + Resources.Common_KB;
        private static readonly string SuffixMB = " " + Resources.Common_MB;
        private static readonly string SuffixGB = " " + Resources.Common_GB;
        private static readonly string SuffixTB = " " + Resources.Common_TB;
        private static readonly string SuffixPB = " " + Resources.Common_PB;
        private static readonly string SuffixEB = " " + Resources.Common_EB;
        private static readonly string SuffixZB = " " + Resources.Common_ZB;
        private static readonly string SuffixThousand = " " + Resources.Common_Thousand;
        private static readonly string SuffixMillion = " " + Resources.Common_Million;
        private static readonly string SuffixBillion = " " + Resources.Common_Billion;
        private static readonly string SuffixTrillion = " " + Resources.Common_Trillion;
        private static readonly string SuffixQuadrillion = " " + Resources.Common_Quadrillion;
        private static readonly string SuffixQuintillion = " " + Resources.Common_quintillion;
        private static readonly string SuffixSextillion = " " + Resources.Common_sextillion;

        /// <summary>
        /// Order is the contract: entry i is the unit 1000^(i+2) times the raw value, because one
        /// division is left to format3Digits.
        /// </summary>
        private static string[] NUMBER_NAMES =
            {
               SuffixThousand,
               SuffixMillion,
               SuffixBillion,
               SuffixTrillion,
               SuffixQuadrillion,
               SuffixQuintillion,
               SuffixSextillion
            };

        /// <summary>
        /// Entry i is 1024^(i+1) of the input's base unit; the first entry is reached without any
        /// division in the loop.
        /// </summary>
        private static string[] BYTE_NAMES =
            {
               SuffixKB,
               SuffixMB,
               SuffixGB,
               SuffixTB,
               SuffixPB,
               SuffixEB,
               SuffixZB
            };

        /// <summary>
        /// startindex is the BYTE_NAMES position of the unit 1024 times larger than the input's
        /// unit; 0 means the input is in bytes. Example: 5,000,000 with start 0 is divided once to
        /// 4882 (below 0x100000) with i = 1, and format3Digits1024 turns that into "4.767" plus the
        /// MB suffix.
        /// </summary>
        public static string format3DigitsBytes(ulong value, int startindex)
        {
            int i = 0;
            string retStr = "";
            ulong temp = 0;

            // iterate through the number - 1024 for KB, MB, GB, etc
            temp = value;
            for (i = startindex; i < BYTE_NAMES.Count(); i++)
            {
                // still too small; can not get smaller at this naming
                if (temp < 0x100000)
                    break;

                // must be big enough
                temp /= 1024;
            }

            retStr = format3Digits1024(temp);
            retStr += BYTE_NAMES[i];

            return (retStr);
        }

        // helper function
        // just return the formatted value from 4 digits to less
        // ####, ###, ##, ...
        private static string getcommonformattedstring(ulong value)
        {
            // "0,0" is a custom format with a group separator and two required digits, so 5 would
            // print as "05"; values under 1000 use "0" to avoid that padding.
            string formatrule = "0,0";
            if (value < 1000)
            {
                formatrule = "0";
            }

            return value.ToString(formatrule);
        }


        /// <summary>
        /// Values under a million are printed whole with group separators. Example: 2,500,000 is
        /// divided once to 2500 with i = 1, and format3Digits gives "2.500" with the million
        /// suffix.
        /// </summary>
        public static string format3DigitsNumber(ulong value)
        {
            int i = 0;
            string retStr = "";
            ulong temp = 0;
            // not number for less than 1000000. must be put a comma
            if (value < 1000000)
            {
                retStr = getcommonformattedstring(value);
                return (retStr);
            }


            // iterate through the number
            temp = value;
            for (i = 0; i < NUMBER_NAMES.Count(); i++)
            {
                // still too small; can not get smaller at this naming
                if (temp < 1000000)
                    break;

                // must be big enough
                temp /= 1000;
            }

            retStr = format3Digits(temp);
            retStr += NUMBER_NAMES[i];

            return (retStr);
        }

        /// <summary>
        /// Splits into the integer part and the thousandths, left-padding the fraction to three
        /// digits: 1234 gives "1.234", 1005 gives "1.005". The separator is always '.' whatever the
        /// culture.
        /// </summary>
        public static string format3Digits(ulong value)
        {
            string retStr = "";
            ulong integerPart = 0;
            ulong fractionPart = 0;

            // break into decimal parts
            integerPart = value / 1000; // digits before '.'
            fractionPart = value % 1000; // digits after '.'

            // put the digits before '.'
            retStr = integerPart.ToString() + '.';

            // pad to the left upto 2 digits
            if (fractionPart < 100)
                retStr += '0';
            if (fractionPart < 10)
                retStr += '0';

            // put the tail (the digits after '.')
            retStr += fractionPart;

            return (retStr);
        }

        public static string format3Digits1024(ulong value)
        {
            string retStr = "";
            ulong integerPart = 0;
            ulong fractionPart = 0;

            // break into decimal parts
            integerPart = value / 1024; // digits before '.'
            // The remainder is scaled to thousandths and truncated, so 1536 gives "1.500" and the
            // fraction never exceeds 999.
            fractionPart = (value % 1024) * 1000 / 1024; // digits after '.'

            // put the digits before '.'
            retStr = integerPart.ToString() + '.';

            // pad to the left upto 2 digits
            if (fractionPart < 100)
                retStr += '0';
            if (fractionPart < 10)
                retStr += '0';

            // put the tail (the digits after '.')
            retStr += fractionPart;

            return (retStr);
        }

    }

}
