/*
 * Shows one guardian slot of a matching room and holds the per-guardian room data that the slot
 * displays. A caller sets guardian and isNpc first, then calls loadPrefabAsync. That call resets
 * the slot's visuals from the data and, for a filled slot, loads the guardian's 3D prefab. It
 * returns the model, the target RawImage and the static record, and the caller does the rendering.
 * onClickKickButton turns long presses on the slot into the guardian pressed, and
 * MatchingRoomInfoGuardian copies one room-info response entry and resolves its static data
 * lazily.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Datapool.Staticdata;
using Unity.Linq;
namespace Codex.Matching
{
    public class MatchingRoomGuardianCell : Object2D
    {
        [SerializeField]
        RawImage guardianRawImage = null;

        [SerializeField]
        GameObject acceptingView = null;

        [SerializeField]
        GameObject chatMessagePosition = null;

        [SerializeField]
        PartyInfomationsCell partyInfomations = null;

        [SerializeField]
        Image evoleFrameImage = null;

        [SerializeField]
        Text crownNumText = null;

        [SerializeField]
        Image npcIcon;

        IDisposable longPointerDispose;

        /// <summary>
        /// Set by the owner before loadPrefabAsync. Either null or an entry built from a null
        /// response counts as an empty slot (see isNull).
        /// </summary>
        public MatchingRoomInfoGuardian guardian { private get; set; }

        /// <summary>
        /// Read only inside ResetGuardianCell, so a change appears after the next loadPrefabAsync.
        /// </summary>
        public bool isNpc { get; set; }

        /// <summary>
        /// Puts every part of the slot into a known state before a load. An empty slot keeps only
        /// the children whose names start with PartyIndex, plus the accepting view. A filled slot
        /// turns everything on, then hides the raw image, frame, crown badge and NPC icon until the
        /// data below turns them back on.
        /// </summary>
        void ResetGuardianCell()
        {
            if (isNull())
            {
                CodexUtil.DLog("guardian is null");
                gameObject.Children().Where(go => !go.name.StartsWith("PartyIndex")).SetActive(false);
                guardianRawImage.enabled = false;
                acceptingView.SetActive(true);
                evoleFrameImage.enabled = false;
                crownNumText.transform.parent.gameObject.SetActive(false);
                npcIcon.enabled = false;
                return;
            }
            guardianRawImage.enabled = false;
            gameObject.Children().SetActive(true);
            acceptingView.SetActive(true);
			evoleFrameImage.enabled = false;
			crownNumText.transform.parent.gameObject.SetActive(false);
            npcIcon.enabled = false;
            partyInfomations.ResetPartyInfomationsCell(guardian);

            if (guardian.IsFirst == false)
            {
                acceptingView.SetActive(true);
            }

            if (longPointerDispose != null)
                longPointerDispose.Dispose();

            // The evolve frame shows only when some static guardian row has this guardian's DataId
            // as its evo_id. With no such row the frame stays hidden.
            Datapool.Staticdata.Player_guardian guardianData = DATAPOOL.ROOT.Player_guardian.Values.FirstOrDefault(x => x.evo_id == guardian.DataId);

            if (guardianData != null)
            {
                evoleFrameImage.enabled = true;
            }
            
            // The crown badge is capped at two digits: 150 shows as 99 and 5 shows as 5. A value
            // of 0 or less leaves the badge (the text's parent object) hidden, as set above.
            int crown = guardian.Ucrown;
            if (crown > 99)
            {
                crown = 99;
            }

            if (0 < crown)
            {
                crownNumText.text = crown.ToString();
                crownNumText.transform.parent.gameObject.SetActive(true);
            }

            npcIcon.enabled = isNpc;
        }

        bool isNull()
        {
            // A slot is empty both when no guardian was assigned and when the guardian was built
            // from a null response entry.
            return guardian == null || guardian.isNullData == true;
        }

        /// <summary>
        /// Resets first, so the visuals match the current guardian even when nothing is loaded. An
        /// empty slot gets an observable that completes without a value. Otherwise the prefab named
        /// by the static record's prefab3d is loaded from an asset bundle. Only when it arrives is
        /// the accepting view set, hidden for the primary guardian and shown for others, which
        /// overrides the reset that turned it on.
        /// </summary>
        public IObservable<Tuple<GameObject, RawImage, Datapool.Staticdata.Player_guardian>> loadPrefabAsync()
        {
            ResetGuardianCell();

            if (isNull())
            {
                return Observable.Empty<Tuple<GameObject, RawImage, Datapool.Staticdata.Player_guardian>>();
            }

            return AssetLoader.fromAB<GameObject>(guardian.sdata.prefab3d())
                .Select(model => {
                acceptingView.SetActive(!guardian.IsFirst);
                return Tuple.Create(model, this.getRawImage(), guardian.sdata);
            });
        }

		public GameObject AddChatObject(GameObject prefabGo)
		{
			return chatMessagePosition.Add(prefabGo);
		}

        /// <summary>
        /// Each call adds the long-press trigger through SafeAddComponent and returns a stream that
        /// emits the guardian current at press time. The two filters drop presses on an empty slot.
        /// </summary>
        public IObservable<MatchingRoomInfoGuardian> onClickKickButton()
        {
            return gameObject.SafeAddComponent<ObservableLongPointerDownTrigger>()
                .OnLongPointerDownAsObservable().Where(_ => guardian != null)
                .Where(_ => !guardian.isNullData)
                .Select(_ => guardian);
        }

        private RawImage getRawImage()
        {
            return guardianRawImage;
        }

        /// <summary>
        /// Passes the state straight to the party information cell.
        /// </summary>
        public void SetInformationState(PartyInfomationsCell.INFORMATION_STATE state)
        {
            partyInfomations.SetInformationState(state);
        }
    }

    /// <summary>
    /// Flat copy of one guardian entry from a room-info response. It is marked Serializable so
    /// Unity serializes its SerializeField fields.
    /// </summary>
    [Serializable]
    public class MatchingRoomInfoGuardian
    {
        // The nullなやつだったか確認
        public bool isNullData { get; private set; }

        [SerializeField]
        string owner;
        [SerializeField]
        int data_id;
        [SerializeField]
        string name;
        [SerializeField]
        int luck;
        [SerializeField]
        int level;
        [SerializeField]
        string unique_id;
        [SerializeField]
        int x_persona;
        [SerializeField]
        string member_name;
        [SerializeField]
        bool primary;
        [SerializeField]
        bool can_kick;
        [SerializeField]
        guardian_t rawdata;
        //UC数
        [SerializeField]
        int ucrown;

        /// <summary>
        /// A null entry yields an object with isNullData true and every field at its default, which
        /// is why the cell's isNull checks this flag as well as null.
        /// </summary>
        public MatchingRoomInfoGuardian(roominfo_response_guardian_t t)
        {
            if (t == null)
            {
                isNullData = true;
            }
            else
            {
                this.data_id = t.data_id;
                this.owner = t.owner;
                this.name = t.name;
                this.luck = t.luck;
                this.level = t.level;
                this.unique_id = t.unique_id;
                this.x_persona = t.x_persona;
                this.member_name = t.member_name;
                this.primary = t.primary;
                this.can_kick = t.can_kick;
                this.rawdata = t.rawdata;
                this.ucrown = t.ucrown;
            }
        }

        public int DataId
        {
            get { return data_id; }
        }
        public string Owner
        {
            get { return owner; }
        }

        /// <summary>
        /// Falls back to the static record's name when the response gave none, so in that case a
        /// matching static row must exist.
        /// </summary>
        public string Name
        {
            get { return string.IsNullOrEmpty(name) ? sdata.name : name; }
        }

        public string LevelStr
        {
            get { return level.ToString(); }
        }

        public int Level {
            get { return this.level; }
        }

        public string UniqueId
        {
            get { return unique_id; }
        }

        public string TypeName
        {
            get
            {
                // Looks up the Personalitybonus row keyed by x_persona on every read and returns
                // its name.
                return DatapoolFinderEx.findById<Personalitybonus, int>(DATAPOOL.ROOT.Personalitybonus, x_persona).name;
            }
        }

        public bool IsFirst
        {
            get { return this.primary; }
        }

        Datapool.Staticdata.Player_guardian cache_sdata;

        public Datapool.Staticdata.Player_guardian sdata
        {
            get
            {
                // Looked up once by DataId and cached. If the lookup gives null, nothing is cached
                // and the next read looks up again.
                return cache_sdata ?? (cache_sdata = DatapoolFinderEx.findById<Datapool.Staticdata.Player_guardian, int>(DATAPOOL.ROOT.Player_guardian, this.DataId));
            }
        }

        public bool isKickActive
        {
            get { return can_kick; }
        }

        public string PlayerName
        {
            get { return member_name; }
        }

        public PlayerGuardianInfo PInfo
        {
            get
            {
                // Builds a new PlayerGuardianInfo from the raw data on every read.
                return new PlayerGuardianInfo(rawdata);
            }
        }
        public int Ucrown
        {
            get { return this.ucrown; }
        }
    }
}
