/*
 * Drives the app through a text host: each Run or Offline command returns the rendered screen as
 * text, and the tests check it with InOrder and Row. They also read the test server's recorded
 * state through Srv and UserOf, after a SignUp that yields the home screen and the user's phone.
 * The first group taps through venue details, following, check-in, payment and redemption. The
 * rule group builds VenueViewModel and DealRedemptionViewModel objects directly and calls
 * HotspotApi. Prices and times are compared as en-US text, so the culture is fixed per test, and
 * one test switches it to sv-SE on purpose.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Android.Host;
using HotspotAndroid;
using HotspotShared;
using Xamarin.Geolocation;
using Xunit;
using static HotspotTests.TestApp;

namespace HotspotTests;

public class CheckinTests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so every test starts in en-US even after the
	/// locale test has changed CurrentCulture on this thread.
	/// </summary>
	public CheckinTests() => CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("en-US");

	/// <summary>
	/// The device position for view models built by hand; the venue in Venue lies about 0.2 mi from
	/// it.
	/// </summary>
	static readonly Position Centre = new Position { Latitude = 37.7749, Longitude = -122.4194 };

	static void InOrder(string screen, params string[] parts)
	{
		// at moves past the end of each match, so the parts must appear in the given order without
		// overlapping; for "A B A" with parts "B","A", B is found at 2 and A is then searched from
		// 3, found at 4.
		int at = 0;
		foreach (var p in parts) {
			// Ordinal search keeps the current culture out of the match.
			int i = screen.IndexOf(p, at, StringComparison.Ordinal);
			Assert.True(i >= 0, "'" + p + "' not found in order in:\n" + screen);
			at = i + p.Length;
		}
	}

	/// <summary>The row of the home list that shows the text.</summary>
	static int Row(string screen, string text)
	{
		// A line that starts with "[n]" opens list row n; the result is the last such number seen
		// at or before the first line holding the text, or -1 if the text comes before any row
		// marker.
		int row = -1;
		foreach (var line in screen.Split('\n')) {
			var m = Regex.Match(line, @"^\s*\[(\d+)\]");
			if (m.Success) row = int.Parse(m.Groups[1].Value);
			if (line.Contains(text)) return row;
		}
		// Reached only when no line contains the text.
		throw new Xunit.Sdk.XunitException(text + " is not in a row of:\n" + screen);
	}

	static T Srv<T>(Func<HotspotServer.ServerState, T> read) => Server.Read(read);
	static HotspotServer.User UserOf(HotspotServer.ServerState s, string phone) => s.UserByPhone(phone);

	/// <summary>
	/// Builds one bar with a single deal; days is eight flags where index 1 is Sunday and index 7
	/// Saturday, so "01111111" is every day, and 0 to 86400 seconds covers the whole day;
	/// total_check_ins 7 gives "7 people have checked-in here".
	/// </summary>
	static VenueJsonModel Venue(string item, double market, double price, bool free, string days = "01111111") => new VenueJsonModel {
		id = 900, name = "Test Bar", place_type = "Bar", neighborhood = "SoMa", latitude = 37.7764, longitude = -122.4172,
		street_address = "1 Test St", place_description = "A bar.",
		deal = new DealJsonModel { id = 901, item_name = item, item_market_price = market, item_price = price, is_reward_item = free,
			additional_info = "Tonight only.", total_check_ins = 7, hours = new List<HoursJsonModel> { new HoursJsonModel { days = days, start = 0, end = 86400 } } }
	};

	// ---- through the host ----

	[Fact]
	public void VenueDetailsShowTheVenueAndAreTracked()
	{
		var (home, phone) = SignUp();
		// The number of FollowStateChanged handlers before the details page opens, compared again
		// once it is closed.
		int follows = Handlers(FavoriteFeedViewModel.Instance, "FollowStateChanged");
		// View counts are kept per "HT:" plus venue id; opening the details must add exactly one.
		var views = Srv(s => s.Views.GetValueOrDefault("HT:101"));
		var screen = Run("item lstCity " + Row(home, "BLUE ANCHOR"));
		InOrder(screen, "@back_arrow", "ViewPager \"page 1/3\"", "\"BLUE ANCHOR\"", "#detailsHeaderCard", "\"TAVERN\"",
			"\"Blue Anchor Tavern\"", "\"BAR\"", "\"A neighbourhood pub", "\"214 reviews on \"", "\"See in Yelp\"",
			"\"HOTSPOT SPECIAL\"", "\"ENDS AT MIDNIGHT\"", "\"You get a draft beer for $5. Any beer on tap.\"",
			"\"HOW THIS WORKS\"", "\"Read FAQ\"", "\"DIRECTIONS\"", "\"SOMA | 0.2 mi\"", "\"1020 Market St, San Francisco, CA\"",
			"marker at 37.7764,-122.4172", "people have checked-in here\"", "\"Friends - I'm down with friends joining\"", "\"[on]\"",
			"#dealButton \"CHECK IN AND GET VOUCHER\"");
		// Three page dots, matching the "page 1/3" pager above.
		Assert.Equal(3, Count(screen, "ImageView @dot"));
		Assert.Matches(@"""\d+ people have checked-in here""", screen);
		Assert.Equal(views + 1, Srv(s => s.Views.GetValueOrDefault("HT:101")));
		var me = Srv(s => UserOf(s, phone).Id);
		// Opening the details fetched the check-in state for this user, and the server answered
		// 200.
		Assert.True(Srv(s => s.Requests.Any(r => r.Method == "GET" && r.Path == "check-in" && r.UserId == me && r.Status == 200)));

		// The switch flips both its label and its "[on]"/"[off]" state.
		InOrder(Run("tap publicFriendsSwitch"), "\"Only Me - I want to keep this private\"", "\"[off]\"");
		Assert.Contains("[other app] VIEW http://www.yelp.com/biz/blue-anchor-tavern-san-francisco", Run("tap See in Yelp"));
		// back from the other app returns to the app, with no "[other app]" line left.
		Assert.DoesNotContain("[other app]", Run("back"));
		InOrder(Run("tap Read FAQ"), "\"Cancel\"", "\"FAQ\"", "#faqListView", "\"What is Hotspot?\"");
		Assert.Contains("\"HOTSPOT SPECIAL\"", Run("tap Cancel"));
		home = Run("tap @back_arrow");
		// Closing the details shows the home list again and removes the blurbs layout.
		Assert.Contains("#lstCity", home);
		Assert.DoesNotContain("#detailsBlurbsLayout", home);
		// The closed page no longer follows the follow state of places.
		Assert.Equal(follows, Handlers(FavoriteFeedViewModel.Instance, "FollowStateChanged"));

		// A venue with only a happy hour: its blurb between the venue and the directions, and no check-in.
		screen = Run("item lstCity " + Row(home, "MISSION LANTERN"));
		// The happy-hour venue shows no deal button and no HOTSPOT SPECIAL blurb.
		InOrder(screen, "\"Mission Lantern Lounge\"", "\"HAPPY HOUR\"", "\"Half-price well drinks and $4 drafts\"", "\"DIRECTIONS\"");
		Assert.DoesNotContain("#dealButton", screen);
		Assert.DoesNotContain("HOTSPOT SPECIAL", screen);
	}

	[Fact]
	public void FollowOnACardFollowsThePlaceAndAgainUnfollows()
	{
		var (home, phone) = SignUp();
		int row = Row(home, "BLUE ANCHOR");
		var screen = Run("tap lstCity[" + row + "]/CardFollowButton");
		// FOLLOWING must appear after the BLUE ANCHOR title, and only once, so only the tapped
		// card changed.
		Assert.Contains("\"FOLLOWING\"", screen.Substring(screen.IndexOf("\"BLUE ANCHOR\"")));
		Assert.Equal(1, Count(screen, "\"FOLLOWING\""));
		Assert.Contains(101, Srv(s => UserOf(s, phone).Follows.ToList()));

		// A second tap on the same button unfollows, on screen and on the server.
		screen = Run("tap lstCity[" + row + "]/CardFollowButton");
		Assert.DoesNotContain("FOLLOWING", screen);
		Assert.DoesNotContain(101, Srv(s => UserOf(s, phone).Follows.ToList()));

		// Without the server the follow fails and says so.
		InOrder(Offline("tap lstCity[" + row + "]/CardFollowButton"), "[dialog: Error]", "Unknown Error occured. Status code (0)");
		Run("tap OK");
		Assert.DoesNotContain(101, Srv(s => UserOf(s, phone).Follows.ToList()));
	}

	[Fact]
	public void CheckInPaysOnThePaymentPageAndStaffRedeemOnce()
	{
		var (home, phone) = SignUp();
		Run("item lstCity " + Row(home, "BLUE ANCHOR"));
		// The first check-in with Friends explains it first.
		Assert.Contains("#tutorialContinueButton", Run("tap CHECK IN AND GET VOUCHER"));
		var screen = Run("tap GOT IT");
		InOrder(screen, "\"Cancel\"", "\"One Time Setup\"", "\"$5 for Draft Beer\"", "#payment_webview", "\"SAVE\"");
		// The payment page's script callbacks are raised by hand: DocumentReady first, then
		// PaymentInfoReceived with the nonce.
		Run("js HotspotHandler.DocumentReady");
		screen = Run("js HotspotHandler.PaymentInfoReceived nonce-13");
		InOrder(screen, "\"Blue Anchor Tavern\"", "\"HELP?\"", "\"VOUCHER FOR:\"", "\"SERVER ONLY: TAP TO REDEEM\"",
			"\"Draft Beer @\\nBlue Anchor Tavern\"", "\"SHOW VOUCHER TO SERVER\"", "You'll pay $5 for your drink through the app.", "[toast] Payment Info Saved");
		// The server stores the card as "card-" plus the nonce.
		Assert.Equal("card-nonce-13", Srv(s => UserOf(s, phone).Card));
		var beacon = Srv(s => s.Beacons.Single(b => b.UserId == UserOf(s, phone).Id));
		// The Friends switch was left on, so the check-in is public.
		Assert.True(beacon.IsPublic);

		InOrder(Run("tap voucherView"), "[dialog: Staff Only]", "the customer will be charged $5 for a Draft Beer", "\"CONFIRM\"");
		InOrder(Run("tap CONFIRM"), "\"VOUCHER REDEEMED\"", "\"REDEEMED\"", "\"PAID $5 FOR Draft Beer\\n@ Blue Anchor Tavern\"", "\"DON'T FORGET TO TIP!\"");
		// After CONFIRM the server's deal status becomes "R", and a second tap on the voucher is
		// refused.
		Assert.Equal("R", Srv(s => s.Beacons.Single(b => b.UserId == UserOf(s, phone).Id).Status.Status));
		InOrder(Run("tap voucherView"), "[dialog: Error]", "This voucher has already been redeemed and can't be reused");
		Run("tap OK");

		// Need help: the dialer, a report the server keeps, Cancel.
		InOrder(Run("tap HELP?"), "[dialog]", "\"NEED HELP?\"", "\"(555) 555-0100\"", "\"Report an issue\"", "\"Cancel\"");
		// The number is dialed without its punctuation.
		Assert.Contains("[other app] DIAL tel:5555550100", Run("tap (555) 555-0100"));
		Run("back");
		Assert.DoesNotContain("NEED HELP?", Run("tap Report an issue"));
		Assert.True(Srv(s => s.Feedback.Any(f => f.UserId == UserOf(s, phone).Id)));
		Run("tap HELP?");
		Assert.DoesNotContain("NEED HELP?", Run("tap Cancel"));

		// A second deal at the same venue the same day. The voucher's reload that ends after its page
		// closed changes nothing, and the closed pages follow nothing.
		int follows = Handlers(FavoriteFeedViewModel.Instance, "FollowStateChanged");
		// Keeps the voucher's view model so that its reload can be run after both pages have
		// closed.
		var voucher = ((DealRedemptionFragment)Utilities.SharedContext.FragmentManager.FindFragmentByTag(DealRedemptionFragment.TagName)).viewModel;
		Run("back", "tap @back_arrow");
		Reload(voucher);
		var closed = Run("screen");
		Assert.Contains("#lstCity", closed);
		Assert.DoesNotContain("[dialog", closed);
		// The drop of two shows that both closed pages, details and voucher, stopped listening for
		// follow changes.
		Assert.Equal(follows - 2, Handlers(FavoriteFeedViewModel.Instance, "FollowStateChanged"));
		home = Run("screen");
		Run("item lstCity " + Row(home, "BLUE ANCHOR"));
		// The server refuses a second check-in at the same venue on the same day, and still holds
		// only one beacon.
		InOrder(Run("tap CHECK IN AND GET VOUCHER"), "[dialog: Limit Reached]", "only redeem one Hotspot drink special per venue per day");
		Run("tap OK");
		Assert.Equal(1, Srv(s => s.Beacons.Count(b => b.UserId == UserOf(s, phone).Id)));

		// Outside the deal's hours (a deal open only on another weekday).
		var day = ((int)DateTime.Now.DayOfWeek + 3) % 7;
		var json = Venue("Draft Beer", 7, 5, false, "0" + new string('0', day) + "1" + new string('0', 6 - day));
		// Start and end are seconds after midnight; 20*3600 and 22*3600 show as 8:00PM-10:00PM.
		json.deal.hours[0].start = 20 * 3600;
		json.deal.hours[0].end = 22 * 3600;
		// CheckinForDeal runs on the UI thread because it shows a dialog, which the next screen
		// then contains.
		AndroidDevice.RunOnUiThread(new VenueViewModel(json, Centre).CheckinForDeal);
		InOrder(Run("screen"), "[dialog: Sorry]", "This deal is only available \\n8:00PM-10:00PM");
	}

	[Fact]
	public void FreeDrinkCreditPaysTheVoucher()
	{
		// The FREEDRINK sign-up starts with a credit, spent here, so Credits ends at 0 and no
		// payment page appears.
		var (home, phone) = SignUp("FREEDRINK");
		var screen = Run("item lstCity " + Row(home, "BLUE ANCHOR"));
		InOrder(screen, "\"You get a Draft Beer for free. Any beer on tap.\"", "Tap 'USE FREE DRINK HERE'", "#dealButton \"USE FREE DRINK HERE\"");
		// Switching to Only Me makes the beacon private, as checked below.
		Run("tap publicFriendsSwitch");
		screen = Run("tap USE FREE DRINK HERE");
		InOrder(screen, "\"VOUCHER FOR:\"", "\"SHOW VOUCHER TO SERVER\"", "Hotspot will cover this round");
		Assert.DoesNotContain("#payment_webview", screen);
		Assert.Equal(0, Srv(s => UserOf(s, phone).Credits));
		var status = Srv(s => s.Beacons.Single(b => b.UserId == UserOf(s, phone).Id));
		// A credit-paid voucher is authorised as "REWARD" and ends with a charge of 0.
		Assert.Equal("REWARD", status.Status.Authorization);
		Assert.False(status.IsPublic);
		InOrder(Run("tap voucherView"), "[dialog: Staff Only]", "Hotspot will be charged $5 for a Draft Beer");
		Assert.Contains("\"REDEEMED\"", Run("tap CONFIRM"));
		Assert.Equal(0, Srv(s => s.Charges.Single(c => c.UserId == UserOf(s, phone).Id).Amount));
	}

	[Fact]
	public void PaymentFromTheDrawerSavesTheCardForLaterCheckIns()
	{
		var (home, phone) = SignUp();
		Run("tap @hamburger");
		var screen = Run("tap PAYMENT");
		InOrder(screen, "\"Cancel\"", "\"Payment Info\"", "\"Add Payment\"", "Save time by linking payment", "#payment_webview", "Loading Payment Info");
		Run("js HotspotHandler.DocumentReady");
		// Cancel on the payment page returns to the home list without saving.
		Assert.Contains("#lstCity", Run("tap Cancel"));

		Run("tap @hamburger", "tap PAYMENT", "js HotspotHandler.DocumentReady");
		screen = Run("js HotspotHandler.PaymentInfoReceived nonce-17");
		Assert.Contains("[toast] Payment Info Saved", screen);
		Assert.DoesNotContain("#payment_webview", screen);
		// After the nonce the page closes, and the card is stored as "card-nonce-17".
		Assert.Equal("card-nonce-17", Srv(s => UserOf(s, phone).Card));

		home = Run("screen");
		Run("item lstCity " + Row(home, "BLUE ANCHOR"), "tap publicFriendsSwitch");
		screen = Run("tap CHECK IN AND GET VOUCHER");
		InOrder(screen, "\"VOUCHER FOR:\"", "\"SHOW VOUCHER TO SERVER\"", "You'll pay $5");
		Assert.DoesNotContain("#payment_webview", screen);
		// With a card on file, the check-in skips the payment page and is authorised straight away
		// with an "AUTH-" code.
		Assert.StartsWith("AUTH-", Srv(s => s.Beacons.Single(b => b.UserId == UserOf(s, phone).Id).Status.Authorization));
	}

	[Fact]
	public void ARefusedCardShowsThePagesMessageAndKeepsThePage()
	{
		SignUp();
		Run("tap @hamburger", "tap PAYMENT", "js HotspotHandler.DocumentReady");
		// The page's error message is shown in a dialog over the payment page, which stays open
		// after OK.
		InOrder(Run("js HotspotHandler.PaymentErrorOccured Card declined"), "#payment_webview", "[dialog: Error]", "\"Card declined\"");
		Assert.Contains("#payment_webview", Run("tap OK"));
	}

	// ---- rules ----

	static void Reload(ItemRedemptionViewModelBase vm)
	{
		// ReloadDeal must run on the UI thread; Run("screen") follows so that the next assertions
		// see the state after the reload.
		AndroidDevice.RunOnUiThread(() => vm.ReloadDeal(false));
		Run("screen");
	}

	/// <summary>
	/// Checks a voucher's status, its info blurb, and its status view against one another; the
	/// header, explanation and status text are null while the voucher is loading or inactive.
	/// </summary>
	static void AssertVoucher(ItemRedemptionViewModelBase vm, ItemRedemptionViewModelBase.DealRedemptionStatus status,
		string headline, string description, string header, string explanation, string statusString)
	{
		Assert.Equal(status, vm.Status);
		var blurb = vm.GetInfoBlurb();
		Assert.Equal(headline, blurb.Headline);
		Assert.Contains(description, blurb.Description);
		var view = vm.GetStatusView();
		Assert.Equal(status, view.Status);
		Assert.Equal(header, view.HeaderLabel);
		Assert.Equal(explanation, view.DealExplaination);
		Assert.Equal(statusString, view.StatusString);
	}

	[Fact]
	public void VoucherFollowsTheDealStatusAndPromptsStaff()
	{
		SignUp("FREEDRINK");
		var api = HotspotApi.Instance;
		// Builds the venue from the server's list rather than from the screen, so no page is open.
		var venue = new VenueViewModel(api.Venues_ListAll(Centre.Latitude, Centre.Longitude).Result.deals.Single(v => v.id == 101), Centre);
		var beacon = api.Deal_CheckinForDeal(venue).Result.beacon;
		var vm = new DealRedemptionViewModel(beacon.id, venue);
		const string almost = "Just add a payment method to pay for your drink.";
		// A new view model reports Loading until its first reload.
		AssertVoucher(vm, ItemRedemptionViewModelBase.DealRedemptionStatus.Loading, "ALMOST THERE!", almost, null, null, null);

		Reload(vm);
		// Without a card or a used credit the voucher is Inactive.
		AssertVoucher(vm, ItemRedemptionViewModelBase.DealRedemptionStatus.Inactive, "ALMOST THERE!", almost, null, null, null);
		BeaconJsonModel asked = null;
		vm.ShowPaymentAuthorization += (s, b) => asked = b;
		// Tapping an inactive voucher asks for payment, raising ShowPaymentAuthorization with this
		// beacon.
		AndroidDevice.RunOnUiThread(vm.VoucherView_Clicked);
		Assert.Equal(beacon.id, asked?.id);

		// A free drink credit pays for it.
		Assert.True(api.Deal_RedeemRewardsItem(beacon.deal_statuses[0].id).Result);
		Reload(vm);
		AssertVoucher(vm, ItemRedemptionViewModelBase.DealRedemptionStatus.Active, "SHOW VOUCHER TO SERVER", "Hotspot will cover this round",
			"VOUCHER FOR:", "Draft Beer @\nBlue Anchor Tavern", "SERVER ONLY: TAP TO REDEEM");
		AndroidDevice.RunOnUiThread(vm.VoucherView_Clicked);
		InOrder(Run("screen"), "[dialog: Staff Only]", "Tap ‘CONFIRM’ and Hotspot will be charged $5 for a Draft Beer. Don’t charge the customer", "\"CANCEL\"", "\"CONFIRM\"");
		// CANCEL closes the staff dialog without redeeming.
		Run("tap CANCEL");

		// A card on file pays for another.
		api.Payment_PostPaymentNonce("nonce-rule");
		var second = api.Deal_CheckinForDeal(venue).Result.beacon.id;
		Assert.True(api.Deal_CheckPaymentOnFile(second).Result.dismiss_payment_modal);
		var paid = new DealRedemptionViewModel(second, venue);
		Reload(paid);
		AssertVoucher(paid, ItemRedemptionViewModelBase.DealRedemptionStatus.Active, "SHOW VOUCHER TO SERVER", "You'll pay $5 for your drink through the app.",
			"VOUCHER FOR:", "Draft Beer @\nBlue Anchor Tavern", "SERVER ONLY: TAP TO REDEEM");
		AndroidDevice.RunOnUiThread(paid.VoucherView_Clicked);
		Assert.Contains("Tap ‘CONFIRM’ and the customer will be charged $5 for a Draft Beer. They are paying through the Hotspot app", Run("screen"));
		Run("tap CONFIRM");
		// CONFIRM moves the voucher to Used with the paid texts, and a later tap only shows the
		// error.
		AssertVoucher(paid, ItemRedemptionViewModelBase.DealRedemptionStatus.Used, "DON'T FORGET TO TIP!", "You just paid $5 for Draft Beer.",
			"VOUCHER REDEEMED", "PAID $5 FOR Draft Beer\n@ Blue Anchor Tavern", "REDEEMED");
		AndroidDevice.RunOnUiThread(paid.VoucherView_Clicked);
		InOrder(Run("screen"), "[dialog: Error]", "This voucher has already been redeemed and can't be reused");
		Run("tap OK");
	}

	[Theory]
	[InlineData("Draft Beer", 7, 5, false, "DRAFT BEER FOR $7 $5", "$7", "You get a draft beer for $5. Tonight only.", "CHECK IN AND GET VOUCHER")]
	[InlineData("Any Well Drink", 8, 4.5, false, "ANY WELL DRINK FOR $8 $4.5", "$8", "You get any well drink for $4.5. Tonight only.", "CHECK IN AND GET VOUCHER")]
	[InlineData("Two $ Shots", 12, 6, false, "TWO $ SHOTS FOR $12 $6", "$12", "You get a two $ shots for $6. Tonight only.", "CHECK IN AND GET VOUCHER")]
	[InlineData("Draft Beer", 7, 5, true, "DRAFT BEER FOR $7 FREE", "$7", "You get a Draft Beer for free. Tonight only.", "USE FREE DRINK HERE")]
	public void VenueTextsShowThePriceAndTheDeal(string item, double market, double price, bool free, string listText, string struck, string dealText, string button)
	{
		// The list text is the item in upper case, " FOR ", the market price, then the price or
		// FREE; for example 8 and 4.5 give "ANY WELL DRINK FOR $8 $4.5".
		var vm = new VenueViewModel(Venue(item, market, price, free), Centre);
		var description = vm.GetListItemView().Description;
		Assert.Equal(listText, description.Text);
		var strike = description.Attributes.Single(a => a.IsStrikeThrough);
		// The strike span runs from StartIndex up to, but not including, EndIndex, and covers just
		// the market price, even when the item name holds a "$".
		Assert.Equal(struck, listText.Substring(strike.StartIndex, strike.EndIndex - strike.StartIndex));
		// Every other span in the list text is bold.
		Assert.True(description.Attributes.Where(a => !a.IsStrikeThrough).All(a => a.IsBold));

		var details = vm.GetDetailsView();
		// The deal text puts the item in lower case after "a" for paid deals, as in "a two $
		// shots", but keeps its case for free ones.
		Assert.Equal(dealText, details.InfoBlurbs[InfoBlurbPresModel.InfoType.TheDeal].Description);
		Assert.Equal("HOTSPOT SPECIAL", details.InfoBlurbs[InfoBlurbPresModel.InfoType.TheDeal].Headline);
		Assert.Contains("Tap '" + (free ? "USE FREE DRINK HERE" : "GET THIS DEAL") + "'", details.InfoBlurbs[InfoBlurbPresModel.InfoType.HowThisWorks].Description);
		Assert.Equal(button, details.BottomButtonLabel);
		Assert.Equal("7 people have checked-in here", details.CheckInMessage);
		Assert.Equal("Friends - I'm down with friends joining", details.PublicityDescription.Text);
		// Changing Publicity changes the text of the next details view.
		vm.Publicity = CheckinPublicity.OnlyMe;
		var only = vm.GetDetailsView().PublicityDescription;
		Assert.Equal("Only Me - I want to keep this private", only.Text);
		// The 37-character text has a bold span from 0 to 8 and a plain span from 9 to its end.
		Assert.Equal(new[] { (0, 8, true), (9, 37, false) }, only.Attributes.Select(a => (a.StartIndex, a.EndIndex, a.IsBold)));
	}

	[Theory]
	[InlineData("tok-123", "var clientToken = \"tok-123\";")]
	[InlineData("a<b>&c", "var clientToken = \"a&lt;b&gt;&amp;c\";")]
	public void PaymentPageCarriesTheClientToken(string token, string line)
	{
		// The token is HTML-escaped inside the script, so "a<b>&c" appears as "a&lt;b&gt;&amp;c".
		var page = new AddPaymentInfo { Model = new PaymentModel { Token = token } }.GenerateString();
		InOrder(page, "<form id=\"checkout\"", "braintree.js", line, "braintree.setup(clientToken, \"dropin\"",
			"HotspotHandler.PaymentInfoReceived(obj.nonce)", "HotspotHandler.PaymentErrorOccured(obj.message)", "HotspotHandler.DocumentReady()");
	}

	[Fact]
	public void RequestsReachTheServerInItsFormsWhateverTheLocale()
	{
		var (_, phone) = SignUp();
		var api = HotspotApi.Instance;
		// Decimal comma and a minus sign of its own.
		CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("sv-SE");
		var near = api.Venues_ListAll(Centre.Latitude, Centre.Longitude, 0.25).Result;
		Assert.Contains(near.deals, v => v.id == 101);
		Assert.DoesNotContain(near.non_deals, v => v.id == 103); // 0.3 mi: the radius arrived as 0.25
		var json = near.deals.Single(v => v.id == 101);

		// A check-in from the venue's own position counts as present; the one from Centre with
		// Only Me is neither present nor public.
		var here = new VenueViewModel(json, new Position { Latitude = json.latitude, Longitude = json.longitude });
		Assert.True(api.Deal_CheckinForDeal(here).Success);
		var away = new VenueViewModel(json, Centre) { Publicity = CheckinPublicity.OnlyMe };
		Assert.True(api.Deal_CheckinForDeal(away).Success);
		var beacons = Srv(s => s.Beacons.Where(b => b.UserId == UserOf(s, phone).Id).Select(b => (b.DealId, b.IsPresent, b.IsPublic)).ToList());
		// Both beacons belong to the venue's deal 201, in the order they were made.
		Assert.Equal(new[] { (201, true, true), (201, false, false) }, beacons);

		api.Hotspot_TrackView(101, Constants.DealViewType);
		Assert.True(Srv(s => s.Views.GetValueOrDefault("HT:101")) > 0);
		// The third argument marks the payment as one for an event; the server then sets
		// EventPaymentAuthorized.
		Assert.True(api.Payment_PostPaymentNonce("nonce-api", "", true).Result.dismiss_payment_modal);
		Assert.True(Srv(s => UserOf(s, phone).EventPaymentAuthorized));
	}
}
