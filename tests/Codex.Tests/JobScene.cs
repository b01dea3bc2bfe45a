using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using GameServer;
using UnityEngine;

namespace Codex.Tests
{
	/// <summary>
	/// What every job test shares: the game-server stand-in in-process on a free port (reached through
	/// the engine's proxy setting, as run.sh does with http_proxy), a new device's data folder, the
	/// first scene of player/ and the typed commands. DATAPOOL.ROOT is put back afterwards.
	/// </summary>
	public abstract class JobScene : IDisposable
	{
		/// <summary>
		/// The start of a device that holds the seeded account (past the tutorial; a new account plays
		/// the tutorial first), up to the home screen: the day's login bonus, the helpers' and friend
		/// requests' dialogs, then its notice dialog open.
		/// </summary>
		static readonly string[] AccountToHome =
		{
			"wait 2", "tap startButton", "wait 8", "tap nextButton", "wait 2",
			"tap buttonCenter", "tap buttonCenter", "wait 1",
		};

		readonly GameServerHost host;
		readonly DatapoolSnapshot savedPool = new DatapoolSnapshot();

		/// <summary>The server stand-in's state (its tables and the one player).</summary>
		protected GameState Server => host.State;

		protected JobScene()
		{
			EngineLoop.Reset();
			EngineLoop.Paced = false;
			Application.SetDataFolder(Path.Combine(Path.GetTempPath(), "codex-job-" + Guid.NewGuid().ToString("N")));
			Resources.Folder = Path.Combine(RepoRoot(), "src", "Resources");
			host = GameServerHost.Start(0, ServerData());
			HostProxy.Url = host.BaseUrl;
			host.State.Player["userdata"]["name"] = "Alice";
		}

		public void Dispose()
		{
			EngineLoop.Reset();
			HostProxy.Url = null;
			EngineCommands.Output = null;
			host.Dispose();
			savedPool.Restore();
		}

		/// <summary>
		/// Builds the first scene on a device that holds the seeded account (named Alice) and has seen the
		/// menus' tutorials, brings it home and types the commands, one a line; returns what each
		/// `screen` printed, in order, each starting with the current screen's class.
		/// </summary>
		protected static string[] PlayFromHome(params string[] commands) => PlayFromHome((IEnumerable<string>)commands);

		/// <summary>As above, each command taken as the game reads it (a script may wait on another device between them).</summary>
		protected static string[] PlayFromHome(IEnumerable<string> commands)
		{
			PlayerPrefsData.CreateUUID();
			PlayerPrefsData.CreatedUID = true;
			// The device has seen every menu's tutorial unless the test set otherwise.
			if (!PlayerPrefs.HasKey("tutorial_menu")) PlayerPrefsData.TutorialMenu = -1;
			return Play(AccountToHome.Concat(commands));
		}

		/// <summary>Builds the first scene on this test's device and types the commands, one a line; returns what each `screen` printed.</summary>
		protected static string[] Play(params string[] commands) => Play((IEnumerable<string>)commands);

		static string[] Play(IEnumerable<string> commands)
		{
			Player.FirstScene.Build();
			Player.FirstScene.AddScreenLine();
			var output = new StringWriter();
			EngineCommands.Output = output;
			EngineCommands.RunCommands(new LineReader(commands.GetEnumerator()));
			return output.ToString().Replace("\r", "").Split("screen: ").Skip(1).ToArray();
		}

		/// <summary>Hands the commands out one a line, as the game's command reader asks for them.</summary>
		sealed class LineReader : TextReader
		{
			readonly IEnumerator<string> lines;

			public LineReader(IEnumerator<string> lines) => this.lines = lines;

			public override string ReadLine() => lines.MoveNext() ? lines.Current : null;
		}

		/// <summary>The server stand-in's data folder (its tables and the seeded player).</summary>
		internal static string ServerData() => Path.Combine(RepoRoot(), "stubs", "GameServer", "data");

		static string RepoRoot([CallerFilePath] string self = "")
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(self), "..", ".."));
		}
	}
}
