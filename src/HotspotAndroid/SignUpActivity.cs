/*
 * Hosts the sign-up flow in fragment_container. The landing page leads to SignUpFragment, then
 * AskForPaymentFragment, then HomePageActivity. The landing page and SignUpFragment share one
 * SignUpViewModel. The landing-page choice sets its start mode before the form is shown. The
 * CallbackManager receives activity results so that Facebook login can complete.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Animation;
using Android.Graphics;
using HotspotShared;
using System;
using Android.Views.Animations;
using Android.Views;
using Java.Lang;
using Android.Content.PM;
using Android.Content;
using Xamarin.Facebook;
using Xamarin.Facebook.Login.Widget;
using Xamarin.Facebook.Login;

namespace HotspotAndroid
{
	[Activity (Label = "Hotspot Sign up", ScreenOrientation = ScreenOrientation.Portrait, Icon = "@drawable/icon_new", WindowSoftInputMode=SoftInput.StateHidden)]			
	public class SignUpActivity : Activity
	{
        public ICallbackManager CallbackManager { get; private set; }
        SignUpViewModel viewModel;
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

            Utilities.SharedContext = this;

            RequestWindowFeature(WindowFeatures.NoTitle);
			SetContentView (Resource.Layout.activity_signup);
			ShowLandingPage ();
            CallbackManager = CallbackManagerFactory.Create();
		}

		/// <summary>
		/// The Facebook SDK returns login results through onActivityResult. Forwarding them lets
		/// the callbacks registered with CallbackManager run.
		/// </summary>
		protected override void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);
            if (CallbackManager != null) {
                CallbackManager.OnActivityResult(requestCode, (int)resultCode, data);
            }
		}

		void ShowLandingPage()
		{
			var landingPage = new SignUpLandingPageFragment();
            // A fresh view model is made each time the landing page is shown. Each of the three
            // buttons picks a start mode and then hands this same model to SignUpFragment.
            viewModel = new SignUpViewModel();
			landingPage.AlreadyRegisteredClicked += delegate(object sender, EventArgs e) {
                viewModel.StartWithExistingUser();
				LandingPageDismissed();
			};
			landingPage.EmailSignUpClicked += delegate(object sender, EventArgs e) {
                viewModel.StartWithNewUser();
				LandingPageDismissed();
			};
            landingPage.FacebookLoginCompleted += delegate(object sender, string fbToken) {
                viewModel.StartWithFacebook(fbToken);
                LandingPageDismissed();  
            };
			var transaction = FragmentManager.BeginTransaction ();
			transaction.SetTransition (FragmentTransit.FragmentOpen);
			transaction.Add (Resource.Id.fragment_container, landingPage);
			transaction.Commit ();
		}

		void LandingPageDismissed()
		{
            var fragment = new SignUpFragment(viewModel);
            // The "Intro" back-stack entry lets back (including SignUpFragment's back button)
            // return to the landing page.
            FragmentManager.BeginTransaction()
                .SetTransition(FragmentTransit.FragmentOpen)
                .Replace(Resource.Id.fragment_container, fragment)
                .AddToBackStack("Intro")
                .Commit();
            // Commit only schedules the transaction. This subscription is therefore in place
            // before the fragment builds its view and starts relaying view-model events.
            fragment.VerificationFinished += ShowPaymentPrompt;
		}

		void SignUpFragment_VerificationFinished (object sender, EventArgs e)
		{
		}

		void ShowPaymentPrompt(object s, EventArgs e)
		{
			// This replacement is not added to the back stack, so back from the payment prompt
			// does not return to the form.
			var askPaymentFragment = new AskForPaymentFragment();
            var transaction = FragmentManager.BeginTransaction();
            transaction.SetTransition(FragmentTransit.FragmentFade);
            transaction.Replace(Resource.Id.fragment_container, askPaymentFragment);
            transaction.Commit();
            askPaymentFragment.PromptDismissed += AskPaymentFragment_PromptDismissed;
		}

		void AskPaymentFragment_PromptDismissed (object sender, bool e)
		{
			var intent = new Intent (this, typeof(HomePageActivity));
			// The prompt's bool result is passed to HomePageActivity as Show_Payment_On_Load.
			// Finish then removes sign-up from the activity history.
			intent.PutExtra (HomePageActivity.Show_Payment_On_Load, e);
            this.StartActivity(intent);
			
            Finish();
		}
	}
}
