/*
 * A single guardian row in the AI window shows the guardian's name and swaps its button image to
 * match the AI type and whether the row is being edited. Awake loads two sprite tables keyed by
 * the integer AI type. A throttled stream of (AI, selected) pairs then picks which table the image
 * comes from. AICharaInfo is the record of one row: it is emitted on click, edited, and stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UniRx.Triggers;
using Object = UnityEngine.Object;

namespace Codex{
    public class AICharaButtonController : MonoBehaviour
    {
        Button button { get; set; }

        ReactiveProperty<string> nameRP = new ReactiveProperty<string>();
        ReactiveProperty<int> aiRP = new ReactiveProperty<int>();
        ReactiveProperty<bool> selectedRP = new ReactiveProperty<bool>(true);

        public int AI { get { return aiRP.Value;} }

        Text text;

        public int Index{get;set;}

        Dictionary<int,Sprite> aiSpriteMap = new Dictionary<int, Sprite>();
        Dictionary<int,Sprite> aiSpriteSelectedMap = new Dictionary<int, Sprite>();

        void Awake()
        {
            button = GetComponent<Button>();
            text = gameObject.Child("Name").GetComponent<Text>();
            
            AISpriteInit();
            AISpriteSelectedInit();
            
            nameRP
                .SubscribeToText(text)
                .AddTo(gameObject);

            // Each AI value subscribes to selectedRP, which replays its current value, so a change
            // to either property yields a pair. The 3 ms throttle keeps only the last pair of a
            // burst, so the two writes in SetAIAndSelected give one image change. Publish/RefCount
            // shares the one chain between both subscribers below.
            var throttled = 
                aiRP.SelectMany(x => selectedRP, (x1,x2) => new{ ai = x1, selected = x2, name = name})
                    .Throttle(TimeSpan.FromMilliseconds(3))
                    .Publish()
                    .RefCount();

            throttled
                .Where(x => x.selected)
                .Subscribe(result => 
                {
                    // An AI value missing from the map throws KeyNotFoundException; only the five
                    // History types are loaded.
                    button.image.sprite = aiSpriteSelectedMap[result.ai];
                })
                .AddTo(gameObject);

            throttled
                .Where(x => !x.selected)
                .Subscribe(result => 
                {
                    button.image.sprite = aiSpriteMap[result.ai];
                })
                .AddTo(gameObject);
        }

        public void SetAICharaInfo(AICharaInfo info)
        {
            nameRP.Value = info.name;
            aiRP.Value = info.ai;
            selectedRP.Value = false;
            Index = info.index;

            // Sets the image at once rather than waiting for the throttled stream.
            button.image.sprite = aiSpriteMap[info.ai];
        }

        public void SetAIAndSelected(int ai,bool select)
        {
            selectedRP.Value = select;
            aiRP.Value = ai;
        }

        public IObservable<AICharaInfo> OnClickAsObservable()
        {
            // The info is built when the click happens, so it carries the row's values at that
            // moment rather than at subscription.
            return button.OnClickAsObservable().Select(x => {
                        var info = new AICharaInfo();
                        info.name = nameRP.Value;
                        info.ai = AI;
                        info.index = this.Index;
                        return info;
                    });
        }

        void AISpriteInit()
        {
            // Sprites ending in _1 are used while the row is not selected, and those ending in _2
            // in AISpriteSelectedInit while it is.
            aiSpriteMap.Add((int) GuardianAIActiveType.History.Attack,SpriteLoader.loadSprite("ai_plate_attack_1"));
            aiSpriteMap.Add((int) GuardianAIActiveType.History.Balance,SpriteLoader.loadSprite("ai_plate_balance_1"));
            aiSpriteMap.Add((int) GuardianAIActiveType.History.Recovery,SpriteLoader.loadSprite("ai_plate_recovery_1"));
            aiSpriteMap.Add((int) GuardianAIActiveType.History.Saving,SpriteLoader.loadSprite("ai_plate_saving_1"));
            aiSpriteMap.Add((int) GuardianAIActiveType.History.Off,SpriteLoader.loadSprite("ai_plate_off_1"));
        }

        void AISpriteSelectedInit()
        {
            aiSpriteSelectedMap.Add((int) GuardianAIActiveType.History.Attack,SpriteLoader.loadSprite("ai_plate_attack_2"));
            aiSpriteSelectedMap.Add((int) GuardianAIActiveType.History.Balance,SpriteLoader.loadSprite("ai_plate_balance_2"));
            aiSpriteSelectedMap.Add((int) GuardianAIActiveType.History.Recovery,SpriteLoader.loadSprite("ai_plate_recovery_2"));
            aiSpriteSelectedMap.Add((int) GuardianAIActiveType.History.Saving,SpriteLoader.loadSprite("ai_plate_saving_2"));
            aiSpriteSelectedMap.Add((int) GuardianAIActiveType.History.Off,SpriteLoader.loadSprite("ai_plate_off_2"));
        }

        void OnDestroy()
        {
            aiSpriteMap.Clear();
            aiSpriteSelectedMap.Clear();
        }
    }

    /// <summary>
    /// Arrays of these are stored as JSON in PlayerPrefsData.AISetting by the window and battle
    /// setting code.
    /// </summary>
    [Serializable]
    public class AICharaInfo
    {
        public int ai;
        public string name;

        public int index;

        public override string ToString()
        {
            return string.Format("[AICharaInfo ai = " + ai + " name = " + name + " index = " + index + " ]");
        }
    }
}
