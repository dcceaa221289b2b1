/*
 * Forwards GoogleIABManager's static billing events to the StorePurchase singleton, tracking in
 * flowEvent which stage the flow has reached so each failure is reported with that stage.
 * Initialize subscribes from Start and FinalizeEvent removes the same handlers. The success path
 * runs billing supported to StartSubscriptionAPI, purchase success to saving the receipt and
 * consuming, and consume success to CallBackSucceed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// This class listens for Billing events from the GoogleIABManager and forwards them to the StorePurchase.
/// </summary>
public class GoogleIABEventListener : MonoBehaviour
{
	/// <summary>
	/// Updated before each async request so failure handlers pass StorePurchase.CallBackError the
	/// stage that failed.
	/// </summary>
	private FlowEvent flowEvent;

	private void Start()
	{
		this.Initialize();
	}

	#region IF Method

	/// <summary>
	/// Each call adds another set of handlers; FinalizeEvent removes one set.
	/// </summary>
	public void Initialize()
	{
		this.flowEvent = FlowEvent.BILLING_SUPPORT;

		// Listen to all events
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}

	public void FinalizeEvent()
	{
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}

	// Called once payments are checked to see if we can make purchases or not
	void billingSupportedEvent()
	{
		// The stage becomes PURCHASE before the server request, so later purchase failures are
		// routed to PurchaseError.
		this.flowEvent = FlowEvent.PURCHASE;
		StorePurchase.Instance.StartSubscriptionAPI();
	}

	void billingNotSupportedEvent( string error )
	{
		StorePurchase.Instance.CallBackError( this.flowEvent, error );
	}

	public void StartQueryInventory( string productId )
	{
		this.flowEvent = FlowEvent.QUERY_INVETORY;
		GoogleIAB.queryInventory (new string[]{productId});
	}

	/// <summary>
	/// Only the purchase list is forwarded; the sku details are dropped.
	/// </summary>
	void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		StorePurchase.Instance.FinishReceiveInventQuery( purchases );
	}

	void queryInventoryFailedEvent( string error )
	{
		StorePurchase.Instance.CallBackError( this.flowEvent, error );

	}

	/// <summary>
	/// The event is subscribed but its handler does nothing.
	/// </summary>
	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
	}

	void purchaseSucceededEvent( GooglePurchase purchase )
	{
		this.flowEvent = FlowEvent.CONSUME;
		StorePurchase.Instance.isPurchaseSuccess = true;
		StorePurchase.Instance.SaveReceipt(purchase.originalJson);
		// Consumes the id StorePurchase requested rather than the id on the reported purchase.
		GoogleIAB.consumeProduct( StorePurchase.Instance.ProductId );
	}

	void purchaseFailedEvent( string error, int response )
	{
		// ユーザがキャンセルを押した場合も eroor にはいってくるので、
		// "canceled" が入っている場合は、キャンセルにする
		if(error.Contains( "canceled" )){
			StorePurchase.Instance.CallBackError( FlowEvent.CANCEL, error );
			return;
		}

		StorePurchase.Instance.CallBackError( this.flowEvent, error );
	}

	public void StartConsumeRequest( string productId )
	{
		this.flowEvent = FlowEvent.CONSUME;
		GoogleIAB.consumeProduct( productId );
	}

	void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		// A finished consume moves on to server registration of the receipt.
		StorePurchase.Instance.CallBackSucceed( purchase );
	}

	void consumePurchaseFailedEvent( string error )
	{
		StorePurchase.Instance.CallBackError( this.flowEvent, error );
	}

	#endregion IF Method

	public enum FlowEvent : int {
		BILLING_SUPPORT     = 0,
		PURCHASE 			= 1,
		QUERY_INVETORY  	= 2,
		CONSUME 			= 3,
		RESTORE 			= 4,
		OTHRE				= 5,
		CANCEL				= 6,
	}
}
