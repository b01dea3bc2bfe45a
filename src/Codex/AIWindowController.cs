/*
 * The AI settings window holds the per-guardian settings in a ReactiveDictionary keyed by guardian
 * index and drives the row panel and the type panel. Create loads the saved settings before Start
 * runs. In Start, picking a row opens the type panel, and the next type choice is written back to
 * that row and to aiSetting. A click on the window itself hides it and saves all settings.
 */
using System;
using System.Linq;
using Unity.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;
using UniRx.Triggers;
using System.Collections;
using SpriteWidget;
using System.Collections.Generic;

namespace Codex{
    
    public class AIWindowController : Object2D
    {

        [SerializeField]
        AISelectWindowController aiSelectWindow;

        [SerializeField]
        AICharaWindowController aiCharaWindow;

        public ReactiveDictionary<int,AICharaInfo> aiSetting
        {
            get; private set;
        }

        // Use this for initialization
        protected override IEnumerator Start()
        {
            // Saving happens only here, on closing; changes made before that live in aiSetting
            // alone.
            var click = gameObject.SafeAddComponent<ObservablePointerClickTrigger>();

            click
                .OnPointerClickAsObservable()
                .Subscribe(x => 
                {
                    gameObject.SetActive(false);
                    PlayerPrefsData.AISetting = CodexUtil.ConvertJson(aiSetting.Values.ToArray());
                })
                .AddTo(gameObject);

            var aiCharaClickStream = aiCharaWindow.GuardianButtonObservable();

            // Row clicks are ignored while the type panel is open, and Zip pairs each accepted row
            // click with the next type choice, in order.
            aiCharaClickStream
                .Where(x =>  !aiSelectWindow.GetActive() )
                .Do(info =>
                {
                    aiCharaWindow.ChangeAITypeSelected(info);
                    aiSelectWindow.SetActive(true);
                })
                .Zip(aiSelectWindow.AISelectObservable(), (x1,x2) => {
                    var info = new AICharaInfo();
                    info.name = x1.name;
                    info.ai = x2;
                    info.index = x1.index;
                    return info;     
                })
                .Do(x => aiSelectWindow.SetActive(false))
                .Subscribe(result => 
                {
                    aiCharaWindow.ChangeAIType(result);
                    // Assigning to an existing key is a replace, which is what AIButtonController
                    // observes.
                    aiSetting[result.index] = result;
                })
                .AddTo(this);

            yield break;
        }

        public void Create(string[] names)
        {
            string setting = PlayerPrefsData.AISetting;
            AICharaInfo[] Info = null;
            // A stored string of one character or fewer is not parsed and falls through to the
            // defaults.
            if ( setting.Length > 1)
            {
                Info = CodexUtil.ToObject<AICharaInfo[]>(setting);
            }
            // Anything other than exactly four parsed entries is replaced by four defaults, one
            // per index 0 to 3, and saved back.
            if ( Info == null ||  Info.Length != 4)
            {
                Info =
                    new AICharaInfo[]
                    {
                        new AICharaInfo(){ai= 1,index = 0,name = string.Empty},
                        new AICharaInfo(){ai= 1,index = 1,name = string.Empty},
                        new AICharaInfo(){ai= 1,index = 2,name = string.Empty},
                        new AICharaInfo(){ai= 1,index = 3,name = string.Empty}
                    };
                
                PlayerPrefsData.AISetting = 
                    CodexUtil.ConvertJson(Info);
            }

            // Names are applied by array position, not by each entry's index field.
            foreach (var item in 
                names.Indexed() )
            {
                Info[item.Index].name = item.Element;
            }

            aiCharaWindow.AISetting(Info);

            aiSetting =
                Info.ToDictionary( x => x.index)
                .ToReactiveDictionary();
        }

        public void SetSinglePlayDesign()
        {
            image.color = new Color(0f,0f,0f,0.5f);
            aiCharaWindow.rect.SetAnchoredPosX(255f);
            aiSelectWindow.rect.SetAnchoredPosX(700f);
        }
    }
}
