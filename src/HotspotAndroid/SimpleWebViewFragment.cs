/*
 * Page fragment that loads one URL into a WebView with JavaScript enabled. It returns the
 * navigation bar model it was built with.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Animation;
using HotspotShared;
using Android.Webkit;
using Android.Content.PM;

namespace HotspotAndroid
{
	public class SimpleWebViewFragment : PageFragmentBase
	{
        string websiteUrl;
        NavigationBarPresModel navBar;

        public SimpleWebViewFragment (string websiteUrl, NavigationBarPresModel navBar)
        {
            this.websiteUrl = websiteUrl;
            this.navBar = navBar;

        }

		public override View OnCreateView (LayoutInflater inflater, 
			ViewGroup container, 
			Bundle savedInstanceState)
		{
			var view = inflater.Inflate (Resource.Layout.fragment_simple_web_view, container, false);
            view.ApplyFontRecursively();
            var nav = view.FindViewById<WebView>(Resource.Id.webview);
            // A plain WebViewClient keeps link navigation inside this WebView instead of handing
            // it off to a browser app.
            nav.SetWebViewClient(new WebViewClient());
            nav.Settings.JavaScriptEnabled = true;
            nav.LoadUrl(websiteUrl);

			return view;
		}

        public static string TagName { get { return "SimpleWebView"; } }
        public override string GetTag ()
        {
            return TagName; 
        }

        public override NavigationBarPresModel GetNavigationBarView ()
        {
            return navBar;
        }
	}
}
