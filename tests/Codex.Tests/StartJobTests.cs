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
	/// The start job: the first scene of player/, the game-server stand-in in-process, and a new
	/// player typing through boot, title, terms and name to the home screen.
	/// </summary>
	[Collection("DATAPOOL")]
	public class StartJobTests : IDisposable
	{
		static readonly PropertyInfo[] PoolMembers = typeof(DATAPOOL).GetProperties(BindingFlags.Public | BindingFlags.Instance)
			.Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
			.ToArray();

		readonly GameServerHost host;
		readonly object[] savedPool;

		public StartJobTests()
		{
			savedPool = PoolMembers.Select(p => p.GetValue(DATAPOOL.ROOT)).ToArray();
			EngineLoop.Reset();
			EngineLoop.Paced = false;
			Application.SetDataFolder(Path.Combine(Path.GetTempPath(), "codex-start-" + Guid.NewGuid().ToString("N")));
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
		public void NewPlayerTapsThroughTheTitleAndSeesHomeWithTheirName()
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
				"screen")));

			string screen = output.ToString();
			screen = screen.Substring(screen.LastIndexOf("screen:", StringComparison.Ordinal));
			Assert.StartsWith("screen: HomeScreen", screen);
			Assert.Contains("HomeScreen(Clone)/PlayerName: Alice", screen);
			Assert.Contains("PresentButton/Badge: ", screen);
			Assert.Equal("Alice", DATAPOOL.ROOT.userdata.name);
		}

		static string RepoRoot([CallerFilePath] string self = "")
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(self), "..", ".."));
		}
	}
}
