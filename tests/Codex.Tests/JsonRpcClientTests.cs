/*
 * Each test sends one request through Run, or one loader routine through RunCoroutine, and then
 * pumps EngineLoop frames until the stream or routine ends; after 60 seconds the test fails. The
 * constructor gives every test a new data folder and its own host on port 0, and points both
 * DatapoolApi URLs at that host's app and battle paths. Dispose undoes this. Expected values are
 * read from the JSON files the host serves and from src/Resources, so no table contents are
 * written into the tests. Sharing the DATAPOOL collection stops xUnit from running these tests in
 * parallel with other users of DATAPOOL.ROOT.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using GameServer;
using Newtonsoft.Json.Linq;
using UniRx;
using UnityEngine;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The game's JSON-RPC client (ObservableJsonrpcClient), its local tables (jsonrpc_client) and
	/// the static-data load (StaticDataLoader) against the game-server stand-in started in-process
	/// on a free loopback port, with the engine loop driven from the test (frames back to back).
	/// DATAPOOL.ROOT is put back as it was after each test.
	/// </summary>
	[Collection("DATAPOOL")]
	public class JsonRpcClientTests : IDisposable
	{
		readonly GameServerHost host;
		/// <summary>
		/// Field initializers run before the constructor body, so the snapshot holds ROOT as it was
		/// before any test changed it.
		/// </summary>
		readonly DatapoolSnapshot savedPool = new DatapoolSnapshot();

		public JsonRpcClientTests()
		{
			EngineLoop.Reset();
			EngineLoop.Paced = false;
			// The folder name carries a new GUID, so whatever the game writes under its data
			// folder starts empty for each test.
			Application.SetDataFolder(Path.Combine(Path.GetTempPath(), "codex-jsonrpc-" + Guid.NewGuid().ToString("N")));
			Resources.Folder = Path.Combine(RepoRoot(), "src", "Resources");
			host = GameServerHost.Start(0, ServerData());
			// The app path and the battle path go to the same host, so both kinds of request reach
			// this test's server.
			DatapoolApi.APP_GAME_SERVER_URL = host.BaseUrl + GameServerHost.AppPath;
			DatapoolApi.GAME_SERVER_URL = host.BaseUrl + GameServerHost.BattlePath;
		}

		public void Dispose()
		{
			host.Dispose();
			DatapoolApi.APP_GAME_SERVER_URL = string.Empty;
			DatapoolApi.GAME_SERVER_URL = string.Empty;
			EngineLoop.Reset();
			savedPool.Restore();
		}

		[Fact]
		public void UnknownMethodReachesTheCallersErrorHandlerAsItsResultCode()
		{
			var outcome = Run(ObservableJsonrpcClient.RequestApp("no/such_method", null, null, null, true));

			Assert.Null(outcome.Value);
			Assert.Equal("rc_method_not_found", outcome.Error.Message);
			// The code must be a key in the shipped Result_code table, not just any string.
			Assert.True(LocalResultCodes().ContainsKey(outcome.Error.Message));
		}

		[Fact]
		public void RefusedCallReachesCatchWithItsResultCode()
		{
			// session/login needs the sid that bridgelogin handed out; a made-up one is refused.
			string caught = null;
			// Catch turns the failure into an empty stream, so the outcome ends without an Error
			// and only the handler sees the code.
			var outcome = Run(Observable.Catch<DATAPOOL, Exception>(
				ObservableJsonrpcClient.RequestApp("session/login", new object[] { "not-a-session" }, null, null, false),
				ex =>
				{
					caught = ex.Message;
					return Observable.Empty<DATAPOOL>();
				}));

			Assert.Null(outcome.Error);
			Assert.Equal("rc_session_error", caught);
			Assert.True(LocalResultCodes().ContainsKey(caught));
		}

		[Fact]
		public void BattleServerRefusalReachesTheErrorHandler()
		{
			var outcome = Run(ObservableJsonrpcClient.RequestBattle("NoSuchBattleMethod", new object[] { "room" }, null, false));

			Assert.Equal("rc_method_not_found", outcome.Error.Message);
		}

		[Fact]
		public void NoServerIsAConnectionError()
		{
			int closedPort;
			// A host is started and stopped at once, which leaves a port with no listener behind
			// it.
			using (var gone = GameServerHost.Start(0, ServerData()))
			{
				closedPort = gone.Port;
			}
			DatapoolApi.APP_GAME_SERVER_URL = "http://127.0.0.1:" + closedPort + GameServerHost.AppPath;

			var outcome = Run(ObservableJsonrpcClient.RequestApp("session/gamestatus", new object[0], null, null, true));

			Assert.Equal("rc_connection_error", outcome.Error.Message);
		}

		[Fact]
		public void ReplyComesBackAsAFreshDatapoolFoldedIntoRoot()
		{
			// uid and sid are cleared so the checks below can only pass if the reply put them into
			// ROOT; the counter of 3 is a marker the reply does not touch.
			DATAPOOL.ROOT.uid = null;
			DATAPOOL.ROOT.sid = null;
			DATAPOOL.ROOT.notice_friend_request = 3;

			var login = Run(ObservableJsonrpcClient.RequestApp("session/bridge/bridgelogin", new object[] { "native-session", 0 }, null, null, true));

			Assert.Null(login.Error);
			// The reply is its own DATAPOOL object, yet its sid still shows up in ROOT.
			Assert.NotSame(DATAPOOL.ROOT, login.Value);
			Assert.False(string.IsNullOrEmpty(login.Value.sid));
			Assert.Equal((string)ServerPlayer()["userdata"]["uid"], login.Value.uid);
			Assert.Equal(login.Value.sid, DATAPOOL.ROOT.sid);
			// A counter the reply does not carry keeps the pool's value.
			Assert.Equal(3, DATAPOOL.ROOT.notice_friend_request);

			// A real sid from the login is accepted here, where the made-up one is refused.
			var session = Run(ObservableJsonrpcClient.RequestApp("session/login", new object[] { login.Value.sid }, null, null, true));

			Assert.Null(session.Error);
			Assert.Equal(login.Value.uid, session.Value.userdata.uid);
		}

		[Fact]
		public void LocalTablesComeFromTheResourcesFolder()
		{
			var screens = jsonrpc_client.requestJsonSync<Datapool.Staticdata.Screensetting>("Screensetting");
			var shipped = JObject.Parse(File.ReadAllText(Path.Combine(RepoRoot(), "src", "Resources", "Screensetting.json")));

			// Dictionary order is not fixed, so both key lists are sorted before they are
			// compared.
			Assert.Equal(shipped.Properties().Select(p => p.Name).OrderBy(n => n), screens.Keys.OrderBy(n => n));
			// An unknown table name gives null and no exception.
			Assert.Null(jsonrpc_client.requestJsonSync<Datapool.Staticdata.Screensetting>("NoSuchTable"));
		}

		[Fact]
		public void StaticDataLoadFillsRootFromTheServerAndKeepsLocalTables()
		{
			// Result_code is seeded with the local table and the server tables are cleared, so any
			// value they hold afterwards came from the load.
			DATAPOOL.ROOT.Result_code = LocalResultCodes();
			DATAPOOL.ROOT.Photonsvlist = null;
			DATAPOOL.ROOT.PlayerGuardians = null;
			DATAPOOL.ROOT.maintenance = null;
			var loader = StaticDataLoader.Instance();
			var progress = new List<StaticDataLoader.LoadProgress>();

			using (loader.OnLoadProgressObservable().Subscribe(progress.Add))
			{
				RunCoroutine(loader.LoadStaticDataFromCachedZip());
				RunCoroutine(loader.LoadStaticData());
			}

			Assert.Equal(TableIds("Photonsvlist"), DATAPOOL.ROOT.Photonsvlist.Keys.OrderBy(k => k));
			Assert.Equal(TableIds("Player_guardian"), DATAPOOL.ROOT.PlayerGuardians.Keys.OrderBy(k => k));
			Assert.Equal(TableIds("Stagelist"), DATAPOOL.ROOT.Stagelist.Keys.OrderBy(k => k));
			var server = JObject.Parse(File.ReadAllText(Path.Combine(ServerData(), "server.json")));
			Assert.Equal((string)server["maintenance"]["photon_server"], DATAPOOL.ROOT.maintenance.photon_server);
			Assert.Equal((string)server["dataver"], DATAPOOL.ROOT.dataver);
			Assert.True(DATAPOOL.ROOT.Photonsvlist.ContainsKey(DATAPOOL.ROOT.maintenance.photon_server));
			// After the load Result_code has exactly the local keys, no more and no fewer.
			Assert.Equal(LocalResultCodes().Keys.OrderBy(k => k), DATAPOOL.ROOT.Result_code.Keys.OrderBy(k => k));
			Assert.NotEmpty(progress);
			Assert.Equal(0, progress.Last().remainNum);
			// For example, with five steps remainNum runs 4, 3, 2, 1, 0, and each value stays
			// below totalNum.
			Assert.All(progress, p => Assert.True(p.remainNum < p.totalNum));
		}

		[Fact]
		public void NextStartTakesTheTablesKeptFromTheLastLoad()
		{
			var loader = StaticDataLoader.Instance();
			RunCoroutine(loader.LoadStaticData());
			// Clearing the table after a full load means only the cached load can bring it back.
			DATAPOOL.ROOT.Photonsvlist = null;

			RunCoroutine(loader.LoadStaticDataFromCachedZip());

			Assert.Equal(TableIds("Photonsvlist"), DATAPOOL.ROOT.Photonsvlist.Keys.OrderBy(k => k));
		}

		sealed class Outcome<T>
		{
			public T Value;
			public Exception Error;
			/// <summary>
			/// Ended is set on an error or on completion, never on a value, so Run waits for the
			/// stream to end.
			/// </summary>
			public bool Ended;
		}

		// Subscribes and runs frames until the stream ends (value, completion or error).
		static Outcome<T> Run<T>(IObservable<T> stream)
		{
			var outcome = new Outcome<T>();
			// Each value overwrites the last one, so only the final value is kept.
			using (stream.Subscribe(v => outcome.Value = v, e => { outcome.Error = e; outcome.Ended = true; }, () => outcome.Ended = true))
			{
				Assert.True(EngineLoop.RunUntil(() => outcome.Ended, 60f), "the request did not end");
			}
			return outcome;
		}

		// Runs a coroutine on the engine loop, as a screen does with StartCoroutine, until it ends.
		static void RunCoroutine(IEnumerator routine)
		{
			bool done = false;
			// Finish sets the flag only after the inner routine has run to its end.
			MainThreadDispatcher.StartCoroutine(Finish(routine, () => done = true));
			Assert.True(EngineLoop.RunUntil(() => done, 60f), "the coroutine did not end");
		}

		static IEnumerator Finish(IEnumerator routine, Action done)
		{
			yield return routine;
			done();
		}

		static Dictionary<string, Datapool.Staticdata.Result_code> LocalResultCodes()
		{
			return jsonrpc_client.requestJsonSync<Datapool.Staticdata.Result_code>("Result_code");
		}

		static IEnumerable<string> TableIds(string table)
		{
			// These are the keys of the server's static table file, sorted for comparison.
			return JObject.Parse(File.ReadAllText(Path.Combine(ServerData(), "static", table + ".json")))
				.Properties().Select(p => p.Name).OrderBy(n => n);
		}

		static JObject ServerPlayer()
		{
			return JObject.Parse(File.ReadAllText(Path.Combine(ServerData(), "player.json")));
		}

		static string ServerData()
		{
			return Path.Combine(RepoRoot(), "stubs", "GameServer", "data");
		}

		static string RepoRoot([CallerFilePath] string self = "")
		{
			// CallerFilePath fills in this source file's path at compile time; the repo root is
			// two folders above it.
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(self), "..", ".."));
		}
	}
}
