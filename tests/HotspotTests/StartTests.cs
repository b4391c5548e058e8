/*
 * Walks the email sign-up entry through the host's commands: the landing page opens the form with
 * its fields, typed text shows back, and back leads to a screen offering ALREADY REGISTERED.
 */
using Xunit;
using static HotspotTests.TestApp;

namespace HotspotTests;

public class StartTests
{
	[Fact]
	public void LandingPageLeadsToTheEmailFormAndBack()
	{
		var screen = Start();
		Assert.Contains("SIGN UP WITH EMAIL", screen);

		screen = Run("tap SIGN UP WITH EMAIL");
		Assert.Contains("WELCOME TO HOTSPOT", screen);
		foreach (var label in new[] { "NAME", "EMAIL", "PHONE", "PROMO", "Register" })
			Assert.Contains(label, screen);

		Assert.Contains("Jane Roe", Run("type firstTextField Jane Roe"));
		Assert.Contains("ALREADY REGISTERED", Run("back"));
	}
}
