// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing service that lists the configured products and answers every purchase unpaid; only a test's call to FakeStore.ApprovePurchase pays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	/// <summary>
	/// Only Consumable here; Unity IAP also has NonConsumable and Subscription.
	/// </summary>
	public enum ProductType
	{
		Consumable
	}

	public enum FakeStoreUIMode
	{
		Default,
		StandardUser
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown
	}

	public enum PurchaseFailureReason
	{
		ProductUnavailable,
		UserCancelled,
		PaymentDeclined
	}

	public enum PurchaseProcessingResult
	{
		Complete
	}

	public interface IStoreExtension
	{
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RegisterPurchaseDeferredListener(Action<Product> callback);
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
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.type = type;
		}
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; private set; }
		public string localizedTitle { get; private set; }
		public string localizedDescription { get; private set; }
		public string isoCurrencyCode { get; private set; }
		public decimal localizedPrice { get; private set; }

		public ProductMetadata(string price_string, string title, string description, string currency_code, decimal price)
		{
			localizedPriceString = price_string;
			localizedTitle = title;
			localizedDescription = description;
			isoCurrencyCode = currency_code;
			localizedPrice = price;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; private set; }
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }

		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			// Price, title and currency are fixed here, not read from a store as in Unity IAP.
			this.metadata = new ProductMetadata("0.00", definition.id, definition.type + " " + definition.id, "USD", 0m);
			this.availableToPurchase = true;
		}
	}

	public class ProductCollection
	{
		public Product[] all { get; private set; }

		internal ProductCollection(Product[] products)
		{
			all = products;
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product product)
		{
			purchasedProduct = product;
		}
	}

	public class StandardPurchasingModule
	{
		private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		public FakeStoreUIMode useFakeStoreUIMode { get; set; }

		public static StandardPurchasingModule Instance()
		{
			return instance;
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		private ConfigurationBuilder()
		{
		}

		public static ConfigurationBuilder Instance(StandardPurchasingModule module)
		{
			// The module is ignored here; in Unity IAP the modules choose and configure the store.
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			// Unity IAP answers OnInitialized later, asynchronously; here it comes before
			// Initialize returns.
			FakeStore.Initialize(listener, builder.products);
		}
	}

	// The billing service behind UnityPurchasing: initialises at once with the builder's products; purchases are declined.
	public class FakeStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		private static FakeStore current;
		private static int lastTransaction;

		private readonly IStoreListener listener;

		public ProductCollection products { get; private set; }

		static FakeStore()
		{
			EngineLoop.OnReset += () => current = null;
		}

		private FakeStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
		{
			this.listener = listener;
			products = new ProductCollection(definitions.Select(definition => new Product(definition)).ToArray());
		}

		internal static void Initialize(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
		{
			current = new FakeStore(listener, definitions);
			Debug.Log("Billing: initialised with " + current.products.all.Length + " products");
			listener.OnInitialized(current, current);
		}

		// For tests only: the store pays for this product and delivers it to the listener.
		public static PurchaseProcessingResult ApprovePurchase(string product_id)
		{
			if (current == null)
			{
				throw new InvalidOperationException("Billing is not initialised");
			}
			Product product = current.products.all.First(p => p.definition.id == product_id);
			product.transactionID = "T" + (++lastTransaction);
			product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + product_id + "\"}";
			return current.listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		public void InitiatePurchase(Product product)
		{
			Debug.Log("Billing: purchase of " + product.definition.id + " declined (no payment)");
			listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
		}

		public T GetExtension<T>() where T : IStoreExtension
		{
			return this is T extension ? extension : default(T);
		}

		/// <summary>
		/// Empty here, so the callback is never called; Unity IAP calls it for deferred Apple
		/// purchases.
		/// </summary>
		public void RegisterPurchaseDeferredListener(Action<Product> callback)
		{
		}
	}
}
