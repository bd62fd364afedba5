// Stand-in for the engine's in-app purchasing service (UnityEngine.Purchasing): a plain stand-in
// that answers unpaid. Initialisation succeeds with the products asked for; every purchase fails
// as declined, unless a test called UnityEngine.StandIn.Billing.PayNextPurchase() first.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
	public interface IPurchasingModule {}

	public interface IStoreConfiguration {}

	public interface IStoreExtension {}

	public interface IAppleConfiguration : IStoreConfiguration
	{
		bool canMakePayments { get; }
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RefreshAppReceipt(Action<string> successCallback, Action errorCallback);
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
	}

	public enum ProductType
	{
		Consumable
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable
	}

	public enum PurchaseFailureReason
	{
		PaymentDeclined
	}

	public enum PurchaseProcessingResult
	{
		Complete
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}

		public string id { get; private set; }

		public string storeSpecificId { get; private set; }

		public ProductType type { get; private set; }
	}

	public class ProductMetadata
	{
		internal ProductMetadata(string title)
		{
			localizedTitle = title;
		}

		public string localizedTitle { get; private set; }

		// No store is asked for prices here.
		public decimal localizedPrice
		{
			get { return 0m; }
		}

		/// <summary>
		/// This is a fixed code here. Unity gives the currency that the store reports for the
		/// product.
		/// </summary>
		public string isoCurrencyCode
		{
			get { return "USD"; }
		}
	}

	public class Product
	{
		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			// The title is the product id here, not a title supplied by the store.
			metadata = new ProductMetadata(definition.id);
		}

		public ProductDefinition definition { get; private set; }

		public ProductMetadata metadata { get; private set; }

		public bool availableToPurchase
		{
			get { return true; }
		}

		public string receipt { get; internal set; }
	}

	public class ProductCollection
	{
		readonly List<Product> m_Products = new List<Product>();

		internal ProductCollection(IEnumerable<ProductDefinition> definitions)
		{
			foreach (ProductDefinition definition in definitions)
			{
				m_Products.Add(new Product(definition));
			}
		}

		public Product WithStoreSpecificID(string id)
		{
			return m_Products.Find(p => p.definition.storeSpecificId == id);
		}
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}

		public Product purchasedProduct { get; private set; }
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProducts(IEnumerable<ProductDefinition> products)
		{
			this.products.AddRange(products);
			return this;
		}

		public T Configure<T>() where T : IStoreConfiguration
		{
			return (T)(object)new StandInStore(null, products);
		}
	}

	public abstract class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			StandInStore store = new StandInStore(listener, builder.products);
			Debug.Log("Purchasing stand-in: initialised with " + builder.products.Count + " products");
			// OnInitialized runs before Initialize returns, and OnInitializeFailed never runs.
			// Unity calls back later, once the store has answered.
			listener.OnInitialized(store, store);
		}
	}

	class StandInStore : IStoreController, IExtensionProvider, IAppleConfiguration, IAppleExtensions
	{
		readonly IStoreListener m_Listener;

		public StandInStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
		{
			m_Listener = listener;
			products = new ProductCollection(definitions);
		}

		public ProductCollection products { get; private set; }

		public bool canMakePayments
		{
			get { return true; }
		}

		public void InitiatePurchase(Product product)
		{
			if (!StandIn.Billing.TakePayment())
			{
				Debug.Log("Purchasing stand-in: " + product.definition.storeSpecificId + " declined");
				m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			Debug.Log("Purchasing stand-in: " + product.definition.storeSpecificId + " paid");
			product.receipt = JsonSerializer.Serialize(new Dictionary<string, string>
			{
				{ "Store", "StandIn" },
				{ "TransactionID", Guid.NewGuid().ToString("N") },
				{ "Payload", product.definition.storeSpecificId }
			});
			// The returned PurchaseProcessingResult is ignored here. Unity keeps a purchase that
			// is answered with Pending and delivers it again.
			m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		public T GetExtension<T>() where T : IStoreExtension
		{
			return (T)(object)this;
		}

		public void RefreshAppReceipt(Action<string> successCallback, Action errorCallback)
		{
			// The error callback is always used here. Unity calls successCallback with the receipt
			// when the refresh works.
			errorCallback();
		}

		public void RestoreTransactions(Action<bool> callback)
		{
			callback(true);
		}
	}
}

namespace UnityEngine.StandIn
{
	public static class Billing
	{
		static bool s_PayNext;

		// The next InitiatePurchase succeeds (ProcessPurchase with a receipt) instead of failing.
		public static void PayNextPurchase()
		{
			s_PayNext = true;
		}

		internal static bool TakePayment()
		{
			bool pay = s_PayNext;
			s_PayNext = false;
			return pay;
		}
	}
}
