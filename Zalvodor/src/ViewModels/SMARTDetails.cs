/*
 * Holds one SMART attribute reading (current, worst and threshold values plus text fields) and
 * renders it by filling a resource format string.
 */
using Zalvodor.Properties;

namespace Zalvodor.ViewModels
{
    public class SMARTDetails
    {
        public string GUID { get; set; }
        public uint ID { get; set; }
        public string Attribute { get; set; }
        public uint Value { get; set; }
        public uint Worst { get; set; }
        public uint Threshold { get; set; }
        public string TEC { get; set; }
        public string Message { get; set; }

        public override string ToString()
        {
            // Only Attribute and Message appear in the resulting text.
            return string.Format(Resources.SMARTDetails_TextMessage,
                this.Attribute,
                this.Message);

        }
    }
}
