using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Datapool.Staticdata;
using jalraren.battle.v20150427;
using UniRx;
using Unity.Linq;
using UnityEngine;

namespace Codex
{
    /// <summary>
    /// The party's row of battle panels (one PlayerController per guardian, in party order, so a
    /// player timeline entry's who is the panel index). Battle2DController forwards every player
    /// timeline event here; this layer picks the panel and drives its gauges, icons and pop-ups.
    /// It also runs the choice of a friendly target: while BattlePlayer.IsTargetSelect is set the
    /// living panels flash and a tap on one sends the stored ability at that guardian.
    /// </summary>
    public class PlayerLayerController : MonoBehaviour
    {
        /// <summary>Width the panels share (PlayerController.PlayEffect centres on its half).</summary>
        const float StageWidth = 1028f;
        const float SlideDistance = 300f;
        const float SlideTime = 0.3f;
        const float MpDamageTime = 1.5f;

        /// <summary>Template of one panel; a copy is made for each guardian.</summary>
        [SerializeField]
        private PlayerController playerControllerRes;

        [SerializeField]
        private GameObject mpDamageRes;

        private readonly List<PlayerController> playerControllers = new List<PlayerController>();
        private float shownY;
        private bool watchingTargetSelect;

        public PlayerController[] PlayerControllers
        {
            get { return playerControllers.ToArray(); }
        }

        void Awake()
        {
            shownY = transform.localPosition.y;
            if (playerControllerRes != null && playerControllerRes.transform.parent == transform)
                playerControllerRes.gameObject.SetActive(false);
        }

        /// <summary>
        /// From the first panels on (the battle player exists by then), the panels flash as
        /// targets for as long as a friendly target is being chosen.
        /// </summary>
        void WatchTargetSelect()
        {
            if (watchingTargetSelect)
                return;
            watchingTargetSelect = true;
            BattlePlayer.Instance.ObserveEveryValueChanged(b => b.IsTargetSelect)
                .Subscribe(selecting =>
                {
                    if (selecting) ShowTargetMarks();
                    else HideTargetMarks();
                })
                .AddTo(this);
        }

        /// <summary>Builds (or rebuilds) one panel per guardian and shows the layer.</summary>
        public void SetGuardinaInfo(PlayerGuardian_Net[] guardians)
        {
            gameObject.SetActive(true);
            WatchTargetSelect();
            guardians = guardians ?? new PlayerGuardian_Net[0];

            while (playerControllers.Count > guardians.Length)
            {
                var last = playerControllers[playerControllers.Count - 1];
                playerControllers.RemoveAt(playerControllers.Count - 1);
                if (last != null) last.gameObject.Destroy();
            }
            while (playerControllers.Count < guardians.Length)
                playerControllers.Add(CreatePanel(playerControllers.Count));

            for (int i = 0; i < guardians.Length; i++)
            {
                var panel = playerControllers[i];
                panel.guardianIndex = i;
                panel.SetPlayerGuardian(guardians[i]);
                var pos = panel.transform.localPosition;
                pos.x = StageWidth * (i + 0.5f) / guardians.Length;
                panel.transform.localPosition = pos;
            }
        }

        PlayerController CreatePanel(int index)
        {
            var go = gameObject.Add(playerControllerRes.gameObject, TransformCloneType.KeepOriginal);
            go.name = "PlayerController" + index;
            go.SetActive(true);
            var panel = go.GetComponent<PlayerController>();
            panel.OnPointerClickAsObservable()
                .Where(_ => BattlePlayer.Instance.IsTargetSelect)
                .Subscribe(_ => SelectTarget(panel))
                .AddTo(go);
            return panel;
        }

        /// <summary>
        /// A tap on a living panel while a friendly target is chosen: that guardian becomes the
        /// target and the stored ability is sent. Only the player whose turn it is chooses.
        /// </summary>
        void SelectTarget(PlayerController panel)
        {
            var battlePlayer = BattlePlayer.Instance;
            var next = battlePlayer.battleData.NextGuardian;
            if (!next.IsMineTurn || !panel.PlayerGuardian.isAlive || battlePlayer.useAbility == null)
                return;

            battlePlayer.ChangePlayerTarget(panel.guardianIndex);
            battlePlayer.IsTargetSelect = false;
            HideTargetMarks();
            battlePlayer.SendAction(battlePlayer.useAbility.series, DATAPOOL.ROOT.uid);
        }

        void ShowTargetMarks()
        {
            foreach (var panel in playerControllers.Where(p => p.PlayerGuardian != null && p.PlayerGuardian.isAlive))
                panel.ShowTargetMark(true);
        }

        void HideTargetMarks()
        {
            foreach (var panel in playerControllers)
                panel.HideTargetMark();
        }

        /// <summary>Slides the row in from below as the wave banner arrives.</summary>
        public void SetSlideAnimation()
        {
            gameObject.SetActive(true);
            LeanTween.cancel(gameObject);
            var pos = transform.localPosition;
            pos.y = shownY - SlideDistance;
            transform.localPosition = pos;
            LeanTween.moveLocalY(gameObject, shownY, SlideTime).setEase(LeanTweenType.easeOutCubic);
        }

        /// <summary>Rebuilds the panels from a resumed battle's state.</summary>
        public IEnumerator Resume(BattleData battleData)
        {
            SetGuardinaInfo(battleData.PlayerGuardians);
            var pos = transform.localPosition;
            pos.y = shownY;
            transform.localPosition = pos;
            for (int i = 0; i < playerControllers.Count; i++)
            {
                var state = battleData.PlayerGuardians[i].after;
                playerControllers[i].SetCurrentState(state);
                ResetIcons(playerControllers[i], state);
            }
            yield break;
        }

        PlayerController Panel(int index)
        {
            if (index < 0 || index >= playerControllers.Count)
            {
                CodexUtil.WLog("PlayerLayerController: no panel " + index + " of " + playerControllers.Count);
                return null;
            }
            return playerControllers[index];
        }

        public void HP_UP(JALRARENTimeLine t)
        {
            var panel = Panel(t.who);
            if (panel != null) panel.HP_UP(JALRARENTimelineUtil.Before(t), JALRARENTimelineUtil.After(t));
        }

        public void HP_DOWN(JALRARENTimeLine t)
        {
            var panel = Panel(t.who);
            if (panel != null) panel.HP_DOWN(JALRARENTimelineUtil.Before(t), JALRARENTimelineUtil.After(t));
        }

        /// <summary>Item drops picked up: every guardian's hp moves to its state after the catch.</summary>
        public void DROP_HP_UP(itemCatchResponse response)
        {
            if (response == null || response.player_after == null)
                return;
            for (int i = 0; i < response.player_after.Length; i++)
            {
                var panel = Panel(i);
                if (panel != null) panel.SetHpHeal(response.player_after[i].hp);
            }
        }

        public void Damage(JALRARENTimeLine t)
        {
            var panel = Panel(t.who);
            if (panel != null) panel.SetDamage(t);
        }

        public void Heal(JALRARENTimeLine t)
        {
            var panel = Panel(t.who);
            if (panel != null) panel.HealEvent(t.what, JALRARENTimelineUtil.IsCritical(t));
        }

        /// <summary>Pops the mp a guardian lost and completes when the pop-up has played.</summary>
        public IObservable<Unit> MpDamage(JALRARENTimeLine t)
        {
            var panel = Panel(t.who);
            if (panel == null)
                return Observable.ReturnUnit();
            panel.MpDamage(mpDamageRes, t);
            var after = JALRARENTimelineUtil.After(t);
            if (after >= 0) panel.SetMp(after);
            return Observable.Timer(TimeSpan.FromSeconds(MpDamageTime)).AsUnitObservable();
        }

        public void MpUp(JALRARENTimeLine t)
        {
            SetMpFromTimeline(t);
        }

        public void MpDown(JALRARENTimeLine t)
        {
            SetMpFromTimeline(t);
        }

        void SetMpFromTimeline(JALRARENTimeLine t)
        {
            var panel = Panel(t.who);
            var after = JALRARENTimelineUtil.After(t);
            if (panel != null && after >= 0) panel.SetMp(after);
        }

        /// <summary>Mp of the guardian whose turn it is (a cancelled skill gives its mp back).</summary>
        public void SetNewMp(int mp)
        {
            var panel = Panel(BattlePlayer.Instance.battleData.NextGuardianIndex);
            if (panel != null) panel.SetMp(mp);
        }

        public void SpUp(int index, int newSp)
        {
            var panel = Panel(index);
            if (panel != null) panel.SetNewSP(newSp);
        }

        public void SpUp(JALRARENTimeLine t)
        {
            var panel = Panel(t.who);
            var after = JALRARENTimelineUtil.After(t);
            if (panel != null && after >= 0) panel.SetNewSP(after, JALRARENTimelineUtil.IsCritical(t));
        }

        public void SpDown(JALRARENTimeLine t)
        {
            var panel = Panel(t.who);
            var after = JALRARENTimelineUtil.After(t);
            if (panel != null && after >= 0) panel.SetNewSP(after);
        }

        /// <summary>A status took hold: its icon (and its gauge seal, if it seals one).</summary>
        public void StatusIconAdd(JALRARENTimeLine t)
        {
            var panel = Panel(t.who);
            var ability = JALRARENTimelineUtil.SD_Ability(t);
            if (panel == null || ability == null)
                return;
            panel.AddIcon(ability);
            panel.SearedCheck(ability);
        }

        public void StatusIconDel(JALRARENTimeLine t)
        {
            var panel = Panel(t.who);
            if (panel != null) panel.RemoveIcon(JALRARENTimelineUtil.AbilityId(t));
        }

        /// <summary>A status ticks: with one turn or less left its icon flashes.</summary>
        public void StatusIconLive(JALRARENTimeLine t)
        {
            var panel = Panel(t.who);
            if (panel == null)
                return;
            var abilityId = JALRARENTimelineUtil.AbilityId(t);
            if (JALRARENTimelineUtil.After(t) <= 1)
                panel.BuffController().FlashingIcon(abilityId);
            else
                panel.BuffController().DeleteFlashingIcon(abilityId);
        }

        /// <summary>The full state of a guardian: gauges, nameplate and status icons.</summary>
        public void PlayerState(JALRARENTimeLine t)
        {
            var panel = Panel(t.who);
            if (panel == null || t.gdata == null)
                return;
            panel.SetCurrentState(t.gdata);
            ResetIcons(panel, t.gdata);
        }

        /// <summary>Makes the panel's status icons match the state's buffs (hate icons are kept).</summary>
        static void ResetIcons(PlayerController panel, SingleTurnbattleLogs.currentGuardianState state)
        {
            var wanted = (state.buffs ?? new int[0][])
                .Where(b => b != null && b.Length > 0 && b[0] > 0)
                .Select(b => b[0])
                .Distinct()
                .ToList();
            var shown = panel.BuffController().BuffIconIds
                .Where(id => id != BuffIconController.ABILITY_HATE && id != BuffIconController.ABILITY_HATE_TARGET)
                .ToList();
            foreach (var id in shown.Except(wanted))
                panel.RemoveIcon(id);
            foreach (var id in wanted.Except(shown))
            {
                var ability = DATAPOOL.ROOT.Ability.findById(id);
                if (ability == null) continue;
                panel.AddIcon(ability);
                panel.SearedCheck(ability);
            }
        }

        /// <summary>An ability's added effect reached the guardian: its text pops up.</summary>
        public void AbilityHitSucess(JALRARENTimeLine t)
        {
            var panel = Panel(t.who);
            var ability = JALRARENTimelineUtil.SD_Ability(t);
            if (panel != null && ability != null) panel.AppendText(ability);
        }

        public void AbilityResistedEffect(JALRARENTimeLine t)
        {
            var panel = Panel(t.who);
            if (panel != null) panel.AbilityResistedEffect(t.what);
        }

        /// <summary>A last stand held the guardian at the hp it was left with; its text pops up.</summary>
        public void AbLastStand(JALRARENTimeLine t)
        {
            var panel = Panel(t.who);
            if (panel == null)
                return;
            var ability = JALRARENTimelineUtil.SD_Ability(t);
            if (ability != null) panel.AppendText(ability);
            var after = JALRARENTimelineUtil.After(t);
            if (after >= 0) panel.SetNewHp(after);
        }

        /// <summary>The guardian whose turn it is rises out of the row.</summary>
        public void UpPlayerAnimation(int index)
        {
            var panel = Panel(index);
            if (panel != null) panel.UpAnimation();
        }

        public void DownPlayerAnimation(int index)
        {
            var panel = Panel(index);
            if (panel != null) panel.DownAnimation();
        }

        /// <summary>
        /// An enemy turns its anger on one guardian (the entry's what): the guardian gets the
        /// hate mark and a marker flies from the enemy's face to its panel. Completes when the
        /// marker has arrived.
        /// </summary>
        public IObservable<Unit> ObservableAngryTargetAnimation(JALRARENTimeLine t)
        {
            var panel = Panel(t.what);
            if (panel == null)
                return Observable.ReturnUnit();
            return AngryAt(panel, t.who);
        }

        /// <summary>An enemy's anger aimed at the whole party: one marker per living guardian.</summary>
        public IEnumerable<IObservable<Unit>> ObservableAngryTargetsAnimation(JALRARENTimeLine t)
        {
            return playerControllers
                .Where(p => p.PlayerGuardian != null && p.PlayerGuardian.isAlive)
                .Select(p => AngryAt(p, t.who))
                .ToList();
        }

        IObservable<Unit> AngryAt(PlayerController panel, int enemyIndex)
        {
            panel.CreateHateIcon();
            return Observable.FromCoroutine(() => panel.GenerateSpecialActionTargetingFx(enemyIndex));
        }

        /// <summary>An enemy calms down: the hate mark leaves its target (every guardian when the target is unknown).</summary>
        public void Tranquilize(JALRARENTimeLine t)
        {
            if (t.what >= 0 && t.what < playerControllers.Count)
            {
                playerControllers[t.what].RemoveHateTargetIcon();
                return;
            }
            foreach (var panel in playerControllers)
                panel.RemoveHateTargetIcon();
        }

        /// <summary>The chosen action starts: target marks go.</summary>
        public void BeforeExecutionDoTimeline()
        {
            HideTargetMarks();
        }

        public void CancelSelectTarget()
        {
            HideTargetMarks();
        }
    }
}
