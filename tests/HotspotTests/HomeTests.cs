/*
 * Checks the home screen through the host: the list of nearby venues and events, the map with area
 * search, the filter editor, the What's This dialogs and the drawer. The rule tests cover the row
 * layout of HotspotCollectionViewModelBase, DealHoursHelper's time windows, venue visibility and
 * filter headers, spherical distance, rebinding a card's image, and text formatting. The device
 * position comes from the HOTSPOT_POSITION variable, which Dispose clears after every test, so a
 * test that sets it leaves the next one unaffected. The culture is fixed to en-US for each test.
 */
using System.Globalization;
using AndroidHost;
using HotspotShared;
using Xamarin.Geolocation;
using Xunit;
using static HotspotTests.TestApp;

namespace HotspotTests;

public class HomeTests : IDisposable
{
	public HomeTests() => CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
	public void Dispose() => Environment.SetEnvironmentVariable("HOTSPOT_POSITION", null);

	static void InOrder(string screen, params string[] parts)
	{
		int at = 0;
		foreach (var p in parts) {
			int i = screen.IndexOf(p, at, StringComparison.Ordinal);
			Assert.True(i >= 0, "'" + p + "' not found in order in:\n" + screen);
			at = i + p.Length;
		}
	}

	// ---- through the host ----

	[Fact]
	public void HomeListShowsWhatIsNearTheDevice()
	{
		// Blake and Casey, of the address book, have reserved the featured event; the app started again knows them as friends.
		SignUpWithAddressBook("""
			[{"displayName":"Blake Chen","phones":[{"number":"415-555-0102","type":"Mobile"}]},
			 {"displayName":"Casey Morgan","phones":[{"number":"415-555-0103","type":"Mobile"}]}]
			""", "FREEDRINK");
		// Start with the same data directory restarts the app as if on the same device, keeping
		// the signed-up user.
		var dataDir = Environment.GetEnvironmentVariable("HOTSPOT_DATA_DIR");
		var screen = Start(dataDir);
		// The free drink line comes from the FREEDRINK credit, and FRIENDS GOING from the two
		// contacts who reserved the event.
		InOrder(screen, "@hamburger", "@hotspot_logo", "@news_feed", "You have 1 free drink",
			"#LabelView \"FEATURED EVENTS\"", "\"OPEN BAR TICKET FOR $20 $15\"", "\"FOG CITY HALL\"", "FRIENDS GOING",
			"#LabelView \"HOTSPOTS & HAPPY HOURS\"", "\"Filter\"", "#WhatsThisButton",
			"\"BLUE ANCHOR\"", "\"TAVERN\"", "\"DRAFT BEER FOR $7 FREE\"", "\"ENDS AT MIDNIGHT — SOMA | 0.2 mi\"", "\"FOLLOW\"",
			"\"MISSION LANTERN\"", "\"LOUNGE\"", "\"MISSION | 0.3 mi\"");
		Assert.DoesNotContain("LAKE MERRITT", screen);
		Assert.DoesNotContain("(refreshing)", screen);

		// Another position goes to the server (the app started again on the same device).
		Environment.SetEnvironmentVariable("HOTSPOT_POSITION", "37.8044,-122.2712");
		// The new position is read when the app starts, so only the restart brings the other
		// venues.
		screen = Start(dataDir);
		InOrder(screen, "\"LAKE MERRITT\"", "\"TAPROOM\"", "OAKLAND");
		Assert.DoesNotContain("BLUE ANCHOR", screen);
		Assert.DoesNotContain("(refreshing)", screen);

		Environment.SetEnvironmentVariable("HOTSPOT_POSITION", "none");
		screen = Start(dataDir);
		// "none" means no position: the list shows an error dialog with Reload.
		InOrder(screen, "[dialog: Error]", "Error retrieving location, please try again.", "\"Reload\"");
		Environment.SetEnvironmentVariable("HOTSPOT_POSITION", null);
		// The variable is cleared first, so Reload finds a position and the list loads.
		screen = Run("dialog Reload");
		Assert.DoesNotContain("[dialog", screen);
		Assert.Contains("\"BLUE ANCHOR\"", screen);
	}

	[Fact]
	public void NoPositionOnAFreshSignUpShowsTheErrorDialog()
	{
		Environment.SetEnvironmentVariable("HOTSPOT_POSITION", "none");
		var (screen, _) = SignUp();
		InOrder(screen, "#lstCity", "[dialog: Error]", "Error retrieving location, please try again.", "\"Reload\"");
	}

	[Fact]
	public void MapShowsTheVenuesAndSearchesAroundItsCentre()
	{
		SignUp();
		// The toggle shows the list icon while the map is hidden and the map icon while it is
		// shown.
		Assert.Contains("#toggleMapButton @listIconBlue", Run("screen"));
		var screen = Run("tap toggleMapButton");
		InOrder(screen, "map centre 37.7749,-122.4194", "\"Blue Anchor Tavern\"", "\"Golden Gate Social\"", "\"Mission Lantern Lounge\"",
			"\"SEARCH THIS AREA\"", "#toggleMapButton @mapIconBlue");

		// Drag the map west, away from the venues, and search there: the list follows.
		screen = Run("swipe hotspotMapContainer right", "tap SEARCH THIS AREA");
		Assert.DoesNotContain("map centre 37.7749,-122.4194", screen);
		Assert.DoesNotContain("Blue Anchor Tavern", screen);
		screen = Run("tap toggleMapButton");
		Assert.Contains("#toggleMapButton @listIconBlue", screen);
		Assert.DoesNotContain("BLUE ANCHOR", screen);

		// A swipe in the default direction brings the map back to the venues, and the search finds
		// them again.
		screen = Run("tap toggleMapButton", "swipe hotspotMapContainer", "tap SEARCH THIS AREA");
		Assert.Contains("\"Blue Anchor Tavern\"", screen);
		Assert.Contains("\"BLUE ANCHOR\"", Run("tap toggleMapButton"));

		// Tapping a venue's name on the map opens its details.
		screen = Run("tap toggleMapButton", "tap Blue Anchor Tavern");
		InOrder(screen, "@back_arrow", "\"BLUE ANCHOR\"", "\"TAVERN\"", "\"HOTSPOT SPECIAL\"", "\"DIRECTIONS\"");
	}

	[Fact]
	public void FilterEditorChangesListAndHeaderOnApplyOnly()
	{
		SignUp();
		var screen = Run("tap Filter");
		InOrder(screen, "\"Cancel\"", "\"Filter\"", "\"APPLY\"", "Hotspots [on]", "Happy Hours [on]", "Active Now [on]", "Upcoming [on]");

		// With happy hours off the header reads HOTSPOTS; the list and the map both drop the
		// happy-hour venue.
		screen = Run("tap filterHappyHoursSwitch", "tap APPLY");
		Assert.Contains("#LabelView \"HOTSPOTS\"", screen);
		Assert.Contains("\"BLUE ANCHOR\"", screen);
		Assert.DoesNotContain("MISSION LANTERN", screen);
		var map = Run("tap toggleMapButton");
		Assert.True(map.Contains("\"Blue Anchor Tavern\"") && !map.Contains("Mission Lantern"), map);
		Run("tap toggleMapButton");

		screen = Run("tap Filter", "tap filterNowSwitch", "tap APPLY");
		Assert.Contains("#LabelView \"UPCOMING HOTSPOTS\"", screen);
		Assert.DoesNotContain("BLUE ANCHOR", screen); // open all day, so never upcoming

		// Cancel discards the switches' changes: the screen is unchanged and the editor reopens
		// with the applied state.
		var after = Run("tap Filter", "tap filterNowSwitch", "tap filterHotspotsSwitch", "tap Cancel");
		Assert.Equal(screen, after);
		InOrder(Run("tap Filter"), "Hotspots [on]", "Happy Hours [off]", "Active Now [off]", "Upcoming [on]");
	}

	[Fact]
	public void WhatsThisExplainsEachHeaderAndLeadsToTheFaq()
	{
		SignUp();
		// Row 0 is the events header; with one events row, row 2 is the venues header.
		var screen = Run("tap lstCity[0]/WhatsThisButton");
		InOrder(screen, "[dialog]", "\"WHAT IS A FEATURED EVENT?\"", "reserve a spot", "\"Read FAQ\"", "\"Got It\"");
		Assert.DoesNotContain("[dialog", Run("tap Got It"));

		screen = Run("tap lstCity[2]/WhatsThisButton");
		InOrder(screen, "[dialog]", "\"WHAT IS A HOTSPOT?\"", "We buy drinks wholesale", "\"Got It\"");
		// Read FAQ closes the dialog before opening the FAQ page.
		screen = Run("tap Read FAQ");
		Assert.DoesNotContain("[dialog", screen);
		InOrder(screen, "\"Cancel\"", "\"FAQ\"", "#faqListView", "\"What is Hotspot?\"", "\"How do I tip?\"");
		Assert.Contains("\"HOTSPOTS & HAPPY HOURS\"", Run("tap Cancel"));
	}

	[Fact]
	public void DrawerOpensEachPageAndBackClosesItFirst()
	{
		var (screen, _) = SignUp();
		// The free drink line is missing for a user with no credit.
		Assert.DoesNotContain("free drink", screen);
		screen = Run("tap @hamburger");
		InOrder(screen, "#NavDrawerList", "@home", "\"HOME\"", "@friends", "\"FRIENDS\"", "@payment", "\"PAYMENT\"", "@settings", "\"SETTINGS\"");
		screen = Run("back");
		Assert.DoesNotContain("NavDrawerList", screen);
		Assert.Contains("\"HOTSPOTS & HAPPY HOURS\"", screen);

		Assert.Contains("\"FRIENDS ON HOTSPOT\"", Run("tap @hamburger", "tap FRIENDS"));
		Assert.Contains("\"Payment Info\"", Run("back", "tap @hamburger", "tap PAYMENT"));
		InOrder(Run("back", "tap @hamburger", "tap SETTINGS"), "\"Settings\"", "\"Privacy\"", "\"Logout\"");
		screen = Run("back", "tap @hamburger", "tap HOME");
		Assert.DoesNotContain("NavDrawerList", screen);
		Assert.Contains("\"HOTSPOTS & HAPPY HOURS\"", screen);
		Assert.False(HostCommands.AppExited);
		// back on the home screen with the drawer closed exits the app.
		Run("back");
		Assert.True(HostCommands.AppExited);
	}

	// ---- rules ----

	static VenueJsonModel Venue(int id, string name, DealJsonModel deal = null, HappyHourJsonModel happyHour = null) => new() {
		id = id, name = name, latitude = 37.7764, longitude = -122.4172, neighborhood = "SoMa", place_type = "Bar",
		deal = deal, happy_hour = happyHour, photos = new List<string>()
	};

	/// <summary>
	/// start and end are seconds after midnight; the default days enable every day.
	/// </summary>
	static DealJsonModel Deal(double start, double end, string days = "01111111") => new() {
		id = 1, item_name = "Draft Beer", item_price = 5, item_market_price = 7,
		hours = new List<HoursJsonModel> { new() { start = start, end = end, days = days } }
	};

	static readonly Position SanFrancisco = new() { Latitude = 37.7749, Longitude = -122.4194 };

	[Theory]
	[InlineData(2, 2, "3,2,3,1,1")]
	[InlineData(1, 0, "3,2")]
	[InlineData(0, 3, "3,1,1,1")]
	[InlineData(0, 0, "")]
	public void CollectionRowsAreEventHeaderEventsVenueHeaderAndVenues(int events, int venues, string types)
	{
		// Rows are a filter header (3) and one row of all events (2) when there are events, then a
		// header and one row per venue (1); each header appears only when its part has items.
		var c = new HotspotCollectionViewModelBase { FilterModel = new FilterViewModel() };
		for (int i = 0; i < venues; i++) c.Venues.Add(new VenueViewModel(Venue(i, "Venue " + i), SanFrancisco));
		for (int i = 0; i < events; i++)
			c.Events.Add(new SponsoredEventViewModel(new SponsoredEventJsonModel { id = i, place = Venue(50 + i, "Hall " + i) }, SanFrancisco));

		var rows = Enumerable.Range(0, c.ItemCount).ToList();
		Assert.Equal(types, string.Join(",", rows.Select(c.GetItemTypeAtIndex)));
		// With events, the venue header is row 2, so venue k is row 3 + k; for events 2 and venues
		// 2, rows 3 and 4 map to Venues[0] and Venues[1].
		int firstVenue = events > 0 ? 3 : 1;
		foreach (var i in rows) {
			int type = c.GetItemTypeAtIndex(i);
			Assert.Equal(type == HotspotCollectionViewModelBase.HOTSPOT_TYPE ? c.Venues[i - firstVenue] : null, c.GetVenueForIndex(i));
			// The single events row returns the first event.
			Assert.Equal(type == HotspotCollectionViewModelBase.EVENT_TYPE ? c.Events[0] : null, c.GetEventModelForIndex(i));
			var filter = c.GetFilterForIndex(i);
			Assert.Equal(type == HotspotCollectionViewModelBase.FILTER_HEADER, filter != null);
			if (filter != null) {
				bool eventHeader = i == 0 && events > 0;
				Assert.Equal(eventHeader ? "FEATURED EVENTS" : "HOTSPOTS & HAPPY HOURS", filter.Description);
				// Only the venues header shows the filter button.
				Assert.Equal(!eventHeader, filter.IsButtonVisible);
				Assert.Equal(eventHeader ? "WHAT IS A FEATURED EVENT?" : "WHAT IS A HOTSPOT?", filter.WhatsThis.Title);
			}
		}
	}

	/// <summary>
	/// Hours and days in seconds, the unit of the deal hours.
	/// </summary>
	const double H = 3600, Day = 86400;
	// 2024-06-02 is a Sunday, 2024-06-08 a Saturday.
	static DateTime At(int day, double hour) => new DateTime(2024, 6, 2 + day).AddHours(hour);

	[Theory]
	// one window a day, 17:00-19:00 on weekdays (Mon-Fri)
	[InlineData("00111110", 17, 19, 1, 18, true, 1, 17, 19)]      // Monday, inside
	[InlineData("00111110", 17, 19, 1, 16, false, 1, 17, 19)]     // before it: the same day's window is next
	[InlineData("00111110", 17, 19, 1, 20, false, 2, 17, 19)]     // after it: the next day's
	[InlineData("00111110", 17, 19, 5, 20, false, 1, 17, 19)]     // Friday evening: Monday's, past the weekend
	// past midnight, 22:00-02:00 every day
	[InlineData("01111111", 22, 26, 3, 1, true, 2, 22, 2)]        // Wednesday 01:00 is in Tuesday's window
	[InlineData("01111111", 22, 26, 3, 3, false, 3, 22, 2)]
	// end of the week: Saturday night after Saturday's window, the next one is Sunday's
	[InlineData("01000000", 10, 12, 6, 23, false, 0, 10, 12)]
	public void DealHoursFindTheWindowAtOrAfterATime(string days, double from, double to, int day, double hour,
		bool open, int nextDay, double nextFrom, double nextTo)
	{
		// Windows past midnight are written with an end above 24 hours, as 22 to 26 for 22:00 to
		// 02:00; DayEndTime reports the end within its day, 2 hours.
		var hours = new DealHoursHelper(new List<HoursJsonModel> { new() { start = from * H, end = to * H, days = days } }, "Test");
		Assert.Equal(open, hours.IsAvailableAtTime(At(day, hour)));
		var next = hours.NextAvailableTime(At(day, hour));
		Assert.Equal((DayOfWeek)nextDay, next.StartDay);
		Assert.Equal(nextFrom * H, next.DayStartTime);
		Assert.Equal(nextTo * H, next.DayEndTime);
	}

	[Fact]
	public void DealHoursMergeWindowsThatTouchOrOverlap()
	{
		// Windows that touch or overlap on one day become one; here Monday's three windows make 16
		// to 21.
		var hours = new DealHoursHelper(new List<HoursJsonModel> {
			new() { start = 16 * H, end = 18 * H, days = "00100000" },   // Monday 16-18
			new() { start = 18 * H, end = 20 * H, days = "00100000" },   // touches it
			new() { start = 19 * H, end = 21 * H, days = "00100000" },   // overlaps that one
			new() { start = 0, end = Day, days = "00010000" },           // all Tuesday
		}, "Test");
		var next = hours.NextAvailableTime(At(1, 15));
		Assert.Equal(16 * H, next.DayStartTime);
		Assert.Equal(21 * H, next.DayEndTime);
		Assert.True(hours.IsAvailableAtTime(At(1, 20.5)));
		Assert.False(hours.IsAvailableAtTime(At(1, 21.5)));
		Assert.Equal(DayOfWeek.Tuesday, hours.NextAvailableTime(At(1, 21.5)).StartDay);
		// With no windows there is no next time, and NextAvailableTime returns null.
		Assert.Null(new DealHoursHelper(new List<HoursJsonModel>(), "None").NextAvailableTime(At(1, 12)));
	}

	[Fact]
	public void DealHoursPastMidnightAtTheEndOfTheWeekReachIntoSunday()
	{
		var saturdayNight = new DealHoursHelper(new List<HoursJsonModel> { new() { start = 22 * H, end = 26 * H, days = "00000001" } }, "Test");
		Assert.True(saturdayNight.IsAvailableAtTime(At(6, 23)));
		// Saturday's 22 to 26 window reaches into Sunday 01:00, across the end of the week.
		Assert.True(saturdayNight.IsAvailableAtTime(At(0, 1)));
		Assert.Equal(2 * H, saturdayNight.NextAvailableTime(At(0, 1)).DayEndTime);
		Assert.False(saturdayNight.IsAvailableAtTime(At(0, 3)));
		Assert.Equal(DayOfWeek.Saturday, saturdayNight.NextAvailableTime(At(0, 3)).StartDay);
	}

	/// <summary>Venues whose windows lie around now: the test waits out the last minutes of a day.</summary>
	static double SecondsIntoToday()
	{
		// If fewer than three minutes are left in the day, the wait passes midnight by a second,
		// so a window computed from the time does not straddle the day change.
		var left = DateTime.Today.AddDays(1) - DateTime.Now;
		if (left < TimeSpan.FromMinutes(3)) Thread.Sleep(left + TimeSpan.FromSeconds(1));
		return DateTime.Now.TimeOfDay.TotalSeconds;
	}

	[Theory]
	[InlineData("deal now", true, true, true, true, true)]
	[InlineData("deal now", false, true, true, true, false)]
	[InlineData("deal now", true, false, true, true, true)]
	[InlineData("deal now", true, true, false, true, false)]
	[InlineData("deal now", true, true, true, false, true)]
	[InlineData("deal later today", true, true, true, false, false)]
	[InlineData("deal later today", true, true, false, true, true)]
	[InlineData("deal later today", false, true, false, true, false)]
	[InlineData("deal tomorrow", true, true, true, true, false)]
	[InlineData("happy hour now", true, true, true, true, true)]
	[InlineData("happy hour now", true, false, true, true, false)]
	[InlineData("happy hour now", false, true, true, true, true)]
	[InlineData("happy hour now", true, true, false, true, false)]
	[InlineData("neither", true, true, true, true, false)]
	public void VenueIsVisibleByTheFilterSwitches(string kind, bool hotspots, bool happyHours, bool now, bool upcoming, bool visible)
	{
		var t = SecondsIntoToday();
		var tomorrow = new char[8];
		// Sets only tomorrow's flag: the index is tomorrow's weekday plus 1, so for a Saturday (6)
		// it is (7 % 7) + 1 = 1, Sunday.
		for (int i = 0; i < 8; i++) tomorrow[i] = i == ((int)DateTime.Today.DayOfWeek + 1) % 7 + 1 ? '1' : '0';
		// "deal later today" opens a minute from now; the happy hour started up to an hour ago,
		// but never before midnight.
		var json = kind switch {
			"deal now" => Venue(1, "A", Deal(0, Day)),
			"deal later today" => Venue(1, "A", Deal(t + 60, t + 2 * H)),
			"deal tomorrow" => Venue(1, "A", Deal(0, Day, new string(tomorrow))),
			"happy hour now" => Venue(1, "A", happyHour: new HappyHourJsonModel { description = "Half price", start = Math.Max(0, t - H), end = t + H }),
			_ => Venue(1, "A"),
		};
		var filter = new FilterViewModel().Filter;
		(filter.HotspotsEnabled, filter.HappyHoursEnabled, filter.NowEnabled, filter.UpcomingEnabled) = (hotspots, happyHours, now, upcoming);
		// A deal is hidden when hotspots are off, a happy hour when happy hours are off. An open
		// one needs Now on, a later one needs Upcoming, and tomorrow's deal and a venue without a
		// deal or happy hour are never visible.
		Assert.Equal(visible, new VenueViewModel(json, SanFrancisco).IsVisible(filter));
	}

	[Theory]
	[InlineData(true, true, true, true, "HOTSPOTS & HAPPY HOURS")]
	[InlineData(true, false, true, true, "HOTSPOTS")]
	[InlineData(false, true, true, true, "HAPPY HOURS")]
	[InlineData(true, true, false, true, "UPCOMING HOTSPOTS & HAPPY HOURS")]
	[InlineData(true, false, true, false, "ACTIVE HOTSPOTS")]
	[InlineData(false, true, false, false, "HAPPY HOURS")]
	[InlineData(false, false, true, false, "")]
	public void FilterDescriptionNamesTypesAndTime(bool hotspots, bool happyHours, bool now, bool upcoming, string description)
	{
		var vm = new FilterViewModel();
		(vm.Filter.HotspotsEnabled, vm.Filter.HappyHoursEnabled, vm.Filter.NowEnabled, vm.Filter.UpcomingEnabled) = (hotspots, happyHours, now, upcoming);
		// The types come first; "ACTIVE" is prefixed when only Now is on and "UPCOMING" when only
		// Upcoming, no time word when both or neither, and no type at all gives "".
		Assert.Equal(description, vm.FilterDescription);
	}

	[Theory]
	[InlineData(0, 0, 1, 0, 'M', 69.09)]
	[InlineData(0, 0, 1, 0, 'K', 111.19)]
	[InlineData(0, 0, 1, 0, 'N', 60.00)]
	[InlineData(0, 0, 1, 0, 'X', 69.09)]
	[InlineData(37.7749, -122.4194, 37.8044, -122.2712, 'M', 8.34)]
	[InlineData(37.7614, -122.4194, 37.7614, -122.4194, 'M', 0)]
	public void DistanceToIsAlongTheSphere(double lat1, double lng1, double lat2, double lng2, char unit, double expected)
	{
		// One degree of latitude is 69.09 miles with 'M', 111.19 km with 'K' and 60 nautical miles
		// with 'N'; another unit, such as 'X', gives miles.
		var d = PlaceViewModel.DistanceTo(new Position { Latitude = lat1, Longitude = lng1 }, new Position { Latitude = lat2, Longitude = lng2 }, unit);
		Assert.Equal(expected, d, 2);
	}

	[Fact]
	public void ACardBoundAgainToAVenueWithoutAPictureDropsTheEarlierPicture()
	{
		Start();
		var picture = Path.Combine(NewDataDir(), "bar.png");
		File.WriteAllBytes(picture, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAADCAIAAAA7ljmRAAAAEElEQVR4nGP4z8AARww4OQD1MQv1NXv7ggAAAABJRU5ErkJggg=="));
		var withPicture = new VenueViewModel(Venue(1, "Blue Anchor Tavern", Deal(0, Day)), SanFrancisco).GetListItemView();
		// The file's URI stands as the card's background URL, so the image loads from disk.
		withPicture.BackgroundUrl = new Uri(picture).AbsoluteUri;
		Android.Views.View card = null;
		Android.Widget.ImageView Image() => card.FindViewById<Android.Widget.ImageView>(HotspotAndroid.Resource.Id.CardBackgroundImage);
		Android.Host.AndroidDevice.RunOnUiThread(() => {
			// Views are inflated and bound on the UI thread; the image loads in the background, so
			// the waits give it time before the drawable is checked.
			card = Utilities.SharedContext.LayoutInflater.Inflate(HotspotAndroid.Resource.Layout.TwoColumnListItem, null);
			HotspotAndroid.ViewHelpers.SetCardViewData(card, withPicture);
		});
		Run("wait 300");
		Assert.IsType<Android.Graphics.Drawables.BitmapDrawable>(Image().Drawable);

		// Rebinding the same card to a venue without photos must clear the bitmap left from the
		// first binding.
		Android.Host.AndroidDevice.RunOnUiThread(() =>
			HotspotAndroid.ViewHelpers.SetCardViewData(card, new VenueViewModel(Venue(2, "Mission Lantern Lounge"), SanFrancisco).GetListItemView()));
		Run("wait 300");
		Assert.IsNotType<Android.Graphics.Drawables.BitmapDrawable>(Image().Drawable);
	}

	[Fact]
	public void ListItemTimesAndDistancesAreFormatted()
	{
		// Converts an hour of the day through ConvertSecondsToTime.
		DateTime T(double hour) => Utilities.ConvertSecondsToTime(hour * H);
		Assert.Equal("2 mi", HotspotListItemPresModel.FormatDistance(2.0));
		// Distances are rounded to one decimal, and a whole number shows no decimal: 0.1949 gives
		// "0.2 mi", 2.0 gives "2 mi".
		Assert.Equal("0.2 mi", HotspotListItemPresModel.FormatDistance(0.1949));
		Assert.Equal("12:30AM", HotspotListItemPresModel.FormatDate(T(0.5)));
		Assert.Equal("9:05PM", HotspotListItemPresModel.FormatDate(T(21 + 5 / 60.0)));
		// An end at midnight is written "MIDNIGHT", and the neighbourhood is put in upper case.
		Assert.Equal("ENDS AT MIDNIGHT — SOMA | 0.2 mi", HotspotListItemPresModel.FormatEndsAtString(T(0), "SoMa", 0.2));
		Assert.Equal("9:00PM-MIDNIGHT — HAYES VALLEY | 1.3 mi", HotspotListItemPresModel.FormatStartEndString(T(21), T(24), "Hayes Valley", 1.26));
		Assert.Equal("5:00PM-7:00PM", HotspotListItemPresModel.FormatStartEndString(T(17), T(19)));
		Assert.Equal("0.3 mi", HotspotListItemPresModel.FormatNeighborhoodAndDistance(null, 0.3));

		var today = DateTime.Today;
		// Today's date is written TODAY, a date within the week by its weekday, with a midnight
		// end in lower case, and a date further off as its month and day.
		Assert.Equal("TODAY, 7:00PM - 11:00PM", HotspotListItemPresModel.FormatDateAndDay(today.AddHours(19), today.AddHours(23)));
		var soon = today.AddDays(3).AddHours(20);
		Assert.Equal(soon.DayOfWeek.ToString().ToUpper() + ", 8:00PM - midnight", HotspotListItemPresModel.FormatDateAndDay(soon, soon.AddHours(4)));
		var later = today.AddDays(9).AddHours(20);
		Assert.StartsWith(later.ToString("MMM d", CultureInfo.GetCultureInfo("en-US")).ToUpper() + ", 8:00PM", HotspotListItemPresModel.FormatDateAndDay(later, later.AddHours(1)));

		// A venue card: the market price struck through between the deal's name and its price; an all-day deal ends at midnight.
		var card = new VenueViewModel(Venue(1, "Blue Anchor Tavern", Deal(0, Day)), SanFrancisco).GetListItemView();
		Assert.Equal(("BLUE ANCHOR", "TAVERN"), (card.LineOne, card.LineTwo));
		Assert.Equal("DRAFT BEER FOR $7 $5", card.Description.Text);
		var struck = Assert.Single(card.Description.Attributes, a => a.IsStrikeThrough);
		Assert.Equal("$7", card.Description.Text.Substring(struck.StartIndex, struck.EndIndex - struck.StartIndex));
		// A deal that runs all day ends at midnight.
		Assert.Equal("ENDS AT MIDNIGHT — SOMA | 0.2 mi", card.TimeDescription);
	}
}
