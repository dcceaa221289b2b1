/*
 * Declares an empty class in UnityPurchase with no fields or methods.
 */
namespace UnityPurchase
{
    public class AppStoreReciept
    {

    }
}
