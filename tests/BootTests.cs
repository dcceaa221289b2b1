// The boot and the start.
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Each test boots from Splash, advances time with Host.RunSeconds or Game.Until, then checks
	/// the active scene or the "look" text.
	/// </summary>
	public class BootTests
	{
		[Fact]
		public void SplashFadesIntoTitleAfterThreeSeconds()
		{
			Game.Start("Splash");
			// At 3.9 seconds Splash is still active; Title must follow within the next half
			// second.
			Host.RunSeconds(3.9f);
			Assert.Equal("Splash", Host.ActiveScene);
			Assert.True(Game.Until(() => Host.ActiveScene == "Title", 0.5f));
			Assert.NotNull(GameObject.Find("Fade"));
		}

		[Fact]
		public void LookShowsTheTitleScreenWithTheVersion()
		{
			Game.Start("Splash");
			Host.RunSeconds(5f);
			var screen = Game.Run("look");
			Assert.StartsWith("scene Title", screen);
			Assert.Contains("text UI/Title/textVersion: Ver." + UniVersionManager.GetVersion(), screen);
			Assert.Contains("button UI/Title/StartButton", screen);
		}
	}
}
