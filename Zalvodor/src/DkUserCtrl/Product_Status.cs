namespace DkUserCtrl
{
    /// <summary>
    /// Bits of the dashboard's ProductStatus (the same bits IMAlert reads as PRD_STATUS_MEM_*).
    /// </summary>
    public enum Product_Status : uint
    {
        DASHBOARD_PD_STATUS_LOW_MEM = 0x0020,
        DASHBOARD_PD_STATUS_CONSTRAINED_MEM = 0x0040,
        DASHBOARD_PD_STATUS_IMDU = 0x0080,
    }
}
