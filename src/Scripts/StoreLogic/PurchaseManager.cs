/*
 * Sells store items through Unity IAP and a backend server, and keeps one purchase request in
 * flight at a time. StartUp registers every real-money StoreItem as a consumable product and
 * starts UnityPurchasing; OnInitialized then keeps the controller. RequestPurchase may show the
 * shop dialog before handing off to RequestPurchaseInternal, which records mCurrentPurchase and
 * either posts an in-game-currency purchase to AccountManager or calls InitiatePurchase. Unity
 * answers in ProcessPurchase, which keeps the transaction pending and posts the receipt to the
 * server; the server's verdict arrives in PurchaseValidator. Every outcome funnels through
 * OnPurchaseRequestFinished and FinishRequestInternal, which clear the current request and call
 * its delegate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

using Analytics;

using Pathfinding.Serialization.JsonFx;
using System.Text;
using Facebook.Unity;

/// <summary>
/// PurchaseManager: Class the interfaces with the external pay services to purchase the Rolling Rock game resources and currencies for a non-free account.
/// </summary>
public class PurchaseManager : IStoreListener {

    /// <summary>
    /// Read when the instance is constructed; it only appears in the bundle header that AddProducts
    /// logs.
    /// </summary>
    private string kProductPrefix = Application.identifier;
    /// <summary>
    /// Prefix for the store-specific product ids that GetInternalProductIDForStoreItem builds for
    /// both app stores.
    /// </summary>
    private string kProductAndroidPrefix = "red.valvivel.matcho";
	/// <summary>
	/// Stays null until OnInitialized runs, so GetProductForStoreItem returns null and
	/// RequestPurchaseInternal reports PurchasingUnavailable before then, or for good if
	/// initialization failed.
	/// </summary>
	private IStoreController mController = null;
	private IExtensionProvider mExtensionProvider;
	
	/// <summary>
	/// The request now being handled; RequestPurchaseInternal rejects new requests while it is set,
	/// and FinishRequestInternal clears it only when finishing this same instance.
	/// </summary>
	private PurchaseRequestInfo mCurrentPurchase;
	
	/// <summary>
	/// Receipts of transactions Unity still holds open, keyed by product definition id. Entries are
	/// added in ProcessPurchase and removed on confirmation or purchase failure; a retryable server
	/// failure leaves its entry in place.
	/// </summary>
	private Dictionary<string, UnityReceipt> mPendingTransactions = null;

	/// <summary>
	/// Reset to UserCancelled on every RequestPurchase and reported when the shop dialog is closed
	/// without buying, so code that sets it in between changes that reported result.
	/// </summary>
	public PurchaseRequestResult ExternalPurchaseResult;
    
    /// <summary>
    /// Set true at the start of RequestPurchase and false in FinishRequestInternal.
    /// </summary>
    public bool ProcessingPurchase { get; private set; }

	private static PurchaseManager _instance = null;

    /// <summary>
    /// Private so that instances come only from Instance.
    /// </summary>
    private PurchaseManager() {
        mPendingTransactions = new Dictionary<string, UnityReceipt>();
    }

	/// <summary>
	/// Accesses the singleton instance of the PurchaseManager object.
	/// </summary>
	public static PurchaseManager Instance {
		get {
			// The first access creates the instance; every later access returns that same object.
			if (_instance == null) {
				_instance = new PurchaseManager();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Starts up the PurchaseManager and initiates the store connection.
	/// </summary>
	public void StartUp() {
		try {
			// Products are added to the builder before Initialize, because Unity IAP fetches only
			// the products the builder holds when Initialize is called.
			StandardPurchasingModule purchasingModule = StandardPurchasingModule.Instance();
			ConfigurationBuilder builder = ConfigurationBuilder.Instance(purchasingModule);
            AddProducts(builder, StoreManager.Instance.List);
            // Initialization is asynchronous: the result comes back in OnInitialized or
            // OnInitializeFailed on this object.
            UnityPurchasing.Initialize(this, builder);
		} catch (Exception e) {
			// A failure here is only logged, which leaves mController null.
			Logger.Log("Error: Unable to initialize PurchaseManager: " + e.ToString() + "\nMessage: " + e.Message, Logger.Level.ERROR, LogTag.Store);
		}
	}

	/// <summary>
	/// Request a purchase via external channel for the specified store item.
	/// </summary>
	/// <param name="item">The StoreItem to purchase.</param>
	/// <param name="path">The path of the store item.</param>
	/// <param name="purchaseDelegate">A delegate function.</param>
	public void RequestPurchase(StoreItem item, SpendPath path, PurchaseDelegate purchaseDelegate) {
		Logger.Log("[PurchaseManager]: Request purchase item: " + item.GetLocalizedName() + " id: " + item.ID, Logger.Level.DEBUG, LogTag.Store);

        ProcessingPurchase = true;
        // Default result for the shop dialog's close path, used unless ExternalPurchaseResult is
        // changed before the dialog closes.
        ExternalPurchaseResult = PurchaseRequestResult.UserCancelled;
        // Show the prompt dialog if it's an external purchase (i.e. not costing any in-game currency).
        if (!StoreManager.Instance.ItemHasCurrencyCost(item) && !Inventory.CanMakeTransaction(item)) { 
            ShopController shop = (ShopController)DialogManager.Instance.Show("ShopDialog", null);
            shop.SetData(item, delegate {
                // With infinite lives, an item whose only reward is a Life has nothing to give, so
                // the request ends as NotNeeded without buying anything.
                if (LifeManager.Instance.HasInfinite && item.Rewards.Count == 1 && item.Rewards[0].ID == RCRID.Life) {
                    OnPurchaseRequestFinished(new PurchaseRequestInfo(item, path, purchaseDelegate), PurchaseRequestResult.NotNeeded, PurchaseRequestFlags.None, null);
                    return;
                }
                RequestPurchaseInternal(item, path, purchaseDelegate);
            }, delegate {
                // A fresh PurchaseRequestInfo is passed, so FinishRequestInternal leaves
                // mCurrentPurchase untouched on this path.
                OnPurchaseRequestFinished(new PurchaseRequestInfo(item, path, purchaseDelegate), ExternalPurchaseResult, PurchaseRequestFlags.None, null);
            }, path);
            return;
        }
        RequestPurchaseInternal(item, path, purchaseDelegate);
    }


    /// <summary>
    /// Handles the validation result of a purchase request by the backend store.
    /// </summary>
    /// <param name="i_valid"><c>true</c> if purchase was validated.</param>
    /// <param name="i_itemID">The item ID for the purchase request originally made.</param>
    /// <param name="i_retry"><c>true</c> if a retry is possible. Only matters when validation was false.</param>
    public void PurchaseValidator(bool i_valid, int i_itemID, bool i_retry, string transactionID, string receipt) {
        // Called back with the server's verdict on a receipt posted by ProcessPurchase or by the
        // retry in RequestPurchaseInternal.
        StoreItem item = StoreManager.Instance.GetStoreItemByUniqueID(i_itemID);
        Product product = GetProductForStoreItem(item);

		// An unknown item id is turned into a final failure with no retry, so the valid branch can
		// dereference item.
		if (item == null) {
			Logger.Log("[PurchaseManager]: Store returned a null item - " + i_itemID, Logger.Level.ERROR, LogTag.Store);
			i_retry = false;
			i_valid = false;
		}

        if (i_valid) {
			Logger.Log(string.Format("[PurchaseManager]: Successfully purchased and validated store item\"{0}\".", item.UniqueName), Logger.Level.DEBUG, LogTag.Store);

            // Finish the transaction.
            if (product != null) {
                // Confirming tells Unity IAP the consumable was delivered and closes the
                // transaction that ProcessPurchase left pending; the matching receipt entry is
                // dropped with it.
                mController.ConfirmPendingPurchase(product);
                mPendingTransactions.Remove(product.definition.id);
                AppsFlyerContol.AppsFlyerController.PurchaseEvent(product.metadata.localizedPrice, product.metadata.isoCurrencyCode, 1, "IAP", product.definition.id);

                // FB.LogPurchase takes a float, so the decimal price is narrowed here; AppsFlyer
                // receives the decimal as it is.
                float purchasePrice = Decimal.ToSingle(product.metadata.localizedPrice);
                Dictionary<string, object> purchaseData = new Dictionary<string, object>();
                purchaseData.Add("Content ID", product.definition.storeSpecificId);
                purchaseData.Add("Product Title", product.metadata.localizedTitle);
                purchaseData.Add("Description", product.metadata.localizedDescription);
                purchaseData.Add("Transaction Identifier", transactionID);

                FB.LogPurchase(purchasePrice, product.metadata.isoCurrencyCode, purchaseData);
            }
            
            // Process success.
            Inventory.ProcessSuccess(item);
            // UnableToFindProduct is the value OnPurchaseRequestFinished treats as its success
            // marker; the receipt string is passed along for telemetry.
            OnPurchaseRequestFinished(mCurrentPurchase, PurchaseRequestResult.UnableToFindProduct, PurchaseRequestFlags.None, receipt);
        } else {
			Logger.Log("[PurchaseManager]: Failure of purchase - " + i_itemID, Logger.Level.ERROR, LogTag.Store);

			PurchaseRequestResult purchaseResult = PurchaseRequestResult.Unknown;
			// FromRedServer marks failures that came from the server's answer; the retry branch
			// adds WillRetry to it.
			PurchaseRequestFlags purchaseFlags = PurchaseRequestFlags.FromRedServer;

            if (i_retry == false) {
                // A revert needs to occur as no retries. Finalize transaction.
                if (product != null) {
                    // With no retry possible, the transaction is still confirmed, which closes it
                    // on the store side without granting the item.
                    mController.ConfirmPendingPurchase(product);
                    mPendingTransactions.Remove(product.definition.id);
                }

                // Signal failure in purchase. No retart request as retry not possible.
                purchaseResult = PurchaseRequestResult.SignatureInvalid;
            } else {
                // Signal failure in purchase. Applicable for retry-able failures only.
                purchaseResult = PurchaseRequestResult.PurchasingUnavailable;
                // The transaction and its receipt entry are kept, so the next request for the same
                // product goes through the pending-receipt path in RequestPurchaseInternal and
                // posts the receipt again.
                purchaseFlags |= PurchaseRequestFlags.WillRetry;
            }

            OnPurchaseRequestFinished(mCurrentPurchase, purchaseResult, purchaseFlags, null);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        mController = controller;
        mExtensionProvider = extensions;

		// Only logs a warning for each available store product whose definition id matches no
		// StoreItem unique name; nothing is removed or disabled.
		foreach(Product product in controller.products.all) {
			if (product.availableToPurchase) {
				var item = StoreManager.Instance.GetStoreItemByUniqueName(product.definition.id);
				if (item == null) {
					Logger.Log(string.Format("Warning! No matching StoreItem found for backend store product - {0}!", product.definition.id), Logger.Level.WARNING, LogTag.Store);
				}
			}
		}


    }

    public void OnInitializeFailed(InitializationFailureReason error) {
		Logger.Log("Error! Billing failed to initialize! -- " + error.ToString(), Logger.Level.WARNING, LogTag.Store);
		// Reasons other than the three listed get only the general warning above.
		switch (error) {
            case InitializationFailureReason.AppNotKnown:
				Logger.Log("Is the App correctly uploaded on the relevant publisher console?", Logger.Level.WARNING, LogTag.Store);
                break;
            case InitializationFailureReason.PurchasingUnavailable:
				Logger.Log("Billing disabled!", Logger.Level.WARNING, LogTag.Store);
                break;
            case InitializationFailureReason.NoProductsAvailable:
				Logger.Log("No products available for purchase!", Logger.Level.WARNING, LogTag.Store);
                break;
        }
    }

    /// <summary>
    /// Unity IAP calls this for each completed store purchase, including ones it delivers again
    /// because they were never confirmed.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
        Logger.Log("Unity Finished Processing Purchase.", Logger.Level.DEBUG, LogTag.Store);

        string productID = "Unknown";

        if (e != null && e.purchasedProduct != null && e.purchasedProduct.definition != null && e.purchasedProduct.definition.id != null) {
            productID = e.purchasedProduct.definition.id;
        }


        // Maps the Unity product id, which AddProducts set to the item's UniqueName, back to the
        // numeric item id the server expects.
        int itemID = StoreManager.Instance.GetStoreItemByUniqueName(e.purchasedProduct.definition.id).ID;

        // The product receipt is JSON whose Store, TransactionID and Payload fields fill
        // UnityReceipt; only Payload and the transaction id are sent on.
        UnityReceipt receipt = JsonReader.Deserialize<UnityReceipt>(e.purchasedProduct.receipt);
        Logger.Log("----- Purchase Details -----\n" +
            "Transaction ID: " + e.purchasedProduct.transactionID + "\n" +
            "Item ID: " + itemID + "\n" +
            "Product Type: " + e.purchasedProduct.definition.type, Logger.Level.DEBUG, LogTag.Store);
        Logger.Log("----- Receipt Details -----\n" +
                "Store: " + receipt.Store + "\n" +
                "Reciept TransID: " + receipt.TransactionID + "\n" +
                "Cert: " + receipt.Payload, Logger.Level.DEBUG, LogTag.Store);

        // RequestPurchaseInternal does not start a purchase while this product id is still in the
        // dictionary, which keeps at most one open receipt per product from this client.
        mPendingTransactions.Add(e.purchasedProduct.definition.id, receipt);

        // Post purchase should call ConfirmPendingPurchase.
        AccountManager.Instance.PostPurchase(itemID, receipt.Payload, e.purchasedProduct.transactionID);

        // Pending keeps the transaction open in Unity IAP until ConfirmPendingPurchase is called,
        // so a purchase whose validation never returns is delivered to ProcessPurchase again
        // later.
        return PurchaseProcessingResult.Pending;
    }

    public void OnPurchaseFailed(Product item, PurchaseFailureReason reason) {
        Logger.Log("Purchase failed: " + item.definition.id + "\nReason: " + reason.ToString(), Logger.Level.ERROR, LogTag.Store);
        // Drops any stored receipt so a later request for this product starts a fresh purchase
        // instead of retrying.
        if (mPendingTransactions.ContainsKey(item.definition.id)) {
            mPendingTransactions.Remove(item.definition.id);
        }

        // The Unity failure reason is mapped to this code's result enum; UserCancelled ends
        // without an error dialog.
        OnPurchaseRequestFinished(mCurrentPurchase, GetRequestResultFromFailureReason(reason), PurchaseRequestFlags.None, null);
    }

    /// <summary>
    /// Only logs; the success flag is not inspected.
    /// </summary>
    void OnTransactionsRestored(bool success) {
        Logger.Log("Transactions restored.", Logger.Level.INFO, LogTag.Default);
    }

    /// <summary>
    /// Only logs; the current request stays open until a later callback finishes it.
    /// </summary>
    void OnDeferred(Product item) {
        Logger.Log("Purchase deferred: " + item.definition.id, Logger.Level.INFO, LogTag.Default);
    }

	/// <summary>
	/// Returns the localized cost string for the specified item.
	/// </summary>
	/// <param name="item">The AStoreItem being queried.</param>
	/// <returns>The localized cost string.</returns>
	public string GetLocalizedCostString(StoreItem item) {
        // With no matching Product, for instance before initialization, the price is built from
        // the item's own Currency cost instead.
        Product product = GetProductForStoreItem(item);
        if (product == null) {
            Logger.Log("Error!! no product found for " + item.UniqueName + " item!!", Logger.Level.ERROR, LogTag.Store);
            float itemPrice = item.GetAmountOfCostType(RCRID.Currency);
            if (itemPrice > 0){
                // The cost is treated as hundredths: a cost of 499 becomes 4.99 and is formatted
                // with the current culture's currency format.
                itemPrice /= 100f;
                return itemPrice.ToString("C");
            }else {
                // A zero or negative Currency cost is shown as the literal FREE.
                return "FREE";
            }
        }
		return product.metadata.localizedPriceString;
	}

    /// <summary>
    /// Returns 0 when no Product is available, so callers cannot tell that case from a free
    /// product.
    /// </summary>
    public decimal GetLocalizedCost(StoreItem item) {
        Product product = GetProductForStoreItem(item);
        if (product == null) {
            return 0;
        }
        return product.metadata.localizedPrice;
    }

    /// <summary>
    /// This and the two getters below return null when there is no Product, unlike
    /// GetLocalizedCost.
    /// </summary>
    public string GetLocalizedCurrency(StoreItem item) {
        Product product = GetProductForStoreItem(item);
        if (product == null) {
            return null;
        }
        return product.metadata.isoCurrencyCode;
    }

    public string GetLocalizedItemName(StoreItem item) {
        Product product = GetProductForStoreItem(item);
        if (product == null) {
            return null;
        }
        return product.metadata.localizedTitle;
    
    }

    public string GetLocalizedItemDescription(StoreItem item) {
        Product product = GetProductForStoreItem(item);
        if (product == null) {
            return null;
        }
        return product.metadata.localizedDescription;
    }

    private void RequestPurchaseInternal(StoreItem item, SpendPath path, PurchaseDelegate purchaseDelegate) {
        // The wait dialog is shown before any check, so every exit from here has to end in
        // FinishRequestInternal, directly or through a dialog callback, for it to be removed.
        DialogManager.Instance.Show("PurchaseWaitDialog", null);
        // The rejection gets its own PurchaseRequestInfo, so FinishRequestInternal leaves the
        // purchase in progress as mCurrentPurchase.
        if (mCurrentPurchase != null) {
			Logger.Log("[PurchaseManager]: Warning! Tried to make purchase while a different purchase was in progress!", Logger.Level.WARNING, LogTag.Store);
            OnPurchaseRequestFinished(new PurchaseRequestInfo(item, path, purchaseDelegate), PurchaseRequestResult.DifferentPurchaseInProgress, PurchaseRequestFlags.PreRequest, null);
            return;
        }

        // Set before branching, so every later path reports against this request and
        // FinishRequestInternal can clear it.
        mCurrentPurchase = new PurchaseRequestInfo(item, path, purchaseDelegate);

		// Only "fake"-purchasing items that have no store product id and therefore no in-app currency cost.
        // Assumes that there are no irl-money->RMT costs.
		if (!StoreManager.Instance.ItemHasCurrencyCost(item)) {
            // In-game currency costs.
            if (!Inventory.CanMakeTransaction(item)) {
                // PreRequest marks failures found before anything is sent to a store or the
                // server.
                OnPurchaseRequestFinished(mCurrentPurchase, PurchaseRequestResult.PaymentDeclined, PurchaseRequestFlags.PreRequest, null);
                return;
            }

            UnityEngine.Debug.LogWarning("[PurchaseManager]: Calling PostPurchase on accountmanager - Item: " + item.LocalizedName + " Cost: " + item.Costs[0].Quantity);
            // The server's answer for in-game currency purchases is expected to come back through
            // PurchaseValidator, which finishes mCurrentPurchase.
            AccountManager.Instance.PostPurchase(item.ID);

            return;
        }

        if (mController == null) {
			Logger.Log("[PurchaseManager]: Warning! Tried to make purchase without UnityPurchasing being initialized!", Logger.Level.WARNING, LogTag.Store);
            OnPurchaseRequestFinished(mCurrentPurchase, PurchaseRequestResult.PurchasingUnavailable, PurchaseRequestFlags.PreRequest, null);
            return;
        }

        Product product = GetProductForStoreItem(item);
        if (product == null) {
			Logger.Log("[PurchaseManager]: Warning! Couldn't find product for store item \"" + item.UniqueName + "\"!", Logger.Level.WARNING, LogTag.Store);
            // Happens when the item has no registered product or the store did not return it
            // during initialization.
            OnPurchaseRequestFinished(mCurrentPurchase, PurchaseRequestResult.UnableToFindProduct, PurchaseRequestFlags.PreRequest, null);
            return;
        }

        // Unity still holds an unconfirmed transaction for this product, so instead of starting
        // another purchase the stored receipt is offered for validation again.
        if (mPendingTransactions.ContainsKey(product.definition.id)) {
			Debug.Log("[PurchaseManager]: The product is currently pending transaction, waiting for transaciton to finish");

			// Attempt to close the pending transaction, by trying to to verify with the server again.
			UnityReceipt receipt = this.mPendingTransactions[product.definition.id];
			if (receipt != null) {
				// The error dialog runs the delegate when it closes, posting the stored receipt
				// again; mCurrentPurchase stays set until PurchaseValidator finishes it.
				DoPurchaseErrorDialog(item, PurchaseRequestResult.ExistingPurchasePending, PurchaseRequestFlags.WillRetry | PurchaseRequestFlags.FromRedServer, delegate {
					Logger.Log("[PurchaseManager]: Calling PostPurchase on accountmanager", Logger.Level.DEBUG, LogTag.Store);
					AccountManager.Instance.PostPurchase(item.ID, receipt.Payload, receipt.TransactionID);
				});
			} else {
				// A null receipt entry cannot be re-posted, so the request just ends as
				// ExistingPurchasePending.
				OnPurchaseRequestFinished(mCurrentPurchase, PurchaseRequestResult.ExistingPurchasePending, PurchaseRequestFlags.PreRequest, null);
			}
            return;
        }
        string pInfo = ("Product Type: " + product.definition.type.ToString() +
                       " ID: " + product.definition.id +
                       " Store ID: " + product.definition.storeSpecificId);

        Logger.Log("[PurchaseManager]: Starting Purchase Request: " + pInfo, Logger.Level.DEBUG, LogTag.Store);

        // The result comes back asynchronously in ProcessPurchase on success or in
        // OnPurchaseFailed.
        mController.InitiatePurchase(product);
    }

    /// <summary>
	/// Callback function for when a purchase request is finished.
	/// </summary>
	/// <param name="requestInfo">Purchase Request Information.</param>
	/// <param name="result">The PurchaseRequestResult for this request.</param>
    private void OnPurchaseRequestFinished(PurchaseRequestInfo requestInfo, PurchaseRequestResult result, PurchaseRequestFlags flags, string receipt) {
        // UnableToFindProduct is the success value sent by PurchaseValidator; any request that
        // arrives with it takes the success branch below.
        bool isUnableToFindProduct = result == PurchaseRequestResult.UnableToFindProduct;

        var sb = new StringBuilder();
        sb.Append("[PurchaseManager]: OnPurchaseRequestFinished\n");
        sb.Append("Reciept: " + receipt + "\n");
        if (requestInfo != null) {
            sb.Append("RequestInfo: " + requestInfo.ToString() + "\n");
        }
        sb.Append("Result: " + result.ToString() + "\n");
        // The success value is logged at DEBUG level, every other result at WARNING.
        Logger.Log(sb.ToString(), isUnableToFindProduct ? Logger.Level.DEBUG : Logger.Level.WARNING, LogTag.Store);


        if (requestInfo != null) {
            if (isUnableToFindProduct) {
                // A successful purchase request got this far.

                // In-game currency costs.
                if (StoreManager.Instance.ItemHasCurrencyCost(requestInfo.Item)) {
                    var itemPrice = requestInfo.Item.GetAmountOfCostType(RCRID.Currency);
                    StoreManager.Instance.LifeTimeSpent(itemPrice);
                    TelemetryManager.ProcessRMTEvent(requestInfo.Item, requestInfo.Path, receipt);

                    // made_purchase is reported once per tracking store, while lifetime_purchases
                    // is incremented on every success.
                    if (!Analytics.Tracking.Contains("made_purchase")) {
                        Analytics.Tracking.Report("made_purchase", "value", bool.TrueString);
                    }
                    Analytics.Tracking.Increment("lifetime_purchases", "count");
                    Analytics.Report.LogEvent("lifetime_purchases", "count", Analytics.Tracking.String("lifetime_purchases", "count"));
                    Analytics.Report.LogEvent("money_purchase", new string[] { "item", "cost", "date" }, new string[] { requestInfo.Item.LocalizedName, requestInfo.Item.GetLocalizedCurrencyCost(), DateTime.Now.ToString() });
                } else {
                    // Track gem purchase stats.
                    Analytics.Tracking.Increment("lifetime_gem_purchases", "count");
                    Analytics.Report.LogEvent("lifetime_gem_purchases", "count", Analytics.Tracking.String("lifetime_gem_purchases", "count"));
                    Analytics.Report.LogEvent("gem_purchase", new string[] { "item", "gems", "date" }, new string[] { requestInfo.Item.LocalizedName, requestInfo.Item.GetLocalizedCurrencyCost(), DateTime.Now.ToString() });
                }

                // Success.
                FinishRequestInternal(requestInfo, result);
            } else {
                // NotNeeded finishes without a dialog, since nothing was bought and nothing
                // failed.
                if (result == PurchaseRequestResult.NotNeeded) {
                    FinishRequestInternal(requestInfo, result);
                }
                else {
                    // Failed one way or the other. Show the dialog.
                    DoPurchaseErrorDialog(requestInfo.Item, result, flags, delegate {
                        // Whatever happens in the Dialog, finish this request.
                        FinishRequestInternal(requestInfo, result);
                        // FinishRequestInternal has already removed the wait dialog; the shop
                        // dialog, if still open, is closed too so the user returns to where they
                        // started.
                        DialogManager.Instance.Remove("PurchaseWaitDialog", null);
                        ShopController shop = DialogManager.Instance.GetActiveDialog<ShopController>("ShopDialog");
                        if (shop != null) {
                            shop.HandleExit();
                        }
                    });
                }
            }
        } else {
			Logger.Log("[PurchaseManager]: OnPurchaseRequestFinished() called without any request info! Fake purchase? Why?", Logger.Level.ERROR, LogTag.Store);
            // Still clears ProcessingPurchase and the wait dialog, though no delegate can be
            // called.
            FinishRequestInternal(null, result);
        }

    }

    private void FinishRequestInternal(PurchaseRequestInfo requestInfo, PurchaseRequestResult result) {
        DialogManager.Instance.Remove("PurchaseWaitDialog", null);
        // Reference comparison, so finishing a rejected duplicate request does not drop the
        // purchase in progress.
        if (mCurrentPurchase == requestInfo) {
            mCurrentPurchase = null;
        }

        if (requestInfo != null && requestInfo.PurchaseDelegate != null) {
            // The caller's delegate receives the final result exactly once for each request that
            // reaches this point.
            requestInfo.PurchaseDelegate(requestInfo.Item, result);
        }

        ProcessingPurchase = false;
    }

    /// <summary>
    /// The flags are passed to the error dialog, letting it show, for example, that a retry will
    /// happen.
    /// </summary>
    public void DoPurchaseErrorDialog(StoreItem item, PurchaseRequestResult result, PurchaseRequestFlags flags, System.Action endFunc) {
        if (result == PurchaseRequestResult.UserCancelled) {
            // We do not need to show a dialog for a user cancel. Early-out.
            if (endFunc != null) {
                endFunc();
            }
            return;
        }
        // For every other result the end function runs only once the error dialog calls it.
        PurchaseErrorController controller = (PurchaseErrorController)DialogManager.Instance.Show("PurchaseErrorDialog", null);
        controller.SetData(endFunc, result, flags);
    }

    private void AddProducts(ConfigurationBuilder builder, StoreData storeData) {
		string productBundle = "---------- Bundle Name: " + kProductPrefix + " ----------\n";
        foreach (StoreItem itemBase in storeData.Items) {
            // Only the IAP items.
            if (StoreManager.Instance.ItemHasCurrencyCost(itemBase)) {
				productBundle += ("\t" + "Item: " + itemBase.UniqueName + "\t" + "ProductName: " + GetInternalProductIDForStoreItem(itemBase) + "\n");
				// Products are registered under the item's UniqueName, which
				// GetProductForStoreItem and ProcessPurchase rely on, while both app stores get
				// the same store-specific id.
				builder.AddProduct(itemBase.UniqueName, ProductType.Consumable, new IDs {
						{ GetInternalProductIDForStoreItem(itemBase), AppleAppStore.Name },
						{ GetInternalProductIDForStoreItem(itemBase), GooglePlay.Name },
					});
            }
        }
		Logger.Log(productBundle + "\n" + "---------          ----------", Logger.Level.DEBUG, LogTag.Store);
    }

    /// <summary>
    /// Failure reasons not listed below map to Unknown.
    /// </summary>
    private PurchaseRequestResult GetRequestResultFromFailureReason(PurchaseFailureReason reason) {
        PurchaseRequestResult result = PurchaseRequestResult.Unknown;
        switch (reason) {
            case PurchaseFailureReason.PurchasingUnavailable:
                result = PurchaseRequestResult.PurchasingUnavailable;
                break;
            case PurchaseFailureReason.ExistingPurchasePending:
                result = PurchaseRequestResult.ExistingPurchasePending;
                break;
            case PurchaseFailureReason.ProductUnavailable:
                result = PurchaseRequestResult.ProductUnavailable;
                break;
            case PurchaseFailureReason.SignatureInvalid:
                result = PurchaseRequestResult.SignatureInvalid;
                break;
            case PurchaseFailureReason.UserCancelled:
                result = PurchaseRequestResult.UserCancelled;
                break;
            case PurchaseFailureReason.PaymentDeclined:
                result = PurchaseRequestResult.PaymentDeclined;
                break;
        }
        return result;
    }

    /// <summary>
    /// Looks up the Product under the UniqueName that AddProducts registered; returns null before
    /// initialization or for a null item.
    /// </summary>
    private Product GetProductForStoreItem(StoreItem item) {
        if (mController == null || item == null) {
            return null;
        }
        
        Product product = mController.products.WithID(item.UniqueName);
        return product;
    }

    private string GetInternalProductIDForStoreItem(StoreItem item) {
        // The returned id is the Android prefix, a dot and the unique name, all lowercased: an
        // item named Gems_Small gives the prefix followed by .gems_small.
        var test = (kProductPrefix + "." + item.UniqueName);
        test = (kProductAndroidPrefix + "." + item.UniqueName).ToLower();
        return test;
    }

    private bool LocalPurchaseValidation(PurchaseEventArgs i_args) {
        // Virtually no local validation. Validation is done on the server.
        /* Quoted from the documentation (http://docs.unity3d.com/Documentation/Manual/UnityIAPValidatingReceipts.html#unsecuredvalidation):
         * With old-school client side-only hardware purchases, the receipt is as much use to hackers as it is to you and filtering out invalid receipts is not useful, even if possible. 
         * Unity IAP does not try to make client-only purchasing secure, rather it provides methods and tools that will be useful in the process of developing such a capability 
         *      – in the form of protobuf encodings of the receipt data, accessors to the promotional key strings, etc. 
         *      – but we will be the first to recommend server-side receipt validation where possible.
         */ 
        return true;
    }
}

/// <summary>
/// Holds the fields of the JSON receipt that ProcessPurchase deserializes; Payload and
/// TransactionID are what get posted to the server.
/// </summary>
[Serializable]
public class UnityReceipt {

    public string Store;
    public string TransactionID;
    public string Payload;

    /// <summary>
    /// Gives the JSON reader a parameterless constructor to create instances with.
    /// </summary>
    public UnityReceipt() {

    }

}

/// <summary>
/// Class containing request info for a purchase request made through unity IAP.
/// </summary>
public class PurchaseRequestInfo {
    public StoreItem Item;
    public SpendPath Path;
    public PurchaseDelegate PurchaseDelegate;

    public PurchaseRequestInfo(StoreItem item, SpendPath path, PurchaseDelegate purchaseDelegate) {
        Item = item;
        Path = path;
        PurchaseDelegate = purchaseDelegate;
    }

    public override string ToString() {
        // Calls Item.ToString directly, so it expects a non-null Item.
        return "Item:" + Item.ToString() + " SpendPath: " + Path.ToString();
    }
}
