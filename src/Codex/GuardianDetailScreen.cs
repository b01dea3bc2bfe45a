/*
 * Shows one guardian's details: it loads sprite sheets, waits for the guardian data, builds four
 * sub-views plus header text and icons, and places the 3D model off to the side with its own
 * camera rendering into a raw image that can be dragged to rotate it. Four toggle tabs each switch
 * which sub-view is active and swap their own sprite between two states. gSet is assigned only in
 * InitialRequestData, and both BeforeInitializeScreen and setGuardianInfo read it, so that call
 * must come first. The rename, lock and favourite buttons are hidden when the guardian's uid
 * differs from the local player's uid, and the kick button appears only when a kick observable was
 * passed in.
 */
namespace Codex {
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Unity.Linq;
using System.Collections;
using System.Collections.Generic;

public class GuardianDetailScreen : ScreenBase {
    [SerializeField]
    GameObject resLight1;
    [SerializeField]
    GameObject resLight2;
    [SerializeField]
    GameObject resCamera;
    [SerializeField]
    GameObject Loading;
    [SerializeField]
    GameObject resStatusView;
    [SerializeField]
    GameObject resAbilityView;
    [SerializeField]
    GameObject resGearView;
    [SerializeField]
    GameObject resTypeView;
    [SerializeField]
    Image element;
    [SerializeField]
    Text name;
    [SerializeField]
    GameObject rarityContainer;
    [SerializeField]
    GameObject resStar;
    [SerializeField]
    GameObject ViewContainer;
    [SerializeField]
    Text type;
    [SerializeField]
    ToggleReactiveProperty statusTab;
    [SerializeField]
    ToggleReactiveProperty abilityTab;
    [SerializeField]
    ToggleReactiveProperty gearTab;
    [SerializeField]
    ToggleReactiveProperty typeTab;
    [SerializeField]
    Button lockIcon;
    [SerializeField]
    Button selectIcon;
    [SerializeField]
    RawImage guardianRawImage;
    [SerializeField]
    GameObject RenameDialogRes;
    [SerializeField]
    Button renameButton;
    [SerializeField]
    UnityAnimationBase animator;
    [SerializeField]
    Button kickButton;

    [SerializeField]
    Text CvName;

    /// <summary>
    /// Argument for this screen. The first constructor copies the owner uid and unique id from the
    /// info. The kick constructor sets both to null and marks the guardian as a friend's, so the
    /// uid comparison in BeforeInitializeScreen is made against null.
    /// </summary>
    [System.Serializable]
    public class GuardianDetailSetting {
        public string uid;
        public string g_uuid;
    	public PlayerGuardianInfo guardianData;
	    public bool isFriend;
	    public IObservable<Unit> kickObservable;

        public GuardianDetailSetting( PlayerGuardianInfo info, bool friend = false){
            this.uid = info.uid;
            this.g_uuid = info.uniqueId;
            this.guardianData = info;
            this.isFriend = friend;
        }

        public GuardianDetailSetting( PlayerGuardianInfo info, IObservable<Unit> kick ) {
            this.uid = null;
            this.g_uuid = null;
            this.guardianData = info;
            this.isFriend = true;
            this.kickObservable = kick;
        }
    }

    /// <summary>
    /// Null until InitialRequestData casts the Argument into it, which is why OnEnable checks it.
    /// </summary>
    GuardianDetailSetting gSet;
    /// <summary>
    /// Created in setGuardianInfo, which runs before the tab subscriptions that toggle these views
    /// are made.
    /// </summary>
    DetailStatusView StatusView;
    DetailAbilityView AbilityView;
    DetailGearView GearView;
    DetailTypeView TypeView;
    /// <summary>
    /// Same object as gSet.guardianData once setGuardianInfo runs; the gear tab check reads it from
    /// here.
    /// </summary>
    [SerializeField]
    PlayerGuardianInfo Info;

    /// <summary>
    /// Detached from the model after creation, so destroying the model does not remove it and
    /// OnDestroy has to destroy it explicitly.
    /// </summary>
    GameObject guardianViewCameraObject;

	protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable )
    {
        var sheet1 = SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_SCREEN, this);
        var sheet3 = SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GEAR, this);
        var sheet4 = SpriteLoader.LoadSpriteSheet("GuardianDetail", this);

        // All three sheets must finish loading before any loadSprite call below can find its
        // sprites.
        yield return (Observable.WhenAll(
            sheet1,
            sheet3,
            sheet4
        )).StartAsCoroutine(); //ここでスプライトシートをロードする

        while ( gSet.guardianData == null ) yield return null;
        // The loop above polls every frame until guardian data is present, whether it came with
        // the argument or from the fetch in InitialRequestData.
        setGuardianInfo(gSet.guardianData);


        // The coroutine waits for the asset-bundle model, then sets up the model and camera once
        // it arrives.
        yield return AssetLoader.fromAB<GameObject>(gSet.guardianData.prefab3d)
        .Do(go=>{
            var g = Add3DObject(go);

            // Moving the model 100 units along x keeps it away from the screen's other content,
            // and only the dedicated camera frames it.
            g.transform.position = Vector3.right * 100f;

            var g2 = guardianRawImage.gameObject;
            g2.SetActive(true);

            // The camera is created as a child of the model and then unparented on the next steps.
            guardianViewCameraObject = g.Add(resCamera);
            var drag = base.gameObject.SafeAddComponent<ScreenDragGuardianRotation>();
            drag.SetDragGuardianRotation( guardianRawImage, g);

            this.guardianViewCameraObject.transform.SetParent(null);
            guardianViewCameraObject.GetComponent<ScreenGuardianCamera>().SetTargetGuardianModel( g, gSet.guardianData.sd, setting.screen_key, false);
            // The camera draws into the raw image's texture; the cast gives null if that texture
            // is not a RenderTexture.
            guardianViewCameraObject.GetComponent<Camera>().targetTexture = guardianRawImage.mainTexture as RenderTexture;
            

            this.Loading.gameObject.SetActive(false);
        }).Subscribe().AddTo(base.gameObject);


        // ObserveEveryValueChanged polls isOn each frame and emits its current value first, then
        // each change; Publish().RefCount() shares that one poll between the two subscriptions.
        // For example, moving from Status to Ability makes statusStream emit false (plain sprite)
        // and abilityStream emit true (ability view shown, the other three hidden).
        var statusStream = statusTab.ObserveEveryValueChanged(x => x.Value.isOn).Publish().RefCount();
        statusStream.Where(value => value).Subscribe(_ => {
            statusTab.Value.image.sprite = SpriteLoader.loadSprite("g_tab_status_button02");
            StatusView.gameObject.SetActive(true);
            AbilityView.gameObject.SetActive(false);
            GearView.gameObject.SetActive(false);
            TypeView.gameObject.SetActive(false);
        }).AddTo(base.gameObject);

        statusStream.Where(value => !value).Subscribe(_ => {
            statusTab.Value.image.sprite = SpriteLoader.loadSprite("g_tab_status_button01");
        }).AddTo(base.gameObject);

        var abilityStream = abilityTab.ObserveEveryValueChanged(x => x.Value.isOn).Publish().RefCount();
        abilityStream.Where(value => value).Subscribe(_ => {
            abilityTab.Value.image.sprite = SpriteLoader.loadSprite("g_tab_ability_button02");
            StatusView.gameObject.SetActive(false);
            AbilityView.gameObject.SetActive(true);
            GearView.gameObject.SetActive(false);
            TypeView.gameObject.SetActive(false);
        }).AddTo(base.gameObject);

        abilityStream.Where(value => !value).Subscribe(_ => {
            abilityTab.Value.image.sprite = SpriteLoader.loadSprite("g_tab_ability_button01");
        }).AddTo(base.gameObject);

        var gearStream = gearTab.ObserveEveryValueChanged(x => x.Value.isOn).Publish().RefCount();
        gearStream.Where(value => value).Subscribe(_ => {
            gearTab.Value.image.sprite = SpriteLoader.loadSprite("g_tab_gear_button02");
            StatusView.gameObject.SetActive(false);
            AbilityView.gameObject.SetActive(false);
            GearView.gameObject.SetActive(true);
            TypeView.gameObject.SetActive(false);
        }).AddTo(base.gameObject); 

        gearStream.Where(value => !value).Subscribe(_ => {
            gearTab.Value.image.sprite = SpriteLoader.loadSprite("g_tab_gear_button01");
        }).AddTo(base.gameObject);

        //レベルによるギアタブの無効化
        bool gearEnable = Info.sd.gear_lv[0] >= 1;
        // The gear tab stays usable only when the first gear_lv entry is 1 or more; otherwise it
        // is disabled and tinted to RGB 105,105,105.
        gearTab.Value.interactable = gearEnable;
        if( !gearEnable ) {
            uGUIExtensions.SetColor( gearTab.Value.image, 105, 105, 105 );
        }

        // Same pattern as the other tabs: true shows only the type view, and either value picks
        // the tab sprite.
        var typeStream = typeTab.ObserveEveryValueChanged(x => x.Value.isOn).Publish().RefCount();
        typeStream.Where(value => value).Subscribe(_ => {
            typeTab.Value.image.sprite = SpriteLoader.loadSprite("g_tab_type_button02");
            StatusView.gameObject.SetActive(false);
            AbilityView.gameObject.SetActive(false);
            GearView.gameObject.SetActive(false);
            TypeView.gameObject.SetActive(true);
        }).AddTo(base.gameObject);

        typeStream.Where(value => !value).Subscribe(_ => {
            typeTab.Value.image.sprite = SpriteLoader.loadSprite("g_tab_type_button01");
        }).AddTo(base.gameObject);

        //フレーバーアイコンのイベント
        lockIcon.OnClickAsObservable()
            .Where(_ => gSet.guardianData != null)
            .FirstOrDefault()
            .SelectMany(value => ObservableJRpc.GuardianLock( gSet.guardianData.uniqueId, !gSet.guardianData.IsLockRP.Value ) )
            .RepeatUntilDestroy(this)
            .Subscribe()
            .AddTo(this);
        

        // As with the lock icon above, FirstOrDefault takes a single click and sends the RPC with
        // the inverted flag. RepeatUntilDestroy subscribes again only after that RPC completes, so
        // clicks made while a request is in flight are dropped.
        selectIcon.OnClickAsObservable()
            .Where(_ => gSet.guardianData != null)
            .FirstOrDefault()
            .SelectMany(value => ObservableJRpc.GuardianSelection( gSet.guardianData.uniqueId, !gSet.guardianData.IsSelectionRP.Value ) )
            .RepeatUntilDestroy(this)
            .Subscribe()
            .AddTo(this);

        //リネーム
        renameButton.OnClickAsObservable()
            .SelectMany( _ => SingletonBase<ScreenManager>.Instance.ShowDialog(this.RenameDialogRes, this.gSet.guardianData) )
            .Subscribe(go=>{
                // The dialog gets the header name Text and the current lock flag.
                var dialog = go.GetComponent<GuardianRenameDialog>();
                dialog.SetDetailDatas(this.name, gSet.guardianData.IsLockRP.Value );
            }).AddTo( this.gameObject );

        //チュートリアルを進める
        if( SingletonBase<TutorialController>.Instance.isTutorial() ) {
            // Advances the tutorial step whenever a tutorial is running when this screen opens.
            SingletonBase<TutorialController>.Instance.NextShow();
        }

        //他人のガーディアンを見ているときはボタンを消す
        if( DATAPOOL.ROOT.uid != gSet.uid ) {
            // Viewing a guardian whose uid is not the player's own hides the controls that act on
            // the owner's data.
            renameButton.gameObject.SetActive(false);
            lockIcon.gameObject.SetActive(false);
            selectIcon.gameObject.SetActive(false);
        }

        if( gSet.kickObservable != null ) {
            // OnClickAsObservableOnce reacts to the first click only; the screen goes back once
            // the supplied kick observable emits.
            this.kickButton.gameObject.SetActive( true );
            //バイオプラザからフレンド絡みで遷移した場合
            kickButton.OnClickAsObservableOnce().SelectMany( _ => gSet.kickObservable )
                        .Subscribe( _ => {
                            SingletonBase<ScreenManager>.Instance.OnBackPressed();
                        } ).AddTo( this.gameObject );
        }


	}

	public override IEnumerator InitialRequestData()
	{
        this.gSet = this.Argument as GuardianDetailSetting;
        if( gSet.guardianData == null ) {
            // Fetches the guardian by uid and unique id only when the argument did not carry the
            // data.
            yield return ObservableJRpc.GuardianPeek( gSet.uid, gSet.g_uuid ).StartAsCoroutine( result => gSet.guardianData = result );
        }
	}

	protected override void InitializeScreen()
	{
        // The two lights are added before the base initialization runs.
        Add3DObject( resLight1 );
        Add3DObject( resLight2 );
        base.InitializeScreen();

    }


	public override IObservable<Unit> ShowAnimationAsync(CONSTPARAM.Screensetting.ENUM_transition_type type = CONSTPARAM.Screensetting.ENUM_transition_type.SLIDE)
	{

		// Activates the screen and its animator, then returns a unit that completes immediately;
		// the transition type is not used.
		base.gameObject.SetActive(true);
		animator.animator.enabled = true;

		

		return Observable.ReturnUnit();

	}

	IObservable<Unit> ShowAnimations(){
		return	Observable.ReturnUnit();
	}

	protected override void OnDestroy()
	{
        // Needed because the camera was detached from the model's hierarchy.
        Object.Destroy(guardianViewCameraObject);
        guardianViewCameraObject = null;
        base.OnDestroy();
	}

    public void setGuardianInfo(PlayerGuardianInfo info)
    {
        Info = info;

        // One false entry per newAbility item, so three items give [false, false, false].
        var isNewAbility = gSet.guardianData.newAbility.Select(x => false).ToArray();


        StatusView = ViewContainer.Add(resStatusView).GetComponent<DetailStatusView>();
        AbilityView = ViewContainer.Add(resAbilityView).GetComponent<DetailAbilityView>();
        GearView = ViewContainer.Add(resGearView).GetComponent<DetailGearView>();
        TypeView = ViewContainer.Add(resTypeView).GetComponent<DetailTypeView>();

        StatusView.SetData(gSet.guardianData, isNewAbility);
        AbilityView.SetData(gSet.guardianData, isNewAbility);
        GearView.SetData(info, gSet.isFriend);
        TypeView.SetData(gSet.guardianData, gSet.isFriend);


        element.sprite = info.elementSprite();

        // The name text follows NameRP, so a rename updates the header without a reload.
        info.NameRP.SubscribeToText(name).AddTo(this);

        type.text = info.RaceName;
        // The lock and favourite icon sprites follow the reactive flags, not the click itself.
        info.IsLockRP.Select(flag => SpriteLoader.loadSprite(flag ? "g_detail_lockicon02" : "g_detail_lockicon01"))
                     .SubscribeWithState(lockIcon.image, (sp, img) => img.sprite = sp)
                     .AddTo(this);

        info.IsSelectionRP.Select(flag => SpriteLoader.loadSprite(flag ? "g_detail_favoriteicon02" : "g_detail_favoriteicon01"))
                     .SubscribeWithState(selectIcon.image, (sp, img) => img.sprite = sp)
                     .AddTo(this);

        // The tab subscriptions made later read this as their first value, so the status view is
        // the one shown first.
        statusTab.Value.isOn = true;

        // One star is added per rarity point; a rarity of 0 adds none.
        for (int i = 0; i < gSet.guardianData.Rarity; ++i) {
            rarityContainer.Add(resStar);
        }

        var voice = DATAPOOL.ROOT.Voice.findById(gSet.guardianData.sd.voice);
        // The CV line appears only when the voice entry exists and IsJpApp is true; otherwise its
        // parent is hidden.
        if( voice != null && ApplicationManager.IsJpApp ) {
            CvName.text = "CV: " + voice.cv;
            CvName.gameObject.Parent().SetActive(true);
        } else {
            CvName.gameObject.Parent().SetActive(false);
        }

    }

    void OnEnable()
	{
		// The first enable happens before gSet is assigned and is skipped; on later enables the
		// gear view is refreshed with the currently equipped gears.
		if( gSet == null ) return;

		GearView.DataUpdete( gSet.guardianData.EquipGears() );
	}


    }
}
