/*
 * Drives VConsole through simulated keys and typing, and reads back its message cache. Open adds
 * the component and presses the back-quote key to show the console. Send types a line, holds
 * Return for one frame, and releases it. Run returns only the lines that one send added, starting
 * with the echoed "> " line. The tests cover argument splitting and quoting, waits, typed
 * parameters, help, macros, startup scripts, mirrored engine logs, the built-in commands and the
 * input history.
 */
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class ConsoleTests : World
{
	readonly string scripts;

	/// <summary>
	/// xUnit builds a new instance for each test, so this constructor resets the console's settings
	/// before every one, because static values would otherwise carry over between tests.
	/// </summary>
	public ConsoleTests()
	{
		// A fresh player starts with the console's static tables empty.
		VConsole.messageCache.Clear(); VConsole.consoleCategories.Clear(); VConsole.consoleCommands.Clear(); VConsole.enumTypes.Clear();
		VConsole.commandMacros.Clear(); VConsole.keyDownMacros.Clear(); VConsole.keyUpMacros.Clear(); VConsole.scripts.Clear();
		VConsole.hideCommands = false; VConsole.maxCommands = 1000; VConsole.primaryColor = Color.white;
		VConsole.displayUnityLogs = VConsole.displayUnityWarnings = VConsole.displayUnityErrors = true;
		// Created so the startup script scan finds a folder. The missing-folder test deletes it
		// again.
		scripts = Path.Combine(Application.dataPath, "VConsole", "Scripts");
		Directory.CreateDirectory(scripts);
	}

	VConsole Open()
	{
		VConsole console = new GameObject("VConsole").AddComponent<VConsole>();
		Host.PressKey(KeyCode.BackQuote);
		Assert.True(console.open);
		return console;
	}

	static void Send(string line)
	{
		Host.Type(line);
		Host.KeyDown(KeyCode.Return);
		Host.RunFrame();
		Host.KeyUp(KeyCode.Return);
	}

	static string[] Log { get { return VConsole.messageCache.Select(m => m.ToString()).ToArray(); } }

	static string[] Run(string line)
	{
		// The count is taken before sending, so messages from earlier commands are skipped.
		int before = VConsole.messageCache.Count;
		Send(line);
		return Log.Skip(before).ToArray();
	}

	[Fact]
	public void ATypedLineRunsTheOverloadWhoseArgumentsParse()
	{
		Open();
		Assert.Equal(new[] { "> echo hello", "hello" }, Run("echo hello"));
		Assert.Equal(new[] { "> log Errors false", "Errors are now hidden" }, Run("log Errors false"));
		// A semicolon splits commands, and the text after it keeps its leading space in the echo.
		// A trailing "; " adds nothing.
		Assert.Equal(new[] { "> echo a", "a", ">  echo b", "b" }, Run("echo a; echo b"));
		Assert.Equal(new[] { "> echo Kharkov", "Kharkov" }, Run("echo Kharkov; "));
		Assert.Equal(new[] { "> echo  hello", "hello" }, Run("echo  hello"));
		// Quotes keep a semicolon inside one argument, and a backslash makes a quote literal. "//"
		// drops the rest of the line but leaves the space before it in the echo.
		Assert.Equal(new[] { "> echo \"a; b\" ", "a; b" }, Run("echo \"a; b\" "));
		Assert.Equal(new[] { "> echo \\\"x", "\"x" }, Run("echo \\\"x"));
		Assert.Equal(new[] { "> echo a ", "a" }, Run("echo a // echo b"));
		Assert.Equal(new[] { "> time_timeScale", "1" }, Run("time_timeScale"));
		Assert.Equal(new[] { "> nope", "Command 'nope' is not valid." }, Run("nope"));
		// echo has no overload taking two arguments, so the line is rejected with a pointer to
		// help.
		Assert.Equal(new[] { "> echo a b", "Command 'echo' contained invalid parameters. Try 'help echo' for more information." }, Run("echo a b"));
	}

	[Fact]
	public void AWaitHoldsBackTheCommandsAfterIt()
	{
		Open();
		// Only the wait itself runs now. The echo after it appears between 0.45 and 0.55 seconds
		// later.
		Assert.Equal(new[] { "> wait 0.5" }, Run("wait 0.5; echo after"));
		Host.RunSeconds(0.45f);
		Assert.DoesNotContain("after", Log);
		Host.RunSeconds(0.1f);
		Assert.Equal("after", Log.Last());
	}

	[Fact]
	public void ArgumentsParseByTheirParameterTypes()
	{
		Open();
		Run("console_max_commands 3.7");
		// 3.7 is stored as 3 and -5 as 0.
		Assert.Equal(3, VConsole.maxCommands);
		Run("console_max_commands -5");
		Assert.Equal(0, VConsole.maxCommands);
		// Restored because maxCommands is static and later commands rely on the usual limit.
		VConsole.maxCommands = 1000;
		// "yes" and "0" both parse as booleans, but "maybe" does not.
		Run("hide_commands yes");
		Assert.True(VConsole.hideCommands);
		Run("hide_commands 0");
		Assert.False(VConsole.hideCommands);
		Assert.Contains("Command 'hide_commands' contained invalid parameters. Try 'help hide_commands' for more information.", Run("hide_commands maybe"));
		// The enum takes names in any case but not a number, and the error names the command in
		// lower case.
		Assert.Contains("Command 'audio_speakermode' contained invalid parameters. Try 'help audio_speakermode' for more information.", Run("audio_speakerMode 1"));
		Run("audio_speakerMode MONO");
		Assert.Equal(AudioSpeakerMode.Mono, AudioSettings.speakerMode);
	}

	[Fact]
	public void HelpListsCommandsCategoriesAndEnums()
	{
		Open();
		Assert.Contains("help commands Lists all commands available. ", Run("help"));
		Assert.Equal(new[] { "> help wait", "\twait Waits for a given amount of time before continuing to the next command. ", "\t\t[time] The amount of time in seconds to wait. (number) " }, Run("help wait"));
		string[] audio = Run("help audio");
		// Both audio_sampleRate overloads get their own line, the second showing its [value]
		// parameter.
		Assert.Equal(new[] { "\taudio_sampleRate  ", "\taudio_sampleRate  [value] " }, audio.Skip(1).Take(2));
		Assert.Equal(new[] { "\tLogCategory Options", "\t\tAll", "\t\tErrors", "\t\tWarnings", "\t\tLogs" }, Run("help logcategory").Skip(1));
		string[] commands = Run("help commands");
		Assert.Contains("\nBuiltin:", commands);
		Assert.Contains("\ttime_timeScale", commands);
		// log has overloads but is listed once.
		Assert.Equal(1, commands.Count(l => l == "\tlog"));
		Assert.Equal(new[] { "\tAudio", "\tBuiltin", "\tGlobals" }, Run("help categories").Skip(2).OrderBy(l => l));
		Assert.Contains("\tKeyCode", Run("help enums"));
		Assert.Equal("nothing is not a valid command.", Run("help nothing").Last());
		string[] all = Run("help_all");
		Assert.Contains("\tquit Quits the game ", all);
		Assert.Contains("\tsysinfo Logs information about the current system ", all);
	}

	[Fact]
	public void MacrosRunTheirCommandsByNameAndOnKeys()
	{
		Open();
		// The macro name is stored in lower case, so "greet" runs it and "GREET" removes it.
		Run("macro_cmd Greet \"echo hi\"");
		Assert.Equal(new[] { "> greet", "> echo hi", "hi" }, Run("greet"));
		Run("macro_cmd_remove GREET");
		Assert.Equal("Command 'greet' is not valid.", Run("greet").Last());

		Run("macro_keydown F1 \"echo down\"");
		Run("macro_keyup F1 \"echo up\"");
		int before = Log.Length;
		// One press fires both the key-down and key-up macros in the same frame.
		Host.PressKey(KeyCode.F1);
		Host.RunFrame();
		Assert.Equal(new[] { "> echo down", "down", "> echo up", "up" }, Log.Skip(before));
		Run("macro_keydown_remove F1");
		Run("macro_keyup_remove F1");
		before = Log.Length;
		Host.PressKey(KeyCode.F1);
		Host.RunFrame();
		Assert.Equal(before, Log.Length);
	}

	[Fact]
	public void ScriptsLoadAtStartRunByNameAndReload()
	{
		File.WriteAllText(Path.Combine(scripts, "Startup.txt"), "echo one");
		File.WriteAllText(Path.Combine(scripts, "Startup_Linux.txt"), "echo three");
		// The ".TXT" file loads despite its upper-case extension and the ".md" file is ignored. In
		// that file, a newline separates commands and the "//" comment is dropped. The asserted
		// order is Startup, then Startup_Runtime, then Startup_Linux.
		File.WriteAllText(Path.Combine(scripts, "Startup_Runtime.TXT"), "echo two; // a comment\necho again");
		File.WriteAllText(Path.Combine(scripts, "notes.md"), "echo never");
		Open();
		Assert.Equal(new[] { "one", "two", "again", "three" }, Log);

		File.WriteAllText(Path.Combine(scripts, "attack.txt"), "echo fire");
		// A script written after start-up is unknown until reload_scripts rescans the folder.
		Assert.Equal("Script attack does not exist.", Run("run attack").Last());
		Run("reload_scripts");
		Assert.Equal("fire", Run("run attack").Last());
	}

	[Fact]
	public void AMissingScriptFolderOnlyWarns()
	{
		Directory.Delete(scripts);
		Open();
		Assert.Equal(new[] { "Run path was not found: /VConsole/Scripts/" }, Log);
	}

	[Fact]
	public void EngineLogLinesShowInTheirColoursAndCanBeHidden()
	{
		Open();
		// Cleared so only the engine log lines below are compared.
		VConsole.messageCache.Clear();
		Debug.Log("note");
		Debug.LogWarning("careful");
		Debug.LogError("broken");
		Assert.Equal(new[] { "[Unity] note ", "[Unity] careful ", "[Unity] broken " }, Log);
		// Each engine line is a composite message whose second part carries the colour for its
		// level.
		Color[] colours = VConsole.messageCache.Cast<VConsoleMessages.VConsoleMessageComposite>()
			.Select(c => ((VConsoleMessages.VConsoleMessageSingle)c.messages[1]).color).ToArray();
		Assert.Equal(new[] { VConsole.primaryColor, VConsole.warningColor, VConsole.errorColor }, colours);

		// "all" hides logs, warnings and errors. "log warnings on" then brings back only warnings,
		// so the error stays hidden.
		Assert.Equal(new[] { "Logs are now hidden", "Warnings are now hidden", "Errors are now hidden" }, Run("log all off").Skip(1));
		Debug.LogError("unseen");
		Run("log warnings on");
		Debug.LogWarning("seen");
		Assert.DoesNotContain("[Unity] unseen ", Log);
		Assert.Equal("[Unity] seen ", Log.Last());
	}

	[Fact]
	public void TheRestOfTheBuiltins()
	{
		VConsole console = Open();
		Run("print first");
		Run("log_to_file out.log");
		// The file receives the lines already in the log, joined by "\n", including the
		// log_to_file command itself.
		Assert.Equal("> print first\nfirst\n> log_to_file out.log\n", File.ReadAllText(Path.Combine(Application.dataPath, "out.log")));

		Run("log_primaryColor 1 0 0 1");
		Assert.Equal(Color.red, VConsole.primaryColor);
		// With no arguments, the command prints the current colour.
		Assert.Equal("RGBA(1.000, 0.000, 0.000, 1.000)", Run("log_primaryColor").Last());
		Run("log_errorcolor 0 0 1 1");
		Assert.Equal(Color.blue, VConsole.errorColor);

		Run("clear");
		Assert.Empty(Log);
		Run("console_max_commands 2");
		// A limit of 2 keeps only the last command's echo and its output.
		Run("echo a; echo b; echo c");
		Assert.Equal(new[] { ">  echo c", "c" }, Log);
		VConsole.maxCommands = 1000;

		Assert.Equal("Platform: LinuxPlayer", Run("platform").Last());
		Run("hide_commands true");
		// While commands are hidden, the "> " echo is left out and only the output is logged.
		Assert.Equal(new[] { "shown" }, Run("echo shown"));
		Run("hide_commands false");

		Run("close");
		Assert.False(console.open);
		// Evaluate runs a command directly, without typing or opening the console.
		VConsole.Evaluate("open");
		Assert.True(console.open);
		Host.ClickGUI("Close");
		Host.RunFrame();
		Assert.False(console.open);
		Host.PressKey(KeyCode.BackQuote);
		// The GUI Send button submits the typed line just as Return does.
		Host.Type("echo \"by button\"");
		Host.ClickGUI("Send");
		Host.RunFrame();
		Assert.Equal("by button", Log.Last());

		Run("quit");
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void GlobalsAndAudioReadAndSetTheirValues()
	{
		Open();
		Run("time_timeScale 0.5");
		Assert.Equal(0.5f, Time.timeScale);
		Run("time_fixedDeltaTime 0.01");
		Assert.Equal("0.01", Run("time_fixedDeltaTime").Last());
		Run("audio_sampleRate 22050");
		Assert.Equal("22050", Run("audio_sampleRate").Last());
		Run("audio_volume 0.25");
		Assert.Equal(0.25f, AudioListener.volume);
		Assert.Equal("Mono", Run("audio_speakerMode mono; audio_speakerMode").Last());
		string[] info = Run("sysinfo");
		// sysinfo prints 25 lines, with the processor count fourth and the device type last.
		Assert.Equal(25, info.Length);
		Assert.Equal("Processor Count: " + SystemInfo.processorCount, info[3]);
		Assert.Equal("Device Type: Desktop", info.Last());
	}

	[Fact]
	public void TheArrowKeysBrowseTheTypedLines()
	{
		VConsole console = Open();
		Run("echo one");
		Run("echo two");
		// Two presses of Up go back to the older line, and Down moves forward to the newer one.
		Host.PressKey(KeyCode.UpArrow);
		Host.PressKey(KeyCode.UpArrow);
		Assert.Equal("echo one", console.inputText);
		Host.PressKey(KeyCode.DownArrow);
		Assert.Equal("echo two", console.inputText);
	}
}
