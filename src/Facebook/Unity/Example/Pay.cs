/*
 * Example menu that reads a product string from a text field. On button press it calls
 * FB.Canvas.Pay with that product, action purchaseitem and quantity 1, and passes the result to
 * HandleResult.
 */
using Facebook.Unity;
using UnityEngine;



namespace Facebook.Unity.Example
{
    internal class Pay : MenuBase
    {
        private string payProduct = string.Empty;

        protected override void GetGui()
        {
			LabelAndTextField("Product: ", ref this.payProduct);

			if (this.Button("Call Pay")) {
				this.CallFBPay();
			}

			GUILayout.Space(10);
        }

        private void CallFBPay()
        {
			FB.Canvas.Pay(
				product: this.payProduct,
				action: "purchaseitem",
				quantity: 1,
				quantityMin: null,
				quantityMax: null,
				requestId: null,
				pricepointId: null,
				testCurrency: null,
				callback: this.HandleResult);
        }
    }

}
