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
	/// The guardian job: from home through the menu's guardian button, the hub and the owned list
	/// to one guardian's detail, then its lock flag through guardian/lockflg.
	/// </summary>
	[Collection("DATAPOOL")]
	public class GuardianJobTests : IDisposable
	{
		static readonly PropertyInfo[] PoolMembers = typeof(DATAPOOL).GetProperties(BindingFlags.Public | BindingFlags.Instance)
			.Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
			.ToArray();

		readonly GameServerHost host;
		readonly object[] savedPool;

		public GuardianJobTests()
		{
			savedPool = PoolMembers.Select(p => p.GetValue(DATAPOOL.ROOT)).ToArray();
			EngineLoop.Reset();
			EngineLoop.Paced = false;
			Application.SetDataFolder(Path.Combine(Path.GetTempPath(), "codex-guardian-" + Guid.NewGuid().ToString("N")));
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
		public void HomeToAGuardiansDetailShowsItsNameAndLevelAndLocksIt()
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
				"tap guardianButton",
				"wait 2",
				"tap listButton",
				"wait 2",
				"tap Flamewing/selfButton",
				"wait 3",
				"screen",
				"tap lockIcon",
				"wait 2")));

			string screen = output.ToString();
			screen = screen.Substring(screen.LastIndexOf("screen:", StringComparison.Ordinal));
			Assert.StartsWith("screen: GuardianDetailScreen", screen);
			Assert.Contains("GuardianDetailScreen(Clone)/name: Flamewing", screen);
			Assert.Contains("resStatusView(Clone)/levelText: 5/30", screen);
			Assert.Equal(1, DATAPOOL.ROOT.guardian.Single(g => g.unique_id == "gd0001").lock_flg);
		}

		static string RepoRoot([CallerFilePath] string self = "")
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(self), "..", ".."));
		}
	}
}
