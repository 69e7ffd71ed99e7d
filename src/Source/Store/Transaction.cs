using System.Collections.Generic;

namespace MelriLor.Store
{
    /// <summary>
    /// A purchase that a platform store reported: which product, the store's transaction id and receipt,
    /// and the catalogue's name for what was bought. It stays open until the game has been rewarded and
    /// the store has been told to finish it. Built with a Builder; each store adds its own fields.
    /// </summary>
    public class Transaction
    {
        public Transaction(Builder builder)
        {
            Product = builder.Product;
            ProductIdentifier = builder.ProductIdentifier;
            TransactionId = builder.TransactionId;
            Receipt = builder.Receipt;
            BundleName = builder.BundleName;

            if (string.IsNullOrEmpty(ProductIdentifier) && Product != null && Product.PurchaseInformation != null)
            {
                ProductIdentifier = Product.PurchaseInformation.ProductIdentifier;
            }

            if (string.IsNullOrEmpty(BundleName) && Product != null && Product.PurchaseInformation != null)
            {
                BundleName = Product.PurchaseInformation.Name;
            }
        }

        #region Properties
        /// <summary>The catalogue's product, or null when the store sold something the catalogue does not know.</summary>
        public StoreProduct Product { get; private set; }

        /// <summary>The platform store's identifier of what was bought.</summary>
        public string ProductIdentifier { get; private set; }

        /// <summary>The platform store's id of this transaction (Google's order id).</summary>
        public string TransactionId { get; private set; }

        /// <summary>The App Store's name for the transaction id.</summary>
        public string TransactionIdentifier { get { return TransactionId; } }

        /// <summary>The store's receipt, which the game's server checks before it rewards.</summary>
        public string Receipt { get; private set; }

        /// <summary>The name of the product's purchasing (e.g. "regular" or a sale's), which the server rewards.</summary>
        public string BundleName { get; private set; }
        #endregion // Properties

        public virtual Dictionary<string, object> ToDictionary()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("Product", Product != null ? Product.Identifier : null);
            dict.Add("ProductIdentifier", ProductIdentifier);
            dict.Add("TransactionId", TransactionId);
            dict.Add("Receipt", Receipt);
            dict.Add("BundleName", BundleName);
            return dict;
        }

        public override string ToString()
        {
            return string.Format("[Transaction: {0} ({1}), id {2}]", ProductIdentifier, BundleName, TransactionId);
        }

        public class Builder
        {
            public StoreProduct Product;
            public string ProductIdentifier;
            public string TransactionId;
            public string Receipt;
            public string BundleName;

            public Transaction.Builder SetProduct(StoreProduct product)
            {
                Product = product;
                return this;
            }

            public Transaction.Builder SetProductIdentifier(string productIdentifier)
            {
                ProductIdentifier = productIdentifier;
                return this;
            }

            public Transaction.Builder SetTransactionId(string transactionId)
            {
                TransactionId = transactionId;
                return this;
            }

            public Transaction.Builder SetReceipt(string receipt)
            {
                Receipt = receipt;
                return this;
            }

            public Transaction.Builder SetBundleName(string bundleName)
            {
                BundleName = bundleName;
                return this;
            }

            public virtual Transaction Build()
            {
                return new Transaction(this);
            }
        }
    }
}
