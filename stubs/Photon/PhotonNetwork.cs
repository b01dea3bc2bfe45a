// Stand-in for PUN classic's PhotonNetwork (global namespace). Nothing outside this machine is
// contacted. Connecting always succeeds. Online, rooms live on the relay that the game-server
// stand-in hosts (RelayLink: reached at the engine's proxy address), which numbers the actors, keeps
// the master client and the properties, and passes RPCs and joins and leaves between the devices; a
// room the relay does not hold, when joined, is taken as another device's whose player is its master
// (the game server's rooms of other players), and RPCs in it reach only the local view. With no proxy
// set there is no relay and rooms live in a table of this process; offline mode keeps its one room
// apart. The answers to each request — state changes and the callbacks PUN sends by name to every
// active script (OnJoinedLobby, OnJoinedRoom, OnPhotonJoinRoomFailed...) — and the relay's events
// come on a later frame of the engine loop, as a server's answer would.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class PhotonNetwork
{
    public static ServerSettings PhotonServerSettings = new ServerSettings();
    public static bool autoJoinLobby = true;
    public static string gameVersion;

    static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
    static readonly Queue<Action> answers = new Queue<Action>();
    static ClientState state = ClientState.PeerCreated;
    static bool offline, hooked;
    static string relay;

    public static AuthenticationValues AuthValues { get; set; }
    public static PhotonPlayer player { get; } = new PhotonPlayer(true, -1, string.Empty);
    public static Room room { get; private set; }
    public static string playerName { get => player.name; set => player.name = value; }

    public static ClientState connectionStateDetailed =>
        offline ? (room != null ? ClientState.Joined : ClientState.ConnectedToMaster) : state;

    public static bool connected => offline || state != ClientState.PeerCreated && state != ClientState.Disconnected
        && state != ClientState.Disconnecting && state != ClientState.ConnectingToMasterserver;

    public static bool connectedAndReady => connected && (offline || state == ClientState.ConnectedToMaster
        || state == ClientState.JoinedLobby || state == ClientState.Joined);

    public static bool insideLobby => !offline && state == ClientState.JoinedLobby;

    public static bool inRoom => room != null && (offline || state == ClientState.Joined);

    public static PhotonPlayer[] playerList => room == null ? new PhotonPlayer[0] : room.players.ToArray();

    public static PhotonPlayer[] otherPlayers => playerList.Where(p => !p.isLocal).ToArray();

    public static PhotonPlayer masterClient => offline ? player : room?.MasterClient;

    public static bool isMasterClient => offline || room != null && room.MasterClient == player;

    // A new run (EngineLoop.Reset): no rooms, no pending answers, the client not connected.
    internal static void Reset()
    {
        room?.relay?.Close();
        RelayLink.Reset();
        PhotonView.Reset();
        relay = null;
        rooms.Clear();
        answers.Clear();
        state = ClientState.PeerCreated;
        offline = false;
        room = null;
        player.ID = -1;
    }

    // Offline mode "connects" at once (OnConnectedToMaster follows); leaving it drops the room.
    public static bool offlineMode
    {
        get => offline;
        set
        {
            if (value == offline) return;
            if (value && connected)
            {
                Debug.LogError("Can't start OFFLINE mode while connected!");
                return;
            }
            offline = value;
            room = null;
            player.ID = -1;
            if (offline) SendLater("OnConnectedToMaster");
        }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (offline) offline = false;
        if (state != ClientState.PeerCreated && state != ClientState.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
            return false;
        }
        PhotonNetwork.gameVersion = gameVersion;
        relay = RelayLink.Address(PhotonServerSettings.ServerAddress);
        state = ClientState.ConnectingToMasterserver;
        Later(() =>
        {
            Send("OnConnectedToPhoton");
            ToMaster();
        });
        return true;
    }

    // On the master server: into the lobby when autoJoinLobby, as PUN classic does.
    static void ToMaster()
    {
        state = ClientState.ConnectedToMaster;
        if (!autoJoinLobby)
        {
            Send("OnConnectedToMaster");
            return;
        }
        state = ClientState.JoinedLobby;
        Send("OnJoinedLobby");
        Send("OnReceivedRoomListUpdate");
    }

    public static void Disconnect()
    {
        if (offline)
        {
            offline = false;
            bool wasInRoom = room != null;
            room = null;
            player.ID = -1;
            state = ClientState.Disconnected;
            Later(() =>
            {
                if (wasInRoom) Send("OnLeftRoom");
                Send("OnDisconnectedFromPhoton");
            });
            return;
        }
        if (state == ClientState.PeerCreated || state == ClientState.Disconnected) return;
        state = ClientState.Disconnecting;
        var left = room;
        Later(() =>
        {
            bool wasInRoom = Leave(left);
            state = ClientState.Disconnected;
            if (wasInRoom) Send("OnLeftRoom");
            Send("OnDisconnectedFromPhoton");
        });
    }

    public static bool JoinLobby()
    {
        if (offline || state != ClientState.ConnectedToMaster) return false;
        state = ClientState.JoinedLobby;
        SendLater("OnJoinedLobby");
        return true;
    }

    public static bool LeaveLobby()
    {
        if (offline || state != ClientState.JoinedLobby) return false;
        state = ClientState.ConnectedToMaster;
        SendLater("OnLeftLobby");
        return true;
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) =>
        Request("CreateRoom", roomName, roomOptions, canJoin: false, canCreate: true);

    public static bool JoinRoom(string roomName) =>
        Request("JoinRoom", roomName, null, canJoin: true, canCreate: false);

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) =>
        Request("JoinOrCreateRoom", roomName, roomOptions, canJoin: true, canCreate: true);

    public static bool JoinRandomRoom()
    {
        if (!ReadyForRoom("JoinRandomRoom")) return false;
        if (offline) return EnterOffline(null, null);
        state = ClientState.Joining;
        Later(() =>
        {
            if (state != ClientState.Joining) return;
            var found = rooms.Values.FirstOrDefault(r => r.open && r.visible && !r.IsFull);
            if (found != null) Enter(found, created: false);
            else Fail("OnPhotonRandomJoinFailed", 32760, "No match found");
        });
        return true;
    }

    // Answered on the next frame, unless the client left the server meanwhile.
    static bool Request(string operation, string roomName, RoomOptions options, bool canJoin, bool canCreate)
    {
        if (!ReadyForRoom(operation)) return false;
        if (offline) return EnterOffline(roomName, options);
        state = ClientState.Joining;
        if (relay != null) RelayJoin(roomName ?? Guid.NewGuid().ToString(), options ?? new RoomOptions(), canJoin, canCreate);
        else Later(() => { if (state == ClientState.Joining) JoinHere(roomName, options, canJoin, canCreate); });
        return true;
    }

    // The relay's room of that name (created when asked and missing); a room it does not hold, joined,
    // is looked up in this process (JoinHere). An answer that finds the client gone from the server
    // leaves the room again.
    static void RelayJoin(string roomName, RoomOptions options, bool canJoin, bool canCreate)
    {
        var request = new JObject
        {
            ["op"] = "join", ["room"] = roomName, ["join"] = canJoin, ["create"] = canCreate, ["max"] = options.maxPlayers,
            ["open"] = options.isOpen, ["visible"] = options.isVisible, ["props"] = RelayLink.Encode(options.customRoomProperties ?? new Hashtable()),
            ["name"] = player.name, ["player"] = RelayLink.Encode(player.customProperties),
        };
        string url = relay;
        RelayLink.Send(url, request, reply =>
        {
            int actor = (int?)reply?["actor"] ?? 0;
            if (state != ClientState.Joining)
            {
                if (actor > 0) RelayLink.Send(url, new JObject { ["op"] = "leave", ["room"] = roomName, ["actor"] = actor }, null);
                return;
            }
            if (actor > 0) Enter(RelayRoom(url, roomName, actor, reply), created: (bool)reply["created"]);
            else if ((int?)reply?["error"] == 32758 && !canCreate) JoinHere(roomName, options, canJoin, canCreate);
            else Fail(canJoin ? "OnPhotonJoinRoomFailed" : "OnPhotonCreateRoomFailed", (short)((int?)reply?["error"] ?? -1),
                (string)reply?["message"] ?? "The relay was not reached.");
        });
    }

    // The joined relay room as the relay answered it: its actors in join order, the local player last.
    static Room RelayRoom(string url, string roomName, int actor, JObject reply)
    {
        var joined = new Room(roomName, new RoomOptions
        {
            maxPlayers = (byte)(int)reply["max"], isOpen = (bool)reply["open"], isVisible = (bool)reply["visible"],
            customRoomProperties = (Hashtable)RelayLink.Decode(reply["props"]),
        });
        foreach (var p in reply["players"].Where(p => (int)p["actor"] != actor))
            joined.players.Add(new PhotonPlayer(false, (int)p["actor"], (string)p["name"]) { customProperties = (Hashtable)RelayLink.Decode(p["props"]) });
        joined.nextActorId = actor;
        joined.relay = new RelayLink(url, roomName, actor, ev => Arrived(joined, ev));
        return joined;
    }

    // The room of that name in this process, as PhotonNetwork answered before the relay.
    static void JoinHere(string roomName, RoomOptions options, bool canJoin, bool canCreate)
    {
        rooms.TryGetValue(roomName ?? string.Empty, out var existing);
        if (existing == null && canJoin && !canCreate && !string.IsNullOrEmpty(roomName))
            existing = rooms[roomName] = RemoteRoom(roomName);
        if (existing == null && canCreate)
        {
            var created = new Room(roomName ?? Guid.NewGuid().ToString(), options);
            rooms[created.name] = created;
            Enter(created, created: true);
        }
        else if (existing != null && canJoin && existing.open && !existing.IsFull) Enter(existing, created: false);
        else if (existing != null && !canJoin) Fail("OnPhotonCreateRoomFailed", 32766, "A game with the specified id already exist.");
        else if (existing == null) Fail("OnPhotonJoinRoomFailed", 32758, "Game does not exist");
        else if (!existing.open) Fail("OnPhotonJoinRoomFailed", 32764, "Game closed");
        else Fail("OnPhotonJoinRoomFailed", 32765, "Game full");
    }

    // A room named by the game server but not made in this process is one that a player outside this
    // process opened (another device): that player is its master client, and the room awaits members.
    static Room RemoteRoom(string roomName)
    {
        var room = new Room(roomName, new RoomOptions { maxPlayers = 4 });
        room.players.Add(new PhotonPlayer(false, room.nextActorId++, string.Empty));
        return room;
    }

    static bool ReadyForRoom(string operation)
    {
        if (offline ? room == null : connectedAndReady && room == null) return true;
        Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations.");
        return false;
    }

    static bool EnterOffline(string roomName, RoomOptions options)
    {
        room = new Room(roomName ?? "offline room", options);
        room.players.Add(player);
        player.ID = room.nextActorId++;
        SendLater("OnCreatedRoom");
        SendLater("OnJoinedRoom");
        return true;
    }

    static void Enter(Room target, bool created)
    {
        room = target;
        player.ID = target.nextActorId++;
        target.players.Add(player);
        state = ClientState.Joined;
        if (created) Send("OnCreatedRoom");
        Send("OnJoinedRoom");
    }

    static void Fail(string callback, short code, string message)
    {
        state = ClientState.JoinedLobby;
        if (!autoJoinLobby) state = ClientState.ConnectedToMaster;
        Send(callback, new object[] { code, message });
    }

    public static bool LeaveRoom()
    {
        if (room == null)
        {
            Debug.LogWarning("PhotonNetwork.LeaveRoom() failed: not in a room.");
            return false;
        }
        if (offline)
        {
            room = null;
            player.ID = -1;
            SendLater("OnLeftRoom");
            return true;
        }
        state = ClientState.Leaving;
        var left = room;
        Later(() =>
        {
            Leave(left);
            Send("OnLeftRoom");
            ToMaster();
        });
        return true;
    }

    // Takes the local player out of the room it was in when it asked to leave (an empty room
    // closes); answers whether it was in one. A room entered since (offline mode's) stays.
    static bool Leave(Room left)
    {
        if (left == null) return false;
        left.players.Remove(player);
        left.relay?.Close();
        if (left.players.Count == 0 && rooms.TryGetValue(left.name, out var r) && r == left)
        {
            rooms.Remove(left.name);
            left.removedFromList = true;
        }
        if (room != left) return true;
        room = null;
        player.ID = -1;
        return true;
    }

    // The master client asks a player to leave; the local player leaves by disconnecting.
    public static bool CloseConnection(PhotonPlayer kickPlayer)
    {
        if (!connected || room == null) return false;
        if (!isMasterClient)
        {
            Debug.LogError("CloseConnection: Only the masterclient can kick another player.");
            return false;
        }
        if (kickPlayer == null)
        {
            Debug.LogError("CloseConnection: No such player connected!");
            return false;
        }
        if (kickPlayer.isLocal) Disconnect();
        else if (room.relay != null) room.relay.Request("kick", new JObject { ["target"] = kickPlayer.ID });
        else if (room.players.Remove(kickPlayer)) SendLater("OnPhotonPlayerDisconnected", kickPlayer);
        return true;
    }

    // An RPC to everyone runs on the local view at once; one via the server runs on the next frame. In
    // a relay room the others get it through the relay (buffered ones also the later joiners); else
    // one to others reaches no one, as no other client shares this process.
    internal static void RPC(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
    {
        if (!connected)
        {
            Debug.LogError("Could not execute RPC " + methodName + ". Not connected.");
            return;
        }
        if (room == null)
        {
            Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
            return;
        }
        if (room.relay != null)
        {
            bool here = target == PhotonTargets.All || target == PhotonTargets.AllBuffered || target == PhotonTargets.MasterClient && isMasterClient;
            if (here) view.Execute(methodName, parameters, player);
            string to = target == PhotonTargets.MasterClient ? "master"
                : target == PhotonTargets.AllViaServer || target == PhotonTargets.AllBufferedViaServer ? "all" : "others";
            if (!(here && to == "master"))
                room.relay.Request("rpc", new JObject
                {
                    ["view"] = view.viewID, ["method"] = methodName, ["to"] = to, ["args"] = RelayLink.Encode(parameters),
                    ["buffered"] = target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered || target == PhotonTargets.AllBufferedViaServer,
                });
            return;
        }
        switch (target)
        {
            case PhotonTargets.All:
            case PhotonTargets.AllBuffered:
                view.Execute(methodName, parameters, player);
                break;
            case PhotonTargets.MasterClient:
                if (isMasterClient) view.Execute(methodName, parameters, player);
                break;
            case PhotonTargets.AllViaServer:
            case PhotonTargets.AllBufferedViaServer:
                Later(() => { if (view != null) view.Execute(methodName, parameters, player); });
                break;
        }
    }

    // A relay event of the room the client is in (RelayLink): a player joined or left (the master
    // switch first, as PUN sends it), properties changed, an RPC came, or the relay no longer holds
    // this client (kicked or timed out), which then leaves as on a disconnect.
    static void Arrived(Room target, JObject ev)
    {
        if (room != target) return;
        int actor = (int?)ev["actor"] ?? 0;
        var sender = target.players.FirstOrDefault(p => p.ID == actor);
        switch ((string)ev["ev"])
        {
            case "join":
                var joined = new PhotonPlayer(false, actor, (string)ev["name"]) { customProperties = (Hashtable)RelayLink.Decode(ev["props"]) };
                target.players.Add(joined);
                Send("OnPhotonPlayerConnected", joined);
                break;
            case "leave":
                if (sender == null) break;
                var master = target.MasterClient;
                target.players.Remove(sender);
                if (target.MasterClient != master) Send("OnMasterClientSwitched", target.MasterClient);
                Send("OnPhotonPlayerDisconnected", sender);
                break;
            case "props":
                var changes = (Hashtable)RelayLink.Decode(ev["props"]);
                int of = (int)ev["target"];
                var owner = target.players.FirstOrDefault(p => p.ID == of);
                if (of == 0)
                {
                    target.Apply(changes, (int?)ev["max"], (bool?)ev["open"], (bool?)ev["visible"]);
                    if (changes.Count > 0) Send("OnPhotonCustomRoomPropertiesChanged", changes);
                }
                else if (owner != null)
                {
                    owner.name = (string)ev["name"];
                    Merge(owner.customProperties, changes);
                    Send("OnPhotonPlayerPropertiesChanged", new object[] { owner, changes });
                }
                break;
            case "rpc":
                var view = PhotonView.Find((int)ev["view"]);
                if (view == null) Debug.LogWarning("Received RPC \"" + ev["method"] + "\" for viewID " + ev["view"] + " but this PhotonView does not exist!");
                else view.Execute((string)ev["method"], (object[])RelayLink.Decode(ev["args"]), sender ?? new PhotonPlayer(false, actor, string.Empty));
                break;
            case "gone":
                Disconnect();
                break;
        }
    }

    internal static void Merge(Hashtable into, Hashtable changes)
    {
        foreach (var pair in changes.ToArray())
        {
            if (pair.Value == null) into.Remove(pair.Key);
            else into[pair.Key] = pair.Value;
        }
    }

    // Queues a callback to every active script, delivered on the next frame.
    internal static void SendLater(string callback, object argument = null) =>
        Later(() => { if (argument == null) Send(callback); else Send(callback, argument); });

    static void Later(Action answer)
    {
        answers.Enqueue(answer);
        if (hooked) return;
        hooked = true;
        EngineLoop.FrameStarted += () =>
        {
            int count = answers.Count;
            for (int i = 0; i < count; i++) answers.Dequeue()();
        };
    }

    static void Send(string callback) => Send(callback, null, false);

    static void Send(string callback, object argument) => Send(callback, argument, true);

    static void Send(string callback, object argument, bool withArgument)
    {
        var objects = UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>().Select(b => b.gameObject).Distinct().ToArray();
        foreach (var go in objects)
        {
            if (go == null) continue;
            if (withArgument) go.SendMessage(callback, argument, SendMessageOptions.DontRequireReceiver);
            else go.SendMessage(callback, SendMessageOptions.DontRequireReceiver);
        }
    }
}
