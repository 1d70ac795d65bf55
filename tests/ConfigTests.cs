/*
 * Checks TextParser's line parsing and tag removal, and how StartupOptions and GameConfig read a
 * -config argument. The StartupOptions tests write private static fields by reflection: fakeArgs
 * supplies the command line, and clearing argsParsed makes the next property read parse it again.
 * Each of these tests puts the fields back in finally, so later tests start from a clean parse.
 */
using System.Collections.Generic;
using System.Reflection;
using Xunit;

public class ConfigTests
{
	[Fact]
	public void ParseSkipsCommentsButKeepsSlashesInsideQuotes()
	{
		// NOVALUE has no value and is dropped, which the count of two checks; both \r\n and \n end
		// a line.
		Dictionary<string, string> props = TextParser.Parse(
			"// whole line comment\r\n" +
			"SERVER_NAME \"My // server\" // trailing comment\n" +
			"NOVALUE\n" +
			"PORT 7100 // port");

		// The // inside the quotes stays part of the value, and only the one after the closing
		// quote starts a comment.
		Assert.Equal("My // server", props["SERVER_NAME"]);
		Assert.Equal("7100", props["PORT"]);
		Assert.Equal(2, props.Count);
	}

	[Fact]
	public void ParseKeepsTheLastOfDuplicateKeysAndTurnsBackslashNIntoNewlines()
	{
		// The second MOTD replaces the first, and its escaped \n becomes a real newline.
		Dictionary<string, string> props = TextParser.Parse("MOTD first\nMOTD \"line1\\nline2\"");

		Assert.Equal("line1\nline2", props["MOTD"]);
	}

	[Fact]
	public void RemoveTagsTakesEachTagFromItsLessThanToTheNextGreaterThanAndKeepsAnOpenOne()
	{
		// A greater-than before any less-than stays as text, and the tag from less-than to the
		// next greater-than is taken out with nothing in its place.
		Assert.Equal("a &gt; b c", TextParser.RemoveTags("a &gt; b&lt;i&gt; c"));
		// The last less-than has no greater-than after it, so it is kept.
		Assert.Equal("x y &lt;z", TextParser.RemoveTags("x&lt;b&gt; y &lt;z"));
	}

	[Fact]
	public void StartupOptionsSplitConfigArgumentIntoParserLines()
	{
		System.Type t = typeof(StartupOptions);
		BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
		// A semicolon in the config argument separates the parser's lines, and the quotes keep the
		// space inside a value.
		t.GetField("fakeArgs", flags).SetValue(null, new string[] { "-batchmode", "-config", "GAME_PORT 7100; SERVER_NAME \"a b\"" });
		t.GetField("argsParsed", flags).SetValue(null, false);
		try
		{
			Assert.True(StartupOptions.batchmode);
			Dictionary<string, string> props = TextParser.Parse(StartupOptions.config);
			Assert.Equal("7100", props["GAME_PORT"]);
			Assert.Equal("a b", props["SERVER_NAME"]);
		}
		finally
		{
			// Later tests see the test host's own command line again.
			t.GetField("fakeArgs", flags).SetValue(null, new string[0]);
			// The cached batchmode and config values go back to their start along with the flag,
			// so nothing from this command line is left.
			t.GetField("_batchmode", flags).SetValue(null, false);
			t.GetField("_config", flags).SetValue(null, null);
			t.GetField("argsParsed", flags).SetValue(null, false);
		}
	}

	[Fact]
	public void ConfigLineOverridesTheSettingsFileKeyByKey()
	{
		System.Type t = typeof(StartupOptions);
		BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
		// GameConfig keeps its loaded settings in _data; setting it to null makes the next read
		// load them again with the config line applied.
		FieldInfo data = typeof(GameConfig).GetField("_data", flags);
		t.GetField("fakeArgs", flags).SetValue(null, new string[] { "-config", "SERVER_LISTENPORT_START 7200;SERVER_AUTOSTART_LAN true" });
		t.GetField("argsParsed", flags).SetValue(null, false);
		data.SetValue(null, null);
		try
		{
			Assert.Equal(7200, GameConfig.defaultServerPortStart);
			Assert.True(GameConfig.autostartLanServer);
			// Keys that the config line does not name keep the settings-file values.
			Assert.Equal(7104, GameConfig.defaultServerPortEnd);
			Assert.Equal("127.0.0.1:7100", GameConfig.masterServerStaticAddress);
		}
		finally
		{
			t.GetField("fakeArgs", flags).SetValue(null, new string[0]);
			t.GetField("_config", flags).SetValue(null, null);
			t.GetField("argsParsed", flags).SetValue(null, false);
			data.SetValue(null, null);
		}
	}
}
