#pragma warning disable 1591
// The ids of the files under Resources/, which the Android build would generate; kept in step
// with those files by hand when a resource is added.

// The shared code (namespace HotspotShared) uses Resource as the app code does.
global using Resource = HotspotAndroid.Resource;

namespace HotspotAndroid
{
	public partial class Resource
	{
		public partial class Animation
		{
			public const int fadein = 0x7f040000;
			public const int fadeout = 0x7f040001;
			public const int nothing = 0x7f040002;
			public const int slide_down = 0x7f040003;
			public const int slide_in = 0x7f040004;
			public const int slide_out = 0x7f040005;
			public const int slide_up = 0x7f040006;
			private Animation() {}
		}
		public partial class Dimension
		{
			public const int FavoriteFeedXButtonSize = 0x7f050000;
			public const int SponsoredEventHeight = 0x7f050001;
			private Dimension() {}
		}
		public partial class Drawable
		{
			public const int BlueButton = 0x7f020000;
			public const int FacebookLogo = 0x7f020001;
			public const int FeedButton = 0x7f020002;
			public const int IconForNotifications = 0x7f020003;
			public const int MediumBlue = 0x7f020004;
			public const int NotificationImage = 0x7f020005;
			public const int Separator = 0x7f020006;
			public const int TwitterLogo = 0x7f020007;
			public const int WhatsThisButton = 0x7f020008;
			public const int active_dot = 0x7f020009;
			public const int back_arrow = 0x7f02000a;
			public const int back_icon = 0x7f02000b;
			public const int barcode_icon_active = 0x7f02000c;
			public const int barcode_icon_idle = 0x7f02000d;
			public const int check_big = 0x7f02000e;
			public const int check_big_grey = 0x7f02000f;
			public const int clear_box_edittext = 0x7f020010;
			public const int dot = 0x7f020011;
			public const int explore = 0x7f020012;
			public const int friends = 0x7f020013;
			public const int hamburger = 0x7f020014;
			public const int home = 0x7f020015;
			public const int hotspot_logo = 0x7f020016;
			public const int icon_almostthere = 0x7f020017;
			public const int icon_dealexplanation = 0x7f020018;
			public const int icon_directions = 0x7f020019;
			public const int icon_donotforgettotip = 0x7f02001a;
			public const int icon_happyhour = 0x7f02001b;
			public const int icon_howthisworks = 0x7f02001c;
			public const int icon_managefriends = 0x7f02001d;
			public const int icon_needhelp = 0x7f02001e;
			public const int icon_new = 0x7f02001f;
			public const int icon_swipe_gray = 0x7f020020;
			public const int icon_swipe_orange = 0x7f020021;
			public const int icon_textfriendtomeetup = 0x7f020022;
			public const int icon_thedeal = 0x7f020023;
			public const int icon_ticket_gray = 0x7f020024;
			public const int icon_ticket_orange = 0x7f020025;
			public const int icon_youreallset = 0x7f020026;
			public const int listIcon = 0x7f020027;
			public const int listIconBlue = 0x7f020028;
			public const int mapIconBlue = 0x7f020029;
			public const int needhelp_icon = 0x7f02002a;
			public const int news_feed = 0x7f02002b;
			public const int payment = 0x7f02002c;
			public const int question_icon = 0x7f02002d;
			public const int settings = 0x7f02002e;
			public const int settings_button = 0x7f02002f;
			public const int timer_icon = 0x7f020030;
			public const int timer_icon_redeemed = 0x7f020031;
			private Drawable() {}
		}
		public partial class Id
		{
			public const int ActionButton = 0x7f060000;
			public const int AllDealsContainerRefreshView = 0x7f060001;
			public const int CardBackgroundImage = 0x7f060002;
			public const int CardDescriptionText = 0x7f060003;
			public const int CardFollowButton = 0x7f060004;
			public const int CardFriendDescriptionText = 0x7f060005;
			public const int CardPlaceNameText = 0x7f060006;
			public const int CardPreSaleVisible = 0x7f060007;
			public const int CardPriceText = 0x7f060008;
			public const int CardTimeDescriptionText = 0x7f060009;
			public const int DrawerRootLayout = 0x7f06000a;
			public const int DrawerView = 0x7f06000b;
			public const int FavoriteFeedListItemHeader = 0x7f06000c;
			public const int FavoriteFeedListItemPostContent = 0x7f06000d;
			public const int FavoriteFeedListItemPostImage = 0x7f06000e;
			public const int FavoriteFeedListItemPostTime = 0x7f06000f;
			public const int FavoriteFeedListItemProfileImage = 0x7f060010;
			public const int FavoriteFeedListItemSocialSourceImage = 0x7f060011;
			public const int FilterDivider = 0x7f060012;
			public const int FragmentContainer = 0x7f060013;
			public const int InfoBlurbContainer = 0x7f060014;
			public const int InfoBlurbDismissButton = 0x7f060015;
			public const int LabelView = 0x7f060016;
			public const int LineOneTitleText = 0x7f060017;
			public const int LineTwoTitleText = 0x7f060018;
			public const int ListView = 0x7f060019;
			public const int NavDrawerList = 0x7f06001a;
			public const int NeedHelpCallUsButton = 0x7f06001b;
			public const int NeedHelpCallUsText = 0x7f06001c;
			public const int NeedHelpCancelButton = 0x7f06001d;
			public const int NeedHelpReportIssueButton = 0x7f06001e;
			public const int WhatsThisButton = 0x7f06001f;
			public const int askPaymentBlurbContainer = 0x7f060020;
			public const int askPaymentLaterButton = 0x7f060021;
			public const int askPaymentNowButton = 0x7f060022;
			public const int backButton = 0x7f060023;
			public const int blurbContainer = 0x7f060024;
			public const int bottomBarAddition = 0x7f060025;
			public const int bottomButton = 0x7f060026;
			public const int bottomSpacer = 0x7f060027;
			public const int btnBarcodeImage = 0x7f060028;
			public const int categoryImage = 0x7f060029;
			public const int categoryTitle = 0x7f06002a;
			public const int category_holder = 0x7f06002b;
			public const int checkinCheckMark = 0x7f06002c;
			public const int checkinHelpButton = 0x7f06002d;
			public const int checkinLabel = 0x7f06002e;
			public const int cityRefresher = 0x7f06002f;
			public const int content_pager = 0x7f060030;
			public const int dealButton = 0x7f060031;
			public const int dealButtonLabel = 0x7f060032;
			public const int descriptionLabel = 0x7f060033;
			public const int detailsBlurbsLayout = 0x7f060034;
			public const int detailsHeaderCard = 0x7f060035;
			public const int detailsLocationImage = 0x7f060036;
			public const int detailsLocationImageSwipeContainer = 0x7f060037;
			public const int dialog_whats_this_body = 0x7f060038;
			public const int dialog_whats_this_dismiss = 0x7f060039;
			public const int dialog_whats_this_faq = 0x7f06003a;
			public const int dialog_whats_this_title = 0x7f06003b;
			public const int email_support = 0x7f06003c;
			public const int event_confirm_body = 0x7f06003d;
			public const int event_confirm_continue_button = 0x7f06003e;
			public const int event_confirm_dismiss_text = 0x7f06003f;
			public const int event_tip_selector = 0x7f060040;
			public const int faqAnswer = 0x7f060041;
			public const int faqListView = 0x7f060042;
			public const int faqQuestion = 0x7f060043;
			public const int filterHappyHoursSwitch = 0x7f060044;
			public const int filterHotspotsSwitch = 0x7f060045;
			public const int filterNowSwitch = 0x7f060046;
			public const int filterUpcomingSwitch = 0x7f060047;
			public const int firstLayout = 0x7f060048;
			public const int firstTextField = 0x7f060049;
			public const int firstTextFieldLabel = 0x7f06004a;
			public const int fourthLayout = 0x7f06004b;
			public const int fourthTextField = 0x7f06004c;
			public const int fourthTextFieldLabel = 0x7f06004d;
			public const int fragment_container = 0x7f06004e;
			public const int freeDrinksMessage = 0x7f06004f;
			public const int friendName = 0x7f060050;
			public const int friendToggleButton = 0x7f060051;
			public const int headerText = 0x7f060052;
			public const int headlineLabel = 0x7f060053;
			public const int heartButton = 0x7f060054;
			public const int horizontalLabel = 0x7f060055;
			public const int hotspotMapContainer = 0x7f060056;
			public const int iconView = 0x7f060057;
			public const int landingAlreadyRegisteredButton = 0x7f060058;
			public const int landingEmailSignUpButton = 0x7f060059;
			public const int landingFacebookLoginButton = 0x7f06005a;
			public const int left_button_animator = 0x7f06005b;
			public const int linearLayout = 0x7f06005c;
			public const int listItemLayout = 0x7f06005d;
			public const int locationAddress = 0x7f06005e;
			public const int locationDescriptionLabel = 0x7f06005f;
			public const int loginView = 0x7f060060;
			public const int lstCity = 0x7f060061;
			public const int mainPager = 0x7f060062;
			public const int manageFriendsHeaderText = 0x7f060063;
			public const int manageFriendsListView = 0x7f060064;
			public const int mapContainer = 0x7f060065;
			public const int mapReloadButton = 0x7f060066;
			public const int middle_button_animator = 0x7f060067;
			public const int navIconView = 0x7f060068;
			public const int needHelpButton = 0x7f060069;
			public const int nextButton = 0x7f06006a;
			public const int pager = 0x7f06006b;
			public const int payment_webview = 0x7f06006c;
			public const int publicFriendsButton = 0x7f06006d;
			public const int publicFriendsSwitch = 0x7f06006e;
			public const int right_button_animator = 0x7f06006f;
			public const int secondLayout = 0x7f060070;
			public const int secondTextField = 0x7f060071;
			public const int secondTextFieldLabel = 0x7f060072;
			public const int settingsListView = 0x7f060073;
			public const int signup_help_button = 0x7f060074;
			public const int submit_button = 0x7f060075;
			public const int swipe_and_match_web_view = 0x7f060076;
			public const int thirdLayout = 0x7f060077;
			public const int thirdTextField = 0x7f060078;
			public const int thirdTextFieldLabel = 0x7f060079;
			public const int toggleMapButton = 0x7f06007a;
			public const int tutorialBlurbContainer = 0x7f06007b;
			public const int tutorialCancelButton = 0x7f06007c;
			public const int tutorialContinueButton = 0x7f06007d;
			public const int voucherExplaination = 0x7f06007e;
			public const int voucherHeader = 0x7f06007f;
			public const int voucherImage = 0x7f060080;
			public const int voucherType = 0x7f060081;
			public const int voucherView = 0x7f060082;
			public const int webview = 0x7f060083;
			public const int welcome_blurb = 0x7f060084;
			public const int yelpDescription = 0x7f060085;
			public const int yelpLayout = 0x7f060086;
			public const int yelpStarRating = 0x7f060087;
			private Id() {}
		}
		public partial class Layout
		{
			public const int AskForPaymentFragment = 0x7f030000;
			public const int Directions_TableRowSeparator = 0x7f030001;
			public const int FAQFragment = 0x7f030002;
			public const int FAQItem = 0x7f030003;
			public const int FavoriteFeedLayout = 0x7f030004;
			public const int FilterCellView = 0x7f030005;
			public const int FilterEditingFragment = 0x7f030006;
			public const int HomePageActivity = 0x7f030007;
			public const int HomePageFragment = 0x7f030008;
			public const int HotspotMapFragment = 0x7f030009;
			public const int InfoBlurb = 0x7f03000a;
			public const int InfoBlurb_View = 0x7f03000b;
			public const int InfoBlurb_ViewV2 = 0x7f03000c;
			public const int ListItemFavoriteFeedItem = 0x7f03000d;
			public const int ManageFriendsFragment = 0x7f03000e;
			public const int ManageFriendsHeader = 0x7f03000f;
			public const int ManageFriendsItem = 0x7f030010;
			public const int ManageFriendsTutorialFragment = 0x7f030011;
			public const int NavigationDrawerItem = 0x7f030012;
			public const int NeedHelpFragment = 0x7f030013;
			public const int SettingsFragment = 0x7f030014;
			public const int SettingsItem = 0x7f030015;
			public const int SignUpLandingPageFragment = 0x7f030016;
			public const int SponsoredEventPage = 0x7f030017;
			public const int TwoColumnListItem = 0x7f030018;
			public const int activity_signup = 0x7f030019;
			public const int city_list = 0x7f03001a;
			public const int dialog_confirm_event_payment = 0x7f03001b;
			public const int dialog_whats_this = 0x7f03001c;
			public const int faq_divider = 0x7f03001d;
			public const int fragment_deal_redemption = 0x7f03001e;
			public const int fragment_redemption_wrapper = 0x7f03001f;
			public const int fragment_redemption_wrapper_category_header = 0x7f030020;
			public const int fragment_save_payment = 0x7f030021;
			public const int fragment_signup2 = 0x7f030022;
			public const int fragment_simple_web_view = 0x7f030023;
			public const int fragment_swipe_and_match = 0x7f030024;
			public const int header_view = 0x7f030025;
			public const int hotspot_details = 0x7f030026;
			public const int hotspot_list_photos_page = 0x7f030027;
			public const int hotspot_list_switcher = 0x7f030028;
			private Layout() {}
		}
		public partial class Menu
		{
			public const int popup_menu = 0x7f070000;
			private Menu() {}
		}
		public partial class Style
		{
			public const int Theme_Splash = 0x7f080000;
			private Style() {}
		}
	}
}
