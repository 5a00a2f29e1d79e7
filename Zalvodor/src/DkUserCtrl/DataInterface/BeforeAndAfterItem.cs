namespace DkUserCtrl.DataInterface
{
    /// <summary>
    /// A measure of the benefit analysis before and after the product's improvements.
    /// </summary>
    public class BeforeAndAfterItem
    {
        public ulong Before;
        public ulong After;
    }
}
