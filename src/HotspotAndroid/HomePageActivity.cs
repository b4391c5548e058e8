/*
 * Hosts the app's main screen: a navigation bar, a left drawer and one container where page
 * fragments are stacked through the fragment back stack. OnCreate builds the main view model and
 * wires the drawer list. It also creates each page fragment once and points every fragment's
 * NavigationRequested event at OnNavigationRequested, the single place that pushes, rewinds or
 * pops pages. Drawer clicks go through NavigateToPage and bar buttons through the handlers set in
 * InitHeaderView. Every back-stack change either refreshes the bar from the fragment now in the
 * container or, once the stack is empty, finishes the activity.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Widget;
using HotspotShared;
using Android.Content;
using Koush;
using Xamarin.Geolocation;
using System;
using Android.Views;
using Java.Lang;
using Android.Util;
using Android.Graphics;
using Android.Telephony;
using Xamarin.Contacts;
using Gcm.Client;
using Xamarin;
using Android.Gms.Common;
using Android.InputMethodServices;

namespace HotspotAndroid
{
	[Activity (Label = "Hotspot_Fenvovel", ScreenOrientation = ScreenOrientation.Portrait, Icon="@drawable/icon_new")]
	public class HomePageActivity : Activity
	{
		/// <summary>
		/// Intent extra key; when the launching intent sets it to true, OnCreate opens the payment
		/// page on top of the home page once setup ends.
		/// </summary>
		public static string Show_Payment_On_Load = "SHOW_PAYMENT_ON_LOAD";
		MainViewModel viewModel;

		NavigationView navView;
		/// <summary>
		/// Each page fragment is created once in OnCreate and reused, so asking for the same page
		/// again finds it by tag in OnNavigationRequested.
		/// </summary>
		HomePageFragment homePageFragment;
		SettingsFragment settingsFragment;
		SavePaymentFragment savePaymentFragment;
		ManageFriendsFragment manageFriendsFragment;
		FilterEditingFragment filterEditingFragment;

		DrawerLayout drawerRootLayout;
		View drawerView;

		NavigationDrawerAdapter drawerAdapter;


		/// <summary>
		/// The current fragment is told of every button press first. The activity then acts only on
		/// the hamburger, which toggles the drawer, and on BackArrow or Cancel, which pop one page;
		/// other left-button kinds are left to the fragment alone.
		/// </summary>
		void InitHeaderView()
		{
			navView = new NavigationView (this);
			navView.LeftButtonClicked += (sender, e) => {
				CurrentFragment.LeftNavigationButtonClicked();
				switch(e) {
				case NavigationButton.ButtonEnum.Hamburger:
					if (drawerRootLayout.IsDrawerOpen (drawerView))
						drawerRootLayout.CloseDrawer (drawerView);
					else
						drawerRootLayout.OpenDrawer (drawerView);
					break;
				case NavigationButton.ButtonEnum.BackArrow:
				case NavigationButton.ButtonEnum.Cancel:
					OnNavigationRequested (this, new NavigationRequestEventArgs() { NavType = NavigationRequestEventArgs.NavigationType.Back });
					break;
				}
			};
			navView.RightButtonClicked += (sender, e) => {
				CurrentFragment.RightNavigationButtonClicked();
				// Done closes the page, as BackArrow and Cancel do on the left.
				if (e == NavigationButton.ButtonEnum.Done)
					OnNavigationRequested (this, new NavigationRequestEventArgs() { NavType = NavigationRequestEventArgs.NavigationType.Back });
			};
		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			// A missing intent counts as no payment request.
			var paymentRequestedOnLoad = (Intent == null) ? false : Intent.GetBooleanExtra (Show_Payment_On_Load, false);

			Utilities.SharedContext = this;

			SetContentView (Resource.Layout.HomePageActivity);

			// Init Actionbar
			ActionBar.SetDisplayShowCustomEnabled (true);
			ActionBar.SetDisplayShowTitleEnabled (false);
			ActionBar.SetDisplayShowHomeEnabled (false);

			InitHeaderView ();

			// Init Model
			var geolocator = new Geolocator (this) { DesiredAccuracy = HotspotShared.Constants.LocationAccuracyMeters };
			// The view model must exist before the drawer adapter and the fragments, which are
			// built from its Navigation and HomePage parts.
			viewModel = new MainViewModel (geolocator);

			// Init Left Drawer
			drawerRootLayout = FindViewById<DrawerLayout>(Resource.Id.DrawerRootLayout);
			drawerView = FindViewById (Resource.Id.DrawerView);

			var drawerListView = FindViewById<ListView>(Resource.Id.NavDrawerList);        
			drawerListView.DividerHeight = 0;
			drawerAdapter = new NavigationDrawerAdapter (viewModel.Navigation);
			drawerListView.Adapter = drawerAdapter;
			drawerListView.ItemClick += NavigationDrawerItemSelected;

			// Page Fragments
			filterEditingFragment = new FilterEditingFragment (viewModel.HomePage.FilterViewModel);
			// The filter page is created before the home page because the home page fragment is
			// handed it; both report navigation here.
			filterEditingFragment.NavigationRequested += OnNavigationRequested;

			homePageFragment = new HomePageFragment(viewModel.HomePage, filterEditingFragment);
			homePageFragment.NavigationRequested += OnNavigationRequested;

			settingsFragment = new SettingsFragment();
			settingsFragment.NavigationRequested += OnNavigationRequested;

			manageFriendsFragment = new ManageFriendsFragment(ManageFriendsViewModel.Instance);
			manageFriendsFragment.NavigationRequested += OnNavigationRequested;

			savePaymentFragment = new SavePaymentFragment ();
			savePaymentFragment.NavigationRequested += OnNavigationRequested;

			// First Page
			OnNavigationRequested (this, new NavigationRequestEventArgs() {
				NavType = NavigationRequestEventArgs.NavigationType.Replace,
				NewFragment = homePageFragment
			});

			// Init Contact List
			if (!ContactListViewModel.Instance.HasInitialized) {
				// The contact list and friends view models are static singletons, so they are set
				// up only on the first creation in the process and reused if the activity is
				// created again.
				var book = new AddressBook (this);
				ContactListViewModel.InitInstance (book);
			}

			//initializing menu only, not data. That is done in Manage Friends tab
			if (!ManageFriendsViewModel.Instance.HasInitialized) {
				ManageFriendsViewModel.InitInstance ();
	
			}

			// The home page is the first back-stack entry, so popping it leaves the count at zero
			// and the activity finishes instead of showing an empty container. Any other change
			// shows the navigation bar of the fragment now in the container.
			FragmentManager.BackStackChanged += (sender, e) => {
				if(FragmentManager.BackStackEntryCount == 0) {
					Finish();
				} else {
					var model = CurrentFragment.GetNavigationBarView();
					navView.SetCurrentModel(model);
				}
			};
			// The home page model can ask for a new bar without a page change; the null check
			// covers a request that comes while no page fragment is in the container.
			viewModel.HomePage.NavigationViewChanged += (sender, e) => {
				if(CurrentFragment != null) {
					var model = CurrentFragment.GetNavigationBarView();
					navView.SetCurrentModel(model);
				}
			};

			// Init GCM
			try
			{
				// Check to ensure everything's set up right
				GcmClient.CheckDevice(this);
				GcmClient.CheckManifest(this);

				// Register for push notifications
				GcmClient.Register(this, GcmBroadcastReceiver.SENDER_IDS);
			}
			catch (System.Exception e)
			{
				// Failures are only logged, so the activity still starts without push
				// notifications when the device check, manifest check or registration throws.
				System.Console.WriteLine("Unable to register for GCM. Exception is " + e.ToString());
			}

			// Done last so the payment page slides up over the home page that is already on the
			// stack.
			if (paymentRequestedOnLoad) {
				NavigateToPage (NavigationDrawerViewModel.NavItemType.Payment);
			}
		}

		/// <summary>
		/// The page fragment held in the container, or null when there is none or it is not a
		/// PageFragmentBase.
		/// </summary>
		PageFragmentBase CurrentFragment
		{
			get {
				return FragmentManager.FindFragmentById (Resource.Id.FragmentContainer) as PageFragmentBase;
			}
		}

		public override void OnBackPressed()
		{
			if (drawerRootLayout.IsDrawerOpen (drawerView))
				drawerRootLayout.CloseDrawer (drawerView);
			else
				base.OnBackPressed ();
		}

		/// <summary>
		/// Payment and EditFilter open as slide-up modals, the other pages fade in, and item types
		/// not listed do nothing.
		/// </summary>
		void NavigateToPage(NavigationDrawerViewModel.NavItemType page)
		{
			switch (page) 
			{
			case NavigationDrawerViewModel.NavItemType.Settings:
				OnNavigationRequested (this, new NavigationRequestEventArgs() { NewFragment = settingsFragment, NavType = NavigationRequestEventArgs.NavigationType.Replace });
				break;
			case NavigationDrawerViewModel.NavItemType.Home:
				OnNavigationRequested (this, new NavigationRequestEventArgs() { NewFragment = homePageFragment, NavType = NavigationRequestEventArgs.NavigationType.Replace });
				break;
			case NavigationDrawerViewModel.NavItemType.Payment:
				OnNavigationRequested (this, new NavigationRequestEventArgs() { NewFragment = savePaymentFragment, NavType = NavigationRequestEventArgs.NavigationType.Modal });
				break;
			case NavigationDrawerViewModel.NavItemType.ManageFriends:
				OnNavigationRequested (this, new NavigationRequestEventArgs() { NewFragment = manageFriendsFragment, NavType = NavigationRequestEventArgs.NavigationType.Replace });
				break;
			case NavigationDrawerViewModel.NavItemType.EditFilter:
				OnNavigationRequested (this, new NavigationRequestEventArgs() { NewFragment = filterEditingFragment, NavType = NavigationRequestEventArgs.NavigationType.Modal });
				break;
			}
		}

		/// <summary>
		/// Only rows the adapter marks as page navigation change the page, but the drawer closes on
		/// every tap.
		/// </summary>
		void NavigationDrawerItemSelected (object sender, AdapterView.ItemClickEventArgs e)
		{
			if (drawerAdapter.IsPageNavigation (e.Position)) {
				var page = drawerAdapter.NavTypeForIndex (e.Position).ItemType;
				NavigateToPage (page);
			}

			drawerRootLayout.CloseDrawer (drawerView);
		}

		/// <summary>
		/// Back pops one entry. For any other type, a fragment whose tag is already in the manager
		/// is brought back by popping every entry above its named entry; flag None keeps that
		/// entry. For example, with Home then Settings on the stack, asking for Home pops Settings.
		/// Otherwise the fragment is added over the current ones and recorded under its tag, and
		/// the type chooses only the animation.
		/// </summary>
		public void OnNavigationRequested(object sender, NavigationRequestEventArgs e)
		{
			if (e.NavType == NavigationRequestEventArgs.NavigationType.Back) {
				FragmentManager.PopBackStack ();
				return;
			}

			// if the fragment is already in the backstack, rewind the stack back to it
			var existingFrag = FragmentManager.FindFragmentByTag (e.NewFragment.GetTag ());
			if (existingFrag != null) {
				FragmentManager.PopBackStack (e.NewFragment.GetTag (), Android.App.PopBackStackFlags.None);
				return;
			}

			FragmentTransaction ft = FragmentManager.BeginTransaction ();

			if (e.NavType == NavigationRequestEventArgs.NavigationType.Modal) {
				// Modal slides up when shown and down when popped, while the fragment underneath
				// stays still.
				ft.SetCustomAnimations (Resource.Animation.slide_up, Resource.Animation.nothing, Resource.Animation.nothing, Resource.Animation.slide_down);
			} else if (e.NavType == NavigationRequestEventArgs.NavigationType.Push) {
				ft.SetCustomAnimations (Resource.Animation.slide_in, Resource.Animation.nothing, Resource.Animation.slide_out, Resource.Animation.nothing);
			} else if (e.NavType == NavigationRequestEventArgs.NavigationType.Replace) {
				ft.SetTransition (FragmentTransit.FragmentFade);
			}

			ft.Add (Resource.Id.FragmentContainer, e.NewFragment, e.NewFragment.GetTag ());
			// The entry name equals the tag, which is what the rewind branch above pops back to.
			ft.AddToBackStack (e.NewFragment.GetTag ());
			ft.Commit ();
		}

	}
}
