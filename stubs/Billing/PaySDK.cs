// Plain stand-in for the payment SDKs (Alipay, WeChat Pay, UnionPay) that the game calls to
// pay for an order. No payment can be made here: every payment answers unpaid. Only a test's
// own call to SetPaid may make it answer paid.
namespace Billing
{
    public static class PaySDK
    {
        static bool _paid;

        /// Asks the player to pay the order through the chosen channel; true when it was paid.
        public static bool Pay(string channel, string orderId, float amount)
        {
            UnityEngine.Debug.Log(string.Format("PaySDK: {0} order {1} of {2}: {3}", channel, orderId, amount, _paid ? "paid" : "not paid"));
            return _paid;
        }

        /// For tests only: the answer of the next payments.
        public static void SetPaid(bool paid)
        {
            _paid = paid;
        }
    }
}
