// Stand-in for PUN classic's PhotonPlayer (global namespace): a member of a room, identified by
// its actor number (ID), with a name and custom properties; two players are equal when their IDs
// are.
using ExitGames.Client.Photon;
using Newtonsoft.Json.Linq;

public class PhotonPlayer
{
    public readonly bool isLocal;
    string nickName = string.Empty;

    public PhotonPlayer(bool isLocal, int actorID, string name)
    {
        this.isLocal = isLocal;
        ID = actorID;
        nickName = name ?? string.Empty;
    }

    public int ID { get; internal set; }

    public string name
    {
        get => nickName;
        set => nickName = value ?? string.Empty;
    }

    public string NickName
    {
        get => name;
        set => name = value;
    }

    public Hashtable customProperties { get; internal set; } = new Hashtable();

    public bool isMasterClient => PhotonNetwork.masterClient == this;

    // Merges the properties (a null value removes the key); the room hears of it on the loop (a relay
    // room's other clients through the relay, with the player's name).
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null) return;
        PhotonNetwork.Merge(customProperties, propertiesToSet);
        if (PhotonNetwork.room != null)
            PhotonNetwork.SendLater("OnPhotonPlayerPropertiesChanged", new object[] { this, propertiesToSet });
        PhotonNetwork.room?.relay?.Request("props", new JObject { ["target"] = ID, ["props"] = RelayLink.Encode(propertiesToSet), ["name"] = name });
    }

    public override bool Equals(object obj) => obj is PhotonPlayer other && other.ID == ID;

    public override int GetHashCode() => ID;

    public override string ToString() => $"#{ID:00} '{name}'" + (isMasterClient ? "(master)" : "");

    public string ToStringFull() => $"#{ID:00} '{name}' {customProperties.ToStringFull()}";
}
