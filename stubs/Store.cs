// Stand-in for the app store's billing (UnityEngine.Purchasing): nothing is charged here, so every
// purchase answers unpaid and the failure callback runs. Only a test's own call may set paid.
namespace UnityEngine.Purchasing
{
    public static class Store
    {
        public static bool paid;

        public static void Purchase(string productId, System.Action onPurchaseComplete, System.Action onPurchaseFailed)
        {
            Debug.Log("Store: " + productId + (paid ? " paid" : " unpaid"));
            if (paid)
            {
                onPurchaseComplete();
            }
            else
            {
                onPurchaseFailed();
            }
        }
    }
}
