using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using GameServer;
using UnityEngine;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The presents job: a new player at home opens the present box, takes the starter stones and
	/// then every other present; the stones are counted, the box is empty and the history tab lists them.
	/// </summary>
	[Collection("DATAPOOL")]
	public class PresentsJobTests : IDisposable
	{
		static readonly PropertyInfo[] PoolMembers = typeof(DATAPOOL).GetProperties(BindingFlags.Public | BindingFlags.Instance)
			.Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
			.ToArray();

		readonly GameServerHost host;
		readonly object[] savedPool;

		public PresentsJobTests()
		{
			savedPool = PoolMembers.Select(p => p.GetValue(DATAPOOL.ROOT)).ToArray();
			EngineLoop.Reset();
			EngineLoop.Paced = false;
			Application.SetDataFolder(Path.Combine(Path.GetTempPath(), "codex-presents-" + Guid.NewGuid().ToString("N")));
			Resources.Folder = Path.Combine(RepoRoot(), "src", "Resources");
			host = GameServerHost.Start(0, Path.Combine(RepoRoot(), "stubs", "GameServer", "data"));
			HostProxy.Url = host.BaseUrl;
		}

		public void Dispose()
		{
			EngineLoop.Reset();
			HostProxy.Url = null;
			EngineCommands.Output = null;
			host.Dispose();
			for (int i = 0; i < PoolMembers.Length; i++)
			{
				PoolMembers[i].SetValue(DATAPOOL.ROOT, savedPool[i]);
			}
		}

		[Fact]
		public void PlayerOpensPresentsFromHomeAndTheBoxEmptiesIntoTheHistory()
		{
			Player.FirstScene.Build();
			Player.FirstScene.AddScreenLine();
			var output = new StringWriter();
			EngineCommands.Output = output;
			EngineCommands.RunCommands(new StringReader(string.Join("\n",
				"wait 2",
				"tap startButton",
				"tap buttonAccept",
				"wait 2",
				"type inputField Alice",
				"tap decideButton",
				"wait 8",
				"tap closeButton",
				"tap PresentButton",
				"wait 3",
				"screen",
				"tap allItemGetButton",
				"wait 2",
				"screen",
				"tap closeButton",
				"tap presentHistoryButton",
				"wait 3",
				"screen")));

			string[] screens = output.ToString().Replace("\r", "").Split("screen: ").Skip(1).ToArray();
			string before = screens[screens.Length - 3], after = screens[screens.Length - 2], history = screens[screens.Length - 1];
			Assert.StartsWith("PresentScreen", before);
			Assert.Contains("presentCell(Clone)/presentName: Fire Stone x 2", before);

			Assert.StartsWith("PresentScreen\ndialogs: ReadMessageDialog", after);
			Assert.Contains("ItemCell(Clone)/rewardText: Fire Stone", after);
			Assert.Contains("PresentScreen(Clone)/NotGetItemNumText: 0", after);
			Assert.DoesNotContain("presentCell(Clone)", after);

			Assert.StartsWith("ReceiveHistoryScreen", history);
			Assert.Contains("presentCell(Clone)/presentName: Fire Stone x 2", history);
			Assert.Empty(DATAPOOL.ROOT.presentbox_enum.unread);
			Assert.Equal(5, DATAPOOL.ROOT.item_stone.Single(i => i.id == 1).num);
		}

		static string RepoRoot([CallerFilePath] string self = "")
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(self), "..", ".."));
		}
	}
}
