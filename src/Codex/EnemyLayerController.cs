/*
 * Runs the enemy-side battle overlay: one UI object per enemy (HP gauge, name, buff icons) and one
 * target marker per live enemy, both kept in dictionaries keyed by guardian index. EnemySpawnStart
 * or Resume fill the UI dictionary from BattleData, then SetEnemyUIPosition lays the gauges out
 * and ResetTargetMark rebuilds the markers from living guardians. Timeline handlers look the UI up
 * by t.who and forward the event to it. Subscriptions made in Start track the selected index, show
 * one marker and name at a time, show every marker for all-target abilities, and fade the overlay
 * while the camera moves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Datapool;
using Datapool.Staticdata;
using Datapool.Bit;
using Datapool.Battlelog;

using jalraren.battle.v20150427;

using UniRx;
using Codex;
using Unity.Linq;


namespace Codex
{
/// <summary>
/// EnemyUIを管理する
/// </summary>
public class EnemyLayerController : MonoBehaviour {

    /// <summary>
    /// 現在の選択キャラ
    /// </summary>
    [SerializeField]
    int targetIndex;
    
    /// <summary>
    /// Entries are added or replaced in EnemySpawnStart and are not removed anywhere in this class,
    /// so dead enemies keep their entry and most loops filter on IsDeadView instead.
    /// </summary>
    [SerializeField]
    Dictionary<int, EnemyBaseUIController> EnemyUIs = new Dictionary<int, EnemyBaseUIController>();
    
	/// <summary>
	/// Holds markers only for guardians alive at the last ResetTargetMark; Death and RunAway remove
	/// entries, and several handlers index it directly, so a missing key throws.
	/// </summary>
	[SerializeField]
    Dictionary<int, EnemyTarget> Targets = new Dictionary<int, EnemyTarget>();

    [SerializeField]
    GameObject damageTextRes;
    
    [SerializeField]
    GameObject healTextRes;
    
    [SerializeField]
    GameObject delayEffectRes;
    
    [SerializeField]
    GameObject enemyBossUIRes;
    
    /// <summary>
    /// Also reused to hold the boss image object in EnemySpawnStart and Resume; the loop that
    /// instantiates it as a prefab runs before the boss loop reassigns it.
    /// </summary>
    [SerializeField]
    GameObject enemyUIRes;
    
    [SerializeField]
    GameObject targetRes;
    
    /// <summary>
    /// CameraMoveObserver and OnEnterButtonEvent register their streams here; all subscriptions are
    /// tied to this component's lifetime by AddTo.
    /// </summary>
    void Start() {
        BattlePlayer battlePlayer = BattlePlayer.Instance;
        CameraMoveObserver();

        // The handler below reads this field rather than its own argument, so it depends on this
        // subscription being notified first.
        battlePlayer.enemyTarget.Subscribe(x => targetIndex = x).AddTo(this);
        // Skipped when every marker is already shown, which is the all-target display from
        // OnEnterButtonEvent; with no markers at all, All returns true and nothing happens either.
        battlePlayer.enemyTarget
            .Where(_ => battlePlayer.IsPrompt)
            .Where(_ => !battlePlayer.IsTargetSelect)
            .Where(_ => !Targets.All(t => t.Value.GetActive()))
            .Subscribe(index =>
            {
                // Clears every marker and living name first, so only the newly selected enemy ends
                // up marked.
                Targets.ForEach(t => t.Value.SetActive(false));
                EnemyUIs.Where(e => !e.Value.IsDeadView).ForEach(e => e.Value.HideEnemyName());
                
                EnemyTarget target = null;
                if (Targets.TryGetValue(targetIndex, out target)) {
                    target.SetActive(true);
                }
                
                EnemyBaseUIController ui = null;
                if (EnemyUIs.TryGetValue(targetIndex, out ui)) {
                    ui.ShowEnemyName();
                }else{
                    CodexUtil.DLog("enemyuis = " + EnemyUIs.Keys.toString());
                }
            })
            .AddTo(this);

        OnEnterButtonEvent ();
    }

    /// <summary>
    /// 自身をターゲットにする
    /// </summary>
    public void SelectTargetPlayer() {
        Targets.ForEach(t => t.Value.SetActive(false));
        EnemyUIs.Where(e => !e.Value.IsDeadView).ForEach (e => e.Value.HideEnemyName ());
    }

    /// <summary>
    /// 撃破
    /// </summary>
    public void Death(JALRARENTimeLine t) {
        // Only the marker goes away; the UI entry stays, and targetIndex may still point at this
        // index.
        EnemyTarget target = null;
        if (Targets.TryGetValue(t.who, out target))
        {
            target.Destroy ();
            Targets.Remove (t.who);
        }
    }
    
    /// <summary>
    /// Re-places every marker at its enemy's centre and resets its compatibility before showing the
    /// current selection.
    /// </summary>
    public void Prompt(JALRARENTimeLine t){
        BattlePlayer.Instance.ResetTarget();
        foreach (var index in Targets.Keys) {
            Vector2 screenPosition = Battle2DController.GetScreenPosition(index, NullPartsType.Center);
            Targets[index].SetTargetPos(screenPosition);
            Targets[index].CurrentCompatibility.Value = Target.Compatibility.Default;
        }
        
        // If targetIndex has no marker or UI, for example after Death removed it, the
        // KeyNotFoundException is caught and logged, and the name is not shown.
        try{
            Targets[targetIndex].SetActive(true);
            EnemyUIs[targetIndex].ShowEnemyName();
        }catch(System.Exception e){
            CodexUtil.DLog("exception" + e);
        }
    }

    /// <summary>
    /// Rebuilds overlay state for a resumed battle; it expects EnemyUIs to already hold an entry
    /// for every guardian index in battleData.
    /// </summary>
    public IEnumerator Resume(BattleData battleData)
    {
        foreach (EnemyBaseUIController ui in EnemyUIs.Select(t => t.Value).Where(t => !t.IsDeadView))
        {
            ui.HideEnemyName();
        }
        foreach (EnemyGuardian_Net guardian in battleData.EnemyGuardians.Where(e => e.boss))
        {
            enemyUIRes = guardian.image.ToGameObject();
            // Waits two frames after converting the image before handing the object to the boss
            // UI, the same sequence EnemySpawnStart uses.
            yield return 0;
            yield return 0;
            // The boss entry must be a BossUIController, as EnemySpawnStart creates it from
            // enemyBossUIRes, or the cast throws.
            EnemyUIs[guardian.index].DeadUI = ((BossUIController)EnemyUIs[guardian.index]).Resume(enemyUIRes);
        }
        foreach (EnemyGuardian_Net guardian in battleData.EnemyGuardians.Where(e => !e.boss))
        {
            // Unlike EnemySpawnEnd, this does not check isAlive, so names are recreated for every
            // non-boss guardian.
            EnemyUIs[guardian.index].CreateEnemyName();
        }
        SetEnemyUIPosition();
        ResetTargetMark(battleData.EnemyGuardians);
    }

    private void CameraMoveObserver()
    {
        BattlePlayer battlePlayer = BattlePlayer.Instance;
        IObservable<CameraMoveEvent> cameraMoveObservable = battlePlayer.CameraMoveAsObservable;

        // While moving, living non-boss UIs and all markers fade out; bosses and dead views are
        // left as they are.
        cameraMoveObservable.Where(x => x.moving).Subscribe(x =>
        {
            foreach (var ui in EnemyUIs.Where(ui => !ui.Value.GuardianInfo.boss).Where(ui => ui.Value.GuardianInfo.isAlive).Where(ui => !ui.Value.IsDeadView))
            {
                ui.Value.FadeOut();
            }
            foreach (var target in Targets)
            {
                target.Value.FadeOut();
            }
        }).AddTo(this);
        // The stop event carries screen positions keyed by guardian index; UIs read their entry
        // directly, while markers skip indexes missing from the map.
        cameraMoveObservable.Where(x => !x.moving).Select(x => x.screenPos).Subscribe(x =>
        {
            foreach (var ui in EnemyUIs.Where(ui => !ui.Value.GuardianInfo.boss).Where(ui => ui.Value.GuardianInfo.isAlive).Where(ui => !ui.Value.IsDeadView))
            {
                ui.Value.rect.anchoredPosition = x[ui.Key].hpGauge;
                ui.Value.FadeIn();
            }
            foreach (var target in Targets)
            {
                if (!x.ContainsKey(target.Key)) continue;
                target.Value.SetTargetPos(x[target.Key].center);
                target.Value.FadeIn();
            }
        }).AddTo(this);
    }

    public void HP_UP(JALRARENTimeLine t) {
        EnemyUIs[t.who].HpUp (JALRARENTimelineUtil.Before (t), JALRARENTimelineUtil.After (t));
    }


    public void HP_DOWN(JALRARENTimeLine t) {
        // t.what is passed through with the before and after values.
        EnemyUIs[t.who].HpDown (JALRARENTimelineUtil.Before (t), JALRARENTimelineUtil.After (t), t.what);
    }

    public void Damage(JALRARENTimeLine t) {
        // ダメージUI
        var damageTextObject = this.gameObject.Add (damageTextRes);
        var damageTextController = damageTextObject.GetComponent<DamageTextController> ();
        // The damage text is created as a child of this object, and the guardian info of t.who is
        // handed over for it to use.
        damageTextController.CreateDamageText (t, EnemyUIs [t.who].GuardianInfo);
    }

    public void Heal(JALRARENTimeLine t) {
        // 回復UI
        var healTextObject = this.gameObject.Add (healTextRes);
        var healTextController = healTextObject.GetComponent<HealText> ();
        var pos = Battle2DController.GetScreenPosition(t.who, NullPartsType.Head);
        // Zero anchors make anchoredPosition an offset from the parent's bottom-left corner, where
        // the head screen position is applied.
        healTextController.rect.anchorMin = 
            healTextController.rect.anchorMax = Vector2.zero;
        healTextController.rect.anchoredPosition = pos;
        healTextController.Heal (t.what, JALRARENTimelineUtil.IsCritical(t));
    }

    public void StatusIconAdd(JALRARENTimeLine t) {
        if (!EnemyUIs [t.who].IsDeadView) {
            EnemyUIs [t.who].BuffDebuff (JALRARENTimelineUtil.SD_Ability (t));
        }
    }

    public void StatusIconDel(JALRARENTimeLine t) {
        EnemyBaseUIController ui = null;
        // Uses TryGetValue, so removing an icon for an unknown index does nothing.
        if (EnemyUIs.TryGetValue(t.who, out ui)) {
            ui.BuffController ().RemoveIcon (JALRARENTimelineUtil.AbilityId (t));
        }
    }

    public void StatusIconLive(JALRARENTimeLine t) {
        // A value of 1 or less starts the icon flashing; for example After = 3 stops any flashing
        // for that ability instead.
        if (JALRARENTimelineUtil.After (t) <= 1) {
            EnemyUIs [t.who].BuffController ().FlashingIcon (JALRARENTimelineUtil.AbilityId (t));
        } else {
            EnemyUIs [t.who].BuffController ().DeleteFlashingIcon (JALRARENTimelineUtil.AbilityId (t));
        }
    }

    public void AbilityResistedEffect(JALRARENTimeLine t) {
        if (!EnemyUIs [t.who].IsDeadView) {
            EnemyUIs [t.who].AbilityResistedEffect (t.what);
        }
    }

    public void EnemyWaiting (JALRARENTimeLine t) {
        // Any exception, such as an unknown index, is swallowed without logging.
        try{
            EnemyUIs[t.who].Next(JALRARENTimelineUtil.After(t));
        }catch(System.Exception){
        }
    }

    public void AbilityUse(JALRARENTimeLine t) {
    }

    public void AbilityHitSucess(JALRARENTimeLine t) {
        Ability ability = JALRARENTimelineUtil.SD_Ability(t);
        // Only abilities whose proc equals 81 trigger the delay-shot effect on the enemy that was
        // hit.
        if (ability.proc == 81) 
            DelayShotEffect(EnemyUIs[t.who]);
    }

    private void DelayShotEffect(EnemyBaseUIController ui)
    {
        // The effect is created as a child of that enemy's UI before its animation starts.
        ui.gameObject.Add(delayEffectRes);
        ui.DelayShotAnimation();
    }

	// 撤退
    public void RunAway(JALRARENTimeLine t) {
        // Unlike Death, the UI is faded and destroyed too, though its entry stays in EnemyUIs.
        var ui = EnemyUIs[t.who];
        ui.FadeAndDestroyUI ();
        EnemyTarget target = null;
        if (Targets.TryGetValue(t.who, out target)) {
            target.Destroy ();
            Targets.Remove (t.who);
        }
    }

    /// <summary>
    /// 敵配置の始まりを通知
    /// </summary>
    public IEnumerator EnemySpawnStart(BattleData data) {
        foreach (var ui in EnemyUIs.Select(t => t.Value).Where(t => !t.IsDeadView)) {
            ui.HideEnemyName();
        }
        foreach (EnemyGuardian_Net guardian in data.EnemyGuardians) {
            // Bosses get enemyBossUIRes and all others enemyUIRes; assigning by index replaces any
            // earlier entry for that index.
            var ui = this.gameObject.Add(guardian.boss ? enemyBossUIRes : enemyUIRes).GetComponent<EnemyBaseUIController>();
            ui.GuardianInfo = guardian;
            EnemyUIs[guardian.index] = ui;
        }
        // ToList takes a snapshot of the boss guardians before the loop yields between frames.
        foreach (EnemyGuardian_Net guardian in data.EnemyGuardians.Where(e => e.boss).ToList()) {
            enemyUIRes = guardian.image.ToGameObject();
            yield return 0;
            yield return 0;
            EnemyUIs[guardian.index].DeadUI = ((BossUIController)EnemyUIs[guardian.index]).Spawn (enemyUIRes);
        }
    }

    /// <summary>
    /// 敵配置の終わりを通知
    /// </summary>
    public IEnumerator EnemySpawnEnd(EnemyGuardian_Net[] enemy_guardians) {
        // Positions are set before names are created; names and activation apply only to living
        // non-boss guardians.
        SetEnemyUIPosition ();
        
        var normal_guardian = enemy_guardians.Where(e => !e.boss).Where(e => e.isAlive);
        foreach (var guardian in normal_guardian) {
            EnemyUIs[guardian.index].CreateEnemyName ();
            EnemyUIs[guardian.index].gameObject.SetActive (true);
        }
        
        ResetTargetMark (enemy_guardians);
        // The coroutine finishes in its first step; it only has the IEnumerator form.
        yield break;
    }

    private void SetEnemyUIPosition()
    {
        // Places each non-boss UI at its HP-gauge screen point shifted right by half its width;
        // for example, a 200-wide rect at x = 400 ends at x = 500.
        EnemyUIs.Where(kvp => !kvp.Value.GuardianInfo.boss).ForEach(kvp =>
        {
            Vector2 anchor = Battle2DController.GetScreenPosition(kvp.Key, NullPartsType.HpGauge);
            RectTransform rect = kvp.Value.rect;
            float w = rect.sizeDelta.x / 2;
            anchor.x += w;
            rect.anchoredPosition = anchor;
        });
        // Quest enemies that are not bosses also get a quest target mark.
        EnemyUIs.Where(kvp => kvp.Value.GuardianInfo.isQuest).Where(kvp => !kvp.Value.GuardianInfo.boss).ForEach(kvp =>
        {
            kvp.Value.AddQuestTargetMark();
        });
    }

    /// <summary>
    /// ターゲットマークの初期配置
    /// </summary>
    private void ResetTargetMark(EnemyGuardian_Net[] enemy_guardians) {
        // Every existing marker is destroyed and the dictionary emptied before rebuilding, so the
        // result holds only living guardians.
        foreach (var target in Targets) {
            target.Value.Destroy ();
        }
        Targets.Clear ();

        // ターゲット
        enemy_guardians.Where(e => e.isAlive).ForEach(delegate(EnemyGuardian_Net guardian) {
			// Add throws if the array repeats an index.
			Targets.Add (guardian.index, this.gameObject.Add(targetRes).GetComponent<EnemyTarget> ());

			Vector2 pos = Battle2DController.GetScreenPosition (guardian.index, NullPartsType.Center);
            Targets[guardian.index].SetTargetPos(pos);
        });
    }

    /// <summary>
    /// タイムライン実行直前に呼ばれます。
    /// </summary>
    public void BeforeExecutionDoTimeline() {
        // Hides every marker and living name before a timeline plays.
        Targets.ForEach(t => t.Value.SetActive(false));
        EnemyUIs.Where(e => !e.Value.IsDeadView).ForEach(e => e.Value.HideEnemyName());
    }

    /// <summary>
    /// 攻撃を受けた敵が攻撃を行うことをする
    /// </summary>
    /// <param name="t">T.</param>
    public void Angry(JALRARENTimeLine t) {
        EnemyUIs [t.who].BuffController ().CreateHateIcon ();
    }

    /// <summary>
    /// 攻撃を受けた敵が攻撃を止める
    /// </summary>
    /// <param name="t">T.</param>
    public void Tranquilize(JALRARENTimeLine t) {
        EnemyUIs [t.who].BuffController ().RemoveHateIcon ();
    }

    /// <summary>
    /// 敵の状態
    /// </summary>
    public void EnemyState(JALRARENTimeLine t) {
        SingleTurnbattleLogs.currentGuardianState s = t.gdata;
        // Only the first element of each buff entry is passed on to reset the icons.
        EnemyUIs [t.who].ResetIcon (s.buffs.Select(buff => buff[0]).ToArray());
    }

    private void OnEnterButtonEvent() {
        BattlePlayer battlePlayer = BattlePlayer.Instance;
        // Each press looks up the ability by id and passes only when targetIndex has a marker;
        // Publish().RefCount() shares that single lookup among the three subscribers below.
        var publishRef = battlePlayer.OnEnterButtonAsObservable ()
            .Select (callback => DatapoolFinderEx.findById<Ability, int> (DATAPOOL.ROOT.Ability, callback.abilityId))
            .Where(_ => Targets.Count > 0 && Targets.ContainsKey(targetIndex))
            .Publish ().RefCount ();

        // Every marker gets the ability's compatibility with its own guardian and is moved with
        // the current target marker's position, then all living names are shown.
        publishRef.Where (ability => ability.IsAllTarget ()).Subscribe (ability =>
        {
            RectTransform rect = Targets [targetIndex].rect;
            foreach (var target in Targets)
            {
                target.Value.CurrentCompatibility.Value = ability.Compatibility(EnemyUIs[target.Key].GuardianInfo.SD_Guardian);
                target.Value.Move(rect.anchoredPosition);
                target.Value.SetActive(true);
            }
            EnemyUIs.Where(e => !e.Value.IsDeadView).ForEach(e => e.Value.ShowEnemyName());
        }).AddTo(this);
        
        // Clears the display and shows only the selected enemy with its compatibility.
        publishRef.Where (ability => ability.IsSingleTarget ()).Subscribe (ability =>
        {
            Targets.ForEach(t => t.Value.SetActive(false));
            EnemyUIs.Where(e => !e.Value.IsDeadView).ForEach(e => e.Value.HideEnemyName());
            
            EnemyTarget targetController = Targets [targetIndex];
            targetController.CurrentCompatibility.Value = ability.Compatibility(EnemyUIs[targetIndex].GuardianInfo.SD_Guardian);
                
            targetController.SetActive (true);
            EnemyUIs[targetIndex].ShowEnemyName();
        }).AddTo(this);

        // Abilities aimed at allies clear every enemy marker and name.
        publishRef.Where (ability => ability.IsFriendsTarget ()).Subscribe (ability =>
        {
            Targets.ForEach(t => t.Value.SetActive(false));
            EnemyUIs.Where(e => !e.Value.IsDeadView).ForEach(e => e.Value.HideEnemyName());
        }).AddTo(this);

        //ボタンOFF
        battlePlayer.OnExitAsObservable ()
            .Where(_ => !battlePlayer.IsTargetSelect)
            .Subscribe (index => {
            // On release outside target selection, the default single-target display is restored
            // with default compatibility.
            Targets.ForEach(t => t.Value.SetActive(false));
            EnemyUIs.Where(e => !e.Value.IsDeadView).ForEach(e => e.Value.HideEnemyName());

			EnemyTarget target = null;
			if(Targets.TryGetValue(targetIndex, out target)) {
				target.CurrentCompatibility.Value = Target.Compatibility.Default;
				target.SetActive(true);
            }

			EnemyBaseUIController ui = null;
			if(EnemyUIs.TryGetValue(targetIndex, out ui)) {
				ui.ShowEnemyName();
			}
        }).AddTo(this);
    }
    
    void OnDestroy()
    {
        // Drops the reference that may still point at a boss image object.
        enemyUIRes = null;
    }
}
}
