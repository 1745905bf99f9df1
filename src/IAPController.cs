using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Sells the coin bundles and the "unlock all" (remove ads) product through Unity IAP. Lives on the
/// Grid prefab; the shop and settings views reach it through Grid.IAPCcntroller.
/// </summary>
public class IAPController : MonoBehaviour, IStoreListener
{
	#region Constants

	// Store product ids; they must match the products set up in the stores.
	public const string kProductIDCoinsSmall = "coins_small";
	public const string kProductIDCoinsMedium = "coins_medium";
	public const string kProductIDCoinsLarge = "coins_large";
	public const string kProductIDUnlockAll = "unlock_all";

	// The coins each bundle adds to the player's currency
	private const int kCoinsSmall = 50;
	private const int kCoinsMedium = 150;
	private const int kCoinsLarge = 500;

	#endregion


	#region IVars

	// Both are null until the store reports it is initialized
	private IStoreController storeController;
	private IExtensionProvider storeExtensionProvider;

	#endregion


	#region Mono-related methods

	void Awake()
	{
		// A duplicate that the registry refuses removes itself.
		if (!Grid.Instance.RegisterIAPController(this))
		{
			Destroy(this);
		}
	}

	void Start()
	{
		InitializePurchasing();
	}

	#endregion


	#region Purchasing

	void InitializePurchasing()
	{
		if (IsInitialized())
			return;

		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		builder.AddProduct(kProductIDCoinsSmall, ProductType.Consumable);
		builder.AddProduct(kProductIDCoinsMedium, ProductType.Consumable);
		builder.AddProduct(kProductIDCoinsLarge, ProductType.Consumable);
		// Unlocking all is bought once and can be restored.
		builder.AddProduct(kProductIDUnlockAll, ProductType.NonConsumable);

		// Initialization is asynchronous: the store answers through OnInitialized or OnInitializeFailed.
		UnityPurchasing.Initialize(this, builder);
	}

	bool IsInitialized()
	{
		return storeController != null && storeExtensionProvider != null;
	}

	public void BuyProductID(string productId)
	{
		if (!IsInitialized())
		{
			Debug.Log("IAP: BuyProductID " + productId + " failed, purchasing is not initialized.");
			return;
		}

		Product product = storeController.products.WithID(productId);

		if (product != null && product.availableToPurchase)
		{
			print("IAP: purchasing product " + product.definition.id);
			// The store answers through ProcessPurchase or OnPurchaseFailed.
			storeController.InitiatePurchase(product);
		}
		else
		{
			Debug.Log("IAP: BuyProductID " + productId + " failed, the product is unknown or not available for purchase.");
		}
	}

	public void RestorePurchases()
	{
		if (!IsInitialized())
		{
			Debug.Log("IAP: RestorePurchases failed, purchasing is not initialized.");
			return;
		}

		// Restored products come back through ProcessPurchase before the callback.
		storeExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(result => {
			print("IAP: restore purchases finished: " + result);
		});
	}

	#endregion


	#region IStoreListener

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		print("IAP: initialized");
		storeController = controller;
		storeExtensionProvider = extensions;
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("IAP: initialization failed: " + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		string productId = args.purchasedProduct.definition.id;
		PlayerPrefsHelper playerPrefsHelper = Grid.Instance.PlayerPrefsHelper;

		if (productId == kProductIDCoinsSmall)
		{
			playerPrefsHelper.TotalCurrency += kCoinsSmall;
		}
		else if (productId == kProductIDCoinsMedium)
		{
			playerPrefsHelper.TotalCurrency += kCoinsMedium;
		}
		else if (productId == kProductIDCoinsLarge)
		{
			playerPrefsHelper.TotalCurrency += kCoinsLarge;
		}
		else if (productId == kProductIDUnlockAll)
		{
			playerPrefsHelper.PurchasedRemoveAds = true;
		}
		else
		{
			Debug.Log("IAP: unrecognized product " + productId);
			return PurchaseProcessingResult.Complete;
		}

		print("IAP: purchase of " + productId + " granted");

		Grid.Instance.GameUIController.UpdateShopViewUI(true);

		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Debug.Log("IAP: purchase of " + (product != null ? product.definition.id : "unknown product") + " failed: " + failureReason);
	}

	#endregion
}
