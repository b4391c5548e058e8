/*
 * Tests the app end to end through a text-driven host. Start launches the app, optionally on a
 * given data folder. Run sends scripted commands such as tap, type, back or dialog and returns the
 * screen text that the asserts search. Server.Read inspects what the test server recorded. Several
 * tests set environment variables or static state (Settings, HotspotApi.Instance) and restore them
 * in finally blocks, so a failing assert does not leave later tests on staging or with a mocked
 * device.
 */
using Android.Host;
using HotspotShared;
using Xunit;
using static HotspotTests.TestApp;

namespace HotspotTests;

public class SettingsTests
{
	/// <summary>
	/// Being const lets the theory below use it in InlineData as well as in the sign-in flow.
	/// </summary>
	const string AllowedPhone = "5550100001"; // seed user 1

	[Fact]
	public void SettingsPagesFeedbackServerSwitchAndLogout()
	{
		var dataDir = NewDataDir();
		Start(dataDir);
		// The code is read from the server rather than from the screen; LATER skips the payment
		// page so the flow ends at home.
		Run("tap ALREADY REGISTERED? LOG IN", "type secondTextField " + AllowedPhone, "tap Sign In");
		Run("type secondTextField " + Server.LastCodeFor(AllowedPhone), "tap Activate", "tap LATER");
		var screen = Run("tap @hamburger", "tap SETTINGS");
		// The quotes make each item match a shown label rather than any text containing the word;
		// the red heart marks the production server.
		foreach (var item in new[] { "\"Privacy\"", "\"Terms\"", "\"Feedback\"", "\"Logout\"", "\"♥\"" })
			Assert.Contains(item, screen);

		// Each page must show a back arrow, its title and a web view on its URL, and back must
		// return to the settings list before the next item is tapped.
		foreach (var (item, url) in new[] { ("Privacy", Constants.PrivacyUrl), ("Terms", Constants.TermsUrl) }) {
			screen = Run("tap " + item);
			Assert.Contains("@back_arrow", screen);
			Assert.Contains("TextView \"" + item + "\"", screen);
			Assert.Contains("WebView #webview \"" + url + "\"", screen);
			Assert.Contains("#settingsListView", Run("back"));
		}

		Assert.Contains("[other app] CHOOSER INTENT=SEND type=message/rfc822 EMAIL=[" + Constants.FeedbackEmail + "]", Run("tap Feedback"));
		Run("back");
		// With HOTSPOT_MAIL_APP set to none the host has no mail client, so no chooser opens and a
		// toast shows instead; the variable is cleared in finally even if the tap throws.
		Environment.SetEnvironmentVariable("HOTSPOT_MAIL_APP", "none");
		try { screen = Run("tap Feedback"); }
		finally { Environment.SetEnvironmentVariable("HOTSPOT_MAIL_APP", null); }
		Assert.Contains("[toast] There are no email clients installed", screen);
		Assert.DoesNotContain("[other app]", screen);

		// Kept so the NO answer can be checked to leave the production address in place.
		var prod = Environment.GetEnvironmentVariable("HOTSPOT_API_URL");
		try {
			// Three taps on the heart open the switch dialog.
			Assert.Contains("[dialog: Switch Server?]", Run("tap heartButton", "tap heartButton", "tap heartButton"));
			Run("dialog NO");
			Assert.Equal(prod, HotspotApi.Instance.BaseUrl);
			Assert.False(Settings.UsingStagingServer);

			// Counting first lets only the requests made after the restart be checked for the
			// staging prefix.
			int before = Server.Read(s => s.Requests.Count);
			screen = Run("tap heartButton", "tap heartButton", "tap heartButton", "dialog YES");
			Assert.Contains("(the app's process ended: JavaSystem.Exit(0))", screen);
			Assert.Contains("== HomePageActivity ==", screen); // the restart alarm started it again
			Assert.True(Settings.UsingStagingServer);
			var after = Server.Read(s => s.Requests.Skip(before).Select(r => r.Prefix).ToList());
			Assert.NotEmpty(after);
			Assert.All(after, p => Assert.Equal("staging", p));
			// After the switch the heart shown in settings turns blue.
			Assert.Contains("\"💙\"", Run("tap @hamburger", "tap SETTINGS"));
		} finally {
			// Puts the shared static state back on production for the tests that follow, whatever
			// failed above.
			Settings.UsingStagingServer = false;
			HotspotApi.Instance.SwitchToProd();
		}

		// Logout clears the saved user and resets the client, so a request made afterwards carries
		// no user id and an empty client version.
		Assert.Contains("SIGN UP WITH EMAIL", Run("tap Logout"));
		Assert.Null(Settings.SavedUser);
		int count = Server.Read(s => s.Requests.Count);
		HotspotApi.Instance.Deal_GetNumberOfRewardsItems();
		var last = Server.Read(s => s.Requests.Skip(count).Single());
		Assert.Null(last.UserId);
		Assert.Equal("", last.ClientVersion);
		// A fresh start from the same data folder lands on sign-up, which shows the logout was
		// persisted.
		Assert.Contains("SIGN UP WITH EMAIL", Start(dataDir));
	}

	[Fact]
	public void PushRegistersTheDeviceAndItsNotificationOpensTheApp()
	{
		// A random id keeps the SingleOrDefault lookup below from matching a registration left by
		// another run.
		var deviceId = "3549" + Random.Shared.Next(100000000, 999999999);
		Environment.SetEnvironmentVariable("HOTSPOT_DEVICE_ID", deviceId);
		string phone;
		try { phone = SignUp().phone; }
		finally { Environment.SetEnvironmentVariable("HOTSPOT_DEVICE_ID", null); }
		var registration = Server.Read(s => s.PushRegistrations.SingleOrDefault(r => r.DeviceId == deviceId));
		Assert.NotNull(registration);
		Assert.Equal(Server.Read(s => s.UserByPhone(phone).Id), registration.UserId);
		Assert.False(string.IsNullOrEmpty(registration.RegistrationId));

		// Back leaves no activity open, so the push arrives while the app is in the background;
		// tapping its notification opens home and removes the notification.
		Assert.Contains("(no activity", Run("back"));
		var screen = Run("push Two for one at Blue Anchor");
		Assert.Contains("[notification] Hotspot: Two for one at Blue Anchor", screen);
		screen = Run("notification");
		Assert.Contains("== HomePageActivity ==", screen);
		Assert.DoesNotContain("[notification]", screen);
	}

	[Theory]
	[InlineData(AllowedPhone, true)]
	[InlineData("5550100006", true)]
	[InlineData("4155550123", false)]
	[InlineData(null, false)]
	public void SecretMenuAsksOnlyForAllowedSignedInNumbers(string phone, bool asks)
	{
		// Rows: the two allowed numbers are asked, while an unlisted number and no saved user are
		// not.
		Start();
		if (phone != null) Settings.SavedUser = new UserProfileJsonModel { normalized_phone = phone, token = "t" };
		bool accepted = false;
		try {
			// The callback only sets accepted, so the test can check that nothing happens until
			// the dialog is answered.
			AndroidDevice.RunOnUiThread(() => new SettingsViewModel().TryShowSecretMenu(() => accepted = true));
			Assert.Equal(asks, Run("screen").Contains("[dialog: Switch Server?]"));
			// nothing is switched before the answer
			Assert.Equal(Environment.GetEnvironmentVariable("HOTSPOT_API_URL"), HotspotApi.Instance.BaseUrl);
			Assert.False(Settings.UsingStagingServer);
			Assert.False(accepted);
			// Answering NO closes the dialog so it does not linger on the next screen.
			if (asks) Run("dialog NO");
		} finally {
			HotspotApi.Instance.SwitchToProd();
		}
	}

	[Fact]
	public void SavedUserRoundTripsAndClears()
	{
		// A new data folder makes the saved user start out null.
		Environment.SetEnvironmentVariable("HOTSPOT_DATA_DIR", NewDataDir());
		Assert.Null(Settings.SavedUser);
		Assert.False(Settings.IsLoggedIn);
		Settings.SavedUser = new UserProfileJsonModel { id = 7, token = "abc", normalized_phone = AllowedPhone, activated = true, user = new UserJsonModel() };
		var saved = Settings.SavedUser;
		Assert.True(Settings.IsLoggedIn);
		Assert.Equal((7, "abc", AllowedPhone, true), (saved.id, saved.token, saved.normalized_phone, saved.activated));
		Assert.NotNull(saved.user);
		Settings.SavedUser = null;
		Assert.Null(Settings.SavedUser);
		Assert.False(Settings.IsLoggedIn);
	}

	/// <summary>
	/// Lets the tests build clients apart from HotspotApi.Instance, optionally with their own base
	/// address.
	/// </summary>
	class Api : HotspotApi
	{
		public Api(string baseUrl = null) : base(baseUrl) { }
	}

	[Fact]
	public void ServerSwitchingReturnsToTheConstructionAddressAndResetDropsHeaders()
	{
		Environment.SetEnvironmentVariable("HOTSPOT_DATA_DIR", NewDataDir());
		string prod = Environment.GetEnvironmentVariable("HOTSPOT_API_URL"), staging = Environment.GetEnvironmentVariable("HOTSPOT_STAGING_URL");

		// SwitchToProd goes back to the address given at construction, not to HOTSPOT_API_URL.
		var custom = new Api("http://127.0.0.1:1/custom/api/");
		custom.SwitchToStaging();
		Assert.Equal(staging, custom.BaseUrl);
		custom.SwitchToProd();
		Assert.Equal("http://127.0.0.1:1/custom/api/", custom.BaseUrl);

		// A client built while the staging flag is set starts on staging, and clearing the flag
		// afterwards does not move it.
		Settings.UsingStagingServer = true;
		var api = new Api();
		Settings.UsingStagingServer = false;
		Assert.Equal(staging, api.BaseUrl);
		// Signing in and setting the version make the next request carry the user id and that
		// version.
		api.Login_GetActivationCode("4155550102");
		api.SetClientVersion("android_1-test");
		var withHeaders = Request(api);
		Assert.Equal(("staging", (int?)Server.Read(s => s.UserByPhone("4155550102").Id), "android_1-test"), (withHeaders.Prefix, withHeaders.UserId, withHeaders.ClientVersion));

		// The reset drops those headers but keeps the staging address.
		api.ResetClient();
		var reset = Request(api);
		Assert.Equal(("staging", (int?)null, ""), (reset.Prefix, reset.UserId, reset.ClientVersion));

		// A client built without an address goes to HOTSPOT_API_URL, whose requests the server
		// records under the "api" prefix.
		api.SwitchToProd();
		Assert.Equal(prod, api.BaseUrl);
		Assert.Equal("api", Request(api).Prefix);
	}

	/// <summary>
	/// Makes one request and returns the single record added since the count; Single fails if any
	/// other request lands in between.
	/// </summary>
	static HotspotServer.RequestRecord Request(HotspotApi api)
	{
		int count = Server.Read(s => s.Requests.Count);
		api.Deal_GetNumberOfRewardsItems();
		return Server.Read(s => s.Requests.Skip(count).Single());
	}
}
