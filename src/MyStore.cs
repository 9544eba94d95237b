/*
 * Store implementation for Unity IAP that only keeps the callback given to Initialize; fetching
 * products, purchasing and finishing transactions do nothing, so nothing is ever reported back.
 */
using UnityEngine;
using UnityEngine.Purchasing.Extension;
using System.Collections.ObjectModel;
using UnityEngine.Purchasing;

public class MyStore:IStore {
	private IStoreCallback callback;
	
	public MyStore(){}
	
	public void Initialize(IStoreCallback callback) {
		this.callback=callback;
	}
	
	public void RetrieveProducts(ReadOnlyCollection<ProductDefinition> products) {}
	
	public void Purchase(ProductDefinition product,string developerPayload) {}
	
	public void FinishTransaction(ProductDefinition product,string transactionId) {}

}
