/*
 * Runs the game the way a person starts it, through Program.Main, with commands fed in on standard
 * input and the printed output captured for checks. start swaps the console's input and output for
 * the call and puts both back in a finally block, so a failing run cannot leave later tests
 * reading or writing the wrong streams. The tests cover the first and later runs on one data
 * directory, the main menu's buttons and how bad commands are reported.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The start as a person runs it: Program.Main with the commands on standard input.
public class StartTests
{
	private static string start(string data_dir, string input)
	{
		TextReader stdin = Console.In;
		TextWriter stdout = Console.Out;
		StringWriter output = new StringWriter();
		try
		{
			Console.SetIn(new StringReader(input));
			Console.SetOut(output);
			// Main must return 0 for every run driven through here, including one whose input ends
			// without a quit command.
			Assert.Equal(0, Program.Main(new[] { "--data", data_dir }));
		}
		finally
		{
			Console.SetIn(stdin);
			Console.SetOut(stdout);
		}
		return output.ToString();
	}

	[Fact]
	public void first_run_goes_to_the_first_machine_and_later_runs_to_the_main_menu()
	{
		string dir = Play.new_data_dir();
		// A fresh data directory counts as a first run, which goes straight to the Bedroom
		// machine.
		string first = start(dir, "wait 2\nscreen\nquit\n");
		Assert.Contains("scene: Bedroom", first);
		Assert.Empty(Host.Errors);
		Assert.True(Host.HasQuit);

		// Same directory, so this is a later run; its input has no quit, and the run ends when the
		// input does.
		string second = start(dir, "wait 2\nscreen\n");
		Assert.Contains("scene: MainScreen", second);
		Assert.Contains("Menu: Welcome Screen", second);
		Assert.Contains("PlayMachineOneButton", second);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void main_menu_buttons_bring_in_their_panels_and_quit()
	{
		Game game = Play.start("MainScreen");
		Assert.Equal("", game.command("tap PlayMachineTwoButton"));
		Assert.Contains("Menu: LockedMessage", game.command("screen"));
		game.command("tap QuitButton");
		Assert.Contains("Menu: QuitGameMessage", game.command("screen"));
		game.command("tap QuitNoButton");
		Assert.Contains("Menu: (none)", game.command("screen"));
		game.command("tap QuitButton");
		game.command("tap QuitYesButton");
		Assert.True(game.has_quit);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void unknown_commands_and_names_are_reported_and_the_run_goes_on()
	{
		// Each bad line gets its own message, and the final screen command still prints a scene,
		// showing the run carried on.
		string output = start(Play.new_data_dir(), "fly away\ntap NoSuchButton\ntouch NoSuchThing\nwait x\nwait 1\nscreen\n");
		Assert.Contains("unknown command fly", output);
		Assert.Contains("no control named NoSuchButton", output);
		Assert.Contains("no object named NoSuchThing", output);
		Assert.Contains("bad number in: wait x", output);
		Assert.Contains("scene: ", output);
	}
}
