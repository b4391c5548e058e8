/*
 * Tests sign-up and sign-in. The first group drives the app through the host: launch, email
 * sign-up, sign-in, Facebook sign-up and the help menu. The rules group calls phone normalization,
 * the email validator, the sign-up form states and ApiResponse directly. The name split is still
 * checked through a registration. Error checks that an error dialog shows a given message and then
 * closes it. FacebookSignUp puts a made-up Facebook user in HOTSPOT_FACEBOOK_USER, runs the whole
 * Facebook flow and clears the variable again.
 */
using System.Net;
using System.Xml.Linq;
using AndroidHost;
using HotspotShared;
using RestSharp;
using Xunit;
using static HotspotTests.TestApp;

namespace HotspotTests;

public class SignupTests
{
	// ---- through the host ----

	[Fact]
	public void LaunchOpensSignUpOrHomeWithTheSavedTokenAndClientVersion()
	{
		// With no saved user, the launch lands on the sign-up landing page.
		Assert.Contains("SIGN UP WITH EMAIL", Start());
		Assert.Equal("SignUpActivity", Android.Host.AndroidDevice.TopActivityName);

		var (dataDir, phone, _) = FacebookSignUp("Launch Person");
		var user = Server.Read(s => s.UserByPhone(phone).Id);
		int before = Server.Read(s => s.Requests.Count);
		// Restarting on the folder of a signed-up user goes straight home, and every request of
		// that launch carries the saved user's id.
		var screen = Start(dataDir);
		Assert.Contains("lstCity", screen);
		Assert.Equal("HomePageActivity", Android.Host.AndroidDevice.TopActivityName);

		var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml")).Root;
		XNamespace android = "http://schemas.android.com/apk/res/android";
		// The expected version is android_, then versionCode, a dash and versionName; for example,
		// versionCode 12 and versionName 1.3 give "android_12-1.3".
		var version = $"android_{(string)manifest.Attribute(android + "versionCode")}-{(string)manifest.Attribute(android + "versionName")}";
		var requests = Server.Read(s => s.Requests.Skip(before).ToList());
		Assert.Contains(requests, r => r.Path == "places");
		Assert.All(requests, r => Assert.Equal(user, r.UserId));
		// The Facebook token is posted from a background task started before the version is set.
		Assert.All(requests.Where(r => r.Path != "facebook-token"), r => Assert.Equal(version, r.ClientVersion));
		Assert.Contains(requests, r => r.Method == "POST" && r.Path == "facebook-token" && r.Status == 200);

		// Back from home ends the app.
		Run("back");
		Assert.True(HostCommands.AppExited);
	}

	[Fact]
	public void EmailSignUpShowsEachErrorThenActivatesAndOpensPayment()
	{
		Start();
		// Back to the landing page and on again: only the form now shown follows the sign-up.
		Run("tap SIGN UP WITH EMAIL", "back", "tap SIGN UP WITH EMAIL");
		// Reads the private viewModel field of the activity now shown.
		var signUp = typeof(HotspotAndroid.SignUpActivity).GetField("viewModel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Utilities.SharedContext);
		// One subscriber for each event checks that the first visit to the form did not leave its
		// handlers attached.
		Assert.Equal((1, 1), (Handlers(signUp, "StateChanged"), Handlers(signUp, "VerificationFinished")));
		// The checks come in order: name, email format, phone format, an existing account, and a
		// failing proxy whose 502 status is shown in the generic message.
		Error(Run("tap Register"), "Name is required");
		Run("type firstTextField Jane Roe", "type secondTextField jane@");
		Error(Run("tap Register"), "Email address is invalid");
		Run("type secondTextField jane@example.com", "type thirdTextField 555-1234");
		Error(Run("tap Register"), "Phone number is invalid");
		// This normalizes to the number of an account that already exists.
		Run("type thirdTextField 555 010 0001");
		Error(Run("tap Register"), "An account with this phone number already exists.");
		Error(BehindAFailingProxy("tap Register"), "Unknown Error occured. Status code (502)");

		var phone = NewPhone();
		// The FREEDRINK promo is what later gives the account one credit.
		var screen = Run("type thirdTextField " + phone, "type fourthTextField FREEDRINK", "tap Register");
		Assert.Contains("[toast] Activation code send via SMS", screen);
		Assert.Contains("CODE: ", screen);
		Assert.Contains("\"Activate\"", screen);
		var code = Server.LastCodeFor(phone);
		// A three-digit code is refused with its own message; a wrong code of the right form gets
		// the server's message instead.
		Error(Run("type secondTextField 123", "tap Activate"), "Invalid Activation Code");
		// The wrong code always differs from the real one; for example, if the real code is 0000,
		// 1111 is typed.
		Error(Run("type secondTextField " + (code == "0000" ? "1111" : "0000"), "tap Activate"), "The activation code is incorrect.");

		screen = Run("type secondTextField " + code, "tap Activate");
		Assert.Contains("ADD PAYMENT INFO", screen);
		// Paying now opens home with the payment web view, and back from there shows the city
		// list.
		screen = Run("tap ADD PAYMENT NOW");
		Assert.Contains("== HomePageActivity ==", screen);
		Assert.Contains("payment_webview", screen);
		Assert.Contains("lstCity", Run("back"));
		var u = Server.Read(s => s.UserByPhone(phone));
		Assert.True(u.Activated);
		Assert.Equal(("Jane", "Roe", "jane@example.com", 1), (u.FirstName, u.LastName, u.Email, u.Credits));
	}

	[Fact]
	public void SignInWithAnExistingPhone()
	{
		var (_, phone) = SignUp();
		Start();
		Run("tap ALREADY REGISTERED? LOG IN");
		// An unknown number gets the server's not-found message.
		Error(Run("type secondTextField (415) 000-0000", "tap Sign In"), "No account was found for this phone number.");
		// Another account's number typed by mistake reaches the code; back, and on with one's own.
		Assert.Contains("CODE: ", Run("type secondTextField 555 010 0001", "tap Sign In"));
		Run("back", "tap ALREADY REGISTERED? LOG IN");

		// A leading 1 is dropped, so this matches the ten-digit phone, which is also what gets
		// saved.
		var screen = Run("type secondTextField 1" + phone, "tap Sign In");
		Assert.Contains("[toast] Activation code send via SMS", screen);
		Assert.Contains("CODE: ", screen);
		Assert.Contains("ADD PAYMENT INFO", Run("type secondTextField " + Server.LastCodeFor(phone), "tap Activate"));
		screen = Run("tap LATER");
		Assert.Contains("lstCity", screen);
		Assert.DoesNotContain("payment_webview", screen);
		Assert.Equal(phone, Settings.SavedUser.phone_number);
		// The token of the last sign-in replaces the one before, so home is asked for as this user.
		Assert.True(Server.Read(s => s.Requests.Any(r => r.Path == "places" && r.UserId == s.UserByPhone(phone).Id)));
	}

	[Fact]
	public void FacebookSignUpKeepsTheFacebookIdTokenNameAndEmail()
	{
		// The split name, Facebook id, token and email must all reach the server account,
		// activated and with the promo credit.
		var (_, phone, fb) = FacebookSignUp("Mary Ann Lee");
		Assert.Contains("lstCity", Run("screen"));
		var u = Server.Read(s => s.UserByPhone(phone));
		Assert.Equal((fb.id, fb.token, "Mary Ann", "Lee", fb.email, 1, true),
			(u.FacebookId, u.FacebookToken, u.FirstName, u.LastName, u.Email, u.Credits, u.Activated));
	}

	[Fact]
	public void HelpMenuOpensAnEmailToSupport()
	{
		Start();
		Run("tap SIGN UP WITH EMAIL");
		// The help button offers Email Support, which opens a mail chooser with a fixed subject;
		// back returns to the register form.
		Assert.Contains("Email Support", Run("tap signup_help_button"));
		var screen = Run("tap Email Support");
		Assert.Contains("[other app] CHOOSER INTENT=SENDTO mailto:info%40app-support.example", screen);
		Assert.Contains("SUBJECT=I'm Having Trouble Registering or Logging In", screen);
		Assert.Contains("\"Register\"", Run("back"));
	}

	// ---- rules ----

	[Theory]
	[InlineData("(415) 555-1234", "4155551234")]
	[InlineData("+1 415.555.1234", "4155551234")]
	[InlineData("1234567890", null)]
	[InlineData("555-1234", null)]
	[InlineData("41555512345", null)]
	[InlineData("", null)]
	public void PhoneNumbersAreTenDigitsAfterAHangingOne(string input, string expected) =>
		Assert.Equal(expected, Utilities.NormalizeAndValidatePhoneNumber(input));

	/// <summary>
	/// Internationalized domains and bracketed IP addresses pass; an empty domain, a double dot and
	/// a space fail.
	/// </summary>
	[Theory]
	[InlineData("jane@example.com", true)]
	[InlineData("jane.q-roe+bar@mail.example.co", true)]
	[InlineData("jane@bücher.de", true)]
	[InlineData("jane@[127.0.0.1]", true)]
	[InlineData("jane@", false)]
	[InlineData("jane..roe@example.com", false)]
	[InlineData("jane roe@example.com", false)]
	[InlineData("", false)]
	public void EmailValidatorChecksTheAddress(string email, bool valid) =>
		Assert.Equal(valid, new EmailValidator().IsValidEmail(email));

	/// <summary>
	/// Only the last word is the last name, so one word gives an empty last name.
	/// </summary>
	[Theory]
	[InlineData("Mary Ann Lee", "Mary Ann", "Lee")]
	[InlineData("Jane Roe", "Jane", "Roe")]
	[InlineData("Cher", "Cher", "")]
	public void TheLastWordOfTheNameIsTheLastName(string name, string first, string last)
	{
		Start();
		var phone = NewPhone();
		Run("tap SIGN UP WITH EMAIL", "type firstTextField " + name, "type thirdTextField " + phone, "tap Register");
		Assert.Equal((first, last), Server.Read(s => (s.UserByPhone(phone).FirstName, s.UserByPhone(phone).LastName)));
	}

	/// <summary>
	/// Labels are joined with bars, and hidden lines count as empty; for example, ExistingUser
	/// shows only line two, giving "|PHONE: ||".
	/// </summary>
	[Theory]
	[InlineData(SignUpViewModel.State.NewUser, "Register", "WELCOME TO HOTSPOT", "NAME: |EMAIL: |PHONE: |PROMO: ")]
	[InlineData(SignUpViewModel.State.ExistingUser, "Sign In", "Almost There! What's your number.", "|PHONE: ||")]
	[InlineData(SignUpViewModel.State.FacebookUser_WithPromo, "Next", "Almost there! Enter your phone number.", "|PHONE: ||PROMO: ")]
	[InlineData(SignUpViewModel.State.CodeVerification, "Activate", "Let's get started! Enter your activation code.", "|CODE: ||")]
	public void SignUpFormShowsTheLinesOfEachState(SignUpViewModel.State state, string button, string header, string labels)
	{
		var view = new SignUpViewModel { CurrentState = state }.GetView();
		Assert.Equal((button, header), (view.ButtonText, view.HeaderText.Text));
		var lines = new[] { view.LineOne, view.LineTwo, view.LineThree, view.LineFour };
		Assert.Equal(labels, string.Join("|", lines.Select(l => l.IsVisible ? l.Label : "")));
		Assert.True(view.HeaderText.Attributes[0].IsBold);
	}

	[Theory]
	[InlineData("api/login/", HttpStatusCode.NotFound, "No account was found for this phone number.")]
	[InlineData("media/nothing.png", HttpStatusCode.NotFound, "Unknown Error occured. Status code (404)")]
	[InlineData("api/facebook-token/", HttpStatusCode.Unauthorized, "Authentication credentials were not provided.")]
	public void ApiResponseOfAnErrorAnswerCarriesItsMessage(string path, HttpStatusCode status, string message)
	{
		// Media paths are fetched with GET, while the API paths are posted with a phone and
		// Facebook token body.
		var request = new RestRequest(path, path.StartsWith("media") ? Method.GET : Method.POST);
		if (request.Method == Method.POST) request.AddJsonBody(new Dictionary<string, string> { { "phone_number", "4150000000" }, { "fb_token", "t" } });
		// For API paths the server's message is passed on; the media 404 falls back to the generic
		// message with its status code.
		var response = ApiResponse<UserProfileJsonModel>.CreateFromRequest(new RestClient(Server.BaseUrl), request);
		Assert.False(response.Success);
		Assert.Equal((status, message), (response.ResponseStatus, response.ErrorMessage));
	}

	// ---- helpers ----

	static void Error(string screen, string message)
	{
		// After OK no dialog may remain, so a second error stacked behind it fails the test.
		Assert.Contains("[dialog: Error]", screen);
		Assert.Contains($"TextView \"{message}\"", screen);
		Assert.DoesNotContain("[dialog", Run("dialog OK"));
	}

	/// <summary>
	/// The properties are serialized under these names into HOTSPOT_FACEBOOK_USER.
	/// </summary>
	record FacebookUser(string id, string name, string email, string token);

	/// <summary>Signs up through the Facebook login as a new Facebook user of that name; answers the data folder, phone and user.</summary>
	static (string dataDir, string phone, FacebookUser fb) FacebookSignUp(string name)
	{
		// Eight hex digits of a new GUID make the id, email and token unique on each call.
		var n = Guid.NewGuid().ToString("N")[..8];
		var fb = new FacebookUser("fb" + n, name, n + "@example.com", "fb-token-" + n);
		Environment.SetEnvironmentVariable("HOTSPOT_FACEBOOK_USER", System.Text.Json.JsonSerializer.Serialize(fb));
		try {
			var dataDir = NewDataDir();
			Start(dataDir);
			Assert.Contains("Almost there! Enter your phone number.", Run("tap Log in with Facebook"));
			var phone = NewPhone();
			Run("type secondTextField " + phone, "type fourthTextField FREEDRINK", "tap Next");
			Run("type secondTextField " + Server.LastCodeFor(phone), "tap Activate", "tap LATER");
			return (dataDir, phone, fb);
		} finally {
			// Cleared even when a step fails, so later launches do not see this Facebook user.
			Environment.SetEnvironmentVariable("HOTSPOT_FACEBOOK_USER", null);
		}
	}
}
