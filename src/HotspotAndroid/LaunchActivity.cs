/*
 * Launcher activity with the splash theme. It starts the analytics and Facebook SDKs, then sends
 * the user to the home page or to sign-up, depending on the saved login state. For a saved login
 * it restores the API token, sends any valid Facebook token to the API in the background and
 * reports the client version. Because of NoHistory and Finish, back never returns here.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Provider;
using Android.Net;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using RestSharp;
using Newtonsoft.Json;
using Android.Locations;
using Android.Graphics.Drawables.Shapes;
using Plugin.Settings;
using HotspotShared;
using System.Threading.Tasks;
using Xamarin.Facebook;
using Xamarin.Facebook.Applinks;
using Xamarin.Facebook.AppEvents;

namespace HotspotAndroid
{
    [Activity (Theme="@style/Theme.Splash",MainLauncher = true, NoHistory = true, Label="Hotspot", Icon = "@drawable/icon_new",ScreenOrientation = ScreenOrientation.Portrait)]
    [Register("com/Hotspot/LaunchActivity")]
    public class LaunchActivity : Activity
    {
        protected override void OnCreate (Bundle bundle)
        {
			base.OnCreate (bundle);
            Xamarin.Insights.Initialize("YOUR_INSIGHTS_API_KEY", this);
            Xamarin.Facebook.FacebookSdk.SdkInitialize(this.ApplicationContext);
            AppEventsLogger.ActivateApp(this);

            if (HotspotShared.Settings.IsLoggedIn) {
                // Log the new user into HA
                HotspotApi.Instance.SetToken (HotspotShared.Settings.SavedUser.token);

                // Log in to FB too if there is a session.

                 if ( AccessToken.CurrentAccessToken != null && !AccessToken.CurrentAccessToken.IsExpired && !String.IsNullOrEmpty(AccessToken.CurrentAccessToken.Token))
                {
                    // Task.Run keeps the network call off the UI thread. Nothing awaits it, so the
                    // home page starts without waiting for this call to finish.
                    System.Threading.Tasks.Task.Run (delegate {
                        HotspotApi.Instance.Login_PostFbToken(Xamarin.Facebook.AccessToken.CurrentAccessToken.Token);
                    });
                }

                var info = ApplicationContext.PackageManager.GetPackageInfo (PackageName, 0);
                // Example: VersionCode 12 and VersionName "1.4" give "android_12-1.4".
                string versionString = string.Format ("android_{0}-{1}", info.VersionCode, info.VersionName);
                HotspotApi.Instance.SetClientVersion (versionString);


                StartActivity (typeof(HomePageActivity));

            }
            else {
                StartActivity (typeof(SignUpActivity));
            }
            // Each branch has already started the next activity, so this one can close.
            Finish ();
        }
    }
}
