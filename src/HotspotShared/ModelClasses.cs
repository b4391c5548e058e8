/*
 * View models for contacts, the navigation drawer, the main screen and settings.
 * ContactListViewModel is a process-wide singleton: InitInstance gives it an address book on the
 * UI context, and ReloadData reads every contact that has a phone on a background task. It then
 * stores them under AllContacts, passes them to HotspotApi.Instance.Friends_UploadContacts, and
 * clears IsLoading. ContactViewModel wraps a ContactJsonModel read-only, and UserProfileViewModel
 * maps a user profile into that shape. SettingsViewModel lists the settings entries and signs out.
 * For a fixed set of phone numbers, it also offers a prompt to switch backend servers.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace HotspotShared
{
	public class MinimumContactModel
	{
		public MinimumContactModel()
		{
		}

		/// <summary>
		/// Newtonsoft writes these lower-case property names as the JSON keys under default
		/// settings.
		/// </summary>
		public string name { get; set; }
		public string phone { get; set; }
	}

	public class ContactViewModel
	{
		ContactJsonModel json;
		public ContactViewModel(ContactJsonModel jsonModel)
		{
			json = jsonModel;
		}

		public int Id { get { return json.id; } }
		public string Name { get { return json.name; } }
		public string PhoneNumber { get { return json.phone_number; } }
		public string NormalizedPhoneNumber { get { return json.normalized_phone; } }

		public MinimumContactModel GetJsonObject()
		{
			// Carries the normalized phone, not the raw number, alongside the display name.
			var o = new MinimumContactModel
			{
				name = Name,
				phone = NormalizedPhoneNumber,
			};
			return o;
		}
	}

	public class UserProfileViewModel : ContactViewModel
	{
		/// <summary>
		/// The name becomes "first last". A null part turns into an empty string, so a missing last
		/// name leaves a trailing space, as in "Ana ".
		/// </summary>
		public UserProfileViewModel(UserProfileJsonModel jsonModel) : base(
			new ContactJsonModel
				{
					id = jsonModel.id,
					phone_number = jsonModel.phone_number,
					normalized_phone = jsonModel.normalized_phone,
					name = $"{jsonModel.user.first_name} {jsonModel.user.last_name}",
			})
		{
		}
	}

	public class NavigationDrawerViewModel
	{
		public class NavItem
		{
			public NavItem ()
			{
			}

			public NavItemType ItemType { get; set; }
			public string Label { get; set; }
		}

		public NavigationDrawerViewModel()
		{
			var navItems = new List<NavItem>();
			// The drawer order is fixed here; Hotspots and EditFilter get no entry, though
			// IconForType still maps Hotspots.
			navItems.Add(new NavItem { ItemType = NavItemType.Home, Label = "HOME"});
			navItems.Add(new NavItem { ItemType = NavItemType.ManageFriends, Label = "FRIENDS"});
			navItems.Add(new NavItem { ItemType = NavItemType.Payment, Label = "PAYMENT"});
			navItems.Add(new NavItem { ItemType = NavItemType.Settings, Label = "SETTINGS"});
			NavItems = navItems;
		}

		public static int IconForType(NavigationDrawerViewModel.NavItemType t)
		{
			switch (t)
			{
			case NavigationDrawerViewModel.NavItemType.Home:
				return Resource.Drawable.home;
			case NavigationDrawerViewModel.NavItemType.Hotspots:
				return Resource.Drawable.explore;
			case NavigationDrawerViewModel.NavItemType.Payment:
				return Resource.Drawable.payment;
			case NavigationDrawerViewModel.NavItemType.Settings:
				return Resource.Drawable.settings;
			case NavigationDrawerViewModel.NavItemType.ManageFriends:
				return Resource.Drawable.friends;
			default:
				break;
			}
			// Returns -1 for types without an icon, such as EditFilter, so callers must check
			// before using the value as a resource id.
			return -1;
		}

		public enum NavItemType
		{
			Home,
			Hotspots,
			Payment,
			Settings,
			ManageFriends,
			EditFilter,
		};

		public List<NavItem> NavItems { get; private set; }
	}

	public class MainViewModel
	{
		public MainViewModel(Xamarin.Geolocation.Geolocator locationManager)
		{
			Navigation = new NavigationDrawerViewModel();

			HomePage = new HomePageViewModel(locationManager);
		}

		public NavigationDrawerViewModel Navigation { get; private set; }

		public HomePageViewModel HomePage { get; private set; }
	}

	public class ContactListViewModel : ViewModelBase
	{
		public enum Category
		{
			FriendsOnHotspot,
			Suggested,
			Recent,
			AllContacts,
		};

		public static string LabelForCategory (Category c)
		{
			switch (c) {
			case Category.FriendsOnHotspot:
				return "Friends on Hotspot";
			case Category.Recent:
				return "Recent";
			case Category.Suggested:
				return "Suggested";
			case Category.AllContacts:
				return "Contacts";
			default:
				break;
			}
			return null;
		}


		static readonly ContactListViewModel instance = new ContactListViewModel();
		Xamarin.Contacts.AddressBook addressBook;

		protected ContactListViewModel()
		{
			HasInitialized = false;
		}

		public static void InitInstance(Xamarin.Contacts.AddressBook addressBook)
		{
			// The empty task only lets the continuation run on the context captured here. Init and
			// ReloadData therefore happen after InitInstance returns, and HasInitialized stays
			// false until then. This must be called from a thread with a synchronization context.
			Task.Run(() => { 
				return null;
			}).ContinueWith((t)=>
			{
				if(!t.IsFaulted)
				{
					Instance.Init(addressBook);
					Instance.ReloadData();
				}
			}, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
		}

		public static ContactListViewModel Instance
		{
			get
			{
				return instance;
			}
		}

		Dictionary<Category, List<ContactViewModel>> categoryDictionary = new Dictionary<Category, List<ContactViewModel>>();
		/// <summary>
		/// Returns a copy of the current keys. In this code, only AllContacts is ever stored, and
		/// only after a non-empty list was read.
		/// </summary>
		public List<Category> AvailableCategories { get { return new List<Category>(categoryDictionary.Keys); } }

		/// <summary>
		/// Throws KeyNotFoundException for a category with no stored list, so check
		/// AvailableCategories first.
		/// </summary>
		public List<ContactViewModel> ContactsForCategory (Category c) { return categoryDictionary [c]; }

		public bool HasInitialized { get; private set; }

		protected void Init(Xamarin.Contacts.AddressBook addressBook)
		{
			this.addressBook = addressBook;
			HasInitialized = true;
		}

		public override void ReloadData()
		{
			// The continuation at the end of SetupGroups clears IsLoading on the UI context,
			// whether permission was granted, denied or the read threw.
			IsLoading = true;
			SetupGroups();
		}

		ContactViewModel BuildFromAddressBook(Xamarin.Contacts.Contact c)
		{
			// A mobile number is preferred, else the first phone is used; a contact with only a
			// home number uses that. With no phones at all, null is returned and SetupGroups skips
			// the contact.
			var phone = c.Phones.Where (p => p.Type == Xamarin.Contacts.PhoneType.Mobile).FirstOrDefault();
			if (phone == null) {
				phone = c.Phones.FirstOrDefault();
			}
			if (phone == null) {
				return null;
			}
			return new ContactViewModel(new ContactJsonModel
				{
					id = -1,
					name = c.DisplayName,
					phone_number = phone.Number,
					normalized_phone = Utilities.NormalizeAndValidatePhoneNumber(phone.Number),
			});
		}

		void TrimAndAddToDictionary(Category category, List<ContactViewModel> list)
		{
			// An empty list is not stored, so the category stays absent instead of present and
			// empty.
			if (list.Count == 0) {
				return;
			}
			// string.CompareTo is culture-sensitive, and a contact with a null Name makes this
			// sort throw.
			list.Sort((c1, c2) => c1.Name.CompareTo(c2.Name));

			// Runs on a background task: a copy is filled and swapped in, so a reader on the UI
			// thread never sees the dictionary while it is written.
			var dictionary = new Dictionary<Category, List<ContactViewModel>>(categoryDictionary);
			dictionary [category] = list;
			categoryDictionary = dictionary;
		}

		void SetupGroups()
		{
			Console.WriteLine("Starting setup groups");

			// The dictionary is emptied before permission is asked, so readers see no categories
			// until the new list is swapped in.
			categoryDictionary = new Dictionary<Category, List<ContactViewModel>>();
			// The context is captured on the calling thread, where IsLoading is later cleared.
			var uiContext = System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext();
			addressBook.PreferContactAggregation = true;
			addressBook.RequestPermission()
						.ContinueWith((t) => {
							Task.Run(()=>
							{
								Console.WriteLine("Received address book permissions");
								// If permission is denied, nothing is stored or uploaded.
								if (!t.Result) {
									Console.WriteLine("Permission denied by user or manifest");
									return;
								}
								var allContacts = new List<ContactViewModel> ();
								try
								{
									foreach (Xamarin.Contacts.Contact c in addressBook) {
										if (c == null) {
											continue;
										}
										var contact = BuildFromAddressBook(c);
										if (contact == null) {
											continue;
										}
										allContacts.Add(contact);
									}
								} catch (Exception e) {
									// A failure part-way through enumeration keeps the contacts
									// read so far, and these are still stored and uploaded.
									Console.WriteLine("Failed to retrieved contacts: "+e.ToString());
								}
								TrimAndAddToDictionary (Category.AllContacts, allContacts);

								Console.WriteLine("Finished address book stuff");
								// The upload is fire-and-forget and may still be running when
								// IsLoading is cleared.
								Task.Run(() => HotspotApi.Instance.Friends_UploadContacts(allContacts));
							}).ContinueWith( (t1) => {
								IsLoading = false;
							}, uiContext);
						});
		}
	}

	// The following is a view model for the settings page.
	public class SettingsViewModel
	{
		public SettingsViewModel()
		{
			var settingsItems = new List<SettingsItem>();
			settingsItems.Add(new SettingsItem { ItemType = SettingsType.Privacy, Label = "Privacy", ItemUrl = Constants.PrivacyUrl });
			settingsItems.Add(new SettingsItem { ItemType = SettingsType.Terms, Label = "Terms", ItemUrl = Constants.TermsUrl });
			// Feedback and Logout have no ItemUrl, so theirs stays null.
			settingsItems.Add(new SettingsItem { ItemType = SettingsType.Feedback, Label = "Feedback"});
			settingsItems.Add(new SettingsItem { ItemType = SettingsType.Logout, Label = "Logout" });
			Items = settingsItems;
		}

		public void SignOut()
		{
			Settings.SavedUser = null;
			HotspotApi.Instance.ResetClient();
		}

		public enum SettingsType
		{
			Privacy,
			Terms,
			Feedback,
			Logout,
		};

		public class SettingsItem
		{
			public SettingsItem ()
			{
			}

			public SettingsType ItemType { get; set; }

			public string Label { get; set; }

			public string ItemUrl { get; set; }
		}

		public List<SettingsItem> Items { get; private set; }

		public NavigationBarPresModel GetNavigationBar()
		{
			var navigationModel = new NavigationBarPresModel
			{
				IsSegmentSwitcherShowing = false,
				HeaderText = "Settings",
				LeftButton = new NavigationButton { ButtonType = NavigationButton.ButtonEnum.Hamburger },
			};
			return navigationModel;
		}

		public NavigationBarPresModel GetNavigationBarForSettingsItem(SettingsItem item)
		{
			var navigationModel = new NavigationBarPresModel
			{
				IsSegmentSwitcherShowing = false,
				HeaderText = item.Label,
				LeftButton = new NavigationButton { ButtonType = NavigationButton.ButtonEnum.BackArrow },
			};
			return navigationModel;
		}

		public void TryShowSecretMenu(Action successAction)
		{
			var allowables = new HashSet<string>{
				"5550100001",
				"5550100002",
				"5550100003",
				"5550100004",
				"5550100005",
				"5550100006",
			};

			// IsLoggedIn is checked first, so SavedUser is never read while logged out. Users
			// whose phone is not in the set see nothing, and successAction is not called.
			if (Settings.IsLoggedIn && allowables.Contains (Settings.SavedUser.normalized_phone)) {
				string settingLabel = string.Empty;
				Action switchServer;
				// The delegate is chosen when the prompt opens and always points to the server
				// opposite the current flag.
				if (Settings.UsingStagingServer) {
					// Turn off the staging server
					switchServer = HotspotApi.Instance.SwitchToProd;
					settingLabel = "production server";
				} else {
					// Turn it on b/c we're not using staging server
					switchServer = HotspotApi.Instance.SwitchToStaging;
					settingLabel = "staging server";
				}

				Utilities.ShowDialog (
					"Are you sure you want to switch to the " + settingLabel + "? The app will restart.",
					"Switch Server?",
					"YES",
					() => {
						// Order: switch the API client, flip the saved flag so it names the server
						// now in use, then run the caller's action.
						switchServer ();
						Settings.UsingStagingServer = !Settings.UsingStagingServer;
						successAction();
					},
					"NO");
			}
		}

		public bool UsingStagingServer
		{
			get
			{
				return Settings.UsingStagingServer;
			}
		}
	}
}
