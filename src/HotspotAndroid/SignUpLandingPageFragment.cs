/*
 * Shows the first sign-up screen and turns its three choices into events for the host. The e-mail
 * and already-registered buttons raise plain events with the fragment as sender. The Facebook
 * login button reports through a nested callback, which raises FacebookLoginCompleted with the
 * access token string. The page must sit in SignUpActivity, because the Facebook button is
 * registered with that activity's CallbackManager.
 */
using System;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

using HotspotShared;

using Xamarin.Facebook;
using Xamarin.Facebook.Login;
using Xamarin.Facebook.Login.Widget;

namespace HotspotAndroid
{
    /// <summary>
    /// First sign-up page: sign up with e-mail, log in as a registered user, or log in with
    /// Facebook.
    /// </summary>
    public class SignUpLandingPageFragment : Fragment
    {
        public event EventHandler EmailSignUpClicked;
        public event EventHandler AlreadyRegisteredClicked;
        public event EventHandler<string> FacebookLoginCompleted;

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself; attaching here as well would add it twice.
            var view = inflater.Inflate (Resource.Layout.SignUpLandingPageFragment, container, false);
            view.ApplyFontRecursively ();

            var emailButton = view.FindViewById<Button> (Resource.Id.landingEmailSignUpButton);
            emailButton.Click += (sender, e) => EmailSignUpClicked (this, EventArgs.Empty);

            var registeredButton = view.FindViewById<Button> (Resource.Id.landingAlreadyRegisteredButton);
            registeredButton.Click += (sender, e) => AlreadyRegisteredClicked (this, EventArgs.Empty);

            // The activity creates its CallbackManager right after adding this page; the view is
            // created on a later turn, so the manager exists here.
            var facebookButton = view.FindViewById<LoginButton> (Resource.Id.landingFacebookLoginButton);
            facebookButton.SetReadPermissions ("public_profile", "email");
            // Because of this cast, SignUpActivity is the only possible host; under any other
            // activity it throws InvalidCastException.
            facebookButton.RegisterCallback (((SignUpActivity)Activity).CallbackManager, new FacebookCallback (this));

            return view;
        }

        /// <summary>
        /// Derives from Java.Lang.Object so the Facebook SDK can hold it as an IFacebookCallback;
        /// it keeps the fragment in order to raise that fragment's event.
        /// </summary>
        class FacebookCallback : Java.Lang.Object, IFacebookCallback
        {
            SignUpLandingPageFragment fragment;

            public FacebookCallback (SignUpLandingPageFragment fragment)
            {
                this.fragment = fragment;
            }

            public void OnSuccess (Java.Lang.Object result)
            {
                var loginResult = (LoginResult)result;
                // Listeners get only the token string, not the granted permissions or the rest of
                // the login result.
                fragment.FacebookLoginCompleted (fragment, loginResult.AccessToken.Token);
            }

            /// <summary>
            /// A cancelled login leaves the page as it was and raises nothing.
            /// </summary>
            public void OnCancel ()
            {
            }

            public void OnError (FacebookException error)
            {
                // On failure the message is shown in a dialog, and FacebookLoginCompleted is not
                // raised.
                Utilities.ShowDialog (error.Message, "Facebook Login Failed");
            }
        }
    }
}
