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
	/// The story-map job: from home through the story button to the world map and its first area's
	/// stage board, with the area's stages listed.
	/// </summary>
	[Collection("DATAPOOL")]
	public class StoryMapJobTests : IDisposable
	{
		static readonly PropertyInfo[] PoolMembers = typeof(DATAPOOL).GetProperties(BindingFlags.Public | BindingFlags.Instance)
			.Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
			.ToArray();

		readonly GameServerHost host;
		readonly object[] savedPool;

		public StoryMapJobTests()
		{
			savedPool = PoolMembers.Select(p => p.GetValue(DATAPOOL.ROOT)).ToArray();
			EngineLoop.Reset();
			EngineLoop.Paced = false;
			Application.SetDataFolder(Path.Combine(Path.GetTempPath(), "codex-storymap-" + Guid.NewGuid().ToString("N")));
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
		public void FromHomeTheStoryButtonLeadsThroughTheMapToTheFirstAreasStages()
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
				"tap StoryButton",
				"wait 5",
				"screen",
				"tap 1001Green Plains/button",
				"wait 5",
				"screen")));

			string all = output.ToString();
			int last = all.LastIndexOf("screen:", StringComparison.Ordinal);
			string map = all.Substring(0, last);
			map = map.Substring(map.LastIndexOf("screen:", StringComparison.Ordinal));
			Assert.StartsWith("screen: MapScreen", map);
			Assert.Contains("MapNameText: Verdant Land", map);
			Assert.Contains("1001Green Plains/AreaText: Green Plains", map);

			string stages = all.Substring(last);
			Assert.StartsWith("screen: StageSelectScreen", stages);
			Assert.Contains("AreaName: Green Plains", stages);
			Assert.Contains("/Number: 1-1", stages);
			Assert.Contains("/Number: 1-2", stages);
			Assert.Contains("/Stamina: 5", stages);
		}

		static string RepoRoot([CallerFilePath] string self = "")
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(self), "..", ".."));
		}
	}
}
