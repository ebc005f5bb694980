/*
 * An IAPHelper built on Unity IAP. Init queues callbacks, and the first caller fetches the mobile
 * product list from CashShopManager, registers each product as consumable and starts
 * UnityPurchasing. OnInitialized stores the controller and extensions in static fields and invokes
 * the queued callbacks, so all instances share one store connection. ProcessPurchase unpacks the
 * nested receipt and hands the result to OnPurchaseCompleted, or to CashShopManager as pending,
 * and then reports the purchase complete.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using Facebook.MiniJSON;
using SingletonPattern;

public class UnityIAPHelper : IAPHelper, IStoreListener
{
   private static IStoreController   controller = null;
   private static IExtensionProvider extensions;
   private static bool               Initializing;
   private static Action<bool>       rv;

   private static event Action initCallback;

   public override void Init( Action callback )
   {
      if( IsInitialized() )
      {
         base.Init( callback );
         return;
      }

      // Calls made while a start is already under way only add their callback and wait for
      // OnInitialized.
      initCallback += callback;
      if( Initializing )
      {
         return;
      }

      Initializing = true;
      Singleton<CashShopManager>.Instance.RequestMobileProductList( InitProducts );
   }

   private void InitProducts( List<string> products )
   {
      // Every product is registered as Consumable, whatever the list contains.
      ProductType productType = ProductType.Consumable;
      ConfigurationBuilder builder = ConfigurationBuilder.Instance( StandardPurchasingModule.Instance() );
      foreach( string productId in products )
      {
         builder.AddProduct( productId, productType );
      }
      UnityPurchasing.Initialize( this, builder );
   }

   private bool IsInitialized()
   {
      return controller != null && extensions != null;
   }

   public override void Buy( Table.Product.Item item )
   {
      // Does nothing when the store is not ready or the product is missing or unavailable.
      if( IsInitialized() )
      {
         string productId = item.mobileId;
         Product product = controller.products.WithID( productId );
         if( product != null && product.availableToPurchase )
         {
            controller.InitiatePurchase( product );
         }
      }
   }

   public void RestorePurchases()
   {
      if( !IsInitialized() )
      {
         return;
      }

      // Restores only on iOS and macOS, and the result is ignored.
      if( Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer )
      {
         IAppleExtensions apple = extensions.GetExtension<IAppleExtensions>();
         apple.RestoreTransactions( ( bool result ) => { } );
      }
   }

   public void OnInitialized( IStoreController controller, IExtensionProvider extensions )
   {
      UnityIAPHelper.controller = controller;
      UnityIAPHelper.extensions = extensions;
      Initializing = false;

      if( initCallback != null )
      {
         initCallback();
      }
   }

   public void OnInitializeFailed( InitializationFailureReason error )
   {
      // Clearing the flag lets the next Init try again; callbacks already queued stay in the
      // event.
      Initializing = false;
   }

   public PurchaseProcessingResult ProcessPurchase( PurchaseEventArgs args )
   {
      // The receipt's "Payload" string holds JSON with "json" and "signature" fields, and "json"
      // is itself a JSON string. The result is the receipt without Payload, plus the parsed "data"
      // and the "signature".
      string receipt = args.purchasedProduct.receipt;
      Dictionary<string, object> receiptData = Json.Deserialize( receipt ) as Dictionary<string, object>;
      string payload = (string)receiptData["Payload"];
      Dictionary<string, object> payloadData = Json.Deserialize( payload ) as Dictionary<string, object>;
      string purchaseJson = (string)payloadData["json"];
      Dictionary<string, object> purchaseData = Json.Deserialize( purchaseJson ) as Dictionary<string, object>;
      string signature = (string)payloadData["signature"];

      receiptData.Remove( "Payload" );
      receiptData.Add( "data", purchaseData );
      receiptData.Add( "signature", signature );

      if( OnPurchaseCompleted != null )
      {
         OnPurchaseCompleted( receiptData );
      }
      else
      {
         Singleton<CashShopManager>.Instance.TransactionPending( receiptData );
      }

      // Returning Complete tells Unity IAP the transaction is finished, so it is not delivered
      // again.
      return PurchaseProcessingResult.Complete;
   }

   public void OnPurchaseFailed( Product product, PurchaseFailureReason failureReason )
   {
      // Failures go to the cancel handler with the store-specific id and the reason.
      OnPurchaseCancelled( string.Format( "OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason ) );
   }
}
