// Stand-in for Unity IAP's store extension interfaces that MyStore implements. A billing stand-in:
// nothing here buys anything; a store built on it answers unpaid.
using System.Collections.ObjectModel;

namespace UnityEngine.Purchasing
{
	public class ProductDefinition
	{
		public ProductDefinition(string id) { this.id = id; }
		public string id { get; private set; }
	}
}

namespace UnityEngine.Purchasing.Extension
{
	public interface IStoreCallback { }

	public interface IStore
	{
		void Initialize(IStoreCallback callback);
		void RetrieveProducts(ReadOnlyCollection<ProductDefinition> products);
		void Purchase(ProductDefinition product, string developerPayload);
		void FinishTransaction(ProductDefinition product, string transactionId);
	}
}
