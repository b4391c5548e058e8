/*
 * Shows a WebView payment form and sends the nonce it produces to the server. OnCreateView shows a
 * loading HUD, fetches a client token in the background, renders the AddPaymentInfo template with
 * it and loads the HTML. WebAppInterface, registered as HotspotHandler, relays the page's
 * callbacks here: ready reveals the form and closes the HUD, and a returned nonce is posted with
 * the deal id and event flag. The constructor used decides the mode: deal, event or plain payment
 * info.
 */
using System;
using System.Threading.Tasks;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Microsoft.CSharp;
using HotspotShared;
using Xamarin.Geolocation;

namespace HotspotAndroid
{
	public class SavePaymentFragment : PageFragmentBase
	{
		BeaconJsonModel beaconModel;
		SponsoredEventViewModel eventModel;
		WebView webView;

        public event EventHandler PaymentAddedSuccessfully;

		public SavePaymentFragment(BeaconJsonModel beaconModel)
		{
			this.beaconModel = beaconModel;
		}
        public SavePaymentFragment(SponsoredEventViewModel eventModel)
        {
            this.eventModel = eventModel;
        }

		public SavePaymentFragment()
		{
		}

		/// <summary>
		/// Mode comes only from the constructor: a beacon model means deal, an event model means
		/// event, and the parameterless constructor gives neither.
		/// </summary>
		bool IsDeal
		{
			get{ return this.beaconModel != null; }
		}

		bool IsEvent
		{
			get{ return this.eventModel != null; }
		}

		/// <summary>
		/// Callers pass bare statements; the javascript: prefix is added only on the older path.
		/// </summary>
		private void RunJs(string js)
		{
			// Fixing this bug on 4.4+
			// http://stackoverflow.com/questions/22275214/android-4-4-kitkat-webview-involves-javascript-problem
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat) 
			{
				webView.EvaluateJavascript (js, null);
			} 
			else 
			{
				webView.LoadUrl ("javascript:" + js);
			}
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View v = inflater.Inflate (Resource.Layout.fragment_save_payment, container, false);
			v.ApplyFontRecursively ();

			InfoBlurbPresModel blurbModel;
            if (this.IsDeal)
            {
                blurbModel = new InfoBlurbPresModel 
			    {
				    Type = InfoBlurbPresModel.InfoType.AlmostThere,
                    Description = "You won't be charged until your voucher is redeemed and you've received your message.",
				    Headline = new DealViewModel(this.beaconModel.deal, new Position()).PaymentFormat
			    };
            }
            else if (this.IsEvent)
            {
                blurbModel = new InfoBlurbPresModel
                {
                    Type = InfoBlurbPresModel.InfoType.AlmostThere,
                    Headline = "Add Payment", 
                    Description = "Save time by linking payment before you go out. You're only charged when you actually buy drinks or tickets."
                };
            }
            else
            {
                blurbModel = new InfoBlurbPresModel
                {
                    Type = InfoBlurbPresModel.InfoType.AlmostThere,
                    Description = "Save time by linking payment before you go out. You're only charged when you actually buy drinks or tickets.",
                    Headline = "Add Payment"
                };
            }
			new InfoBlurbView (v.FindViewById<LinearLayout> (Resource.Id.welcome_blurb), blurbModel);

			Button saveButton = v.FindViewById<Button> (Resource.Id.submit_button);
			//use same save button from paymentFragment, so no need to re-set ID. Just change text
			saveButton.Text = "SAVE";
			// SAVE clicks the page's hidden submit input, leaving the submit to the form's own
			// script, which reports back through HotspotHandler.
			saveButton.Click += (sender, e) => {
				RunJs ("document.getElementById('submit-button').click();");
			};

			webView = v.FindViewById<WebView> (Resource.Id.payment_webview);
			webView.Settings.JavaScriptEnabled = true;

			webView.SetWebViewClient (new PaymentWebViewClient ());
			webView.SetWebChromeClient (new ChromeClient());

			WebAppInterface webInterface = new WebAppInterface ();
			// The name must match the HotspotHandler object that the template's script calls.
			webView.AddJavascriptInterface (webInterface, "HotspotHandler");

			webInterface.DocumentIsReady += (s, e) => {
				Activity.RunOnUiThread(()=>{
					// Removing visibility undoes the form's hidden style from the template, so the
					// form appears only once the page reports ready.
					RunJs("document.getElementById('checkout').style.removeProperty('visibility');");
					AndroidHUD.AndHUD.Shared.Dismiss();
				});
			};
			webInterface.PaymentNonceReturned += (s, e) => {
				Activity.RunOnUiThread(()=>{
					Task.Run(()=>{
						// e is the nonce string from the page; dealId is empty unless this is a
						// deal.
						var dealId = this.IsDeal ? this.beaconModel.id.ToString() : string.Empty;
						var isEvent = this.IsEvent;
						return HotspotApi.Instance.Payment_PostPaymentNonce(e, dealId, isEvent);
					}).ContinueWith(t => {
						// Short-circuiting keeps t.Result unread when the task faulted. Success
						// also needs the server's dismiss_payment_modal flag; otherwise nothing is
						// shown and the page stays.
						var success = !t.IsFaulted && t.Result != null && t.Result.Result.dismiss_payment_modal;
						if(success)
						{
							Utilities.ShowToast("Payment Info Saved", 2000);
							((HomePageActivity)Activity).OnNavigationRequested(this, new NavigationRequestEventArgs{ NavType = NavigationRequestEventArgs.NavigationType.Back});

                            if (PaymentAddedSuccessfully != null)
                            {
                                PaymentAddedSuccessfully(this, null);
                            }
						}
					}, TaskScheduler.FromCurrentSynchronizationContext());
				});
			};

			// The HUD stays until the page is ready or the token request fails; its callback
			// leaves the page through OnBackPressed.
			AndroidHUD.AndHUD.Shared.Show(Utilities.SharedContext, "Loading Payment Info", -1, AndroidHUD.MaskType.Black, null, null, true, () => {
				Activity.OnBackPressed();
			});

			Task.Run(()=>{
				return HotspotApi.Instance.Payment_GetClientToken();
			})
			.ContinueWith(t => {
				// Checked in this order so a faulted task's Result is never read; both failures
				// close the HUD and show an error.
				if (t.IsFaulted || !t.Result.Success) {
					AndroidHUD.AndHUD.Shared.Dismiss();
					Utilities.ShowError("Something went wrong. Please try again soon.", "Error");
					return;
				}

				// The token is written into the template's clientToken string before the HTML is
				// generated.
				var model = new PaymentModel{ Token = t.Result.Result.client_token};
				AddPaymentInfo addPaymentTemplate = new AddPaymentInfo{ Model = model};

				string generatedOutput = addPaymentTemplate.GenerateString();
				webView.LoadDataWithBaseURL("https://www.app.example/", generatedOutput, "text/html", "UTF-8", null);
			}, TaskScheduler.FromCurrentSynchronizationContext());
			return v;
		}

		public override NavigationBarPresModel GetNavigationBarView ()
		{
            // Deal and event flows get "One Time Setup", the plain flow "Payment Info"; only
            // Cancel is set as a left button.
            var title = (this.IsDeal || this.IsEvent) ? "One Time Setup" : "Payment Info";
			var navigationModel = new NavigationBarPresModel
			{
				HeaderText = title,
				IsSegmentSwitcherShowing = false,
				LeftButton = new NavigationButton{ ButtonType = NavigationButton.ButtonEnum.Cancel}
			};
			return navigationModel;
		}

		/// <summary>
		/// GetTag returns this static value, so the same tag is available without an instance.
		/// </summary>
		public static string TagName { get { return "PromoCode"; } }
		public override string GetTag ()
		{
			return TagName;
		}

		/// <summary>
		/// Setting any WebViewClient keeps page navigation inside the WebView instead of handing it
		/// to a browser.
		/// </summary>
		private class PaymentWebViewClient : WebViewClient
		{
			public PaymentWebViewClient(){
			}
		}
	}

	/// <summary>
	/// Bridge object whose exported methods the page script calls; each forwards to an event or
	/// shows an error.
	/// </summary>
	class WebAppInterface : Java.Lang.Object
	{
		public event EventHandler DocumentIsReady;
		public event EventHandler<string> PaymentNonceReturned;

		public WebAppInterface (){
		}

		[Android.Webkit.JavascriptInterface]
		[Java.Interop.Export]
		public void PaymentInfoReceived(string param)
		{
			this.PaymentNonceReturned (this, param);
		}

		[Android.Webkit.JavascriptInterface]
		[Java.Interop.Export]
		public void DocumentReady()
		{
			Console.WriteLine ("Document Ready");
			this.DocumentIsReady (this, null);
		}

		[Android.Webkit.JavascriptInterface]
		[Java.Interop.Export]
		public void PaymentErrorOccured(string message)
		{
			// Bridge calls arrive off the UI thread, so the dialog is shown on it.
			Utilities.SharedContext.RunOnUiThread (() => Utilities.ShowError (message, "Error"));
		}
	}

	class ChromeClient : WebChromeClient
	{
		public ChromeClient(){}
		public override bool OnConsoleMessage (ConsoleMessage consoleMessage)
		{
			string message = consoleMessage.SourceId() + ":" + consoleMessage.LineNumber() + " - " + consoleMessage.Message();
			Console.WriteLine (message);

			return base.OnConsoleMessage (consoleMessage);
		}
	}
}
