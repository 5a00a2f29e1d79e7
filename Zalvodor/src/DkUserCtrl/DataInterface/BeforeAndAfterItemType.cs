namespace DkUserCtrl.DataInterface
{
    /// <summary>
    /// The measures the benefit analysis compares before and after.
    /// </summary>
    public enum BeforeAndAfterItemType
    {
        IosToDriveItem,
        IoResponseTimeItem,
        TotalThroughputItem,
    }
}
