/*
 * Drives the account forms AccountCode and AccountUpdate through their GUI against a live account
 * server, clicking and typing as a player would. Each test builds a form and fills it through Fill
 * and Click. RunUntil then runs frames until a given text shows or a scene loads. Tests that need
 * no answer point the form at Unreachable(), so only the form's own checks and its network-failure
 * path run.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using StandIn;
using UnityEngine;
using Xunit;

// The account forms against the account server stand-in, which .ci/run starts (see README).
public class AccountTests : World
{
	static readonly string server = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("ACCOUNT_SERVER_PORT") ?? "8765");
	/// <summary>
	/// These are the messages the forms show. The tests look them up on screen by their exact text.
	/// </summary>
	static readonly string[] errors = { "", "Fill in every field", "Wrong username or password", "That username is taken", "The server can't be reached", "Network error" };
	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets its own name: player followed
	/// by the first 8 hex digits of a new GUID. Accounts made on the shared server therefore do not
	/// collide with earlier runs.
	/// </summary>
	readonly string name = "player" + Guid.NewGuid().ToString("N").Substring(0, 8);

	static string Unreachable()
	{
		// Port 0 makes the system pick a free loopback port. The listener is stopped again, so the
		// URL names a port with no server behind it.
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		return "http://127.0.0.1:" + port;
	}

	static twoStrings Field(string label, string field, eFieldType type = eFieldType.Normal, string passwordChar = "", int verify = -1)
	{
		return new twoStrings { _label = label, _field = field, _value = "", _fieldType = type, _passwordChar = passwordChar, _verify = verify };
	}

	// The account scene: the form with the fields and messages its inspector gives it.
	AccountCode Form(string website)
	{
		AccountCode form = new GameObject("Account").AddComponent<AccountCode>();
		form.website = website;
		form.ErrorMessages = errors;
		// The order matters. The Verify field's _verify of 1 points at index 1, Password, and
		// Create fills values in this same order.
		form.Info = new[] { Field("Username", "username", eFieldType.Required), Field("Password", "passw", eFieldType.Required, "*"),
			Field("Verify", "", eFieldType.Verify, "*", 1), Field("E-mail", "email", eFieldType.RequiredEmail), Field("Name", "name") };
		Host.RunFrame();
		return form;
	}

	static void RunUntil(Func<bool> done)
	{
		Stopwatch clock = Stopwatch.StartNew();
		// Waits up to 10 s of wall-clock time. The 2 ms sleep between frames gives the request
		// running in the background time to finish.
		while (!done() && clock.Elapsed.TotalSeconds < 10) { Host.RunFrame(); System.Threading.Thread.Sleep(2); }
		Assert.True(done(), "timed out; is the account server running? " + string.Join(" | ", Host.GuiTexts));
	}

	static bool Shows(string text) { return Host.GuiTexts.Contains(text); }

	static void Fill(Rect area, float x, float y, string text)
	{
		// Clicks 5 pixels inside the field's corner, offset from the window's area, then types
		// into it one frame later.
		Host.ClickGUI(new Vector2(area.x + x + 5, area.y + y + 5));
		Host.RunFrame();
		Host.Type(text);
		Host.RunFrame();
	}

	static void Click(string button) { Host.ClickGUI(button); Host.RunFrame(); }

	static void LogIn(Rect area, string user, string password)
	{
		Fill(area, 180, 35, user);
		Fill(area, 180, 75, password);
		Click("Accept");
	}

	void Create(AccountCode form, params string[] values)
	{
		Click("New account");
		for (int t = 0; t < values.Length; t++)
			Fill(form.DetailsArea, t % 2 == 0 ? 111.25f : 303.75f, 15 + 45 * (t / 2), values[t]);
		Click("Create account...");
	}

	[Fact]
	public void ANewAccountIsCheckedSentAndCanLogIn()
	{
		AccountCode form = Form(server);
		Create(form, name, "secret", "secret", "me@example.org", "Erwin");
		RunUntil(() => Shows("New account"));

		Click("Sign in");
		LogIn(form.LoginArea, name, "secret");
		RunUntil(() => Application.loadedLevelName == "main_menu");
		Assert.Equal(name, PlayerPrefs.GetString("username"));
	}

	[Fact]
	public void AWrongPasswordShowsItsMessage()
	{
		AccountCode form = Form(server);
		Click("Sign in");
		LogIn(form.LoginArea, "nobody-" + name, "guess");
		RunUntil(() => Shows("Wrong username or password"));
		Assert.True(Shows("Login to your account..."));
		Assert.Equal("", Application.loadedLevelName);
	}

	[Fact]
	public void AnUnreachableServerReturnsToTheLoginWindow()
	{
		AccountCode form = Form(Unreachable());
		Click("Sign in");
		LogIn(form.LoginArea, name, "secret");
		Assert.True(Shows("Please wait..."));
		RunUntil(() => Shows("Login to your account..."));
		Assert.Equal("", Application.loadedLevelName);
	}

	[Fact]
	public void TheFieldsAreCheckedBeforeAnythingIsSent()
	{
		// The form points at an unreachable website, so a form that sent anything would end in a
		// network error instead of showing the field messages.
		AccountCode form = Form(Unreachable());
		Create(form, "", "secret");
		Assert.True(Shows("Field Username is required..."));
		Create(form, name, "secret", "other", "me@example.org");
		Assert.True(Shows("Verify does not match field Password"));
		foreach (string bad in new[] { "me.example.org", "me@x@example.org", "me@example", "m e@example.org", "@example.org" })
		{
			// Each bad address is set straight into the E-mail field, with Password and Verify
			// matched, so only the address can fail the check.
			form.Info[3]._value = bad;
			form.Info[1]._value = form.Info[2]._value = "secret";
			Click("Create account...");
			Assert.True(Shows("Invalid email address for field E-mail"), bad);
		}
		form.Info[3]._value = "";
		Click("Create account...");
		Assert.True(Shows("Field E-mail is required..."));
		Assert.True(Shows("Create new account..."));
	}

	[Fact]
	public void ATakenNameShowsItsErrorAndAnUnreachableServerItsOwn()
	{
		AccountCode form = Form(server);
		Create(form, name, "secret", "secret", "me@example.org");
		RunUntil(() => Shows("New account"));
		Create(form, name, "other", "other", "you@example.org");
		RunUntil(() => Shows("That username is taken"));

		// Only the website changes. The form, already filled, is sent again to a port with no
		// server.
		form.website = Unreachable();
		Click("Create account...");
		RunUntil(() => Shows("The server can't be reached"));
	}

	AccountUpdate Details(string website)
	{
		AccountUpdate form = new GameObject("AccountDetails").AddComponent<AccountUpdate>();
		form.website = website;
		form.ErrorMessages = errors;
		form.Info = new[] { Field("E-mail", "email", eFieldType.RequiredEmail), Field("Name", "name") };
		Host.RunFrame();
		return form;
	}

	[Fact]
	public void AccountDetailsAreFetchedSavedAndKept()
	{
		AccountCode signup = Form(server);
		Create(signup, name, "secret", "secret", "me@example.org", "Erwin");
		RunUntil(() => Shows("New account"));
		UnityEngine.Object.Destroy(signup.gameObject);

		AccountUpdate form = Details(server);
		LogIn(form.LoginArea, name, "secret");
		RunUntil(() => Shows("Update account details..."));
		Assert.Equal(new[] { "me@example.org", "Erwin" }, form.Info.Select(i => i._value));

		// Typed text is added to the field's value, so " Johannes" turns the fetched Erwin into
		// the Erwin Johannes expected after the reload.
		Fill(form.DetailsArea, 303.75f, 15, " Johannes");
		Click("Update account...");
		// Waits for the form's object to be destroyed; Unity's == null is true for a destroyed
		// object.
		RunUntil(() => form == null);

		form = Details(server);
		LogIn(form.LoginArea, name, "secret");
		RunUntil(() => Shows("Update account details..."));
		Assert.Equal(new[] { "me@example.org", "Erwin Johannes" }, form.Info.Select(i => i._value));

		Click("Cancel...");
		Assert.True(Shows("Login to your account..."));
	}

	[Fact]
	public void DetailsShowTheBadLoginAndTheNetworkError()
	{
		AccountUpdate form = Details(server);
		LogIn(form.LoginArea, "nobody-" + name, "guess");
		RunUntil(() => Shows("Wrong username or password"));

		// With the form pointed at a dead port, clicking Accept again is expected to show Network
		// error and return to the login window.
		form.website = Unreachable();
		Click("Accept");
		RunUntil(() => Shows("Network error"));
		Assert.True(Shows("Login to your account..."));
	}
}
