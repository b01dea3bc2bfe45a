using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The friends job: from home the friend screen; a search for the player's own id finds no one,
	/// one for another player's id sends a request, which is then cancelled; one received request is
	/// approved and the other rejected; a friend is made a favourite, its guardian shown (long press),
	/// another friend removed; the helper history lists who borrowed the player's helper.
	/// </summary>
	[Collection("DATAPOOL")]
	public class FriendsJobTests : JobScene
	{
		static string[] TypeId(string id) => id.Select(c => "tap button" + c).Append("tap okButton").Append("wait 2").ToArray();

		[Fact]
		public void PlayerSearchesRequestsApprovesRejectsFavouritesAndRemovesFriends()
		{
			var screens = PlayFromHome(new[] { "tap closeButton", "tap FriendButton", "wait 3", "screen", "tap searchButton", "wait 2" }
				.Concat(TypeId("123456789")).Concat(new[] { "screen", "tap buttonCenter", "tap clearButton" })
				.Concat(TypeId("200000006")).Concat(new[] {
					"tap OKButton", "wait 2", "tap buttonCenter", "wait 1", "tap orderListButton", "wait 1", "screen",
					"tap Wren/cancel", "wait 1", "tap buttonRight", "wait 2", "screen",
					"tap receiveListButton", "wait 1", "tap Nova/detail", "wait 1", "tap OkButton", "wait 2",
					"tap Pike/detail", "wait 1", "tap FriendApprovalDialog(Clone)/closeButton", "wait 2",
					"tap friendListButton", "wait 1", "tap Rival/detail", "wait 1", "screen", "tap OKINIIRIButton", "wait 2",
					"tap Rival/detail", "wait 1", "hold GuardianCell/longDown 1", "wait 2", "screen", "back", "wait 2",
					"tap Sage/detail", "wait 1", "tap cancelButton", "wait 1", "tap buttonRight", "wait 2", "screen",
					"tap helperHistoryButton", "wait 3", "screen" }).ToArray());

			string friends = screens[0], ownId = screens[1], sent = screens[2], cancelled = screens[3], detail = screens[4], guardian = screens[5], after = screens[6], history = screens[7];
			Assert.StartsWith("FriendScreen", friends);
			Assert.Contains("scrollContainer/Rival/FriendName: Rival", friends);
			Assert.Contains("friendNumText: 2/20", friends);
			Assert.Contains("receiveListButton/Badge: 2", friends);

			Assert.Contains("messageText: No player has this ID.", ownId);
			Assert.Contains("scrollContainer/Wren/FriendName: Wren", sent);
			Assert.DoesNotContain("Wren", cancelled);

			// Rival's own counters and map: 12 friends, 48 battles, 6 + 9 multiplayer, Misty Coast, 2 trophies.
			Assert.Contains("FriendNum: 12人", detail);
			Assert.Contains("FriendBattleNum: 48回", detail);
			Assert.Contains("FriendMultiBattleNum: 15回", detail);
			Assert.Contains("FriendAreaPoint: Misty Coast", detail);
			Assert.Contains("crownNumText: 2", detail);

			Assert.StartsWith("GuardianDetailScreen", guardian);
			Assert.Contains("GuardianDetailScreen(Clone)/name: Galeclaw", guardian);

			Assert.Contains("friendNumText: 2/20", after);
			Assert.Contains("scrollContainer/Nova/FriendName", after);
			Assert.DoesNotContain("Sage", after);
			Assert.DoesNotContain("receiveListButton/Badge", after);
			Assert.Empty(DATAPOOL.ROOT.friend_receive);
			Assert.Empty(DATAPOOL.ROOT.friend_order);
			Assert.Equal(1, DATAPOOL.ROOT.friend.Single(f => f.friend_uid == "1000002").selection_flg);

			Assert.StartsWith("HelperHistoryScreen", history);
			Assert.Contains("FriendName: Wren", history);
		}
	}

	/// <summary>The server's friend rules: requests to friends or pending players, and a full friend list, are refused.</summary>
	public class FriendRulesTests
	{
		readonly GameState state = new GameState(JobScene.ServerData());
		AppMethods App => new AppMethods(state);

		string Refusal(string method, params object[] args) =>
			Assert.Throws<RpcError>(() => App.Table[method](new RpcParams(new JArray(args)))).Message;

		[Fact]
		public void RequestToAFriendOrAPlayerWhoseRequestWaitsIsRefused()
		{
			Assert.Equal("rc_friend_already", Refusal("friend/order", "1000002"));
			Assert.Equal("rc_friend_already", Refusal("friend/order", "1000004"));
			App.Table["friend/order"](new RpcParams(new JArray("1000006")));
			Assert.Equal("rc_friend_already", Refusal("friend/order", "1000006"));
		}

		[Fact]
		public void FullFriendListRefusesRequestsAndApprovals()
		{
			var friends = (JArray)state.Player["friend"];
			while (friends.Count < 20) friends.Add(new JObject { ["friend_uid"] = "f" + friends.Count });

			Assert.Equal("rc_friend_limit", Refusal("friend/order", "1000006"));
			Assert.Equal("rc_friend_limit", Refusal("friend/approval", "1000004"));
		}
	}
}
