namespace DkUserCtrl.DataList
{
    /// <summary>
    /// One line of a SCSI disk's health log (error counters, temperature) as the engine reports it
    /// for the disk of GUID.
    /// </summary>
    public class SCSIDetail
    {
        public string GUID { get; set; }
        public string Attribute { get; set; }
        public string Corrected { get; set; }
        public string Uncorrected { get; set; }
        public string Description { get; set; }
    }
}
