using System;

namespace MelriLor.Store
{
    [Serializable]
    public class Purchasing
    {
        /// <summary>
        /// Identifier we associate with this specific store product
        /// </summary>
        public string Name;

        /// <summary>
        /// Google Play product identifier
        /// </summary>
        public string GooglePlay;

        /// <summary>
        /// iTunes product identifier
        /// </summary>
        public string iTunesConnect;

        /// <summary>
        /// Amazon Appstore product identifier
        /// </summary>
        public string Amazon;
                
        /// <summary>
        /// Replaceable store pricing. This is so we don't have to actually
        /// reside the store code when compiling this out. It's an IPurchaseInformation
        /// object.
        /// </summary>
        [UnityEngine.HideInInspector]
        public IPurchaseInformation Pricing;

        public Purchasing(string name)
        {
            this.Name = name;
        }

        public string this[StoreType store]
        {
            get
            {
                switch (store)
                {
                case StoreType.GooglePlay:
                    return GooglePlay;
                case StoreType.iTunesConnect:
                    return iTunesConnect;
                case StoreType.Amazon:
                    return Amazon;
                }
                return null;
            }
            set
            {
                switch (store)
                {
                case StoreType.GooglePlay:
                    GooglePlay = value;
                    break;
                case StoreType.iTunesConnect:
                    iTunesConnect = value;
                    break;
                case StoreType.Amazon:
                    Amazon = value;
                    break;
                }
            }
        }

        public string ProductIdentifier
        {
            get
            {
#if UNITY_IOS
                return iTunesConnect;
#else
                return GooglePlay;
#endif
            }
        }
    }
}
