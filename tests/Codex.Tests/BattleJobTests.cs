using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using GameServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The single battle job: a stage tile, the helper and the deck select start the stage
	/// (map/stagestart spends its stamina and builds the battle), the battle screen opens with the
	/// battle core on the server's scenario, and the in-battle options retire it back to the map.
	/// </summary>
	[Collection("DATAPOOL")]
	public class BattleJobTests : JobScene
	{
		static readonly string[] ToBattle =
		{
			"tap closeButton", "tap StoryButton", "wait 5", "tap 1001Green Plains/button", "wait 5",
			"tap ButtonContainer/resTileLine1(Clone)/Tiles[2]/SelfButton", "wait 3",
			"tap helperSelectItem(Clone)", "wait 3", "tap startButton", "wait 8",
		};

		[Fact]
		public void PlayerStartsStageOneAndRetiresFromTheBattle()
		{
			var screens = PlayFromHome(ToBattle.Concat(new[] {
				"screen",
				"tap Option", "wait 1",
				"tap retireButton", "wait 1",
				"tap RetaireConfirmationDialog(Clone)/retireButton", "wait 5",
				"screen",
			}).ToArray());

			string battle = screens[0], map = screens[1];
			Assert.StartsWith("Battle2DController", battle);
			Assert.Contains("areaLayer/maxWaveText: 2", battle);
			var init = DATAPOOL.ROOT.battleinit;
			Assert.Equal(100101, init.stage_id);
			Assert.Equal(new[] { "Flamewing", "Aquafin", "Stonehorn", "Galeclaw" }, init.guardian.Select(g => g._params.name));
			Assert.Equal(new[] { 501, 501, 502 }, init.waves_meta.SelectMany(w => w.en));

			Assert.StartsWith("MapScreen", map);
			Assert.Contains("CurrentStamina: 15", map);
		}
	}

	/// <summary>The server's side of a single battle: what it refuses and what it keeps open.</summary>
	public class StageServerTests
	{
		readonly GameState state;
		readonly AppMethods methods;

		public StageServerTests()
		{
			state = new GameState(DataDir());
			methods = new AppMethods(state);
			state.Sid = "sid";
		}

		static string DataDir([CallerFilePath] string self = "")
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(self), "..", "..", "stubs", "GameServer", "data"));
		}

		JObject Call(string method, params object[] args) => methods.Table[method](new RpcParams(JArray.FromObject(args)));

		static string Refusal(System.Action call) => Assert.Throws<RpcError>(call).Message;

		[Fact]
		public void StageStartRefusesAClosedStageAnUnknownHelperAndTooLittleStamina()
		{
			Assert.Equal("rc_stage_closed", Refusal(() => Call("map/stagestart", 100102, "1000002")));
			Assert.Equal("rc_param_error", Refusal(() => Call("map/stagestart", 100101, "9999999")));
			state.Player["userdata"]["ap"]["current"] = 4;
			Assert.Equal("rc_ap_shortage", Refusal(() => Call("map/stagestart", 100101, "1000002")));
		}

		[Fact]
		public void StageStartOpensABattleToResumeUntilItIsRetired()
		{
			var reply = Call("map/stagestart", 100101, "1000002");
			Assert.Equal(15, (int)reply["userdata"]["ap"]["current"]);
			Assert.Equal(1, (int)Call("session/login")["battle_resume"]["state"]);
			Call("map/stageretire");
			Assert.Equal(0, (int)Call("session/login")["battle_resume"]["state"]);
		}
	}
}
