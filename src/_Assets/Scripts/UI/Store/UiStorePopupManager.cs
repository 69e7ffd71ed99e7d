/*
 * Shows a store popup: on enable it tells the offers manager the store was entered, then fills
 * each configured product slot from the store catalogue. Every frame it updates a sale countdown
 * from server time, hiding it when no sale or time service exists.
 */
using UnityEngine;
using MelriLor.Store;
using MelriLor.Core;
using MelriLor.FenbeLio.Services;
using MelriLor.UI;

public class UiStorePopupManager : MonoBehaviour
{
	private const string SaleTimerFormat = "ENDS <img=timer/> {0}";

	[Header("Products")]
	public UiStorePopupManager.ProductPopulator[] Products;
	public SmartText SaleTimerText;

	void OnEnable ()
	{
		AppManager.OffersManager.OnEnteringStoreScene();
		Refresh();
	}

	void OnDisable ()
	{
		GetComponent<Animator>().enabled = false;
	}

	public void Refresh ()
	{
		var store = Singleton<StoreManager>.Instance;

		for (int i = 0; i < Products.Length; ++i)
		{
			Products[i].Populate(store, this);
		}
	}

	public void Update()
	{
		SaleInformation saleInfo = CFUtilities.GetActiveSale();

		if (saleInfo != null)
		{
			TimeService timeService = AppManager.OnlineServiceManager.GetFenbeLioService<TimeService>();
			if (timeService != null)
			{
				// Uses server time, not the device clock: an expiry of 10:05:00 with server time
				// 10:00:30 gives 270 seconds, and the cast drops fractional seconds.
				System.TimeSpan timeToEnd = saleInfo.Expires - timeService.ComputedCurrentServerTime;
				int secondsToEnd = (int)timeToEnd.TotalSeconds;
				SaleTimerText.text = string.Format(SaleTimerFormat, CFUtilities.GetFormattedTimeRemaining(secondsToEnd));
				SaleTimerText.gameObject.SetActive(true);
			}
			else
				SaleTimerText.gameObject.SetActive(false);
		}
		else
			SaleTimerText.gameObject.SetActive(false);
	}

	public void RestorePurchases()
	{
		var store = Singleton<StoreManager>.Instance;

		if (store.StoreReady)
			store.RestorePurchases();
	}

	[System.Serializable]
	public class ProductPopulator
	{
		public string ProductIdentifier;
		public UiStoreProductPopulator UiPopulator;

		public void Populate (StoreManager store, UiStorePopupManager manager)
		{
			StoreProduct p = null;
			if (!store.Catalogue.TryGetProduct(ProductIdentifier, out p))
			{
				Log.Warning("Missing product {0} from catalogue. Product disabled in store.", ProductIdentifier);
				UiPopulator.SetVisible(false);
				return;
			}

			// Re-shows a slot hidden by an earlier failed lookup once its product is found.
			if (!UiPopulator.isActiveAndEnabled)
				UiPopulator.SetVisible(true);

			UiPopulator.Populate(p);
		}
	}

}
