/*
 * Bridges the Android billing plugin to C# static events. SetStoreObject must run first: it keeps
 * the plugin object and the interface object returned by its GetInterface method. Each public
 * Request* method takes no arguments. It reads the data for its callback by calling a getter on
 * the interface object, turns Java string arrays and JSON strings into AndroidSkuInfo,
 * AndroidPurchase or Transaction objects, and raises the matching event. Events are invoked
 * directly, so each needs a subscriber by the time its method is called, or the call throws
 * NullReferenceException.
 */
using System;
using Random = System.Random;
using System.Collections.Generic;

using UnityEngine;

namespace MelriLor.Store.IAP
{
    public class AndroidStoreInterface : MonoBehaviour
    {
        /// <summary>
        /// The four support events carry no data; each RequestOn* method only raises the one that
        /// matches.
        /// </summary>
        public static event Action iapSupportedEvent;
        public static event Action subsSupportedEvent;
        public static event Action iapNotSupportedEvent;
        public static event Action subsNotSupportedEvent;

        public static event Action<IList<AndroidSkuInfo>> queryIapSuccess;
        public static event Action<string> queryIapFail;

        public static event Action<AndroidPurchase> purchaseIapSuccess;
        public static event Action<string> purchaseIapFailed;

        public static event Action<List<AndroidPurchase>> queryPurchaseSuccess;
        public static event Action<string> queryPurchaseFailed;

        public static event Action<string> consumeFailed;
        public static event Action<Transaction> consumeSuccess;

        private AndroidJavaObject m_storeObject;
        /// <summary>
        /// The object every Request* method queries for its data; it stays null until
        /// SetStoreObject has run.
        /// </summary>
        private AndroidJavaObject m_storeInterfaceObject;
        public void SetStoreObject(AndroidJavaObject storeObject)
        {
            m_storeObject = storeObject;
            m_storeInterfaceObject = m_storeObject.Call<AndroidJavaObject>("GetInterface");
        }

        /// <summary>
        /// Calls the holder's GetStrings, converts the Java array to string[] and appends one
        /// AndroidSkuInfo per entry. An entry that is not a JSON object reaches the AndroidSkuInfo
        /// constructor as null.
        /// </summary>
        private void AddToList(List<AndroidSkuInfo> list, AndroidJavaObject arrayHolder)
        {
            AndroidJavaObject jOb = arrayHolder.Call<AndroidJavaObject>("GetStrings");
            string[] arr = AndroidJNIHelper.ConvertFromJNIArray<string[]>(jOb.GetRawObject());

            for (int i = 0; i < arr.Length; ++i)
            {
                Dictionary<string, object> dict = MelriLor.Core.JSON.Deserialise(arr[i]) as Dictionary<string, object>;
                list.Add(new AndroidSkuInfo(dict));
            }
        }

        public void RequestProductInfoReceived()
        {
            AndroidJavaObject jOb = m_storeInterfaceObject.Call<AndroidJavaObject>("GetProductInfo");

            AndroidJavaObject iapObj = jOb.Call<AndroidJavaObject>("GetIap");
            AndroidJavaObject subsObj = jOb.Call<AndroidJavaObject>("GetSubs");

            List<AndroidSkuInfo> skuInfo = new List<AndroidSkuInfo>();
            // In-app products go in before subscriptions, so the single list passed to
            // queryIapSuccess has the in-app entries first.
            AddToList(skuInfo, iapObj);
            AddToList(skuInfo, subsObj);

            queryIapSuccess(skuInfo);
        }

        public void RequestProductInfoFailed()
        {
            string errorMessage = m_storeInterfaceObject.Call<string>("GetProductInfoFailedMessage");
            queryIapFail(errorMessage);
        }

        public void RequestPurchaseFailed()
        {
            string errorMessage = m_storeInterfaceObject.Call<string>("GetPurchaseFailedMessage");
            purchaseIapFailed(errorMessage);
        }

        public void RequestPurchaseSuccess()
        {
            // Only one purchase is read here; the raw purchaseData string and its signature go
            // into AndroidPurchase along with the parsed dictionary.
            AndroidJavaObject jOb = m_storeInterfaceObject.Call<AndroidJavaObject>("GetSinglePurchaseData");
            string purchaseData = jOb.Call<string>("GetPurchaseData");
            string signature = jOb.Call<string>("GetDataSignature");

            Dictionary<string, object> dict = MelriLor.Core.JSON.Deserialise(purchaseData) as Dictionary<string, object>;
            AndroidPurchase purchase = new AndroidPurchase(dict, purchaseData, signature);

            purchaseIapSuccess(purchase);
        }

        public void RequestOnIAPSupported()
        {
            iapSupportedEvent();
        }

        public void RequestOnSubsSupported()
        {
            subsSupportedEvent();
        }

        public void RequestOnIAPNotSupported()
        {
            iapNotSupportedEvent();
        }

        public void RequestOnSubsNotSupported()
        {
            subsNotSupportedEvent();
        }

        public void RequestPurchaseInfoReceived()
        {
            AndroidJavaObject jOb = m_storeInterfaceObject.Call<AndroidJavaObject>("GetPurchasesInfo");
            AndroidJavaObject purchaseDataHolder = jOb.Call<AndroidJavaObject>("GetPurchaseDataList");
            AndroidJavaObject purchaseSignatureHolder = jOb.Call<AndroidJavaObject>("GetPurchaseSignatureList");

            AndroidJavaObject jArrayPurchaseData = purchaseDataHolder.Call<AndroidJavaObject>("GetStrings");
            string[] dataOutput = AndroidJNIHelper.ConvertFromJNIArray<string[]>(jArrayPurchaseData.GetRawObject());

            AndroidJavaObject jArrayPurchaseSignature = purchaseSignatureHolder.Call<AndroidJavaObject>("GetStrings");
            string[] signatureOutput = AndroidJNIHelper.ConvertFromJNIArray<string[]>(jArrayPurchaseSignature.GetRawObject());

            List<AndroidPurchase> purchaseList = new List<AndroidPurchase>();

            // Data and signatures are paired by index, so signatureOutput must be at least as long
            // as dataOutput or the indexing throws IndexOutOfRangeException.
            for (int i = 0; i < dataOutput.Length; ++i)
            {
                Dictionary<string, object> dict = MelriLor.Core.JSON.Deserialise(dataOutput[i]) as Dictionary<string, object>;
                AndroidPurchase purchase = new AndroidPurchase(dict, dataOutput[i], signatureOutput[i]);
                purchaseList.Add(purchase);
            }

            queryPurchaseSuccess(purchaseList);
        }

        public void RequestPurchaseInfoFailed()
        {
            string error = m_storeInterfaceObject.Call<string>("GetPurchaseInfoFailedMessage");
            queryPurchaseFailed(error);
        }

        public void RequestConsumeFailed()
        {
            string error = m_storeInterfaceObject.Call<string>("GetConsumeFailedMessage");
            consumeFailed(error);
        }

        public void RequestConsumeSuccess()
        {
            AndroidJavaObject jOb = m_storeInterfaceObject.Call<AndroidJavaObject>("GetConsumeData");
            string token = jOb.Call<string>("GetPurchaseToken");
            string productId = jOb.Call<string>("GetProductId");
            string transactionId = jOb.Call<string>("GetTransactionId");

            // Looks up the catalogue product that owns this purchase product identifier; with no
            // match the transaction is built with a null product.
            StoreProduct product = StoreManager.Instance.Catalogue.GetProductFromPurchaseProductIdentifier(productId);
            // The purchase token becomes the transaction's receipt.
            Transaction transaction = new Transaction.Builder().SetProduct(product).SetProductIdentifier(productId).SetReceipt(token).SetTransactionId(transactionId).Build();

            consumeSuccess(transaction);
        }
    }
}
