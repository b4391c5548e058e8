/*
 * Covers sponsored events: through the host, a ticket is reserved from the home list, with tip
 * choice, the payment page or a card on file, a sold-out refusal, and door redemption. It also
 * covers the Swipe & Match web view, whose JavaScript bridge returns state and uploads a picture.
 * The rule tests build SponsoredEventViewModel objects through Event and check prices, tips,
 * confirmation text, the card's struck price, redemption status views, the tip dialog's buttons,
 * and the parsing of bridge messages. Server state is read through UserOf and TicketsOf, by the
 * phone that SignUp returns.
 */
using System.Globalization;
using Android.Host;
using HotspotAndroid;
using HotspotShared;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Geolocation;
using Xunit;
using static HotspotTests.TestApp;
using Status = HotspotShared.ItemRedemptionViewModelBase.DealRedemptionStatus;

namespace HotspotTests;

public class EventTests
{
	/// <summary>
	/// Row 1 of the home list is the events row, just below the events header, so this is the first
	/// event card's price text.
	/// </summary>
	const string Strip = "lstCity[1]/CardPriceText";

	static HotspotServer.User UserOf(string phone) => Server.Read(s => s.UserByPhone(phone));

	/// <summary>
	/// All event statuses (tickets) of the user with this phone, in server order.
	/// </summary>
	static List<HotspotServer.EventStatus> TicketsOf(string phone) =>
		Server.Read(s => s.EventStatuses.Where(t => t.UserId == s.UserByPhone(phone).Id).ToList());

	/// <summary>
	/// A null status leaves event_status null; otherwise it carries the given status code with id
	/// "7".
	/// </summary>
	static SponsoredEventViewModel Event(double price, double? presale, bool presaleActive, string status = null) =>
		new(new SponsoredEventJsonModel {
			id = 401, title = "Rooftop Launch Party", item_name = "Open Bar Ticket", item_price = price, presale_item_price = presale,
			presale_active = presaleActive, place = new VenueJsonModel { name = "Fog City Hall" },
			event_status = status == null ? null : new EventStatusMessageJsonModel { id = "7", status = status }
		}, new Position());

	[Fact]
	public void DetailsReserveThroughThePaymentPageThenRedeemAtTheDoor()
	{
		var (_, phone) = SignUp();
		var screen = Run("tap " + Strip);
		foreach (var part in new[] { "Open Bar Ticket for $15", "See in Facebook", "Fog City Hall", "HOW THIS WORKS", "charged $15", "LOCATION", "MapView", "publicFriendsSwitch", "RESERVE TICKET" })
			Assert.Contains(part, screen);
		Assert.Contains("[other app] VIEW https://facebook.example/events/401", Run("tap See in Facebook"));
		Run("back");

		Run("tap RESERVE TICKET", "tap GOT IT");
		screen = Run("tap CONFIRM");
		Assert.Contains("Select Tip", screen);
		// With the 15 presale price, 18% adds 2.70, giving 17.70.
		Assert.Contains("17.70", Run("tap OK", "tap 18%"));
		screen = Run("tap CONFIRM");
		Assert.Contains("Add Payment", screen);
		// No ticket exists until the payment page has returned a nonce.
		Assert.Empty(TicketsOf(phone));

		screen = Run("js HotspotHandler.DocumentReady", "js HotspotHandler.PaymentInfoReceived nonce-401");
		Assert.Contains("Ticket Reserved", screen);
		Assert.Equal("card-nonce-401", UserOf(phone).Card);
		// The ticket keeps the tip amount, 15 × 0.18 = 2.7.
		Assert.Equal(2.7, Assert.Single(TicketsOf(phone)).Tip, 2);

		screen = Run("tap OK");
		foreach (var part in new[] { "TICKET", "SWIPE & MATCH", "SHOW TICKET AT DOOR", "ROOFTOP LAUNCH PARTY @\\nFOG CITY HALL", "SERVER ONLY: TAP TO REDEEM" })
			Assert.Contains(part, screen);
		Assert.Contains("Staff Only", Run("tap voucherView"));
		screen = Run("tap CONFIRM");
		Assert.Contains("\"REDEEMED\"", screen);
		Assert.Contains("DON'T FORGET TO TIP!", screen);
		Assert.Equal("R", TicketsOf(phone)[0].Status);
		Assert.Contains("NEED HELP?", Run("tap HELP?"));

		Run("tap Cancel", "back");
		// Reopening the same event shows its redeemed ticket rather than the reserve button.
		screen = Run("tap " + Strip);
		Assert.Contains("SWIPE & MATCH", screen);
		Assert.Contains("VOUCHER REDEEMED", screen);
	}

	[Fact]
	public void DetailsOpenedTwiceReserveThroughOnePage()
	{
		SignUp();
		// Opening the details twice must still leave a single payment page; after the nonce none
		// remains, and OK then back reach the home list.
		Run("tap " + Strip, "back", "tap " + Strip, "tap RESERVE TICKET", "tap GOT IT", "tap 18%", "tap CONFIRM");
		var screen = Run("js HotspotHandler.DocumentReady", "js HotspotHandler.PaymentInfoReceived nonce-twice");
		Assert.Contains("Ticket Reserved", screen);
		Assert.DoesNotContain("#payment_webview", screen);
		Assert.Contains("SHOW TICKET AT DOOR", Run("tap OK"));
		Assert.Contains("#lstCity", Run("back"));
	}

	[Fact]
	public void CardOnFileReservesStraightAwayTheTicketWaitsAndSwipeAndMatchUploadsAPicture()
	{
		var (_, phone) = SignUp();
		Run("tap @hamburger", "tap Payment", "js HotspotHandler.DocumentReady", "js HotspotHandler.PaymentInfoReceived nonce-card");
		Assert.NotNull(UserOf(phone).Card);

		// Swiping the strip shows the next event card; the later tap opens that event, 402.
		Assert.Contains("ENTRY + 1 DRINK", Run("swipe " + Strip));
		Run("tap " + Strip, "tap RESERVE TICKET", "tap GOT IT", "tap 25%");
		var capacity = Server.Read(s => s.Events.First(e => e.Id == 402).Capacity);
		try {
			// Server.Read is used here to write: capacity is set to the number of tickets already
			// held, so the reservation is refused as Sold Out.
			Server.Read(s => s.Events.First(e => e.Id == 402).Capacity = s.EventStatuses.Count(t => t.EventId == 402));
			Assert.Contains("Sold Out", Run("tap CONFIRM"));
		} finally {
			// Restores the capacity even if the assertion fails, since the server is shared by
			// later tests.
			Server.Read(s => s.Events.First(e => e.Id == 402).Capacity = capacity);
		}
		var screen = Run("tap OK", "tap RESERVE TICKET", "tap 25%", "tap CONFIRM");
		Assert.Contains("Ticket Reserved", screen);
		Assert.DoesNotContain("Add Payment", screen);
		// With the card on file there is no payment page, and the one ticket keeps a tip of 3.
		Assert.Equal(3, Assert.Single(TicketsOf(phone)).Tip, 2);

		// The ticket opens with its Swipe & Match tab, on a device without a camera app.
		Environment.SetEnvironmentVariable("HOTSPOT_CAMERA_APP", "none");
		try { Assert.Contains("JAZZ NIGHT @", Run("tap OK")); }
		finally { Environment.SetEnvironmentVariable("HOTSPOT_CAMERA_APP", null); }
		Run("tap voucherView");
		// The door redemption is refused and the ticket stays "U", the code that the status view
		// shows as Active.
		Assert.Contains("Ticket Unavailable", Run("tap CONFIRM"));
		Assert.Equal("U", TicketsOf(phone)[0].Status);

		Run("tap OK", "tap SWIPE & MATCH");
		// The first output line carries the bridge's JSON after the "js returned: " prefix.
		var state = JObject.Parse(Run("js _hotspotBridge.GetState").Split('\n')[0]["js returned: ".Length..]);
		Assert.Equal("402", (string)state["eventId"]);
		// The page is given the server's API base URL and a non-empty auth token.
		Assert.Equal(Server.BaseUrl + "api/", (string)state["baseUrl"]);
		Assert.False(string.IsNullOrEmpty((string)state["authToken"]));

		Assert.Contains("Take a photo or add saved image", Run("js _hotspotBridge.SendMessage {\"msg\":\"changePicture\"}"));
		var picture = Path.Combine(NewDataDir(), "me.png");
		var bytes = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAADCAIAAAA7ljmRAAAAEElEQVR4nGP4z8AARww4OQD1MQv1NXv7ggAAAABJRU5ErkJggg==");
		File.WriteAllBytes(picture, bytes);
		// An upload that fails says so, and the page stays.
		screen = Offline("pick " + picture);
		Assert.Contains("[dialog: Error]", screen);
		Assert.Contains("Something went wrong. Please try again soon.", screen);
		Assert.Contains("swipe_and_match_web_view", Run("tap OK"));
		Assert.Null(UserOf(phone).AvatarUrl);
		Run("js _hotspotBridge.SendMessage {\"msg\":\"changePicture\"}");
		screen = Run("pick " + picture);
		var url = UserOf(phone).AvatarUrl;
		Assert.NotNull(url);
		// The server keeps the upload under the URL's last path segment, with exactly the bytes
		// written.
		Assert.Equal(bytes, Server.Read(s => s.Media[url[(url.LastIndexOf('/') + 1)..]].Bytes));
		// The page is sent the new URL as a JSON string; only the first 50 characters are
		// compared.
		Assert.Contains(("_hotspotHandler.sendMessage(" + JsonConvert.SerializeObject(url))[..50], screen);

		screen = Run("js _hotspotBridge.SendMessage {\"msg\":\"showDialog\",\"data\":{\"title\":\"Matched\",\"body\":\"Say hi\"}}");
		Assert.Contains("[dialog: Matched]", screen);
		Assert.Contains("Say hi", screen);
	}

	[Theory]
	[InlineData(20, 15.0, true, 0.18, 15, 2.7, "$17.70")]
	[InlineData(20, 15.0, false, 0.2, 20, 4, "$24")]
	[InlineData(12, null, true, 0.25, 12, 3, "$15")]
	[InlineData(9.99, null, false, 0, 9.99, 0, "$9.99")]
	public void PriceTipAndConfirmationText(double price, double? presale, bool active, double tip, double current, double tipAmount, string total)
	{
		CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
		var vm = Event(price, presale, active);
		vm.TipPercentage = tip;
		// The current price is the presale price when presale is active and one is set, else the
		// full price; the tip is that price times the fraction, so 20 × 0.2 = 4 gives $24, and 15
		// × 0.18 = 2.7 gives $17.70.
		Assert.Equal(current, vm.CurrentItemPrice);
		Assert.Equal(tipAmount, vm.TipAmount, 2);
		Assert.EndsWith("You'll be charged " + total + " when you tap 'CONFIRM'", vm.ConfirmationText);
	}

	[Theory]
	[InlineData(20, 15.0, true, "OPEN BAR TICKET FOR $20 $15", "$20")]
	[InlineData(20, 15.0, false, "OPEN BAR TICKET FOR $20", "")]
	[InlineData(12, null, true, "OPEN BAR TICKET FOR $12", "")]
	public void CardTextStrikesTheMarketPriceOnlyInPresale(double price, double? presale, bool active, string text, string struck)
	{
		var card = Event(price, presale, active).GetCardModel();
		Assert.Equal(text, card.PriceDescription.Text);
		// A strike span always exists; outside presale it is empty, so the struck text is "".
		var strike = card.PriceDescription.Attributes.Single(a => a.IsStrikeThrough);
		Assert.Equal(struck, text[strike.StartIndex..strike.EndIndex]);
		Assert.Equal(active, card.PreSaleVisible);
	}

	[Theory]
	[InlineData("U", Status.Active, "VOUCHER FOR:", "SERVER ONLY: TAP TO REDEEM", "ROOFTOP LAUNCH PARTY @\nFOG CITY HALL", "SHOW TICKET AT DOOR")]
	[InlineData("R", Status.Used, "VOUCHER REDEEMED", "REDEEMED", "Open Bar Ticket @\nFOG CITY HALL", "DON'T FORGET TO TIP!")]
	public void RedemptionStatusAndItsView(string status, Status expected, string header, string statusText, string explanation, string blurb)
	{
		// The event's status code decides the state: "U" shows as Active, "R" as Used; both views
		// are marked IsEvent.
		var vm = new EventRedemptionViewModel(Event(20, 15, true, status));
		Assert.Equal(expected, vm.Status);
		var view = vm.GetStatusView();
		Assert.Equal((expected, header, statusText, explanation, true), (view.Status, view.HeaderLabel, view.StatusString, view.DealExplaination, view.IsEvent));
		Assert.Equal(blurb, vm.GetInfoBlurb().Headline);
	}

	[Fact]
	public void TheDialogsTipButtonsMapToTipFractions()
	{
		// Start opens the app without signing up; the dialog is shown on the UI thread over its
		// fragment manager.
		Start();
		var vm = Event(20, 15, true);
		AndroidDevice.RunOnUiThread(() =>
			new EventRedemptionConfirmationDialogFragment(vm).Show(Utilities.SharedContext.FragmentManager.BeginTransaction(), "tip"));
		// Totals on the 15 presale price: 25% gives 18.75; "15 " and "18 " end in a space so that
		// they cannot match a longer amount such as 15.00.
		foreach (var (button, fraction, total) in new[] { ("25%", .25, "18.75"), ("NO TIP", 0, "15 "), ("20%", .2, "18 "), ("18%", .18, "17.70") }) {
			var screen = Run("tap " + button);
			Assert.Equal(fraction, vm.TipPercentage);
			Assert.Contains("charged $" + total, screen);
		}
	}

	[Theory]
	[InlineData("{\"msg\":\"changePicture\"}", "changePicture", null)]
	[InlineData("{\"msg\":\"showDialog\",\"data\":{\"title\":\"T\",\"body\":\"B\"}}", "showDialog", "T")]
	[InlineData("{\"msg\":\"loading\",\"data\":true}", "loading", null)]
	public void BridgeMessagesAreParsed(string json, string msg, string title)
	{
		// MessageArgs is nested inside WebInterface and reached by reflection from the app's
		// assembly; its constructor takes the raw JSON.
		var type = typeof(TinderProfileFragment).Assembly.GetType("HotspotAndroid.WebInterface+MessageArgs");
		var args = Activator.CreateInstance(type, json);
		Assert.Equal(msg, (string)type.GetProperty("Msg").GetValue(args));
		var obj = (JObject)type.GetProperty("Obj").GetValue(args);
		// Obj is null or lacks "title" when data is not an object with one, so title is null for
		// changePicture and loading.
		Assert.Equal(title, (string)obj?["title"]);
	}
}
