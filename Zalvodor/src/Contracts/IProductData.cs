/*
 * Product and licence data (MEF export of ProductData).
 */
namespace Zalvodor.Contracts
{
    public interface IProductData
    {
    }
}
