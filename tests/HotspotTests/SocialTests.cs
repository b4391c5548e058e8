/*
 * Checks the social features at two levels. The first three tests drive the app through TestApp's
 * screen commands against the shared server, then check both the screen text and the server's
 * stored state. The remaining tests call view models directly, reaching private members by
 * reflection. They pin down the friend list row layout, name styling, feed post age and source
 * text, the new-feed icon and which contact phone is chosen.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using HotspotShared;
using Xunit;
using static HotspotTests.TestApp;

namespace HotspotTests;

public class SocialTests
{
	/// <summary>
	/// Flags for the private instance members that the rule tests reach by reflection.
	/// </summary>
	const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

	/// <summary>The row of the list that shows the text: its number and its lines.</summary>
	static (int row, string text) Row(string screen, string list, string text)
	{
		var lines = screen.Split('\n');
		int start = Array.FindIndex(lines, l => l.Contains("#" + list));
		// The search for the text starts at the list's own line, so a match higher up the screen
		// is ignored.
		int at = Array.FindIndex(lines, start, l => l.Contains(text));
		Assert.True(start >= 0 && at >= 0, text + " is not in " + list + ":\n" + screen);
		int head = at;
		while (!Regex.IsMatch(lines[head], @"^\s*\[\d+\]")) head--;
		var indent = lines[head].Length - lines[head].TrimStart().Length;
		int end = head + 1;
		while (end < lines.Length && lines[end].Length - lines[end].TrimStart().Length > indent) end++;
		return (int.Parse(Regex.Match(lines[head], @"\[(\d+)\]").Groups[1].Value), string.Join("\n", lines[head..end]));
	}

	/// <summary>
	/// Captures only the four-space-indented lines under the right button animator node, so checks
	/// for the feed icon and its dot look at that button alone.
	/// </summary>
	static string RightButton(string screen) => Regex.Match(screen, @"#right_button_animator\n((?:    .*\n)*)").Groups[1].Value;

	static HotspotServer.User UserOf(string phone) => Server.Read(s => s.Users.First(u => u.Phone == phone));

	[Fact]
	public void NewsfeedShowsFollowedPostsClearsTheNewIconAndUnfollowsFromAPost()
	{
		var (home, phone) = SignUp();
		Assert.Contains("@news_feed", RightButton(home));
		Assert.DoesNotContain("@active_dot", RightButton(home));

		Run("tap lstCity[" + Row(home, "lstCity", "BLUE ANCHOR").row + "]/CardFollowButton");
		// Both rows are looked up on the screen from before the first follow, so this relies on
		// row numbers staying put when a venue is followed.
		home = Run("tap lstCity[" + Row(home, "lstCity", "GOLDEN GATE").row + "]/CardFollowButton");
		// Following venues must mark the venue row and light the dot on the news feed button.
		Assert.True(Row(home, "lstCity", "BLUE ANCHOR").text.Contains("FOLLOWING") && RightButton(home).Contains("@active_dot"), home);

		var feed = Run("tap @news_feed");
		Assert.Contains("\"Newsfeed\"", feed);
		Assert.Contains("@back_arrow", feed);
		int trivia = feed.IndexOf("Trivia night"), ipa = feed.IndexOf("seasonal IPA"), jazz = feed.IndexOf("Live jazz");
		// trivia > 0 also proves that post was found; the chain fixes the feed order as trivia,
		// then IPA, then jazz.
		Assert.True(trivia > 0 && trivia < ipa && ipa < jazz, feed);
		Assert.DoesNotContain("Happy hour runs late", feed);
		var (ipaRow, ipaPost) = Row(feed, "ListView", "seasonal IPA");
		Assert.Contains("\"Blue Anchor Tavern via\"", ipaPost);
		Assert.Contains("@TwitterLogo", ipaPost);
		Assert.Contains("\"2 hr\"", ipaPost);
		Assert.Contains("#FavoriteFeedListItemPostImage", ipaPost);
		var jazzPost = Row(feed, "ListView", "Live jazz").text;
		Assert.Contains("\"Golden Gate Social via\"", jazzPost);
		Assert.Contains("@FacebookLogo", jazzPost);
		Assert.Contains("\"1 day\"", jazzPost);
		Assert.Contains("\"Blue Anchor Tavern\"", Row(feed, "ListView", "Trivia night").text);
		// Opening the feed must record a read time on the server's user.
		Assert.NotNull(UserOf(phone).FeedReadAt);

		home = Run("back");
		Assert.Contains("@hamburger", home);
		// After the feed has been read, home no longer shows the dot.
		Assert.DoesNotContain("@active_dot", RightButton(home));

		Run("tap @news_feed");
		// Reuses the IPA post's row number from the earlier feed screen; its blue button asks to
		// unfollow the post's venue.
		var ask = Run("tap ListView[" + ipaRow + "]/@BlueButton");
		Assert.Contains("Unfollow Blue Anchor Tavern?", ask);
		feed = Run("dialog Unfollow");
		Assert.DoesNotContain("Blue Anchor Tavern", feed);
		Assert.Contains("Live jazz", feed);
		// Only one of the two follows remains after the unfollow.
		Assert.Equal(new[] { 102 }, UserOf(phone).Follows);
		home = Run("back");
		Assert.Contains("\"FOLLOW\"", Row(home, "lstCity", "BLUE ANCHOR").text);
	}

	[Fact]
	public void FriendsPageTogglesAFriendAndTheFirstFriendsCheckInShowsTheTutorialUntilConfirmed()
	{
		// Those of the address book who use the app are the new account's friends.
		var (home, phone) = SignUpWithAddressBook("""
			[{"displayName":"Blake Chen","phones":[{"number":"415-555-0102","type":"Mobile"}]},
			 {"displayName":"Casey Morgan","phones":[{"number":"415-555-0103","type":"Mobile"}]},
			 {"displayName":"Dana Patel","phones":[{"number":"415-555-0104","type":"Mobile"}]},
			 {"displayName":"Nora Quinn","phones":[{"number":"415-555-0999","type":"Mobile"}]}]
			""");
		Run("tap @hamburger");
		var page = Run("tap FRIENDS");
		Assert.Contains("FRIENDS ON HOTSPOT", page);
		// Collects the section headers and two-word capitalised names in screen order, which
		// checks both section membership and sorting. Nora Quinn, who does not use the app, must
		// not appear.
		var names = Regex.Matches(page, "\"(FRIENDS|REMOVED FRIENDS|[A-Z][a-z]+ [A-Z][a-z]+)\"").Select(m => m.Groups[1].Value).ToArray();
		Assert.Equal(new[] { "FRIENDS", "Blake Chen", "Casey Morgan", "Dana Patel" }, names);
		Assert.Contains("\"REMOVE\"", Row(page, "manageFriendsListView", "Casey Morgan").text);

		// Toggling moves the friend under a new REMOVED FRIENDS header, and the button turns to
		// ADD.
		page = Run("tap manageFriendsListView[" + Row(page, "manageFriendsListView", "Casey Morgan").row + "]/friendToggleButton");
		names = Regex.Matches(page, "\"(FRIENDS|REMOVED FRIENDS|[A-Z][a-z]+ [A-Z][a-z]+)\"").Select(m => m.Groups[1].Value).ToArray();
		Assert.Equal(new[] { "FRIENDS", "Blake Chen", "Dana Patel", "REMOVED FRIENDS", "Casey Morgan" }, names);
		Assert.Contains("\"ADD\"", Row(page, "manageFriendsListView", "Casey Morgan").text);
		Assert.Contains(3, UserOf(phone).RemovedFriends);
		Assert.Contains("#lstCity", Run("tap Done"));

		// The row number comes from the home screen shown at sign-up.
		Run("item lstCity " + Row(home, "lstCity", "BLUE ANCHOR").row);
		Assert.Contains("FRIENDS ON HOTSPOT", Run("tap publicFriendsButton"));
		Assert.Contains("#dealButton", Run("tap Done"));

		var id = UserOf(phone).Id;
		int Beacons() => Server.Read(s => s.Beacons.Count(b => b.UserId == id));
		// The first check-in shows the tutorial; cancelling it must post no beacon.
		Assert.Contains("#tutorialContinueButton", Run("tap dealButton"));
		Assert.DoesNotContain("#tutorialContinueButton", Run("tap tutorialCancelButton"));
		Assert.Equal(0, Beacons());
		Assert.Contains("#tutorialContinueButton", Run("tap dealButton"));
		// Continuing closes the tutorial and posts exactly one beacon, which must be public.
		Assert.DoesNotContain("#tutorialContinueButton", Run("tap tutorialContinueButton"));
		Assert.Equal(1, Beacons());
		Assert.True(Server.Read(s => s.Beacons.Last(b => b.UserId == id).IsPublic));

		Run("back", "back");
		// Once confirmed, the tutorial stays away, and this tap posts a second beacon straight
		// away.
		Assert.DoesNotContain("#tutorialContinueButton", Run("tap dealButton"));
		Assert.Equal(2, Beacons());
	}

	[Fact]
	public void HomeUploadsTheAddressBookContactsThatHaveAPhone()
	{
		// Nora's name is built from her first and last names, and her Mobile number beats her Home
		// one and loses +1 and punctuation. Omar's only number is kept even though it is Work,
		// with its dots stripped. The contact without phones is not saved.
		var (_, phone) = SignUpWithAddressBook("""
			[{"firstName":"Nora","lastName":"Quinn","phones":[{"number":"(415) 555-0999","type":"Home"},{"number":"+1 415-555-0177","type":"Mobile"}]},
			 {"displayName":"Omar Diaz","phones":[{"number":"415.555.0188","type":"Work"}]},
			 {"firstName":"No","lastName":"Phone","phones":[]}]
			""");
		var id = UserOf(phone).Id;
		// Sorted so the check does not depend on storage order.
		var saved = Server.Read(s => s.Contacts.Where(c => c.UserId == id).Select(c => c.Name + "=" + c.Phone).OrderBy(x => x).ToArray());
		Assert.Equal(new[] { "Nora Quinn=4155550177", "Omar Diaz=4155550188" }, saved);
		// None of them uses the app, so the new account has no friends.
		Assert.Empty(UserOf(phone).Friends);
	}

	// ---- rules ----

	static void InitFriends(int friends, int removed)
	{
		// Ids start at from, and first names count down from Pz: ids 0, 1, 2 give Pz, Py, Px, and
		// ids 10, 11 give Pp, Po.
		List<UserJsonModel> Users(int n, int from) =>
			Enumerable.Range(from, n).Select(i => new UserJsonModel { id = i, first_name = "P" + (char)('z' - i), last_name = "X" }).ToList();
		// Invokes the private Init on the shared instance, as a friend list response would.
		typeof(ManageFriendsViewModel).GetMethod("Init", Private).Invoke(ManageFriendsViewModel.Instance,
			new object[] { new FriendListApiResponse { friends = Users(friends, 0), removed_friends = Users(removed, 10) } });
	}

	/// <summary>
	/// Names sort opposite to ids. For example, 3 friends and 2 removed list as Px Py Pz, then Po
	/// Pp, which proves each section is sorted by name.
	/// </summary>
	[Theory]
	// friends, removed, rows (blurb = 0, header = H, else the person's name)
	[InlineData(3, 2, "0 H Px Py Pz H Po Pp")]
	[InlineData(0, 2, "0 H Po Pp")]
	[InlineData(2, 0, "0 H Py Pz")]
	[InlineData(0, 0, "0")]
	public void ManageFriendsRowsMapToHeadersAndPeople(int friends, int removed, string rows)
	{
		InitFriends(friends, removed);
		var vm = ManageFriendsViewModel.Instance;
		var expected = rows.Split(' ');
		var got = Enumerable.Range(0, expected.Length).Select(r =>
			r == 0 ? "0" : vm.IsHeaderRow(r) ? "H" : vm.DataForRow(r).UserName.Text.Split(' ')[0]).ToArray();
		Assert.Equal(expected, got);
		Assert.Equal(friends == 0 ? -1 : 1, vm.IndexForFriendsHeader);
		// With 3 friends, the friends header is row 1, friends fill rows 2 to 4, and the removed
		// header is row 2 + 3 = 5. With no friends, the removed header moves up to row 1.
		Assert.Equal(removed == 0 ? -1 : friends == 0 ? 1 : 2 + friends, vm.IndexForOtherContactsHeader);
		// Every person above the removed header is a friend, and every person below it is not.
		Assert.All(Enumerable.Range(1, expected.Length - 1).Where(r => !vm.IsHeaderRow(r)),
			r => Assert.Equal(removed == 0 || r < vm.IndexForOtherContactsHeader, vm.DataForRow(r).IsFriend));
		// Row 0 is the blurb and carries no person.
		Assert.Null(vm.DataForRow(0));
	}

	[Fact]
	public void FriendNameIsFullNameWithABoldFirstName()
	{
		var f = new FriendPresModel(new UserJsonModel { id = 7, first_name = "Ann", last_name = "Lee" }, false);
		Assert.Equal("Ann Lee", f.UserName.Text);
		// The bold range 0 to 4 covers "Ann " with its trailing space, and 4 to 7 covers "Lee".
		Assert.Equal(new[] { (0, 4, true), (4, 7, false) }, f.UserName.Attributes.Select(a => (a.StartIndex, a.EndIndex, a.IsBold)));
	}

	/// <summary>
	/// Ages round down to a whole unit: 5 min 10 s reads 5 min, and 26 and 47 hours both read 1
	/// day; 20 seconds reads Now.
	/// </summary>
	[Theory]
	[InlineData(20, "Now")]
	[InlineData(5 * 60 + 10, "5 min")]
	[InlineData(59 * 60 + 50, "59 min")]
	[InlineData(2 * 3600 + 1800, "2 hr")]
	[InlineData(26 * 3600, "1 day")]
	[InlineData(47 * 3600, "1 day")]
	[InlineData(3 * 86400 + 3600, "3 days")]
	public void FeedPostAgeText(int secondsAgo, string text)
	{
		// The post time is set relative to now, so each age is measured when the test runs.
		var created = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - secondsAgo;
		var item = new FavoriteFeedItemViewModel(new FavoriteFeedItemJsonModel { name = "Bar", date_created = created });
		Assert.Equal(text, item.GetPresModel().TimeStampDescription);
	}

	/// <summary>
	/// Only exact lowercase names map to a social source; "Facebook" and null fall back to user
	/// activity, and only social posts get the "via" byline.
	/// </summary>
	[Theory]
	[InlineData("facebook", FavoriteFeedViewModel.Source.Facebook, "Bar via")]
	[InlineData("twitter", FavoriteFeedViewModel.Source.Twitter, "Bar via")]
	[InlineData("hotspot", FavoriteFeedViewModel.Source.UserActivity, "Bar")]
	[InlineData("Facebook", FavoriteFeedViewModel.Source.UserActivity, "Bar")]
	[InlineData(null, FavoriteFeedViewModel.Source.UserActivity, "Bar")]
	public void FeedPostSourceAndByline(string source, FavoriteFeedViewModel.Source expected, string header)
	{
		var pres = new FavoriteFeedItemViewModel(new FavoriteFeedItemJsonModel { name = "Bar", source = source }).GetPresModel();
		Assert.Equal(expected, pres.ItemSource);
		Assert.Equal(header, pres.HeaderContent.Text);
	}

	[Fact]
	public void NewFeedIconShowsOnlyWhenTheNewestPostIsLaterThanTheLastRead()
	{
		// Points the app's data at a fresh folder before Settings is written.
		Environment.SetEnvironmentVariable("HOTSPOT_DATA_DIR", NewDataDir());
		var vm = FavoriteFeedViewModel.Instance;
		var data = typeof(FavoriteFeedViewModel).GetProperty("jsonData");
		bool Icon(double lastRead, params double[] posts)
		{
			// Swaps the view model's loaded feed for posts at the given times.
			data.SetValue(vm, new FavoriteFeedApiResponse { favorite_feed = posts.Select(t => new FavoriteFeedItemJsonModel { date_created = t }).ToList() });
			Settings.LastFeedReadTimeStamp = lastRead;
			return vm.ShowingNewFeedIcon;
		}
		// The icon needs the newest post to be strictly later than the last read: 999 against 1000
		// shows it, an equal 1000 does not, and an empty feed does not.
		Assert.True(Icon(0, 1000));
		Assert.True(Icon(999, 1000, 500));
		Assert.False(Icon(1000, 1000, 500));
		Assert.False(Icon(2000, 1000));
		Assert.False(Icon(0));
	}

	[Fact]
	public void ContactPhoneIsTheMobileOneElseTheFirstNormalized()
	{
		string Pick(params (string number, Xamarin.Contacts.PhoneType type)[] phones)
		{
			var contact = new Xamarin.Contacts.Contact { DisplayName = "Ann Lee", Phones = phones.Select(p => new Xamarin.Contacts.Phone { Number = p.number, Type = p.type }).ToList() };
			// Calls the private builder with one contact; it answers null for a contact with no
			// phones.
			var vm = (ContactViewModel)typeof(ContactListViewModel).GetMethod("BuildFromAddressBook", Private).Invoke(ContactListViewModel.Instance, new object[] { contact });
			return vm == null ? null : vm.Name + "=" + vm.GetJsonObject().phone;
		}
		// The Mobile number wins even though it is listed second, with +1 and punctuation
		// stripped.
		Assert.Equal("Ann Lee=4155550102", Pick(("415 555 0101", Xamarin.Contacts.PhoneType.Home), ("+1 (415) 555-0102", Xamarin.Contacts.PhoneType.Mobile)));
		// With no Mobile number, the first listed number is used.
		Assert.Equal("Ann Lee=4155550103", Pick(("415-555-0103", Xamarin.Contacts.PhoneType.Work), ("415-555-0104", Xamarin.Contacts.PhoneType.Home)));
		Assert.Null(Pick());
	}
}
