/*
 * Checks that LocalizedText fills arguments into a string id's text mesh, and that an unknown id
 * is logged and shown as the id itself, each test from a reset engine state.
 */
using UnityEngine;
using Xunit;

public class LocalizationTests
{
	public LocalizationTests()
	{
		EngineStandIn.Reset();
	}

	LocalizedText MakeText(string stringId, params string[] args)
	{
		// The tk2dTextMesh comes with the object, and the arguments are set before the id so they
		// are in place when the text is filled.
		LocalizedText text = new GameObject("Text", typeof(tk2dTextMesh)).AddComponent<LocalizedText>();
		text.args = args;
		text.stringId = stringId;
		return text;
	}

	[Fact]
	public void TextIdWithArgumentsShowsTheFilledInText()
	{
		LocalizedText text = MakeText("menuenterrace/connect/loading:host:port", "127.0.0.1", "7100");

		Assert.Equal("Connecting to 127.0.0.1:7100...", text.textMesh.text);
	}

	[Fact]
	public void MissingIdIsReportedAndShownAsTheId()
	{
		LocalizedText text = null;
		string log = SceneTests.Logged(() => text = MakeText("menumain/no_such_text"));

		Assert.Equal("menumain/no_such_text", text.textMesh.text);
		Assert.Contains("Missing text 'menumain/no_such_text'", log);
		Assert.False(Localization.Exists("menumain/no_such_text"));
	}
}
