/*
 * Wraps Photon player data in a serializable PPlayerInfo snapshot whose owner id comes from the
 * player's custom properties. A comparer treats two snapshots as the same player when their owner
 * ids match. ObservablePun returns placeholder observables.
 */
using System.Collections.Generic;

using ExitGames.Client.Photon;

using Photon;

using UnityEngine;

using UniRx;

namespace Codex {
    public static class ObservablePun {

        public static IObservable<RoomInfo> JoinRoom(string roomName) {
            // Emits a single null RoomInfo and completes, with no network work; CreateRoom below
            // does the same.
            return Observable.Return<RoomInfo>(null);
        }

        public static IObservable<RoomInfo> CreateRoom() {
            return Observable.Return<RoomInfo>(null);
        }
    }
    [System.Serializable]
    public class PPlayerInfo {
        public PPlayerInfo(PhotonPlayer player) {
            photonPlayer = player;
            playerId = player.ID;
            name = player.name;
            isMaster = player.isMasterClient;

            object o;
            // owner stays null when the player has no owner id property or its value is not a
            // string.
            if (player.customProperties.TryGetValue (CustomPropetyKeys.CP_OWNER_ID, out o)) {
                owner = o as string;
            }
        }
        public PhotonPlayer photonPlayer { get; private set; }
        public int playerId;
        public string name;
        public string owner; // player's unique id
        public bool isMaster;
        public override string ToString() {
            return string.Format("[PPlayerInfo: name={0}, owner={1}, isMaster={2}]", name, owner, isMaster);
        }
    }

    public class CustomPropetyKeys {
        public static string CP_PLAYER_NAME = "playername";
        public static string CP_STAGE_NAME = "stagename";
        public static string CP_OWNER_ID = "ownerid";

    }

    /// <summary>
    /// Equality and hashing use only owner, so snapshots of one player taken at different times
    /// compare equal.
    /// </summary>
    public class PPlayerInfoEqualityComparer : IEqualityComparer<PPlayerInfo> {
        public bool Equals(PPlayerInfo self, PPlayerInfo other) {
            return self.owner.Equals(other.owner);
        }
        public int GetHashCode(PPlayerInfo obj) {
            return obj.owner.GetHashCode();
        }
    }
}
