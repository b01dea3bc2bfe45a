// Stand-in for PUN classic's RoomInfo and Room (global namespace): a room of the stand-in's own
// process or the client's copy of a relay room, with its players (the first to join is master
// client), limits and custom properties; in a relay room changes go to the relay too.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Newtonsoft.Json.Linq;

public class RoomInfo
{
    public string name { get; internal set; }
    public Hashtable customProperties { get; internal set; } = new Hashtable();
    public int maxPlayers { get; internal set; }
    public bool open { get; internal set; } = true;
    public bool visible { get; internal set; } = true;
    public bool removedFromList { get; internal set; }
    public virtual int playerCount { get; internal set; }

    public override string ToString() =>
        $"Room: '{name}' {(visible ? "visible" : "hidden")},{(open ? "open" : "closed")} {maxPlayers} max, {playerCount} players.";

    public string ToStringFull() => ToString() + " customProps: " + customProperties.ToStringFull();
}

public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int nextActorId = 1;
    internal RelayLink relay;

    internal Room(string name, RoomOptions options)
    {
        this.name = name;
        options = options ?? new RoomOptions();
        base.maxPlayers = options.maxPlayers;
        base.open = options.isOpen;
        base.visible = options.isVisible;
        if (options.customRoomProperties != null) PhotonNetwork.Merge(customProperties, options.customRoomProperties);
    }

    public new int maxPlayers { get => base.maxPlayers; set { base.maxPlayers = value; Tell(null, "max", value); } }
    public new bool open { get => base.open; set { base.open = value; Tell(null, "open", value); } }
    public new bool visible { get => base.visible; set { base.visible = value; Tell(null, "visible", value); } }
    public override int playerCount => players.Count;

    internal PhotonPlayer MasterClient => players.Count == 0 ? null : players[0];

    internal bool IsFull => maxPlayers > 0 && players.Count >= maxPlayers;

    // Merges the properties (a null value removes the key); members hear of it on the loop.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null) return;
        PhotonNetwork.Merge(customProperties, propertiesToSet);
        if (PhotonNetwork.room == this) PhotonNetwork.SendLater("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
        Tell(propertiesToSet, null, null);
    }

    // Sends a change of the room's properties or of one limit to the relay (a relay room only).
    void Tell(Hashtable properties, string limit, JToken value)
    {
        var change = new JObject { ["target"] = 0, ["props"] = RelayLink.Encode(properties ?? new Hashtable()) };
        if (limit != null) change[limit] = value;
        relay?.Request("props", change);
    }

    // A change another client made, as the relay passed it on.
    internal void Apply(Hashtable properties, int? max, bool? isOpen, bool? isVisible)
    {
        PhotonNetwork.Merge(customProperties, properties);
        base.maxPlayers = max ?? base.maxPlayers;
        base.open = isOpen ?? base.open;
        base.visible = isVisible ?? base.visible;
    }
}
