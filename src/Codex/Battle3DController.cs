/*
 * Drives the 3D side of a battle: it loads the field, cameras and guardian models, then turns
 * timeline events into motions, hit effects, voices and camera work. Start loads the map, the main
 * and special-attack cameras, the special-attack space model and the effect generator.
 * StageInitialize builds the players and waits for the effect generator, and EnemySpawn or
 * RebuildBatttleStage build the enemies. Timeline handlers such as AbilityUse, AbilityHit,
 * StateEffectUpdate and PlayDeathMotion then run as coroutines. They share the players and enemys
 * arrays and the targets map, where key 0 holds players and key 1 holds enemies, indexed by each
 * controller's index, and they wait on UniRx subjects that are completed from motion-end or load
 * callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityStandardAssets.ImageEffects;
using Unity.Linq;
using jalraren.battle.v20150427;
using DG.Tweening;

namespace Codex
{
    public class Battle3DController : MonoBehaviour
    {
        /// <summary>
        /// Sound effect id that ApplyBossDeadFx loads and plays when the boss-defeat slow motion
        /// starts.
        /// </summary>
        const  int SE_ID = 219;

        #region const
        public static readonly float TapRayDistance  = 10000f;
        public static readonly string PlayerGuardianLayerName = "PlayerGuardian";
        public static readonly string PlayerGuardianCameraName = "PlayerGuardianCamera";
        /// <summary>
        /// Distance in front of the special camera position at which ApplyPlayerSpecialCameraWork
        /// places its extra copy of the player guardian.
        /// </summary>
        private static readonly float CamToPlayerDistance = 13f;
        public static readonly string GuardianPrefabDirPathName = "ArtModels/Guardians/Prefab/";
        #endregion

        #region public, internal fields
        public GameObject battleMap;
        public CollectDropItems collectDropItems;
        public GameObject PlayerSideEffectCamera;
        /// <summary>
        /// Created lazily by OnApplyPlayerSpecialCameraWorkObservable; until then the true and
        /// false notifications in ApplyPlayerSpecialCameraWork are skipped.
        /// </summary>
        Subject<bool> OnApplyPlayerSpecialCameraWork;
        #endregion

        #region private, protected fields
        /// <summary>
        /// Every enemy GameObject created by AssignGuardianObjAsEnemy is added here. EnemySpawn and
        /// RebuildBatttleStage poll its Count, and ArrangeStageObjects turns it into the
        /// index-ordered enemys array.
        /// </summary>
        private readonly ReactiveCollection<GameObject> enemysCollection = new ReactiveCollection<GameObject>();
        private EnemyGuardian_Net[] currentEnemyGuardian_Net;
        private PlayerGuardian_Net[] playerGuardian_Net;
        
        private readonly ReactiveCollection<GameObject> playersCollection = new ReactiveCollection<GameObject>();
        /// <summary>
        /// Side-indexed guardian arrays: StageInitialize stores players under key 0 and
        /// ArrangeStageObjects replaces key 1 with enemys. Timeline handlers look up
        /// targets[t.side_int][t.who], so both keys must be filled before any hit, death or drop
        /// event arrives.
        /// </summary>
        private readonly Dictionary<int, GameObject[]> targets = new Dictionary<int, GameObject[]>();
        /// <summary>
        /// Guardian ids whose get screen has already been pushed, so CreateGuardianGetScreen opens
        /// it at most once per id.
        /// </summary>
        private readonly List<int> knownGuardian = new List<int>();
        private BattleMainCamera battleCamera;
        private SpecialAttackCamera specialAttackCameraForPlayer;
        /// <summary>
        /// One camera object per player slot, filled by SetOnePlayerGuardian at the player's index;
        /// a fifth player would not fit in the four slots.
        /// </summary>
        private readonly GameObject[] playerCameraGameObjects = new GameObject[4];
        private BattleEffectGenerator fxGenerator = null;
        
        private GameObject specialAttackSpaceModel;
        /// <summary>
        /// When set, EnemySpawn waits one frame, disposes it and clears it before rebuilding
        /// enemies.
        /// </summary>
        private IDisposable playerFacePosUpdateSubscription = null;
        private readonly  float StageStartCameraZoomToEnemyCutSceneTime = 5.0f;
        private readonly  float StageStartCameraFadeInTime              = 2.0f;
        private readonly  float CameraworEndkTime                       = 2.0f;
        private bool isStartVoiceMute = true;
        private Subject<EnemyGuardian_Net> OnBossAppearZoomInTiming;

        /// <summary>
        /// Returns map_n_id when the user's period_time is nonzero and map_id otherwise, for the
        /// area whose id is the current stage id. Any missing area table, area entry or user data
        /// logs an error and falls back to 1, and Start uses the result as the Battlefieldsetting
        /// key.
        /// </summary>
        public int battleFieldIndex
        {
            get
            {
                if(DATAPOOL.ROOT.Areainfo != null)
                {
                    var areainfomations = DatapoolFinderEx.findById(DATAPOOL.ROOT.Areainfo, BattlePlayer.Instance.battleData.StageId);
                    if(areainfomations != null)
                    {
                        if(DATAPOOL.ROOT.userdata != null)
                        {
                            return (DATAPOOL.ROOT.userdata.period_time != 0) ?  areainfomations.map_n_id : areainfomations.map_id;
                        }else{
                            CodexUtil.ELog("userdataIsNull.");
                            return 1;
                        }
                    }
                    else
                    {
                        CodexUtil.ELog("InvalidBattleFieldIndex ");
                        return 1;
                    }
                }else{
                    CodexUtil.ELog("InvalidBattleFieldIndex");
                    return 1;
                }
            }
        }

        public struct HitInfo
        {
            public JALRARENTimeLine Damage;
            public int AbilityId;
            public int[] GuardianIds;
        }

        public class ActionTimingInfo
        {
            public JALRARENTimeLine Action;
            public bool IsPlayerAction;
        }

        /// <summary>
        /// True only when the ability exists and its hitfx_disp_type is 1, the case
        /// AbilityOneHitForAll handles; an unknown ability id gives false.
        /// </summary>
        private bool IsEntireTargetsAction(int abilityId)
        {
            var ret = false;
            var ability = GetAbility(abilityId);
            if (ability != null && 1 == ability.hitfx_disp_type){
                ret = true;
            }
            return ret;
        }

        private readonly Subject<Tuple<int,Vector2>> tapAction = new Subject<Tuple<int,Vector2>>();

        private UnityEngine.GameObject[] enemys;
        private UnityEngine.GameObject[] players;

        public BattleMainCamera BattleCamera
        {
            get { return battleCamera; }
        }

        public SpecialAttackCamera SpecialAttackCamForPlayer
        {
            get { return specialAttackCameraForPlayer; }
        }

        public BattleEffectGenerator FxGenerator
        {
            get { return fxGenerator; }
        }

        public GameObject[] PlayerCameraGameObjects
        {
            get { return playerCameraGameObjects; }
        }

        /// <summary>
        /// Shows the first renderGuardianNum guardians of a side and hides the rest; with three
        /// enemies and renderGuardianNum 1, slot 0 is visible and slots 1 and 2 are hidden. A null
        /// side array does nothing.
        /// </summary>
        public void SetRenderGuardianNum(bool isPlayer, int renderGuardianNum)
        {
            var guardianObjs = (isPlayer) ? this.players : this.enemys;
            if(guardianObjs != null)
            {
                for(var i=0; i< guardianObjs.Length; ++i)
                {
                    if(i < renderGuardianNum){
                        guardianObjs[i].GetComponent<GuardianController>().SetVisibility(true);
                    }else{
                        guardianObjs[i].GetComponent<GuardianController>().SetVisibility(false);
                    }
                }
            }
        }

        #endregion

        #region protected, internal methods

        /// <summary>
        /// Apply status effect & state updates of each guardians
        /// </summary>
        /// <param name="observer">Observer.</param>
        /// <param name="timeline">Timeline.</param>
        public IEnumerator AbilityDiffered(IObserver<JALRARENTimeLine[]> observer, JALRARENTimeLine[] timeline)
        {
            // The whole timeline goes to StateEffectUpdate once for player infection and once more
            // for enemy infection, so a timeline that affects both sides runs the effect pass
            // twice, one after the other.
            if (timeline.IsPlayerInfected())
            {
                yield return StartCoroutine(StateEffectUpdate(observer, timeline));
            }
            if (timeline.IsEnemyInfected())
            {
                yield return StartCoroutine(StateEffectUpdate(observer, timeline));
            }
            // Completion is sent only after the state effect passes finish, so subscribers see
            // every grouped event first.
            observer.OnCompleted();

            yield break;
        }

        public IEnumerator PushObserver(IObserver<JALRARENTimeLine[]> observer, JALRARENTimeLine[] timeline)
        {
            // Hit and deferred-ability entries are left out because AbilityHit,
            // AbilityOneHitForAll and StateEffectUpdate play them directly. The remaining entries
            // are grouped by event kind and sent as one array per kind, without completing the
            // observer.
            var grouping = timeline.Where(t => t.does != CDXstorytype.ABILITY_HIT)
                                    .Where(t => t.does != CDXstorytype.ABILITY_DIFFERED)
                                    .GroupBy(t => t.does);

            foreach (var g in grouping)
            {
                observer.OnNext(g.ToArray());
            }

            yield break;
        }

        /// <summary>
        /// Starts one AbilityHit per timeline 0.2 seconds apart, so three timelines start at 0, 0.2
        /// and 0.4 seconds, then waits for all of them. Only the last timeline clears drop items,
        /// and only the first plays camera work, which is dropped entirely when any timeline
        /// contains a boss death.
        /// </summary>
        public IEnumerator AbilityOrderHitForAll(IObserver<JALRARENTimeLine[]> observer, List<JALRARENTimeLine[]> timelineList)
        {
            var deathBoss = timelineList.Any(x => x.Any(y => y.does == CDXstorytype.DEATH_BOSS));
            var coroutineList = new List<Coroutine>();

            foreach(var timeline in timelineList)
            {
                // Reference comparison: a list that holds the same array twice would mark both
                // places as first or last.
                var clearDropItems = (timeline == timelineList.Last());
                var playCameraWork = (timeline == timelineList.First());

                if (deathBoss) {
                    playCameraWork = false;
                }

                var coroutine = StartCoroutine(AbilityHit(observer, timeline, clearDropItems, playCameraWork));

                coroutineList.Add(coroutine);

                yield return new WaitForSeconds(0.2f);

            }

            // Waiting happens only after all hits have started, so the staggered hits overlap
            // instead of running one after another.
            foreach(var coroutine in coroutineList)
            {
                yield return coroutine;    
            }
        }

        /// <summary>
        /// One hit for every target of the timeline (hitfx_disp_type 1): the hit effect of the
        /// first hit entry plays once, then all targets react together, each with its death motion
        /// when it died and its hit motion otherwise. Drop items are collected once after deaths.
        /// </summary>
        public IEnumerator AbilityOneHitForAll(IObserver<JALRARENTimeLine[]> observer, JALRARENTimeLine[] timeline)
        {
            // With no hit entries the remaining events are still pushed to the observer so the
            // caller's stream keeps moving.
            var hits = timeline.Where(x => x.does == CDXstorytype.ABILITY_HIT).ToArray();
            if (hits.Length == 0)
            {
                StartCoroutine(PushObserver(observer, timeline));
                yield break;
            }

            var ability = hits[0].SD_Ability();
            // The hit effect starts before the motion delay; its coroutine is awaited only at the
            // end so the effect and the reactions overlap.
            var hitFxCoroutine = GenerateHitEffect(hits[0], IsInDeathBossTimeLine(timeline), true);

            yield return new WaitForSeconds(GetHitMotionDelayTime(ability, JALRARENTimelineUtil.IsPlayer(hits[0])));

            StartCoroutine(PushObserver(observer, timeline));

            if (StaticDataExt.IsDamage(ability))
            {
                var deaths = timeline.Where(x => x.does == CDXstorytype.DEATH || x.does == CDXstorytype.DEATH_BOSS).ToArray();
                var motions = new List<Coroutine>();
                foreach (var hit in hits)
                {
                    // A death is matched to a hit by side and slot, so each target plays either
                    // its death motion or its hit motion, never both.
                    var death = deaths.FirstOrDefault(x => x.side == hit.side && x.who == hit.who);
                    motions.Add(death != null
                        ? StartCoroutine(PlayDeathMotion(death, true))
                        : StartCoroutine(PlayHitMotion(hit, hit.side == CDXsidecode.PLAYER)));
                }
                foreach (var motion in motions)
                {
                    yield return motion;
                }
                if (deaths.Length > 0)
                {
                    collectDropItems.CollectAllDropItems();
                }
            }
            else
            {
                yield return new WaitForSeconds(1f);
            }

            yield return hitFxCoroutine;
        }

        /// <summary>
        /// True when any entry is a boss death; callers use it to stop hit effects from running
        /// camera work during the boss-defeat scene.
        /// </summary>
        private bool IsInDeathBossTimeLine(JALRARENTimeLine[] timeline)
        {
            if (timeline == null) { return false; }

            var first = timeline.FirstOrDefault(x => x.does == CDXstorytype.DEATH_BOSS);
            return first != null;
        }

        /// <summary>
        /// Plays one target's reaction. It uses the first hit entry for the effect and delay, then
        /// plays the first death entry, if any, instead of the hit motion. Non-damage abilities
        /// simply wait one second. The hit effect coroutine is awaited last so the method ends only
        /// after the effect finishes.
        /// </summary>
        public IEnumerator AbilityHit(IObserver<JALRARENTimeLine[]> observer, JALRARENTimeLine[] timeline, bool clearDropItems, bool playCameraWork)
        {
            var abilityHit = timeline.FirstOrDefault(x => x.does == CDXstorytype.ABILITY_HIT);

            if (abilityHit == null)
            {
                StartCoroutine(PushObserver(observer, timeline));
                yield break;
            }

            var ability = abilityHit.SD_Ability();

            var hitFxCoroutine = GenerateHitEffect(abilityHit, IsInDeathBossTimeLine(timeline), playCameraWork);

            // The delay lets the effect land before the reaction; it is zero when the ability does
            // no damage or has no hit effect, as GetHitMotionDelayTime shows.
            yield return new WaitForSeconds(GetHitMotionDelayTime(ability, JALRARENTimelineUtil.IsPlayer(abilityHit)));

            StartCoroutine(PushObserver(observer, timeline));

            if(StaticDataExt.IsDamage(ability))
            {
                var deathArray = timeline.Where(x => x.does == CDXstorytype.DEATH || x.does == CDXstorytype.DEATH_BOSS).ToArray();
                if(deathArray.Length > 0) {
                    yield return StartCoroutine(PlayDeathMotion(deathArray.First(), true));
                    // Drop items are collected only when this timeline was marked to clear them
                    // and someone actually died.
                    if (clearDropItems)
                    {
                      collectDropItems.CollectAllDropItems();
                    }
                }else{
                    yield return StartCoroutine(PlayHitMotion(abilityHit, abilityHit.side == CDXsidecode.PLAYER));   
                }
            }else{
                yield return new WaitForSeconds(1f);
            }

            yield return hitFxCoroutine;
        }

        /// <summary>
        /// Starts a drop-item collection at each entry's guardian, using the main camera for screen
        /// placement; it does not wait for the collection to finish.
        /// </summary>
        public IEnumerator ItemDrop(JALRARENTimeLine[] timeline)
        {
            for (int i = 0; i < timeline.Length; ++i)
            {
                var t = timeline[i];
                collectDropItems.StartDropItemCollection(targets[t.side_int][t.who], battleCamera.Camera, t);
            }
            yield break;
        }

        /// <summary>
        /// Uses the first RUN_AWAY entry. It plays and waits out its hit effect, pauses 0.85
        /// seconds, then runs GorusuraNigeru on the enemy in that slot and waits until its
        /// motion-end callback fires. Throws when no RUN_AWAY entry exists, because First has
        /// nothing to return.
        /// </summary>
        public IEnumerator RunAway(JALRARENTimeLine[] timeline)
        {
            System.Collections.Generic.IEnumerable<JALRARENTimeLine> awayTimeline = timeline.Where(x => x.does == CDXstorytype.RUN_AWAY);
            JALRARENTimeLine t = awayTimeline.First();
            var hitFxCoroutine = GenerateHitEffect(t, IsInDeathBossTimeLine(timeline), true);

            yield return hitFxCoroutine;

            yield return new WaitForSeconds(0.85f);

            var wait = new UniRx.Subject<Unit>();
            Action afterNigeru = (() => {
                wait.OnNext(Unit.Default);
                wait.OnCompleted();
            });
            GorusuraNigeru(enemys[t.who], afterNigeru);

            yield return wait.StartAsCoroutine();
            yield break;
        }

        /// <summary>
        /// Looks the effect up by its id as a string key. An unknown nonzero id logs a warning and
        /// falls back to entry "1", while id 0 without an entry returns null, which callers treat
        /// as "no invoke effect".
        /// </summary>
        private InvokeEffect GetInvokeEffect(int invokeFxId)
        {
            InvokeEffect invokedEffect = null;

            if (DATAPOOL.ROOT.InvokeEffect.ContainsKey(invokeFxId.ToString()))
            {
                invokedEffect = DATAPOOL.ROOT.InvokeEffect[invokeFxId.ToString()];
            }
            else
            {
                if (invokeFxId != 0)
                {
                    CodexUtil.WLog("InvokeFxId is Invalid " + invokeFxId);
                }
                invokedEffect = (invokeFxId != 0) ? DATAPOOL.ROOT.InvokeEffect["1"] : null;
            }

            return invokedEffect;
        }

        public enum AbilityUseCutSceneType
        {
            None,
            PlayerAbilityUse,
            EnemyAbilityUse,
            PlayerSpecialAttack,
            EnemySpecialAttack,
            PlayerSpecialCameraWork,
        }

        /// <summary>
        /// Wires the acting guardian's effect and hit callbacks, then starts the cut-scene chosen
        /// by GetAbilityUseCutSceneType. Player special attacks and special camera work are
        /// awaited; the other three start and run on their own. In every case the coroutine ends
        /// when the actor's hit callback fires, not when its motion ends. Throws when the timeline
        /// has no ABILITY_USE entry.
        /// </summary>
        public IEnumerator AbilityUse(JALRARENTimeLine[] timeline)
        {
            JALRARENTimeLine t = timeline.First(x => x.does == CDXstorytype.ABILITY_USE);
            var actorSideObjects = t.IsPlayer() ? players : enemys;
            var actor = actorSideObjects[t.who].GetComponent<GuardianController>();

            var ability = t.SD_Ability();
            int invokedEffectNum = 0;

            var invokeFx = GetInvokeEffect(ability.invokefx_id);

            var isSpecialAttack = ability.IsSpecial();
            var isPlayerAction = t.IsPlayer();

            //各モードの演出を呼び分け
            var cutSceneType = GetAbilityUseCutSceneType(isPlayerAction, ability);

            // Old callbacks are cleared first so actions registered for a previous ability do not
            // fire again.
            actor.ClearRegisterdAction();
            // Each effect event spawns the attack effect for that invoke number; during a special
            // attack it first stops tweens on the special camera so they do not move it while
            // effects play. invokedEffectNum is shared across calls and advanced by the generator.
            actor.OnEffectActionList.Add((invokeNum) => {
                if (isSpecialAttack)
                {
                    LeanTween.cancel(specialAttackCameraForPlayer.gameObject);
                }

                fxGenerator.GenerateAttackEffectGameObject(actor.gameObject, invokeFx, invokeNum, ref invokedEffectNum, isPlayerAction);
            });

            // Completed once by the actor's hit event; the final wait in this method depends on
            // it.
            var hitWaitTask = new Subject<UniRx.Unit>();

            Action onHitAction = () =>
            {
                hitWaitTask.OnNext(Unit.Default);
                hitWaitTask.OnCompleted();
            };

            actor.OnHitActionList.Add(onHitAction);

            switch (cutSceneType)
            {
                case AbilityUseCutSceneType.PlayerAbilityUse:
                    StartCoroutine(ApplyPlayerAbilityUse(invokeFx, actor, ability));
                break;
                case AbilityUseCutSceneType.EnemyAbilityUse:
                    StartCoroutine(ApplyEnemyAbilityUse(invokeFx, actor, ability));
                break;
                case AbilityUseCutSceneType.PlayerSpecialAttack:
                    yield return StartCoroutine(ApplyPlayerSpecialAttack(invokeFx, actor, ability));
                break;
                case AbilityUseCutSceneType.EnemySpecialAttack:
                    StartCoroutine(ApplyEnemySpecialAttack(invokeFx, actor, ability, t.IsBoss()));
                break;
                case AbilityUseCutSceneType.PlayerSpecialCameraWork:
                    yield return StartCoroutine(ApplyPlayerSpecialCameraWork(invokeFx, actor, ability, battleMap));
                break;
                default:
                    CodexUtil.ELog("AbilityUseCutSceneTypeError " + cutSceneType);
                break;
            }
            yield return hitWaitTask.StartAsCoroutine();

            yield break;
        }

        /// <summary>
        /// Player actions check IsSpecial before IsSpecialCameraMode, so an ability flagged as both
        /// gets the special attack scene. Enemy actions choose only between the special and normal
        /// scenes, so the result is never None.
        /// </summary>
        AbilityUseCutSceneType GetAbilityUseCutSceneType(bool isPlayerAction, Datapool.Staticdata.Ability ability)
        {
            var ret = AbilityUseCutSceneType.None;
            if(isPlayerAction)
            {
                if(ability.IsSpecial())
                {
                    ret = AbilityUseCutSceneType.PlayerSpecialAttack;
                }
                else if(ability.IsSpecialCameraMode())
                {
                    ret = AbilityUseCutSceneType.PlayerSpecialCameraWork;
                }
                else
                {
                    ret = AbilityUseCutSceneType.PlayerAbilityUse;
                }
            }else{
                if(ability.IsSpecial())
                {
                    ret = AbilityUseCutSceneType.EnemySpecialAttack;
                }
                else
                {
                    ret = AbilityUseCutSceneType.EnemyAbilityUse;
                }
            }
            return ret;
        }

        /// <summary>
        /// Plays the motion, the ability voice and camera work on the main camera, then waits for
        /// the motion to end. When the invoke effect has no background color id but does darken the
        /// background, the end callback restores the environment color.
        /// </summary>
        IEnumerator ApplyPlayerAbilityUse(InvokeEffect invokeFx, GuardianController actor, Datapool.Staticdata.Ability ability)
        {
            var motionWait = new Subject<Unit>();
            Action motionEndTask = () => {

                if (invokeFx != null && invokeFx.bg_color_id == 0)
                {
                    if (invokeFx.bg_dark_change != 0)
                    {
                        fxGenerator.RestoreAllEnvColor(battleCamera, BattleEffectGenerator.LightColorRestoreSpanAfterAbilityUse);
                    }
                }

                motionWait.OnNext(Unit.Default);
                motionWait.OnCompleted();
            };

            actor.PlayMotion(ability.action_id, motionEndTask);
            SingletonBase<VoicePlayer>.Instance.Play(actor.VoiceId, actor.GetAbilityUseVoiceType(ability));
            SetAbilityUseCameraWork(actor, true, ability, invokeFx);
            yield return motionWait.StartAsCoroutine();
        }
        /// <summary>
        /// Same as the player path, but dims the background through ApplyDimBackGround, makes the
        /// camera follow the actor's face, and plays no voice.
        /// </summary>
        IEnumerator ApplyEnemyAbilityUse(InvokeEffect invokeFx, GuardianController actor, Datapool.Staticdata.Ability ability)
        {
            var motionWait = new Subject<Unit>();
            Action motionEndTask = () => {

                if (invokeFx != null && invokeFx.bg_color_id == 0)
                {
                    if (invokeFx.bg_dark_change != 0)
                    {
                        fxGenerator.RestoreAllEnvColor(battleCamera, BattleEffectGenerator.LightColorRestoreSpanAfterAbilityUse);
                    }
                }

                motionWait.OnNext(Unit.Default);
                motionWait.OnCompleted();
            };

            actor.PlayMotion(ability.action_id, motionEndTask);

            ApplyDimBackGround(invokeFx, actor, ability);
            SetAbilityUseFaceFollowCameraWork(actor);
            SetAbilityUseCameraWork(actor, false, ability, invokeFx);
            yield return motionWait.StartAsCoroutine();
        }

        /// <summary>
        /// Turns on the full-screen 3D image, waits 0.5 seconds, plays the voice and builds the
        /// special-attack stage. After 1.25 seconds more it starts the motion with the stage's
        /// restore action as its end callback, so the normal stage returns only when the motion
        /// ends. The method itself returns one frame after the motion starts.
        /// </summary>
        IEnumerator ApplyPlayerSpecialAttack(InvokeEffect invokeFx, GuardianController actor, Datapool.Staticdata.Ability ability)
        {
            BattlePlayer.Instance.Controller2D.FullScreen3dImage.SetActive(true);
            Action motionEndTask = null;
            yield return new WaitForSeconds(0.5f);
            SingletonBase<VoicePlayer>.Instance.Play(actor.VoiceId, actor.GetAbilityUseVoiceType(ability));
            motionEndTask = ApplyPlayerSpecialAttackStage(actor, players, specialAttackCameraForPlayer, battleCamera, 0.5f);
            yield return new WaitForSeconds(1.25f);
            actor.PlayMotion(ability.action_id, motionEndTask);

            ApplyDimBackGround(invokeFx, actor, ability);
            SetAbilityUseCameraWork(actor, true, ability, invokeFx);
            yield return null;
        }

        /// <summary>
        /// The returned action becomes the motion-end callback. The shown
        /// ApplyEnemySpecialAttackMode returns null and undoes its zoom on its own timer instead.
        /// Only bosses speak the ability voice here.
        /// </summary>
        IEnumerator ApplyEnemySpecialAttack(InvokeEffect invokeFx, GuardianController actor, Datapool.Staticdata.Ability ability, bool isBoss)
        {
            Action motionEndTask = ApplyEnemySpecialAttackMode(actor, battleCamera, ability.action_id);
            actor.PlayMotion(ability.action_id, motionEndTask);

            if (isBoss)
            {
                SingletonBase<VoicePlayer>.Instance.Play(actor.VoiceId, actor.GetAbilityUseVoiceType(ability));
            }

            ApplyDimBackGround(invokeFx, actor, ability);
            SetAbilityUseFaceFollowCameraWork(actor);
            yield return null;
        }

        /// <summary>
        /// Moves the main camera to the map's SpCamObj point and spawns a second copy of the actor
        /// on the Default layer, 13 units in front of it on the ground and facing the camera. Both
        /// models play the motion, and the copy emits the effects. The hit callback destroys the
        /// copy and its effects, returns the camera to its saved pose, restores colors, sends false
        /// and releases the final wait.
        /// </summary>
        IEnumerator ApplyPlayerSpecialCameraWork(InvokeEffect invokeFx, GuardianController actor, Datapool.Staticdata.Ability ability, GameObject battleMap)
        {
            var originCamPos = battleCamera.transform.position;
            var originCamRot = battleCamera.transform.rotation;
            var playerController = default(PlayerGuardianController);
            List<BattleEffect> battleEffectList = null;

            var onHitEndWait = new Subject<Unit>();
            Action onHitEndTask = () => {
                if (playerController != null)
                {
                    playerController.gameObject.SetActive(false);
                    Destroy(playerController.gameObject);
                }
                if (battleEffectList != null)
                {
                    for (int i = 0; i < battleEffectList.Count; ++i)
                    {
                        var battleEffectObj = battleEffectList[i].gameObject;
                        battleEffectObj.SetActive(false);
                        Destroy(battleEffectObj);
                    }
                    battleEffectList.Clear();
                }

                battleCamera.transform.position = originCamPos;
                battleCamera.transform.rotation = originCamRot;
                fxGenerator.RestoreAllEnvColor(battleCamera, BattleEffectGenerator.LightColorRestoreSpanAfterAbilityUse);

                if (OnApplyPlayerSpecialCameraWork != null)
                {
                    OnApplyPlayerSpecialCameraWork.OnNext(false);
                }
                LeanTween.cancel(battleCamera.gameObject);
                onHitEndWait.OnNext(Unit.Default);
                onHitEndWait.OnCompleted();
            };
            // Registered before the copy exists, so the cleanup closure reads playerController and
            // battleEffectList at hit time, after they have been set.
            actor.OnHitActionList.Add(onHitEndTask);

            fxGenerator.ApplyAbilityLightFx(battleCamera);

            var camTrans = battleMap.transform.FindChild("SpCamObj");
            if (camTrans != null) {
                battleCamera.transform.position = camTrans.position;
                battleCamera.transform.rotation = camTrans.rotation;
            }

            if (OnApplyPlayerSpecialCameraWork != null)
            {
                OnApplyPlayerSpecialCameraWork.OnNext(true);
            }

            var createGuardianWait = new Subject<Unit>();
            CreateGuardianGameObject(actor.GuardianId, false, (playerObj) => {
                BattleStageUtils.ChangeGameObjectLayer(playerObj, "Default");
                playerController = playerObj.AddComponent<PlayerGuardianController>();
                BattleStageUtils.AttachAnimationEventObject(playerObj, playerController);

                // Example: with the camera facing +z from (0, 5, 0), the copy lands at (0, 5, 13)
                // and is then dropped to y 0, giving (0, 0, 13).
                var camToPlayerVec = battleCamera.transform.rotation * Vector3.forward * CamToPlayerDistance;
                var initialPlayerPos = camTrans.position + camToPlayerVec;
                initialPlayerPos.y = 0f;
                playerController.transform.position = initialPlayerPos;

                var camForPlayerPos = battleCamera.transform.position;
                camForPlayerPos.y = initialPlayerPos.y;
                playerController.transform.LookAt(camForPlayerPos);

                var playerNullFace = BattleStageUtils.GetNullPartsObject(playerController.gameObject, NullPartsType.Center);
                battleCamera.transform.LookAt(playerNullFace.transform.position);


                // Horizontal unit vector from the copy's center toward the camera; the camera
                // moves 3 units along it over 2 seconds, pulling back from the copy while looking
                // at it.
                var move = camForPlayerPos - new Vector3(playerNullFace.transform.position.x, camForPlayerPos.y, playerNullFace.transform.position.z);
                move.Normalize();
                var moveLocation = battleCamera.transform.position + move * 3f;
                var moveTime = 2.0f;
                LeanTween.move(battleCamera.gameObject, moveLocation,moveTime);
                createGuardianWait.OnNext(Unit.Default);
                createGuardianWait.OnCompleted();
            });

            // Motions start only after the copy exists, because playerController is used right
            // after this wait.
            yield return createGuardianWait.StartAsCoroutine();

            actor.PlayMotion(ability.action_id, null);
            SingletonBase<VoicePlayer>.Instance.Play(actor.VoiceId, actor.GetAbilityUseVoiceType(ability));
            playerController.PlayMotion(ability.action_id, null);

            var invokedEffectNum = 0;
            // Keeps the last list the generator reports so the hit cleanup can destroy those
            // effects.
            Action<List<BattleEffect>> onGeneratedBattleEffect = (List<BattleEffect> effects) => {
                battleEffectList = effects;
            };
            playerController.OnEffectActionList.Add((invokeNum) => {                
                fxGenerator.GenerateAttackEffectGameObject(playerController.gameObject, invokeFx, invokeNum, ref invokedEffectNum, false, onGeneratedBattleEffect);
            });
            yield return onHitEndWait.StartAsCoroutine();
        }

        /// <summary>
        /// Does nothing without an invoke effect. A zero background color id darkens the lighting
        /// only when bg_dark_change is nonzero; a nonzero color id registers a color change tied to
        /// the actor, the motion and the current battlefield.
        /// </summary>
        void ApplyDimBackGround(InvokeEffect invokeFx, GuardianController actor, Datapool.Staticdata.Ability ability)
        {
            if (invokeFx == null){
                return;
            }
            if (invokeFx.bg_color_id == 0)
            {
                if (invokeFx.bg_dark_change != 0)
                {
                    fxGenerator.ApplyAbilityLightFx(battleCamera);
                }
            }
            else
            {
                fxGenerator.RegisterOnBgColorAction(actor.gameObject, invokeFx.bg_color_id, ability.action_id, battleFieldIndex);
            }
        }

        /// <summary>
        /// Replaces the actor's follow callbacks, whose frame counts are converted at 30 per
        /// second; 45 frames gives a 1.5 second camera move. The end callback cancels the look only
        /// when BattleStageUtils reports the remaining enemies' state as Invalid.
        /// </summary>
        void SetAbilityUseFaceFollowCameraWork(GuardianController actor)
        {
            actor.OnFollowAction = (followFrame) =>
            {
                var start = 0.0f;
                var time = followFrame / 30f;
                // Signals that the camera is moving for the length of the follow, then back to
                // false through CallOnBattleCameraMove.
                CallOnBattleCameraMove(OnBattleCameraMove, start + time);
                BattleStageUtils.LookAtEnemy(enemys, actor.index, battleCamera.Camera, start, time, iTween.EaseType.easeOutQuint);
            };

            actor.OnFollowEndAction = (followEndFrame) =>
            {
                var remainedEnemys = new System.Collections.ArrayList();

                BattleStageUtils.GetValidEnemys(enemys, ref remainedEnemys);

                if (BattleStageUtils.GetRemainedEnemyState(remainedEnemys) == BattleStageUtils.RemainedEnemyState.Invalid)
                {
                    var time = followEndFrame / 30f;
                    CallOnBattleCameraMove(OnBattleCameraMove, time);
                    BattleStageUtils.CancelLookAtEnemy(enemys, actor.index, battleCamera, time, GetEnemyBossIndex(currentEnemyGuardian_Net), iTween.EaseType.easeOutQuint);
                }
            };
        }

        /// <summary>
        /// Each OnCameraAction call reads the next entry of invokeFx.effect in order, so the first
        /// call uses effect[0], the second effect[1], and so on. A nonzero camera_id runs that
        /// camera work on the selected camera, and when it finishes the camera eases back to the
        /// pose saved here.
        /// </summary>
        void SetAbilityUseCameraWork(GuardianController actor, bool isPlayerAction, Datapool.Staticdata.Ability ability, InvokeEffect invokeFx)
        {
            var cam = SelectAbiliyUseCamera(isPlayerAction, ability);
            if(cam == null)
            {
                CodexUtil.ELog("camera is null.");
            }
            var invokeFxCount = 0;
            var originCamPos = cam.transform.position;
            var originCamRotation = cam.transform.rotation;

            actor.OnCameraAction = () =>
            {
                var effect = invokeFx.effect[invokeFxCount++];

                if (effect.camera_id != 0)
                {
                    var camWork = new BattleEffectGenerator.CameraWorkInfo()
                    {
                        CamWorkId = effect.camera_id,
                        DelayTime = 0.0f,
                    };

                    System.Collections.IEnumerator cameraWork = null;

                    // Player special attacks use the generator's special-attack camera work on the
                    // special camera; all other cases use the normal camera work.
                    if(isPlayerAction && ability.IsSpecial())
                    {
                        cameraWork = fxGenerator.ApplyCameraWorkPlayerSpecialAttack(camWork, cam);
                    }else{
                        cameraWork = fxGenerator.ApplyCameraWork(camWork, cam);
                    }

                    // The restore tweens are queued from the completion of the camera work
                    // coroutine, and the subscription is tied to this object's lifetime.
                    Observable.FromCoroutine(() => cameraWork).Subscribe(_ =>
                    {
                        cam.transform.DORotateQuaternion(originCamRotation, BattleEffectGenerator.CamWorkTransformRestoreDuration).SetEase(BattleEffectGenerator.CamWorkTransformRestoreEaseType);
                        cam.transform.DOMove(originCamPos,BattleEffectGenerator.CamWorkTransformRestoreDuration).SetEase(BattleEffectGenerator.CamWorkTransformRestoreEaseType);
                    }).AddTo(gameObject);
                }
            };
        }

        /// <summary>
        /// The main camera by default; the special-attack camera for player specials; null for
        /// enemy specials, which are not passed to SetAbilityUseCameraWork by the shown paths.
        /// </summary>
        Camera SelectAbiliyUseCamera(bool isPlayerAction, Datapool.Staticdata.Ability ability)
        {
            var cam = battleCamera.Camera;
            if (isPlayerAction)
            {
                if (ability.IsSpecial())
                {
                    cam = specialAttackCameraForPlayer.GetComponent<Camera>();
                }
            }
            else
            {
                if (ability.IsSpecial())
                {
                    cam = null;
                }
            }
            return cam;
        }

        public IObservable<bool> OnApplyPlayerSpecialCameraWorkObservable()
        {
            return (OnApplyPlayerSpecialCameraWork ?? (OnApplyPlayerSpecialCameraWork = new Subject<bool>()));
        }

        /// <summary>
        /// Gathers every nonzero id from MAYBE_ENEMY entries without duplicates, drops their
        /// pre-cache, then caches their guardian assets before starting, without waiting, the
        /// ability effect cache for those enemies.
        /// </summary>
        public IEnumerator MaybeEnemy(JALRARENTimeLine[] timeline)
        {
            var enemyIds = new List<int>();
            foreach (var tl in timeline.Where(t => t.does == CDXstorytype.MAYBE_ENEMY))
            {
                var ids = (from x in tl.ids where x != 0 select x);
                enemyIds.AddRange(ids);
            }

            var enemyIdArray = enemyIds.Distinct().ToArray<int>();

            yield return StartCoroutine(BattleResourceCache.Instance().DestroyEnemyGuardianPreCache(enemyIdArray));
            yield return StartCoroutine(BattleResourceCache.Instance().StartCacheEnemyGuardianAsset(enemyIdArray, true));

            StartCoroutine(BattleResourceCache.Instance().StartCacheAbilityEffectPrefab(null, enemyIdArray, true));
        }

        
        /// <summary>
        /// Chooses how a guardian dies. A boss whose opt.next is above 0 only changes form through
        /// ApplyBossChangeFx in slow motion and is not marked dead. Other bosses get
        /// ApplyBossDeadFx, and everyone else plays a plain motion. Enemies use motion 3 and the
        /// enemy death voice, while players and form-changing bosses use motion 2. The coroutine
        /// ends when the chosen path calls the shared end action.
        /// </summary>
        private IEnumerator PlayDeathMotion(JALRARENTimeLine t, bool voicePlay)
        {
            var IsBossStride = false;

            if (t.IsBoss())
            {
                if (t.opt.next.HasValue)
                {
                    if (t.opt.next > 0)
                    {
                        IsBossStride = true;
                    }
                }
            }

            int targetActionId = 3;

            var go = targets[t.side_int][t.who];
            var target = go.GetComponent<GuardianController>();

            var wait = new UniRx.Subject<Unit>();

            VoicePlayer.VoiceType voiceType = SingletonBase<VoicePlayer>.Instance.GetDamageVoiceType();

            if (t.side == CDXsidecode.ENEMY)
            {
                if (IsBossStride)
                {
                    BattleStageUtils.ChangeMotionSpeedType(players, enemys, BattleStageUtils.MotionSpeedType.SlowMotion);
                    targetActionId = 2;
                    voiceType = SingletonBase<VoicePlayer>.Instance.GetDamageVoiceType();
                }else{
                    voiceType = VoicePlayer.VoiceType.EnemyDead;
                }
            }
            else
            {
                targetActionId = 2;
                voiceType = VoicePlayer.VoiceType.PlayerDead;
            }

            if (voicePlay)
            {
                SingletonBase<VoicePlayer>.Instance.Play(target.VoiceId, voiceType);
            }
            
            // Shared end step for all three paths: it returns every guardian to normal speed,
            // marks the target dead unless it is only changing form, and releases the wait.
            Action afterTargetMotionTask = () =>
            {
                BattleStageUtils.ChangeMotionSpeedType(players, enemys, BattleStageUtils.MotionSpeedType.Normal);
                if (!IsBossStride)
                {
                    target.SetGuardianDeadOrAlive(GuardianDeadOrAliveState.Dead);
                }
                wait.OnNext(Unit.Default);
                wait.OnCompleted();
            };

            if(IsBossStride)
            {
                ApplyBossChangeFx(target as EnemyGuardianController, afterTargetMotionTask, targetActionId);
            }else if(t.IsBoss()){
                StartCoroutine(ApplyBossDeadFx(target, targetActionId, afterTargetMotionTask, players, enemys, battleCamera.Camera));
            }else{
                target.GetComponent<GuardianController>().PlayMotion(targetActionId, () =>
                {
                    afterTargetMotionTask();
                });
            }

            yield return wait.StartAsCoroutine();
        }

        /// <summary>
        /// Deaths the boss.
        /// </summary>
        /// <returns>The boss.</returns>
        /// <param name="timeline">Timeline.</param>
        public IEnumerator DeathBoss(JALRARENTimeLine[] timeline)
        {
            // Null slots are skipped; DeadZako also skips the boss and anyone already dead.
            foreach (var enemy in enemys)
            {
                if (enemy == null)
                {
                    continue;
                }

                DeadZako(enemy.GetComponent<GuardianController>());
            }

            yield break;
        }

        /// <summary>
        /// The boss is found by its position in the current enemy network data, compared with the
        /// controller's index. Each remaining live enemy starts motion 3 after a random 0 to 0.25
        /// second delay, so they do not fall in unison, and is hidden when the motion ends.
        /// </summary>
        private void DeadZako(GuardianController controller)
        {
            var bossIndex = GetEnemyBossIndex(currentEnemyGuardian_Net);

            if (controller.index == bossIndex ||
                controller.DeadOrAliveState == GuardianDeadOrAliveState.Dead)
            {
                return;
            }

            Action onAnimationEnd = () => {
                controller.gameObject.SetActive(false);
            };

            var dur = UnityEngine.Random.Range(0.0f, 0.25f);

            Observable.Timer(TimeSpan.FromSeconds((double)dur)).Subscribe(_ =>
            {
                controller.PlayMotion(3, onAnimationEnd);
            }).AddTo(this);
        }

        /// <summary>
        /// Deaths the party.
        /// </summary>
        /// <returns>The party.</returns>
        /// <param name="timeline">Timeline.</param>
        public IEnumerator Death(JALRARENTimeLine[] timeline)
        {
            yield break;
        }


        /// <summary>
        /// Continue the specified timeline.
        /// </summary>
        /// <param name="timeline">Timeline.</param>
        public IEnumerator Continue(JALRARENTimeLine[] timeline)
        {
            // Marks every player alive again and plays hit effect "114" on each without camera
            // work; the effects are not awaited.
            foreach (var go in playersCollection)
            {
                var guardian = go.GetComponent<GuardianController>();
                guardian.SetGuardianDeadOrAlive(GuardianDeadOrAliveState.Alive);
                    StartCoroutine(fxGenerator.GenerateHitEffectGameObject(go, BattleEffectGenerator.GetHitEffect("114"), false, false));
            }
            yield break;
        }

        /// <summary>
        /// Plays the ability's hit effect on each entry's guardian when the entry has an ability,
        /// without waiting for the effects.
        /// </summary>
        public IEnumerator AbilityPassive(JALRARENTimeLine[] timeline)
        {
            foreach (var t in timeline)
            {
                var ability = t.SD_Ability();
                if (ability != null)
                {
                    GameObject target = targets[t.side_int][t.who];
                    var hitFx = BattleEffectGenerator.GetHitEffect(ability.hitfx_id.ToString());
                    StartCoroutine(fxGenerator.GenerateHitEffectGameObject(target, hitFx, t.IsEnemy(), false));
                }
            }
            yield break;
        }

        /// <summary>
        /// Only abilities whose proc is 501 change freeze state; this add step calls
        /// ChangeFreezeState(true, false), the live step (true, true), and the delete step (false,
        /// false).
        /// </summary>
        public IEnumerator StatusIconAdd(JALRARENTimeLine[] timeline)
        {
            foreach (var t in from x in timeline where x.does == CDXstorytype.STATUS_ICON_ADD select x)
            {
                var ability = DatapoolFinderEx.findById(DATAPOOL.ROOT.Ability, t.AbilityId());
                if(ability.proc == 501)
                {
                    var guardian = targets[t.side_int][t.who].GetComponent<GuardianController>();
                    guardian.ChangeFreezeState(true, false);
                }
            }
            yield break;
        }

        public IEnumerator StatusIconLive(JALRARENTimeLine[] timeline)
        {
            foreach (var t in from x in timeline where x.does == CDXstorytype.STATUS_ICON_LIVE select x)
            {
                var ability = DatapoolFinderEx.findById(DATAPOOL.ROOT.Ability, t.AbilityId());
                if(ability.proc == 501)
                {
                    var guardian = targets[t.side_int][t.who].GetComponent<GuardianController>();
                    guardian.ChangeFreezeState(true, true);
                }
            }
            yield break;
        }

        public IEnumerator StatusIconDel(JALRARENTimeLine[] timeline)
        {
            foreach (var t in from x in timeline where x.does == CDXstorytype.STATUS_ICON_DEL select x)
            {
                var ability = DatapoolFinderEx.findById(DATAPOOL.ROOT.Ability, t.AbilityId());
                if(ability.proc == 501)
                {
                    var guardian = targets[t.side_int][t.who].GetComponent<GuardianController>();
                    guardian.ChangeFreezeState(false, false);
                }
            }
            yield break;            
        }

        /// <summary>
        /// Revive the specified timeline.
        /// </summary>
        /// <param name="timeline">Timeline.</param>
        public IEnumerator Revive(JALRARENTimeLine[] timeline)
        {
            // Only the first REVIVE entry is applied; the method throws if there is none.
            var tlFirst = timeline.First(x => x.does == CDXstorytype.REVIVE);

            var index = tlFirst.who;

            var guardian = targets[tlFirst.side_int][index].GetComponent<GuardianController>();
            guardian.SetGuardianDeadOrAlive(GuardianDeadOrAliveState.Alive);

            yield break;
        }

        /// <summary>
        /// Enemies the spawn.
        /// </summary>
        /// <param name="timeline">Timeline.</param>
        /// <param name="battleData">Battle data.</param>
        public IEnumerator EnemySpawn(JALRARENTimeLine[] timeline, BattleData battleData)
        {
            // Enemy network data is replaced before the reset so boss lookups in later steps use
            // the new wave.
            this.currentEnemyGuardian_Net = battleData.EnemyGuardians;

            if (playerFacePosUpdateSubscription != null)
            {
                yield return null;
                playerFacePosUpdateSubscription.Dispose();
                playerFacePosUpdateSubscription = null;
            }
            // The boss object, if any, is kept so a form-changing boss continues into the next
            // wave.
            ResetEnemyObjects();

            for (int i = 0; i < timeline.Length; ++i)
            {
                JALRARENTimeLine t = timeline[i];
                // Enemies are created one at a time in timeline order; a kept boss is skipped by
                // AssignGuardianObjAsEnemy, so the collection still ends with one object per
                // entry.
                yield return StartCoroutine(AssignGuardianObjAsEnemy(t.who, JALRARENTimelineUtil.SD_Enemy_guardian(t), battleData.IsBossStride, false));
            }

            // Arrangement needs every enemy object, so this polls every 0.1 seconds until the
            // collection holds as many objects as the timeline has entries.
            while (enemysCollection.Count < timeline.Length)
            {
                yield return new WaitForSeconds(0.1f);
            }

            ArrangeStageObjects(battleData.IsBossStride);

            var coroutineList = new List<Coroutine>();
            // All appearances start together and are then awaited, so a boss's appearance scene
            // can hold up the end of the spawn.
            for (int i = 0; i < timeline.Length; ++i)
            {
                var who = timeline[i].who;
                var sd = JALRARENTimelineUtil.SD_Enemy_guardian(timeline[i]);
                coroutineList.Add(StartCoroutine(AppearEnemy(who, sd, battleData.IsBossStride)));
            }

            foreach(var coroutine in coroutineList)
            {
                yield return coroutine;   
            }
        }

        /// <summary>
        /// Replaces every enemy with a copy of the enemy guardian stored under enemyGuardianIndex,
        /// keeping the current enemy count, and creates the copies visible. It throws when the
        /// enemys array has not been built.
        /// </summary>
        public IEnumerator ChangeEnemysForAbilityCheck(int enemyGuardianIndex)
        {
            var enemyNum = enemys.Length;

            if (enemysCollection != null){
                foreach (var go in enemysCollection)
                {
                    Destroy(go);
                }
            }
            enemysCollection.Clear();
            enemys = null;

            for (int i = 0; i < enemyNum; ++i){
                var enemy = DATAPOOL.ROOT.EnemyGuardians[enemyGuardianIndex.ToString()];
                yield return StartCoroutine(AssignGuardianObjAsEnemy(i, enemy, false, true));
            }

            ArrangeStageObjects(false);
            yield return null;
        }

        /// <summary>
        /// Rebuilds the enemys array from the collection, replaces key 1 in targets, places enemies
        /// around the boss, turns them to the camera, sets their depth, using the form-change
        /// variant when needed, and moves the camera to frame them.
        /// </summary>
        void ArrangeStageObjects(bool isBossStride)
        {
            enemys = CreateGuardianGameObjectArray(enemysCollection);
            targets.Remove(1);
            targets.Add(1, enemys);

            var bossIndex = GetEnemyBossIndex(currentEnemyGuardian_Net);
            BattleStageUtils.ArrangeEnemyGuardians(enemys, bossIndex, isBossStride);
            BattleStageUtils.EnemyLookAtCamera(enemys, battleCamera.Camera);

            if(isBossStride){
                BattleStageUtils.SetEnemyAppearZcoordDistanceBossStride(enemys, battleCamera.Camera, bossIndex);
            }
            else
            {
                BattleStageUtils.SetEnemyApperZcoordDistance(enemys, battleCamera.Camera, bossIndex);
            }

            BattleStageUtils.ArrangeCamera(enemys, battleCamera, BattleStageUtils.ArangeCameraTime, bossIndex);
        }

        /// <summary>
        /// Plays one enemy's entry. A boss waits 0.4 seconds first. An encounter effect is shown
        /// unless a form-changing boss carries over, and a non-carried boss then waits for its zoom
        /// scene.
        /// </summary>
        IEnumerator AppearEnemy(int index, Datapool.Staticdata.Enemy_guardian sd, bool isBossNextWave)
        {
            var controller = enemys[index].GetComponent<GuardianController>();
            string msg = "Enemy " + sd.name + " voiceId=" + sd.voice;
            
            controller.VoiceId = sd.voice;

            var encountFxDelayTime = (sd.IsBoss()) ? 0.4f : 0;
            var isCreateEncounterFx = !(sd.IsBoss() && isBossNextWave);

            yield return new WaitForSeconds(encountFxDelayTime);

            GameObject encounterGo = null;
            if (isCreateEncounterFx)
            {
                var wait = new UniRx.Subject<UniRx.Unit>();
                fxGenerator.CreateEncounterFx(controller, (go) => {
                    encounterGo = go;
                    wait.OnNext(Unit.Default);
                    wait.OnCompleted();
                });

                yield return wait.StartAsCoroutine();

                var encountDuration = 0.0f;

                encounterGo.transform.position = controller.transform.position;
                AssetBundleDownloader.RefreshShaders(encounterGo);

                // The effect lives for its first clip's length and the enemy appears 15% into it;
                // a 2.0 second clip shows the enemy at 0.3 seconds and destroys the effect at 2.0
                // seconds.
                encountDuration = encounterGo.GetComponent<Animator>().runtimeAnimatorController.animationClips[0].length;
                Destroy(encounterGo, encountDuration);

                var enemyVisibleDelayTime = encountDuration * 0.15f;
                yield return new WaitForSeconds(enemyVisibleDelayTime);

                controller.SetVisibility(true);
                controller.PlayMotion(4, null);
            }

            {
                var wait = new UniRx.Subject<Unit>();
                Action onCompleteEnemyAppear = () =>
                {
                    wait.OnNext(Unit.Default);
                    wait.OnCompleted();
                };

                // A new boss speaks and hands the rest of its entry to its zoom callback, so this
                // wait ends only after ApplyBossAppearFx calls onCompleteEnemyAppear.
                if (sd.IsBoss() && !isBossNextWave)
                {
                    SingletonBase<VoicePlayer>.Instance.Play(sd.voice, VoicePlayer.VoiceType.BossPop);
                    controller.OnZoomBossAction = () =>
                    {
                        StartCoroutine(ApplyBossAppearFx(index,onCompleteEnemyAppear));
                    };
                }
                else
                {
                    onCompleteEnemyAppear.Invoke();
                }

                yield return wait.StartAsCoroutine();
            }
        }

        /// <summary>
        /// Loads one enemy model, wraps it in an empty parent that sits under this object's parent,
        /// and adds the EnemyGuardianController with its slot, id and boss flag. The object joins
        /// enemysCollection last, which is what EnemySpawn and RebuildBatttleStage poll. During a
        /// form change, a boss is not recreated when an enemy is already held.
        /// </summary>
        IEnumerator AssignGuardianObjAsEnemy(int index, Datapool.Staticdata.Enemy_guardian enemyData, bool isBossStride, bool defaultVisibility)
        {
            if (isBossStride && (enemyData.IsBoss() && 0 < enemysCollection.Count))
            {
                yield break;
            }

            GameObject enemy = null;
            var createGuardianWait = new Subject<Unit>();
            CreateGuardianGameObject(enemyData.ID, true, (enemyObj) => {
                enemy = enemyObj;
                // Kept inactive until the callback returns, then activated after the load
                // completes.
                enemy.SetActive(false);
                createGuardianWait.OnNext(Unit.Default);
                createGuardianWait.OnCompleted();
            });

            yield return createGuardianWait.StartAsCoroutine();

            if (enemy == null)
            {
                CodexUtil.ELog("EnemyObjectIsNull");
                yield break;
            }

            enemy.SetActive(true);

            AssetBundleDownloader.RefreshShaders(enemy);

            var TransformObj = new GameObject();
            TransformObj.transform.SetParent(gameObject.transform.parent);
            enemy.transform.SetParent(TransformObj.transform);
            TransformObj.name = enemy.name;

            // Models whose prefab name contains "poseidon" get their wrapper scaled 1.7 times and
            // lowered 1.8 units.
            if (enemyData.prefab.Contains("poseidon"))
            {
                float scale = 1.7f;
                TransformObj.transform.localScale = new Vector3(scale, scale, scale);
                TransformObj.transform.position -= new Vector3(0f, 1.8f, 0f);
            }

            var renders = enemy.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in renders)
            {
                // Enemy shadow casting is turned off on every renderer.
                r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;                
            }

            var guardian = enemy.AddComponent<EnemyGuardianController>();

            guardian.index = index;
            guardian.GuardianId = enemyData.ID;
            guardian.IsBoss = enemyData.IsBoss();

            guardian.SetVisibility(defaultVisibility);
            if (enemyData.break_parts != 0)
            {
                guardian.PreparePartsDestruction();
            }

            BattleStageUtils.AttachAnimationEventObject(enemy, guardian);

            enemysCollection.Add(enemy);
        }

        /// <summary>
        /// Destroys every enemy object and clears both the collection and the array; targets still
        /// holds the old array until ArrangeStageObjects replaces it.
        /// </summary>
        void ClearAllEnemys()
        {
            if (enemysCollection == null)
            {
                Debug.LogError("ClearAllEnemysError");
                return;
            }
            foreach (var go in enemysCollection)
            {
                Destroy(go);
            }
            enemysCollection.Clear();
            enemys = null;
        }

        /// <summary>
        /// ボス以外の敵GameObject削除し、リストから消す
        /// </summary>
        void ResetEnemyObjects()
        {
            // Assumes every object in the collection has an EnemyGuardianController; if several
            // are bosses, only the last one is kept.
            EnemyGuardianController boss = null;
            if (enemysCollection != null)
            {
                foreach (var go in enemysCollection)
                {
                    var controller = go.GetComponent<EnemyGuardianController>();
                    if (controller.IsBoss)
                    {
                        boss = controller;
                    }
                    else
                    {
                        Destroy(go);
                    }
                }
            }
            enemysCollection.Clear();
            enemys = null;

            if (boss != null)
            {
                enemysCollection.Add(boss.gameObject);
            }
        }

        public void SetRenderMapOnOff(bool isDraw)
        {
            if (battleMap != null)
            {
                battleMap.SetActive(isDraw);
            }
        }

        /// <summary>
        /// Places each guardian at its controller index in an array sized to the collection.
        /// Indexes must run from 0 to Count - 1: an index past that throws, and two objects with
        /// the same index leave one slot null.
        /// </summary>
        private UnityEngine.GameObject[] CreateGuardianGameObjectArray(ReactiveCollection<UnityEngine.GameObject> guardianCollection)
        {
            var list = new  Dictionary<int, UnityEngine.GameObject>();
            foreach (var go in guardianCollection)
            {
                list[go.GetComponent<GuardianController>().index] = go;
            }
            var indexes = list.Keys;
            var array = new UnityEngine.GameObject[guardianCollection.Count];
            foreach (var i in indexes)
            {
                array[i] = list[i];
            }
            return array;
        }
        /// <summary>
        /// Loads the stage in order: the battlefield prefab with its render and shadow settings, an
        /// optional sky material, the main camera with its enemy-side effect camera, the
        /// special-attack camera, the special-attack space model and the effect generator.
        /// StageInitialize polls fxGenerator, so it cannot finish before this reaches the last
        /// step.
        /// </summary>
        protected virtual IEnumerator Start()
        {
            var fieldIndex = battleFieldIndex.ToString();
            var bf = DATAPOOL.ROOT.Battlefieldsetting[fieldIndex];
            var resourceDir = "BattleField/" + bf.resdir + "/";

            {
                var wait = new Subject<Unit>();
                var prefabPath = resourceDir + bf.prefab.ToLower() + ".prefab";
                AssetBundleDownloader.GetDownLoader().GetAssetObject(prefabPath,(obj) => {
                    battleMap = Instantiate(obj) as GameObject;
                    battleMap.transform.SetParent(transform, false);
                    AssetBundleDownloader.RefreshShaders(battleMap);
                    StageRenderSetting.InitRenderSettings(fieldIndex);
                    StageRenderSetting.InitLightShadow(battleMap);
                    wait.OnNext(Unit.Default);
                    wait.OnCompleted();
                });
                yield return wait.StartAsCoroutine();
            }

            Material skyBoxMat = null;
            if (!string.IsNullOrEmpty(bf.skymat)){
                var skyMaterial = resourceDir + "Materials/" + bf.skymat.ToLower() + ".mat";
                var skyboxLoad = AssetLoader.fromAB<Material>(skyMaterial);
                // The material is copied so the sky change does not alter the loaded asset; it is
                // applied to the camera when the camera loads next.
                var disposable = skyboxLoad.Subscribe(skyMat => { skyBoxMat = Material.Instantiate(skyMat); });
                disposable.AddTo(gameObject);
                yield return skyboxLoad.StartAsCoroutine();
            }

            {
                var wait = new UniRx.Subject<Unit>();
                SingletonBase<ResourceLoader>.Instance.LoadAsync<GameObject>("Screen/Battle3D/BattleMainCamera", false, (obj) =>
                {
                    var go = Instantiate<GameObject>(obj);
                    battleCamera = go.GetComponent<BattleMainCamera>();

                    // 敵側カメラ効果を生成
                    battleCamera.CreateEnemySideEffectCamera();

                    if (skyBoxMat != null)
                    {
                        battleCamera.SetSkyBoxMaterial(skyBoxMat);
                    }
                    wait.OnNext(Unit.Default);
                    wait.OnCompleted();
                });
                yield return wait.StartAsCoroutine();
            }
            {
                var wait = new UniRx.Subject<Unit>();
                SingletonBase<ResourceLoader>.Instance.LoadAsync<GameObject>("Screen/Battle3D/SpecialAttackCamera", false, (obj) =>
                {
                    var go = Instantiate<GameObject>(obj);
                    specialAttackCameraForPlayer = go.GetComponent<SpecialAttackCamera>();
                    // The special-attack camera hides itself on its own Start, so it stays
                    // inactive until a player special attack turns it on.
                    var trigger = specialAttackCameraForPlayer.gameObject.SafeAddComponent<ObservableEventTrigger>();
                    trigger.StartAsObservable().Subscribe(_ =>
                    {
                        go.SetActive(false);
                    }).AddTo(gameObject);
                    wait.OnNext(Unit.Default);
                    wait.OnCompleted();
                });
                yield return wait.StartAsCoroutine();
            }

            AssetBundleDownloader.GetDownLoader().GetAssetObject("Screen/Battle3D/SpecialAttackSpace/SpecialAttackSpaceModel.prefab",
                (obj) =>
                {
                    specialAttackSpaceModel = Instantiate(obj) as GameObject;
                }
            );

            // The space model is loaded by callback with no subject, so this polls each frame
            // until it exists.
            while (specialAttackSpaceModel == null)
            {
                yield return null;
            }

            specialAttackSpaceModel.SetActive(false);

            {
                var wait = new UniRx.Subject<Unit>();
                SingletonBase<ResourceLoader>.Instance.LoadAsync<GameObject>("Screen/Battle3D/BattleEffectGenerator", false, (obj) =>
                {
                    var go = Instantiate<GameObject>(obj);
                    go.transform.parent = gameObject.transform.parent;
                    fxGenerator = go.GetComponent<BattleEffectGenerator>();
                });
                yield return wait.StartAsCoroutine();
            }
        }

        /// <summary>
        /// When enemies exist, reframes the camera for the command prompt and, only if it moved,
        /// sends true and then false once the arrangement time has passed. It finishes by unloading
        /// unused assets.
        /// </summary>
        public IEnumerator Prompt(BattleData battleData)
        {

            if ((this.enemys != null)  && (this.enemys.Length > 0))
            {
                var bossIndex = GetEnemyBossIndex(battleData.EnemyGuardians);
                var isCamPosChanged = BattleStageUtils.ArrangeCamera(this.enemys, this.battleCamera, BattleStageUtils.ArangeCameraTime, bossIndex);
                if (isCamPosChanged && OnBattleCameraMove != null)
                {
                    OnBattleCameraMove.OnNext(true);
                    Observable.Timer(TimeSpan.FromSeconds((double)BattleStageUtils.ArangeCameraTime)).Subscribe(_ =>
                    {
                        OnBattleCameraMove.OnNext(false);
                    }).AddTo(gameObject);
                }
            }

            yield return Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// True when the counts differ or any position holds a different id, so the same ids in
        /// another order count as a change.
        /// </summary>
        private bool IsEnemyIdsChanged(EnemyGuardian_Net[] oldEnemys, EnemyGuardian_Net[] newEnemys)
        {
            if (oldEnemys.Length != newEnemys.Length)
            {
                return true;
            }
            for (var i = 0; i < oldEnemys.Length; ++i)
            {
                if (oldEnemys[i].id != newEnemys[i].id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Battles the stage change the specified battleData.
        /// </summary>
        /// <param name="battleData">Battle data.</param>
        public IEnumerator RebuildBatttleStage(BattleData battleData)
        {
            // Rebuilds the whole stage from battle data: player dead or alive states come from
            // their after-hp, and all enemies are recreated visible and arranged. Enemies whose
            // after-hp means dead are deactivated rather than marked.
            var isEnemyChanged = IsEnemyIdsChanged(currentEnemyGuardian_Net, battleData.EnemyGuardians);

            currentEnemyGuardian_Net = battleData.EnemyGuardians;
            foreach (var player in battleData.PlayerGuardians)
            {
                var guardian = this.players[player.index];
                var controller = guardian.GetComponent<PlayerGuardianController>();

                var state = GuardianController.GetGuardianDeadOrAliveState(player.after.hp, player.after.maxhp);
                controller.SetGuardianDeadOrAlive(state);
            }

            ClearAllEnemys();

            for (int i = 0; i < currentEnemyGuardian_Net.Length; ++i)
            {
                EnemyGuardian_Net enemy = currentEnemyGuardian_Net[i];
                yield return StartCoroutine(AssignGuardianObjAsEnemy(enemy.index, enemy.SD_Guardian, false, true));
            }
            // Polls each frame until every enemy object has been added to the collection.
            while (enemysCollection.Count < currentEnemyGuardian_Net.Length)
            {
                yield return null;
            }

            ArrangeStageObjects(battleData.IsBossStride);

            foreach (var enemy in battleData.EnemyGuardians)
            {
                var guardian = enemys[enemy.index];
                var controller = guardian.GetComponent<EnemyGuardianController>();

                var state = GuardianController.GetGuardianDeadOrAliveState(enemy.after.hp, enemy.after.maxhp);
                if (state == GuardianDeadOrAliveState.Dead)
                {
                    controller.gameObject.SetActive(false);
                }
                else
                {
                    controller.SetGuardianDeadOrAlive(state);
                }
            }
            yield return null;
        }

        /// <summary>
        /// Stage initialize this instance.
        /// </summary>
        /// <returns>The initialize.</returns>
        /// <param name="battleData">Battle data.</param>
        public IEnumerator StageInitialize(BattleData battleData)
        {
            // Must run after Start has begun: it caches player and enemy assets, starts the effect
            // and general caches without waiting, and builds the players. It returns only when
            // Start has set fxGenerator.
            playerGuardian_Net = battleData.PlayerGuardians;
            currentEnemyGuardian_Net = battleData.EnemyGuardians;

            while (BattleResourceCache.Instance() == null)
            {
                yield return null;
            }

            yield return StartCoroutine(BattleResourceCache.Instance().StartCachePlayerGuardianAsset(battleData.PlayerGuardians));

            var enemyIds = battleData.EnemyGuardians.Select(x => x.id).ToArray();

            yield return StartCoroutine(BattleResourceCache.Instance().StartCacheEnemyGuardianAsset(enemyIds, true));
            StartCoroutine(LoadBattleResourcesAsync(enemyIds, battleData.PlayerGuardians));

            //関連Prefabの読み出し
            yield return StartCoroutine(SetPlayerGuardians(battleData.PlayerGuardians));
            // Players go into targets under key 0, which timeline handlers use for player-side
            // entries.
            players = CreateGuardianGameObjectArray(playersCollection);
            targets[0] = players;

            while (fxGenerator == null)
            {
                yield return null;
            }
        }

        private IEnumerator LoadBattleResourcesAsync(int[] enemyIds, PlayerGuardian_Net[] playerGuardians)
        {
            // The effect package bundle name is added to the loaded-bundle manager's pending list
            // while the effect and general caches load, and removed once both are done.
            AssetBundleDownloader.GetDownLoader().LoadedABManager.AddUnloadPendingABName(BattleResourceCache.EffectPackageAssetBundleName);
            yield return StartCoroutine(BattleResourceCache.Instance().StartCacheAbilityEffectPrefab(playerGuardians, enemyIds, true));
            yield return StartCoroutine(BattleResourceCache.Instance().StartCacheGeneralAssets());
            AssetBundleDownloader.GetDownLoader().LoadedABManager.RemoveUnloadPendingABName(BattleResourceCache.EffectPackageAssetBundleName);
        }

        /// <summary>
        /// Index of the first entry flagged boss, or -1 when there is none or the array is null; a
        /// -1 is passed on to the arrangement helpers unchanged.
        /// </summary>
        int GetEnemyBossIndex(EnemyGuardian_Net[] enemysNet)
        {
            var bossIndex = -1;
            if (enemysNet == null)
            {
                return bossIndex;
            }
            for (var i =0; i< enemysNet.Length; ++i)
            {
                var enemy = enemysNet[i];
                if (enemy.boss)
                {
                    bossIndex = i;
                    break;
                }
            }
            return bossIndex;
        }

        #endregion

        #region observable
        public IObservable<Tuple<int, UnityEngine.Vector2>> TapActionAsObservable()
        {
            return tapAction.AsObservable();
        }

        #endregion

        #region private, protected methods

        /// <summary>
        /// Only while BattlePlayer reports the prompt is open, a pointer press casts a ray up to
        /// TapRayDistance. A hit on an active, living guardian that has a "null_b" child emits the
        /// guardian's index with that child's position on the canvas.
        /// </summary>
        void CheckTapAction()
        {
            SingletonBase<ScreenManager>.Instance.onPointerDownAsObservable().Where(x => { return BattlePlayer.Instance.IsPrompt;}).Subscribe(position =>
            {
                var ray = battleCamera.Camera.ScreenPointToRay(position);
                RaycastHit hit = new RaycastHit();
                if (Physics.Raycast(ray, out hit, TapRayDistance))
                {
                    var hittedObject = hit.collider.gameObject;

                    var controller = hittedObject.GetComponent<GuardianController>();

                    if (controller != null && controller.gameObject.activeSelf && controller.DeadOrAliveState != GuardianDeadOrAliveState.Dead)
                    {
                        GameObject nullB = null;
                        BattleStageUtils.SearchChildGameObject(hittedObject, "null_b",ref nullB);
                        if (nullB == null) { return; }
                        var pos = Vector2.zero;
                        CanvasScaler canvas = ScreenManager.Instance.CachedCanvasScaler;
                        pos = BattleStageUtils.GetWorldToScreenPosition(BattleCamera.Camera, canvas, nullB.transform.position);

                        tapAction.OnNext(new Tuple<int, UnityEngine.Vector2>( controller.index, pos));
                    }
                }
            }).AddTo(gameObject);
        }

        /// <summary>
        /// Sends true now and false after cameraMoveTime seconds; nothing is sent while no one has
        /// requested the camera-move observable.
        /// </summary>
        void CallOnBattleCameraMove(Subject<bool> OnBattleCameraMove, float cameraMoveTime)
        {
            if (OnBattleCameraMove != null)
            {
                OnBattleCameraMove.OnNext(true);
                Observable.Timer(TimeSpan.FromSeconds((double)cameraMoveTime)).Subscribe(_ =>
                {
                    OnBattleCameraMove.OnNext(false);
                }).AddTo(gameObject);
            }
        }

        /// <summary>
        /// Plays deferred ability damage. After the first deferred entry's motion delay it pushes
        /// the other events, then plays a hit motion for every deferred entry and a death motion
        /// for every DEATH entry. It waits for all of them and the hit effects, then collects drop
        /// items.
        /// </summary>
        IEnumerator StateEffectUpdate(IObserver<JALRARENTimeLine[]> observer, JALRARENTimeLine[] infectDamages)
        {
            var differeds = from x in infectDamages where x.does == CDXstorytype.ABILITY_DIFFERED select x;
            var differed = infectDamages.FirstOrDefault(x => x.does == CDXstorytype.ABILITY_DIFFERED);
            var deathTimelines = from x in infectDamages where x.does == CDXstorytype.DEATH select x;

            var ability = differed.SD_Ability();

            // The Select is lazy, so these effects are created only when coroutins.AddRange
            // enumerates it, after the delay and after the motions have started.
            var hitFxCoroutines = differeds.Select((diff, i) => GenerateHitEffect(diff, IsInDeathBossTimeLine(infectDamages), i == differeds.Count()));

            yield return new WaitForSeconds(GetHitMotionDelayTime(ability, differed.IsPlayer()));

            StartCoroutine(PushObserver(observer, infectDamages));

            var coroutins = new List<Coroutine>();
            foreach (var diff in differeds)
            {
                coroutins.Add(StartCoroutine(PlayHitMotion(diff, false)));
            }

            foreach (var death in deathTimelines)
            {
                coroutins.Add(StartCoroutine(PlayDeathMotion(death, true)));
            }

            coroutins.AddRange(hitFxCoroutines);

            foreach(Coroutine coroutine in coroutins){
                yield return coroutine;
            }
            collectDropItems.CollectAllDropItems();
        }

        private Datapool.Staticdata.Ability GetAbility(int abilityId)
        {
            return DatapoolFinderEx.findById(DATAPOOL.ROOT.Abilities, abilityId);
        }

        /// <summary>
        /// Picks the hit effect's delay for hits on players or on enemies; it is zero when the
        /// effect id has no entry or the ability does no damage.
        /// </summary>
        private float GetHitMotionDelayTime(Datapool.Staticdata.Ability ability, bool hitToPlayer)
        {
            var hitfx_idx = ability.hitfx_id.ToString();
            var hitEffect = BattleEffectGenerator.GetHitEffect(hitfx_idx);
            var delayTime = 0f;

            if (hitEffect != null && ability.IsDamage())
            {
                delayTime = hitToPlayer ? hitEffect.ae_ep_def_motion_delay : hitEffect.ae_pe_def_motion_delay;
            }
            return delayTime;
        }

        /// <summary>
        /// Starts the ability's hit effect on the entry's target, with camera work turned off
        /// during a boss-defeat timeline. Critical hits add effect "42" without camera work. Only
        /// the main effect's coroutine is returned for callers to wait on.
        /// </summary>
        private Coroutine GenerateHitEffect(JALRARENTimeLine abilityHitTimeLine, bool isDeathBoss, bool playCamerawork)
        {
            var ability = abilityHitTimeLine.SD_Ability();
            var target = targets[abilityHitTimeLine.side_int][abilityHitTimeLine.who].GetComponent<GuardianController>();

            Datapool.Staticdata.Hiteffect hitEffect = null;
            Coroutine hitFxCoroutine = null;

            {
                hitEffect = BattleEffectGenerator.GetHitEffect(ability.hitfx_id.ToString());
                if (isDeathBoss) { playCamerawork = false; }

                hitFxCoroutine = StartCoroutine(fxGenerator.GenerateHitEffectGameObject(target.gameObject, hitEffect, JALRARENTimelineUtil.IsEnemy(abilityHitTimeLine), playCamerawork));
                if (JALRARENTimelineUtil.IsCritical(abilityHitTimeLine))
                {
                    StartCoroutine(fxGenerator.GenerateHitEffectGameObject(target.gameObject, BattleEffectGenerator.GetHitEffect("42"), JALRARENTimelineUtil.IsEnemy(abilityHitTimeLine), false));
                }
            }

            return hitFxCoroutine;
        }

        IEnumerator PlayHitMotion(JALRARENTimeLine timeLine, bool playVoice)
        {
            var ability = timeLine.SD_Ability();
            int targetActionId = -1;

            var wait = new UniRx.Subject<Unit>();
            Action onMotionEnd = () =>
                    {
                        wait.OnNext(Unit.Default);
                        wait.OnCompleted();
                    };

            // Because && binds tighter than ||, motion 2 plays when the hit was not avoided, or
            // when an avoided hit's ability has type 5 and a positive hitfx_id.
            if(!JALRARENTimelineUtil.IsAvoid(timeLine) || ability.type == 5 && ability.hitfx_id > 0)
            {
                targetActionId = 2;
            }

            if (targetActionId != -1)
            {
                var target = targets[timeLine.side_int][timeLine.who].GetComponent<GuardianController>();
                target.GetComponent<GuardianController>().PlayMotion(targetActionId, onMotionEnd);
                if (playVoice)
                {
                    SingletonBase<VoicePlayer>.Instance.Play(target.VoiceId, SingletonBase<VoicePlayer>.Instance.GetDamageVoiceType());
                }
            }
            else
            {
                // With no motion the wait is completed at once; a UniRx Subject that has already
                // completed still ends a later StartAsCoroutine, so the coroutine does not hang.
                if(onMotionEnd != null){
                    onMotionEnd();
                }
            }

            yield return wait.StartAsCoroutine();
        }

        /// <summary>
        /// Entries that are not the start of a wave return the camera's X and Y to its base and
        /// reframe the current enemies.
        /// </summary>
        public IEnumerator NextWave(JALRARENTimeLine[] timeline)
        {
            foreach (JALRARENTimeLine t in timeline)
            {
                if (!t.IsStartWave())
                {
                    var bossIndex = GetEnemyBossIndex(currentEnemyGuardian_Net);
                    BattleStageUtils.RestoreCameraXYPos(battleCamera, bossIndex);
                    BattleStageUtils.ArrangeCamera(enemys, battleCamera, BattleStageUtils.ArangeCameraTime, bossIndex);
                }
            }
            yield break;
        }

        /// <summary>
        /// Loads a guardian's body prefab and its break_parts part prefabs, then calls onLoad with
        /// the body once every load has reported. Part objects are recognized by name, parented to
        /// the body and hidden. In ACMode an enemy id is replaced by the one chosen in the ability
        /// checker. Any path with no asset bundle falls back to the slime prefab.
        /// </summary>
        void CreateGuardianGameObject(int id, bool isEnemy, Action<GameObject> onLoad)
        {
            var prefabName = string.Empty;
            var breakParts = 0;
            {
                Datapool.Staticdata.Enemy_guardian enemy_guardian;
                Datapool.Staticdata.Player_guardian player_guardian;
                if (isEnemy)
                {
                    if (PlayerPrefsData.ACMode)
                    {
                        id = AbilityChecker.GetAbilityChecker().GetSelectedEnemyGuardianIndex();
                    }
                    if (DATAPOOL.ROOT.EnemyGuardians.TryGetValue(id.ToString(), out enemy_guardian))
                    {
                        prefabName = enemy_guardian.prefab;
                        breakParts = enemy_guardian.break_parts;
                    }
                }
                else
                {
                    if (DATAPOOL.ROOT.PlayerGuardians.TryGetValue(id.ToString(), out player_guardian))
                    {
                        prefabName = player_guardian.prefab;
                    }
                }
            }

            var loadPrefabNameList = new List<string>();
            {  
                var bodyPath = (GuardianPrefabDirPathName + prefabName + ".prefab");
                loadPrefabNameList.Add(bodyPath);

                // Part files are numbered from 1; with break_parts 2 the list is body,
                // _breakparts1 and _breakparts2.
                for (var partsNum = 1; partsNum <= breakParts; ++partsNum)
                {
                    var partsPath = (GuardianPrefabDirPathName + prefabName + "_" + "breakparts" + partsNum + ".prefab");
                    loadPrefabNameList.Add(partsPath);
                }
            }

            int loadCount = 0;

            GameObject body = null;
            GameObject[] parts = new GameObject[2];

            Action<GameObject> onLoadFunc = (obj) =>
            {
                if (obj.name.Contains("_breakparts1"))
                {
                    parts[0] = obj;
                }
                else if (obj.name.Contains("_breakparts2"))
                {
                    parts[1] = obj;
                }
                else
                {
                    body = obj;
                }
                // The counter must reach the number of requested paths, so every request has to
                // call back before onLoad runs.
                if (++loadCount == loadPrefabNameList.Count)
                {
                    foreach (var part in parts)
                    {
                        if (part != null)
                        {
                            part.transform.SetParent(body.transform);
                            part.SetActive(false);
                        }
                    }
                    onLoad(body);
                }
            };

            for (int i = 0; i < loadPrefabNameList.Count; ++i)
            {
                var prefabPath = loadPrefabNameList[i];
                if (!String.IsNullOrEmpty(prefabPath))
                {
                    if (!AssetBundleDownloader.GetDownLoader().ExistsAssetBundle(prefabPath))
                    {
                        CodexUtil.ELog("LoadGuardianModelError." + prefabPath);
                        prefabPath = (GuardianPrefabDirPathName + "slime" + ".prefab");    
                    }

                    BattleResourceCache.Instance().GetCachedPrefabObjectInstance(prefabPath, onLoadFunc);
                }
            }
        }

        /// <summary>
        /// Sets up one player guardian once its model loads. It turns shadow casting on for every
        /// renderer, moves the model to the player layer and adds a PlayerGuardianController with
        /// slot, id and voice. Each player is placed 15 units apart on X, so index 2 sits at (30,
        /// 0, 25). Each player also gets a camera that sees only that layer and draws into the
        /// texture of the 2D player image in the same slot.
        /// </summary>
        void SetOnePlayerGuardian(PlayerGuardian_Net playerInfo, int index, UnityEngine.Object playerCamera)
        {
            var playerIndex = index;
            var playerGuardiansObject = UnityEngine.GameObject.Find("PlayerGuardians");

            Action<GameObject> onLoad = (player) =>
            {
                AssetBundleDownloader.RefreshShaders(player);
                player.transform.parent = gameObject.transform.parent;
                Renderer[] renders = player.GetComponentsInChildren<Renderer>();

                foreach (Renderer r in renders)
                {
                    r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;                
                }

                BattleStageUtils.ChangeGameObjectLayer(player, PlayerGuardianLayerName);

                var playerController = player.AddComponent<PlayerGuardianController>();
                playerController.index = playerIndex;
                playerController.GuardianId = playerInfo.id;
                playerController.VoiceId = playerInfo.SD_Guardian.voice;

                string msg = "Player " + playerInfo.SD_Guardian.name + " voiceId=" + playerInfo.SD_Guardian.voice;

                BattleStageUtils.AttachAnimationEventObject(player, playerController);
                playerController.SetShadowOff();
                playersCollection.Add(player);

                var shotOffset = (15 * playerIndex);
                player.transform.position = new Vector3(shotOffset, 0f, 25f);
                player.transform.parent = playerGuardiansObject.transform;

                // カメラ作る
                var playerCameraInstance = Instantiate(playerCamera) as GameObject;

                playerCameraGameObjects[index] = playerCameraInstance;

                playerCameraInstance.name = PlayerGuardianCameraName;
                var cam = playerCameraInstance.GetComponent<Camera>();
                // The mask holds only the player layer's bit, so this camera renders no other
                // objects.
                cam.cullingMask = 1 << LayerMask.NameToLayer(PlayerGuardianLayerName);
                cam.targetTexture = BattlePlayer.Instance.Controller2D.PlayerGuardianImageObjects[index].GetComponent<RawImage>().material.mainTexture as RenderTexture;
                playerController.MyCamera = cam;
                playerController.SetGuardianDeadOrAlive(GuardianDeadOrAliveState.Alive);
            };

            CreateGuardianGameObject(playerInfo.id, false, onLoad);
        }

        /// <summary>
        /// Loads the shared player camera prefab once, then sets up each player with its position
        /// in the array as its index. Collection entries are added inside the model-load callbacks,
        /// not by this loop.
        /// </summary>
        private IEnumerator SetPlayerGuardians(PlayerGuardian_Net[] playerGuardianNet)
        {
            var index = 0;

            playersCollection.Clear();
            var wait = new UniRx.Subject<Unit>();
            SingletonBase<ResourceLoader>.Instance.LoadAsync<GameObject>("Screen/Battle3D/PlayerGuardianCamera", false, (playerCamera) =>{
                foreach(var playerInfo in playerGuardianNet){
                    var next = index;
                    SetOnePlayerGuardian(playerInfo, next, playerCamera);
                    index++;
                }
                wait.OnNext(Unit.Default);
                wait.OnCompleted();
            });

            yield return wait.StartAsCoroutine();
        }

        /// <summary>
        /// Places the player's camera at the face's X offset and height, and in front by 1.3 times
        /// half the model's depth but at least 10; a depth of 20 gives max(10, 13) = 13.
        /// </summary>
        private void UpdatePlayerGuardianCameraPos(GameObject go)
        {
            if (go == null)
            {
                return;
            }
            var playerController = go.GetComponent<PlayerGuardianController>();
            var playerCamera = playerCameraGameObjects[playerController.index];

            Vector3 offset = Vector3.zero;
            var playerWidth = playerController.MyInitialBoundsSize.z / 2f;
            offset.x = playerController.GetFacePosX() - go.transform.position.x;
            offset.y = playerController.GetFacePosHeight(false);
            offset.z = Mathf.Max(10f, playerWidth * 1.3f);

            if (playerCamera != null)
            {
                playerCamera.transform.localPosition = go.transform.position + offset;
            }
        }

        /// <summary>
        /// Returns false for a missing array, an index past the end or an empty slot; otherwise the
        /// helper fills worldPos for the requested part type.
        /// </summary>
        public bool GetEnemyGuardiansWorldPosition(int enemyIndex, NullPartsType type, ref Vector3 worldPos)
        {
            if (enemys == null)
            {
                return false;
            }

            if (enemyIndex >= enemys.Length || enemys[enemyIndex] == null)
            {
                return false;
            }

            return BattleStageUtils.GetGuardiansWorldPosition(enemys[enemyIndex], type, ref worldPos);
        }

        /// <summary>
        /// Logs and ignores an index outside the side's array.
        /// </summary>
        public void SetGuardianDeadOrAliveState(bool isPlayerSide, int index, GuardianDeadOrAliveState state)
        {
            var targetObjects = (isPlayerSide) ? players : enemys;

            if (index < 0 || index >= targetObjects.Length)
            {
                CodexUtil.ELog("Error");
                return;
            }

            targetObjects[index].GetComponent<GuardianController>().SetGuardianDeadOrAlive(state);
        }

        public void SetBattleResultScreenMode(bool isEnable)
        {
            battleCamera.gameObject.GetComponent<BattleMainCamera>().SetMotionBlur(isEnable);
            battleCamera.gameObject.GetComponent<BattleMainCamera>().SetGrayScale(isEnable, 0.0f, 0.0f, 0.0f, 0.5f);
        }

        /// <summary>
        /// The id is recorded only when the pushed screen arrives, so two calls before then can
        /// each push a screen.
        /// </summary>
        public void CreateGuardianGetScreen(int id)
        {
            if (!knownGuardian.Contains(id))
            {
                SingletonBase<ScreenManager>.Instance.PushScreen(4).Subscribe((screen) =>
                {
                    screen.GetComponent<GuardianGetController>().GuardianId = id;
                    knownGuardian.Add(id);
                }).AddTo(gameObject);
            }
        }

        /// <summary>
        /// Indexes outside the player array are ignored.
        /// </summary>
        public void SetPlayerGuardianTurn(int index, bool isMyTurn)
        {
            if (index >= 0 && index < players.Length)
            {
                var playerController = players[index].GetComponent<PlayerGuardianController>();
                playerController.SetIsMyTurn(isMyTurn);
            }
        }

        public System.Collections.IEnumerator DestroyPlayerGuardians()
        {
            foreach (var p in players)
            {
                if (p != null)
                {
                    GameObject.Destroy(p);
                }
            }
            players = null;
            yield return Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Destroys the cameras and the space model this class created, resets render settings, and
        /// completes each lazily made subject so subscribers receive completion before the
        /// references are dropped.
        /// </summary>
        protected void OnDestroy()
        {
            if (battleCamera != null)
            {
                battleCamera.enabled = false;
                Destroy(battleCamera.gameObject);
            }
            if (specialAttackSpaceModel != null)
            {
                Destroy(specialAttackSpaceModel);
                specialAttackSpaceModel = null;
            }
            CodexUtil.UpdateRenderSettings(null);

            foreach (var playerCamera in playerCameraGameObjects)
            {
                Destroy(playerCamera);
            }
            if (specialAttackCameraForPlayer != null)
            {
                Destroy(specialAttackCameraForPlayer.gameObject);
            }
            if (OnBattleCameraMove != null)
            {
                OnBattleCameraMove.OnCompleted();
                OnBattleCameraMove = null;
            }
            if (OnBossAppearZoomInTiming != null)
            {
                OnBossAppearZoomInTiming.OnCompleted();
                OnBossAppearZoomInTiming = null;
            }
            if (OnApplyPlayerSpecialCameraWork != null)
            {
                OnApplyPlayerSpecialCameraWork.OnCompleted();
                OnApplyPlayerSpecialCameraWork = null;
            }
        }

        public GameObject[] GetGuardianObjects(CDXsidecode side)
        {
            if (targets.ContainsKey((int)side))
            {
                return targets[(int)side];
            }
            return null;
        }

        public IObservable<EnemyGuardian_Net> OnBossAppearZoomInTimingObservable()
        {
            return (OnBossAppearZoomInTiming ?? (OnBossAppearZoomInTiming = new Subject<EnemyGuardian_Net>()));
        }


        public IObservable<bool> OnBattleCameraMoveAsObservable()
        {
            return (OnBattleCameraMove ?? (OnBattleCameraMove = new Subject<bool>()));
        }

        Subject<bool> OnBattleCameraMove;

        #endregion

        #region Stage Start Camera Work
        /// <summary>
        /// Loads the stage-start path, clones the main camera and disables the real one while the
        /// clone flies the path. The clone's final pose is copied back when the flight ends.
        /// onCameraWorkEnd fires 2 seconds after setup no matter where the flight is, and the
        /// flight itself starts when this object's event trigger reports Start.
        /// </summary>
        public IEnumerator ApplyStageStartCameraWork(Action onCameraWorkEnd){
               GameObject pathObj = null;
            {
                var wait = new Subject<Unit>();
                SingletonBase<ResourceLoader>.Instance.LoadAsync<GameObject>("Screen/Battle3D/StageStartCameraWorkPath", false, (obj) => {
                    pathObj = GameObject.Instantiate<GameObject>(obj);
                    wait.OnNext(Unit.Default);
                    wait.OnCompleted();
                });
                yield return wait.StartAsCoroutine();
            }

            if (pathObj == null)
            {
                CodexUtil.ELog("StageStartCameraWorkNotFound");
                yield break;
            }
            GameObject battleStartCamPosOffsetObj = null;
            if (BattlePlayer.Instance.Controller3D.battleMap != null)
            {
                // An optional BattleStartCamPos child of the map shifts the whole path so it ends
                // at that point.
                var trans = BattlePlayer.Instance.Controller3D.battleMap.transform.FindChild("BattleStartCamPos");
                if (trans != null)
                {
                    battleStartCamPosOffsetObj = trans.gameObject;
                }
            }

            var battleStartCameraObj = GameObject.Instantiate(battleCamera.gameObject);
            battleCamera.Camera.enabled = false;

            Action onZoomToEnemyEnd = () =>
            {
                GameObject.Destroy(pathObj);
                battleCamera.Camera.transform.position = battleStartCameraObj.transform.position;
                battleCamera.Camera.transform.rotation = battleStartCameraObj.transform.rotation;

                GameObject.Destroy(battleStartCameraObj);
                battleCamera.Camera.enabled = true;
            };
            var waitTime = CameraworEndkTime;

            Observable.Timer(TimeSpan.FromSeconds((double)waitTime)).Subscribe(_ => {
                if (onCameraWorkEnd != null)
                {
                    onCameraWorkEnd.Invoke();
                }
            }).AddTo(this);
            Action startCameraWork = () => {                
            StartCoroutine(StartZoomToEnemyCutScene(pathObj, onZoomToEnemyEnd, battleStartCameraObj, battleStartCamPosOffsetObj));
            };

            var trigger = gameObject.SafeAddComponent<ObservableEventTrigger>();            
            trigger.StartAsObservable().Subscribe(_ => {
                startCameraWork();

            }).AddTo(this);
        }

        /// <summary>
        /// Builds waypoints from the children of ZoomToEnemyCut whose names contain "pos", in child
        /// order, shifted so the last one lands on the map's start anchor. Two more points at the
        /// shifted main camera position are appended. LeanTween splines use their first and last
        /// points as control points, so the repeated end point lets the clone reach it.
        /// </summary>
        IEnumerator StartZoomToEnemyCutScene(GameObject pathObj, Action onZoomToEnemyEnd, GameObject battleStartCameraObj, GameObject battleStartCamPosOffsetObj)
        {
            var zoomToEnemyCutSceneObj = pathObj.transform.FindChild("ZoomToEnemyCut").gameObject;

            var camMovePathList = new List<Transform>();

            var camLookAtPosList = new List<Transform>();

            GetStageStartCameraPathList(camMovePathList, null, zoomToEnemyCutSceneObj);

            var battleStartCamPosOffset = Vector3.zero;

            if(battleStartCamPosOffsetObj != null){
                var lastCamMovePathPos = camMovePathList[camMovePathList.Count - 1];
                // Example: a last waypoint at (0, 5, 20) and an anchor at (2, 5, 18) shift every
                // point by (2, 0, -2).
                battleStartCamPosOffset = battleStartCamPosOffsetObj.transform.position - lastCamMovePathPos.position;
            }

            var camPosWaypointsList = new Vector3[camMovePathList.Count + 2];

            for (var count = 0; count < camPosWaypointsList.Length; ++count)
            {
                if (count < camMovePathList.Count)
                {
                    Transform go = camMovePathList[count];
                    camPosWaypointsList[count] = go.position + battleStartCamPosOffset;
                }
                else
                {
                    camPosWaypointsList[count] = battleCamera.transform.position + battleStartCamPosOffset;
                }
            }

            LeanTween.value(battleStartCameraObj, 0f, StageStartCameraZoomToEnemyCutSceneTime,
                StageStartCameraZoomToEnemyCutSceneTime);

            Action<Vector3> onCameraUpdate = vec =>
            {
                battleStartCameraObj.transform.LookAt(vec);
            };

            var start = Vector3.zero;
            var end = Vector3.zero;
            var endCameraRotationTime = 1.5f;
            end.y = battleCamera.transform.position.y;
            // Over 1.5 seconds the clone's aim moves from the world origin up to a point at the
            // main camera's height above it.
            LeanTween.value(battleStartCameraObj, start, end, endCameraRotationTime).setEase(
                LeanTweenType.easeInSine)
                .setOnUpdate(onCameraUpdate, null);

            LeanTween.moveSpline(battleStartCameraObj, camPosWaypointsList, StageStartCameraZoomToEnemyCutSceneTime)
                .setEase(LeanTweenType.easeInSine).setOnComplete(
                () =>
                {
                    onZoomToEnemyEnd();
                }
                );

            // The clone's brightness rises from -100 to 0 over 2 seconds while it flies.
            ApplayStageStartFadeInOut(battleStartCameraObj, true, StageStartCameraFadeInTime, 0f, LeanTweenType.easeOutQuart);
            yield return null;
        }

        /// <summary>
        /// Tweens brightness between -100 and 0 in the requested direction. On completion, unless
        /// the start voice is muted, a random player speaks one of the two start voices;
        /// Random.Range with integers excludes the upper bound, so either voice has an equal
        /// chance.
        /// </summary>
        void ApplayStageStartFadeInOut(GameObject battleStartCameraObj, bool isFadeIn, float time, float delay, LeanTweenType easeType)
        {
            var colComp = new BattleMainCamera.ColorCompensationParam();
            var cam = battleStartCameraObj.GetComponent<BattleMainCamera>();
            colComp = cam.DefaultColorCompensation;

            Action<float> brightness = 
                (x) =>
                {
                    colComp.brightness = x;
                    cam.SetBrightnessContrastGamma(true, colComp);
                };

            Action onComplete = new System.Action(() =>
            {
                if (isStartVoiceMute)
                {
                    return;
                }
                if (playerGuardian_Net != null)
                {
                    int next = UnityEngine.Random.Range(0, playerGuardian_Net.Length);
                    var randomVoiceType = UnityEngine.Random.Range(0, 2) == 1 ? VoicePlayer.VoiceType.Start_B : VoicePlayer.VoiceType.Start_A;                    
                    SingletonBase<VoicePlayer>.Instance.Play(playerGuardian_Net[next].SD_Guardian.voice, randomVoiceType);
                }
            });

            var fadeInStart = (isFadeIn) ? -100f : 0f;
            var fadeInEnd   = (isFadeIn) ? 0f : -100f;

            LeanTween.value(battleStartCameraObj, fadeInStart, fadeInEnd, time).setOnUpdate(brightness).setDelay(delay).setEase(easeType).setOnComplete(onComplete);
        }

        /// <summary>
        /// Children whose names contain "pos" go to the move list and those containing "look" go to
        /// the look list; a name containing both counts as "pos", and a null list skips its kind.
        /// </summary>
        void GetStageStartCameraPathList(List<Transform> camMovePathList, List<Transform> camLookAtPosList, GameObject parentObj)
        {
            var childCount = parentObj.transform.childCount;
            for (var i = 0; i < childCount; ++i)
            {
                Transform go = parentObj.transform.GetChild(i);
                var name = go.name;
                if (name.Contains("pos"))
                {
                    if (camMovePathList != null)
                    {
                        camMovePathList.Add(go);
                    }
                }
                else if (name.Contains("look"))
                {
                    if (camLookAtPosList != null)
                    {
                        camLookAtPosList.Add(go);
                    }
                }
            }
        }

        /// <summary>
        /// Form-change scene for a boss. Parts break off, the boss plays its motion and everyone
        /// slows down; the camera then snaps to the boss and zooms to 15 degrees over 3 seconds
        /// with rising blur. 0.9 seconds later speed returns to normal and the camera zooms back
        /// over 1.1 seconds. Restoring the field of view then calls afterTargetMotionTask, so the
        /// caller's wait follows the tweens, not the motion.
        /// </summary>
        public void ApplyBossChangeFx(EnemyGuardianController boss, Action afterTargetMotionTask, int targetActionId)
        {
            var blur = battleCamera.gameObject.GetComponent<MotionBlur>();

            var defaultFieldOfView = battleCamera.Camera.fieldOfView;
            var zoomFieldOfView = 15f;

            Action<float> updateBlurAmount = (blurAmount) =>
            {
                blur.blurAmount = blurAmount;

            };
            Action<float> updateZoom = (fieldOfView) =>
            {
                battleCamera.Camera.fieldOfView = fieldOfView;
            };
            Action afterZoomOut = () =>
            {
                blur.enabled = false;
                battleCamera.Camera.fieldOfView = defaultFieldOfView;
                afterTargetMotionTask();
            };

            boss.OccurPartsDestruction();
            boss.GetComponent<GuardianController>().PlayMotion(targetActionId, null);
            blur.enabled = true;

            var bossIndex = boss.index;

            BattleStageUtils.LookAtEnemy(enemys, boss.index, battleCamera.Camera, 0f, 0f, iTween.EaseType.easeInOutExpo);

            var zoomTime = 3f;
            var blurTime = 1.1f;

            LeanTween.value(battleCamera.gameObject, defaultFieldOfView, zoomFieldOfView, zoomTime)
                .setOnUpdate(updateZoom)
                .setEase(LeanTweenType.easeInQuad);
            LeanTween.value(battleCamera.gameObject, 0.1f, 1.5f, zoomTime)
                .setOnUpdate(updateBlurAmount).setEase(LeanTweenType.easeInQuad).setOnComplete(() =>
                {
                    var span = 0.9f;
                    Observable.Timer(TimeSpan.FromSeconds((double)span)).Subscribe(unit =>
                    {                   
                        BattleStageUtils.ChangeMotionSpeedType(players, enemys, BattleStageUtils.MotionSpeedType.Normal);
                        BattleStageUtils.CancelLookAtEnemy(enemys, boss.index, battleCamera, 0.55f, bossIndex, iTween.EaseType.easeOutQuint);

                        LeanTween.value(battleCamera.gameObject, zoomFieldOfView, defaultFieldOfView, blurTime)
                            .setOnUpdate(updateZoom).setOnComplete(afterZoomOut)
                            .setEase(LeanTweenType.easeOutExpo);

                        LeanTween.value(battleCamera.gameObject, 1.5f, 0.1f, blurTime).setOnUpdate(updateBlurAmount)
                            .setEase(LeanTweenType.easeOutExpo);
                    }).AddTo(this);
                });

            BattleStageUtils.ChangeMotionSpeedType(players, enemys, BattleStageUtils.MotionSpeedType.SlowMotion);

            // The boss can freeze all guardians through this callback during its change.
            boss.OnStopBossChangeAction = () =>
            {
                BattleStageUtils.ChangeMotionSpeedType(players, enemys, BattleStageUtils.MotionSpeedType.Stop);
            };
        }

        /// <summary>
        /// ボス撃破演出時のカメラ処理
        /// </summary>
        /// <param name="boss"></param>
        /// <param name="targetActionId"></param>
        /// <param name="afterTargetMotionTask"></param>
        /// <param name="players"></param>
        /// <param name="enemys"></param>
        /// <param name="battleCamera"></param>
        /// <returns></returns>
        public IEnumerator ApplyBossDeadFx(GuardianController boss, int targetActionId, Action afterTargetMotionTask, 
            GameObject[] players, GameObject[] enemys, Camera battleCamera)
        {
            // Boss-defeat scene. The motion's end callback finishes the caller's wait and stops
            // the camera spline if it is still running. The players, enemys and battleCamera
            // parameters hide the fields of the same names.
            LTDescr moveSpline = null;

            boss.PlayMotion(targetActionId, () =>
            {
                afterTargetMotionTask();

                if (moveSpline != null)
                {
                    LeanTween.cancel(moveSpline.uniqueId);
                    moveSpline = null;
                }
            });

            float slowMotionDelay = 0.15f;
            yield return new WaitForSeconds(slowMotionDelay);

            yield return SingletonBase<SePlayer>.Instance.LoadAsync(SE_ID, false).StartAsCoroutine();

            BattleStageUtils.ChangeMotionSpeedType(players, enemys, BattleStageUtils.MotionSpeedType.SlowMotion);
            SingletonBase<SePlayer>.Instance.Play(SE_ID);

            var clipInfo = boss.gameObject.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
            // Remaining real time of the current clip under slow motion, capped at 4 seconds. A 3
            // second clip 20% in leaves 2.4 seconds; at a slow motion speed of 0.5 that is 4.8, so
            // the camera gets 4.
            var rawAnimationTime = clipInfo.length * (1f - clipInfo.normalizedTime);
            var spentAnimTime = rawAnimationTime * (1f / BattleStageUtils.SlowMotionSpeed);
            var animLengthRange = Mathf.Min(4f, spentAnimTime);

            var bossHeight = boss.MyInitialBoundsSize.y + 10f;
            var lookVec = boss.transform.position + Vector3.up * bossHeight + Vector3.forward * 3f;

            // The camera rises by a third and then half of the boss height above its start, passes
            // the midpoint toward a spot above and 3 units behind the boss, and ends there; that
            // spot is repeated as the spline's closing control point.
            var targetWayPoints = new Vector3[6]; 
            targetWayPoints[0] = battleCamera.transform.position;
            targetWayPoints[1] = battleCamera.transform.position + Vector3.up * (bossHeight / 3);
            targetWayPoints[2] = battleCamera.transform.position + Vector3.up * (bossHeight / 2);
            targetWayPoints[3] = targetWayPoints[2] + (lookVec - targetWayPoints[2]) / 2.0f;
            targetWayPoints[4] = lookVec;
            targetWayPoints[5] = lookVec;
            moveSpline = LeanTween.moveSpline(battleCamera.gameObject, targetWayPoints, animLengthRange);

            float moveSpeed = 0.1f;
            var blur = battleCamera.GetComponent<BattleMainCamera>();
            blur.SetRadialBlurAmount(moveSpeed, 0);
            
            // The camera is placed under a new parent that follows the face's forward drift every
            // frame, so the spline path moves with the falling boss.
            var cameraParent = new GameObject("BattleMainCameraParent");
            cameraParent.transform.SetParent(this.transform, true);
            blur.transform.SetParent(cameraParent.transform, true);

            blur.SetRadialBlur(true, 0);
            var face = BattleStageUtils.GetNullPartsObject(boss.gameObject, NullPartsType.Face);

            Vector3 defaultFacePos = face.transform.position;
            float faceDistance;
            // Each frame the blur is centered on the face in viewport space and the camera looks
            // at it; the subscription ends with the boss object.
            Observable.EveryUpdate().Subscribe(_ =>
            {                
                face = BattleStageUtils.GetNullPartsObject(boss.gameObject, NullPartsType.Face);
                var faceMove = face.transform.position;
                faceDistance = faceMove.z - defaultFacePos.z;
                cameraParent.transform.position = Vector3.forward * faceDistance;

                var faceScreenPos = (Vector2)battleCamera.WorldToViewportPoint(faceMove);
                blur.SetRadialBlurCenter(faceScreenPos, 0);
                battleCamera.transform.LookAt(faceMove);
            }).AddTo(boss.gameObject);

            yield return new WaitForSeconds(animLengthRange);

            BattleStageUtils.ChangeMotionSpeedType(players, enemys, BattleStageUtils.MotionSpeedType.Normal);

            Action<float> updateAmount = amount =>
            {
                blur.SetRadialBlurAmount(amount, 0);
            };
            Action onComplete = () =>
            {
                blur.SetRadialBlur(false, 0);
            };
            // After the spline time, speed returns to normal and the radial blur fades from 0.1 to
            // 0 over one second before being turned off.
            LeanTween.value(battleCamera.gameObject, moveSpeed, 0, 1.0f).setOnUpdate(updateAmount).setOnComplete(onComplete);
        }

        /// <summary>
        /// エネミーの必殺技時演出
        /// </summary>
        public Action ApplyEnemySpecialAttackMode(GuardianController enemy, BattleMainCamera battleCamera, int actionId)
        {
            // Timers are tied to this temporary object, which afterZoomOut destroys.
            var clone = new GameObject("ApplyEnemySpecialAttackObj");

            var blur = battleCamera.gameObject.GetComponent<MotionBlur>();

            var defaultFieldOfView = battleCamera.Camera.fieldOfView;
            var zoomFieldOfView = 20f;
            var clip = enemy.GetAnimationClip(actionId);

            Action<float> updateBlurAmount = (blurAmount) =>
            {
                blur.blurAmount = blurAmount;

            };
            Action<float> updateZoom = (fieldOfView) =>
            {
                battleCamera.Camera.fieldOfView = fieldOfView;
            };
            Action afterZoomOut = () =>
            {
                blur.enabled = false;
                battleCamera.Camera.fieldOfView = defaultFieldOfView;
                GameObject.Destroy(clone);
            };

            var zoomTime = 1f;
            var maxBlurAmount = 0.8f;

            BattleStageUtils.LookAtEnemy(enemys, enemy.index, battleCamera.Camera, 0f, zoomTime, iTween.EaseType.easeOutQuint);

            LeanTween.value(battleCamera.gameObject, defaultFieldOfView, zoomFieldOfView, zoomTime)
                .setOnUpdate(updateZoom)
                .setEase(LeanTweenType.easeInQuad);

            fxGenerator.ApplyEnemySpecialAttackLightFx(battleCamera, zoomTime * 0.35f);

            //アニメの80%のタイミングで行う。
            var stayPoseTime = clip.length * 0.8f;
            var ZoomOutTime = clip.length - stayPoseTime;

            Observable.Timer(TimeSpan.FromSeconds((double)stayPoseTime)).Subscribe(_ =>
                {
                    BattleStageUtils.CancelLookAtEnemy(enemys, enemy.index, battleCamera, ZoomOutTime, -1, iTween.EaseType.easeInQuart);

                    blur.enabled = true;

                    LeanTween.value(battleCamera.gameObject, zoomFieldOfView, defaultFieldOfView, ZoomOutTime)
                        .setOnUpdate(updateZoom).setOnComplete(afterZoomOut)
                        .setEase(LeanTweenType.easeInQuart);

                    LeanTween.value(battleCamera.gameObject, maxBlurAmount, 0.1f, ZoomOutTime).setOnUpdate(updateBlurAmount)
                        .setEase(LeanTweenType.easeInQuart);

                    fxGenerator.RestoreEnemySpecialAttackLightFx(battleCamera, clip.length);
                }).AddTo(clone);
            // Always null; the zoom, blur and light are restored by the timer above instead of a
            // motion-end callback.
            return null;
        }

        /// <summary>
        /// Switches to the special-attack stage. Fog is turned off and the space model is shown
        /// with two spheres spinning for 10 seconds. The main camera is swapped for the special
        /// camera, and every other player is hidden. The attacker is moved to the origin with the
        /// camera in front of its face, and the camera moves back over delayTime while its blur
        /// fades. The returned action undoes all of this and restores the fog setting saved here.
        /// </summary>
        public Action ApplyPlayerSpecialAttackStage(GuardianController attacker, GameObject[] players, SpecialAttackCamera specialAttackCamera, BattleMainCamera battleCamera, float delayTime)
        {
            var fogEnable = RenderSettings.fog;
            RenderSettings.fog = false;
            specialAttackSpaceModel.SetActive(true);
            LeanTween.cancel(specialAttackSpaceModel);

            LeanTween.rotateY(specialAttackSpaceModel.transform.FindChild("Sphere02").gameObject, -500.0f, 10.0f);
            LeanTween.rotateY(specialAttackSpaceModel.transform.FindChild("SphereInner").gameObject, -550f, 10.0f);

            specialAttackCamera.gameObject.SetActive(true);
            battleCamera.gameObject.SetActive(false);

            foreach (var p in players)
            {
                if (p != attacker.gameObject)
                {
                    p.GetComponent<GuardianController>().SetVisibility(false);
                }
            }

            specialAttackCamera.transform.position = Vector3.zero;
            specialAttackCamera.transform.rotation = Quaternion.Euler(0f, -180f, 0f);

            Vector3 originAttackerPos = attacker.transform.position;
            attacker.transform.position = Vector3.zero;


            Vector3 cameraWorkFacePos = BattleStageUtils.GetNullPartsObject(attacker.gameObject, NullPartsType.Face).transform.position;

            // Example: a face at z 1.5 and a model depth of 4 put the camera at z 9.5, and it then
            // moves to 14.5.
            cameraWorkFacePos.z = cameraWorkFacePos.z + (attacker.MyInitialBoundsSize.z * 2.0f);

            specialAttackCamera.transform.position = cameraWorkFacePos;

            Vector3 cameraMoveEndPos = cameraWorkFacePos;
            cameraMoveEndPos.z = cameraMoveEndPos.z + 5.0f;

            var moveTime = delayTime;

            Action onSpecialCameraWorkEnd = () => { };

            LeanTween
                .move(specialAttackCamera.gameObject, cameraMoveEndPos, moveTime)
                .setEase(LeanTweenType.easeOutExpo)
                .setOnComplete(onSpecialCameraWorkEnd);

            Action<float> update =
                (float amount) =>
                {
                    specialAttackCamera.blur.amount = amount;
                };

            LeanTween
                .value(specialAttackCamera.gameObject, specialAttackCamera.DefaultAmount, 0.01f, delayTime)
                .setEase(LeanTweenType.easeOutExpo)
                .setOnUpdate(update);
            
            specialAttackCamera.ResetBlur();

            Action onEndCameraWork = () =>
            {
                BattlePlayer.Instance.Controller2D.FullScreen3dImage.SetActive(false);

                attacker.transform.position = originAttackerPos;
                specialAttackCamera.blur.enabled = false;

                specialAttackCamera.transform.position = Vector3.zero;
                specialAttackCamera.gameObject.SetActive(false);

                battleCamera.gameObject.SetActive(true);
                RenderSettings.fog = fogEnable;
                specialAttackSpaceModel.SetActive(false);
                foreach(var p in players)
                {
                    p.GetComponent<GuardianController>().SetVisibility(true);
                }

            };
            return onEndCameraWork;
        }

        /// <summary>
        /// Gorusuras the nigeru.
        /// </summary>
        public void GorusuraNigeru(GameObject goldSlime, Action afterNigeru)
        {
            var baseLineTime = 1f;

            //遠ざかる演出
            LeanTween.moveZ(goldSlime, goldSlime.transform.position.z - 10f, baseLineTime)
                .setEase(LeanTweenType.easeOutCubic);

            var controller = goldSlime.GetComponent<GuardianController>();
            controller.PlayMotion(8, () =>
            {
                if (afterNigeru != null)
                {
                    afterNigeru();
                }
                controller.SetGuardianDeadOrAlive(GuardianDeadOrAliveState.Dead);
            });

            Observable.Timer(TimeSpan.FromSeconds((double)(baseLineTime - 0.15f))).Subscribe(_ =>
            {
                fxGenerator.CreateEncounterFx(controller, (go) => {
                    go.transform.position = controller.transform.position;
                    AssetBundleDownloader.RefreshShaders(go);
                    var duration = go.GetComponent<Animator>().runtimeAnimatorController.animationClips[0].length;
                    Destroy(go, duration);
                    var fadeDuration = 0.8f;
                    LeanTween.moveY(goldSlime, goldSlime.transform.position.y - 5f, fadeDuration);
                });
            }).AddTo(goldSlime);
        }

        /// <summary>
        /// Moves the main camera in steps, one per interval of walkSpan plus waitSpan, each going
        /// 0.5 units back along a short bobbing path over walkSpan. The defaults give steps every
        /// 0.45 seconds at ticks 0 to 4, 2.5 units in all. onWalkingEnd runs when the last step
        /// starts, not when it ends, and the timer keeps running until the camera object is
        /// destroyed.
        /// </summary>
        public void PlayWakingCamera(float walkSpan = 0.35f, int walkTime = 5, Action onWalkingEnd = null, float waitSpan = 0.1f)
        {
            var interval = walkSpan + waitSpan;

            Observable.Timer(TimeSpan.FromSeconds(0d), TimeSpan.FromSeconds((double)interval))
                .Where(x => x < walkTime)
                .AsObservable()
                .Subscribe(current =>
                {
                    var basePos = battleCamera.transform.position;
                    var upOffset = UnityEngine.Random.Range(0f, 0.015f);
                    var downOffset = UnityEngine.Random.Range(0f, -0.015f);
                    var path = new Vector3[]
                    {
                        basePos + new Vector3(0f, 0f, 0f),
                        basePos + new Vector3(0f, 0.05f + upOffset, -0.25f),
                        basePos + new Vector3(0f, -0.02f + downOffset, -0.4f),
                        basePos + new Vector3(0f, 0f, -0.5f),
                    };
                    iTween.MoveTo(battleCamera.gameObject, iTween.Hash("path", path, "time", walkSpan, "easetype", iTween.EaseType.easeInCubic));

                    if (current >= walkTime - 1 && onWalkingEnd != null)
                    {
                        onWalkingEnd();
                    }
                }).AddTo(battleCamera.gameObject);
        }
        #endregion


        #region BossAppearFx
        /// <summary>
        /// ボスの出現演出エフェクトを生成・再生する
        /// </summary>
        /// <param name="bossIndex"></param>
        /// <param name="onCompleteEnemyAppear"></param>
        IEnumerator ApplyBossAppearFx(int bossIndex, Action onCompleteEnemyAppear)
        {
            // Fields are copied so the nested callbacks keep using the arrays that existed when
            // the scene started.
            var playerArray = players;
            var enemyArray = enemys;

            MotionBlur blur = battleCamera.gameObject.GetComponent<MotionBlur>();
            if (blur != null){
                blur.enabled = true;
            }

            // Everyone freezes while the camera snaps to the boss, since both the look time and
            // the timer delay are zero.
            BattleStageUtils.ChangeMotionSpeedType(playerArray, enemyArray, BattleStageUtils.MotionSpeedType.Stop);
            var enemyLookTime = 0f;
            var enemyLookWaitTime = 1f;

            BattleStageUtils.LookAtEnemy(enemyArray, bossIndex, battleCamera.Camera, 0f, enemyLookTime, iTween.EaseType.easeInOutExpo);
            Observable.Timer(TimeSpan.FromSeconds((double)enemyLookTime)).Subscribe(_ =>
            {
                var defaultFieldOfView = battleCamera.Camera.fieldOfView;
                var zoomFieldOfView = 10f;
                Action<float> updateBlurAmount = (blurAmount) =>
                {
                    blur.blurAmount = blurAmount;

                };
                Action<float> updateZoom = (fieldOfView) =>
                {
                    battleCamera.Camera.fieldOfView = fieldOfView;
                };
                Action afterZoomOut = () =>
                {
                    if (blur != null)
                    {
                        blur.enabled = false;
                    }
                    battleCamera.Camera.fieldOfView = defaultFieldOfView;
                    onCompleteEnemyAppear();
                };

                // When the zoom to 10 degrees ends, the boss's network entry is published and
                // everyone slows. One second later speed returns, the look is cancelled and the
                // camera zooms out over 1.1 seconds. The zoom-out end calls onCompleteEnemyAppear,
                // which releases AppearEnemy's wait.
                Action afterZoomIn = () =>
                {
                    if (OnBossAppearZoomInTiming != null)
                    {
                        // bossIndex is the controller index passed from AppearEnemy and must also
                        // be the boss's position in currentEnemyGuardian_Net.
                        OnBossAppearZoomInTiming.OnNext(currentEnemyGuardian_Net[bossIndex]);
                    }

                    BattleStageUtils.ChangeMotionSpeedType(playerArray, enemyArray, BattleStageUtils.MotionSpeedType.SlowMotion);
                    Observable.Timer(TimeSpan.FromSeconds((double)enemyLookWaitTime)).Subscribe(x =>
                    {
                        BattleStageUtils.ChangeMotionSpeedType(playerArray, enemyArray, BattleStageUtils.MotionSpeedType.Normal);
                        BattleStageUtils.CancelLookAtEnemy(enemyArray, bossIndex, battleCamera, 0.5f, bossIndex, iTween.EaseType.easeOutQuint);
                        var blurTime = 1.1f;
                        LeanTween.value(battleCamera.gameObject, zoomFieldOfView, defaultFieldOfView, blurTime)
                            .setOnUpdate(updateZoom).setOnComplete(afterZoomOut)
                            .setEase(LeanTweenType.easeOutExpo);

                        LeanTween.value(battleCamera.gameObject, 1.5f, 0.1f, blurTime).setOnUpdate(updateBlurAmount)
                            .setEase(LeanTweenType.easeOutExpo);
                    }).AddTo(this);
                };

                var startZoom = 0.5f;
                LeanTween.value(battleCamera.gameObject, defaultFieldOfView, zoomFieldOfView, startZoom)
                .setOnUpdate(updateZoom)
                .setOnComplete(afterZoomIn)
                .setEase(LeanTweenType.easeInExpo);

                LeanTween.value(battleCamera.gameObject, 0.1f, 1.5f, startZoom)
                    .setOnUpdate(updateBlurAmount).setEase(LeanTweenType.easeInExpo);
            }).AddTo(this);

            yield return null;
        }
        #endregion
    }
}
