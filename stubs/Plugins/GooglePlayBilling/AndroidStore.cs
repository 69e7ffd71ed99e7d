// Stand-in for the game's Java store plugin com.melrilor.AndroidStore over Google Play Billing (PlayBilling).
// As the Java plugin does, it answers through UnitySendMessage to the GameObject named in Init, and keeps
// each answer's data on its interface object (GetInterface) for the game to read. Nothing is ever paid
// unless a test's own code has set PlayBilling.Paid.
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayBilling
{
    [AndroidJavaStandIn("com.melrilor.AndroidStore")]
    public sealed class AndroidStore
    {
        private readonly AndroidStoreInterface m_interface = new AndroidStoreInterface();
        private string m_messageObject;

        public AndroidStore()
        {
        }

        public void Init(bool debug, string messageObject)
        {
            m_messageObject = messageObject;
            Send(PlayBilling.BillingSupported ? "RequestOnIAPSupported" : "RequestOnIAPNotSupported");
            Send(PlayBilling.BillingSupported && PlayBilling.SubscriptionsSupported ? "RequestOnSubsSupported" : "RequestOnSubsNotSupported");
        }

        public AndroidStoreInterface GetInterface()
        {
            return m_interface;
        }

        public void RequestProductInfo(string[] iaps, string[] subs)
        {
            if (m_messageObject == null || !PlayBilling.BillingSupported)
            {
                m_interface.ProductInfoFailedMessage = "Billing service unavailable on device. (response: 3:Billing Unavailable)";
                Send("RequestProductInfoFailed");
                return;
            }

            m_interface.ProductInfo = new AndroidStoreInterface.ProductInfoHolder(Details(iaps, false), Details(subs, true));
            Send("RequestProductInfoReceived");
        }

        public void Purchase(string productId, bool subscription)
        {
            if (m_messageObject == null || !PlayBilling.BillingSupported || (subscription && !PlayBilling.SubscriptionsSupported))
            {
                m_interface.PurchaseFailedMessage = "Billing service unavailable on device. (response: 3:Billing Unavailable)";
                Send("RequestPurchaseFailed");
                return;
            }

            if (PlayBilling.IsOwned(productId))
            {
                m_interface.PurchaseFailedMessage = "Item already owned. (response: 7:Item Already Owned)";
                Send("RequestPurchaseFailed");
                return;
            }

            PlayPurchase purchase = PlayBilling.TryPay(productId, subscription, Application.identifier);
            if (purchase == null)
            {
                Log("purchase of " + productId + " answered: nothing was paid");
                m_interface.PurchaseFailedMessage = "User canceled. Nothing was paid. (response: 1:User Canceled)";
                Send("RequestPurchaseFailed");
                return;
            }

            Log("purchase of " + productId + " paid, order " + purchase.OrderId);
            m_interface.SinglePurchase = new AndroidStoreInterface.PurchaseDataHolder(purchase.Json, purchase.Signature);
            Send("RequestPurchaseSuccess");
        }

        public void QueryPurchases()
        {
            if (m_messageObject == null || !PlayBilling.BillingSupported)
            {
                m_interface.PurchaseInfoFailedMessage = "Billing service unavailable on device. (response: 3:Billing Unavailable)";
                Send("RequestPurchaseInfoFailed");
                return;
            }

            var data = new List<string>();
            var signatures = new List<string>();
            foreach (var purchase in PlayBilling.Owned)
            {
                data.Add(purchase.Json);
                signatures.Add(purchase.Signature);
            }

            m_interface.PurchasesInfo = new AndroidStoreInterface.PurchasesInfoHolder(data.ToArray(), signatures.ToArray());
            Send("RequestPurchaseInfoReceived");
        }

        public void Consume(string purchaseToken, string productId, string transactionId)
        {
            PlayPurchase purchase = PlayBilling.Consume(purchaseToken);
            if (purchase == null)
            {
                m_interface.ConsumeFailedMessage = "Item not owned. (response: 8:Item not owned)";
                Send("RequestConsumeFailed");
                return;
            }

            m_interface.ConsumeData = new AndroidStoreInterface.ConsumeDataHolder(purchaseToken, productId, transactionId);
            Send("RequestConsumeSuccess");
        }

        public bool Verify(string purchaseData, string signature, string publicKey)
        {
            return !string.IsNullOrEmpty(signature) && signature == PlayBilling.Sign(purchaseData);
        }

        private static string[] Details(string[] productIds, bool subscription)
        {
            var details = new List<string>();
            if (productIds != null)
            {
                foreach (var productId in productIds)
                {
                    if (!string.IsNullOrEmpty(productId))
                    {
                        details.Add(PlayBilling.ProductDetails(productId, subscription));
                    }
                }
            }
            return details.ToArray();
        }

        private void Send(string method)
        {
            if (m_messageObject != null)
            {
                AndroidJavaRegistry.UnitySendMessage(m_messageObject, method, string.Empty);
            }
        }

        private void Log(string message)
        {
            Debug.Log("AndroidStore: " + message);
        }
    }

    /// <summary>The plugin's answers, kept for the game to read after each UnitySendMessage.</summary>
    [AndroidJavaStandIn("com.melrilor.AndroidStoreInterface")]
    public sealed class AndroidStoreInterface
    {
        internal ProductInfoHolder ProductInfo;
        internal PurchaseDataHolder SinglePurchase;
        internal PurchasesInfoHolder PurchasesInfo;
        internal ConsumeDataHolder ConsumeData;
        internal string ProductInfoFailedMessage;
        internal string PurchaseFailedMessage;
        internal string PurchaseInfoFailedMessage;
        internal string ConsumeFailedMessage;

        public ProductInfoHolder GetProductInfo() { return ProductInfo; }
        public string GetProductInfoFailedMessage() { return ProductInfoFailedMessage; }
        public PurchaseDataHolder GetSinglePurchaseData() { return SinglePurchase; }
        public string GetPurchaseFailedMessage() { return PurchaseFailedMessage; }
        public PurchasesInfoHolder GetPurchasesInfo() { return PurchasesInfo; }
        public string GetPurchaseInfoFailedMessage() { return PurchaseInfoFailedMessage; }
        public ConsumeDataHolder GetConsumeData() { return ConsumeData; }
        public string GetConsumeFailedMessage() { return ConsumeFailedMessage; }

        public sealed class StringArrayHolder
        {
            private readonly string[] m_strings;

            public StringArrayHolder(string[] strings) { m_strings = strings ?? new string[0]; }

            public string[] GetStrings() { return m_strings; }
        }

        public sealed class ProductInfoHolder
        {
            private readonly StringArrayHolder m_iap;
            private readonly StringArrayHolder m_subs;

            public ProductInfoHolder(string[] iap, string[] subs)
            {
                m_iap = new StringArrayHolder(iap);
                m_subs = new StringArrayHolder(subs);
            }

            public StringArrayHolder GetIap() { return m_iap; }
            public StringArrayHolder GetSubs() { return m_subs; }
        }

        public sealed class PurchaseDataHolder
        {
            private readonly string m_data;
            private readonly string m_signature;

            public PurchaseDataHolder(string data, string signature)
            {
                m_data = data;
                m_signature = signature;
            }

            public string GetPurchaseData() { return m_data; }
            public string GetDataSignature() { return m_signature; }
        }

        public sealed class PurchasesInfoHolder
        {
            private readonly StringArrayHolder m_data;
            private readonly StringArrayHolder m_signatures;

            public PurchasesInfoHolder(string[] data, string[] signatures)
            {
                m_data = new StringArrayHolder(data);
                m_signatures = new StringArrayHolder(signatures);
            }

            public StringArrayHolder GetPurchaseDataList() { return m_data; }
            public StringArrayHolder GetPurchaseSignatureList() { return m_signatures; }
        }

        public sealed class ConsumeDataHolder
        {
            private readonly string m_token;
            private readonly string m_productId;
            private readonly string m_transactionId;

            public ConsumeDataHolder(string token, string productId, string transactionId)
            {
                m_token = token;
                m_productId = productId;
                m_transactionId = transactionId;
            }

            public string GetPurchaseToken() { return m_token; }
            public string GetProductId() { return m_productId; }
            public string GetTransactionId() { return m_transactionId; }
        }
    }
}
