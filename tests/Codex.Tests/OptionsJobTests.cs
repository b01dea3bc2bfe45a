using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The options job: from the other menu the options screen; a volume and the stamina notification
	/// set there are kept when the screen is left and opened again, and after the scene starts again
	/// (ApplicationManager saves them to PlayerPrefs when the game ends and reads them in Awake).
	/// </summary>
	[Collection("DATAPOOL")]
	public class OptionsJobTests : JobScene
	{
		[Fact]
		public void AVolumeAndTheStaminaNotificationAreKeptOnReopeningAndAfterARestart()
		{
			var device = new List<string>();
			Application.LogCallback log = (message, trace, type) => { if (message.StartsWith("[device]")) device.Add(message); };
			Application.logMessageReceived += log;
			try
			{
				var screens = PlayFromHome("tap closeButton", "tap OtherButton", "wait 2", "tap optionButton", "wait 3",
					"tap sutaminaButton", "set SE 0.5", "back", "wait 2", "tap optionButton", "wait 3", "screen");
				EngineLoop.Reset();
				var again = PlayFromHome("tap closeButton", "tap OtherButton", "wait 2", "tap optionButton", "wait 3", "screen", "pause 60");

				Assert.Contains("OtherOptionScreen(Clone)/SEText: 50", screens[0]);
				Assert.Contains("OtherOptionScreen(Clone)/SEText: 50", again[0]);
				Assert.Equal(0f, ApplicationManager.optionDatas.Stamina);
				// The seeded player is short of stamina, yet neither the end of the game nor the pause schedules its notification.
				Assert.DoesNotContain(device, m => m.StartsWith("[device] notification 1 at "));
			}
			finally
			{
				Application.logMessageReceived -= log;
			}
		}
	}
}
