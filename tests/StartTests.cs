/*
 * Runs the example level from scripted input and checks the printed ready, souls and 50-gem
 * victory lines with no errors; it then resets the engine, reloads PlayerPrefs and starts again to
 * see the 50 gems kept.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void TheExampleLevelIsWonAndASecondStartKeepsTheGems()
	{
		StringWriter output = new StringWriter();
		LevelExample.Run(new StringReader("110\nSpace\n20\nFire1\n200\n"), output);
		string run = output.ToString();
		Assert.Contains("hero ready", run);
		Assert.Contains("souls 1/1", run);
		Assert.Contains("victory screen, gems 50", run);
		Assert.Empty(Debug.errors);

		Engine.Reset();
		PlayerPrefs.Reload();
		NewStart();
		output = new StringWriter();
		LevelExample.Run(new StringReader("1\n"), output);
		Assert.StartsWith("level 1_01_Level_1, lives 5, gems 50", output.ToString());
	}
}
