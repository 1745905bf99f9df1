// Stand-in for Unity IAP (UnityEngine.Purchasing), only what IAPController calls: a store that
// initialises on the next frame and answers unpaid: every purchase fails and a restore finds
// nothing. Only a test's own call (StandardPurchasingModule.PayNextPurchase) makes it pay.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }

	public enum PurchaseProcessingResult { Complete, Pending }

	public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }

	public enum InitializationFailureReason { NoProductsAvailable }

	public class ProductDefinition
	{
		public readonly string id;
		public readonly ProductType type;

		internal ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.type = type;
		}
	}

	public class Product
	{
		public readonly ProductDefinition definition;
		/// <summary>
		/// Always true in this stub; in Unity IAP it reports whether the store offered the product.
		/// </summary>
		public bool availableToPurchase { get { return true; } }

		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
		}
	}

	public class ProductCollection
	{
		internal readonly List<Product> all = new List<Product>();

		public Product WithID(string id)
		{
			return all.Find(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public readonly Product purchasedProduct;

		internal PurchaseEventArgs(Product product)
		{
			purchasedProduct = product;
		}
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public class StandardPurchasingModule
	{
		// Stand-in only: a test sets it to have the next purchase paid (cleared once used).
		public static bool PayNextPurchase;

		static StandardPurchasingModule()
		{
			StandIn.Host.Resetting += () => PayNextPurchase = false;
		}

		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module)
		{
			// The module argument is ignored in this stub; in Unity IAP the builder takes its
			// store configuration from that module.
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			definitions.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new StandInStore(listener, builder.definitions);
			StandIn.PackageRunner.Frames(() =>
			{
				if (store.products.all.Count == 0)
					listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				else
					listener.OnInitialized(store, store);
			});
		}
	}

	// The store: its answers come on the next frame, as a real store's would.
	internal sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		readonly IStoreListener listener;
		readonly ProductCollection collection = new ProductCollection();
		// Non-consumables paid for in this process, which a restore delivers again.
		readonly List<Product> owned = new List<Product>();

		internal StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
		{
			this.listener = listener;
			foreach (ProductDefinition definition in definitions)
				collection.all.Add(new Product(definition));
		}

		public ProductCollection products { get { return collection; } }

		public void InitiatePurchase(Product product)
		{
			StandIn.PackageRunner.Frames(() =>
			{
				if (product == null || !collection.all.Contains(product))
				{
					listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
					return;
				}
				if (!StandardPurchasingModule.PayNextPurchase)
				{
					Debug.Log("Purchasing: " + product.definition.id + " not paid (stand-in store)");
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				StandardPurchasingModule.PayNextPurchase = false;
				if (product.definition.type == ProductType.NonConsumable && !owned.Contains(product))
					owned.Add(product);
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			});
		}

		public T GetExtension<T>() where T : IStoreExtension
		{
			return this is T extension ? extension : default(T);
		}

		public void RestoreTransactions(Action<bool> callback)
		{
			StandIn.PackageRunner.Frames(() =>
			{
				foreach (Product product in owned)
					listener.ProcessPurchase(new PurchaseEventArgs(product));
				if (callback != null)
					callback(true);
			});
		}
	}
}
