/*
 * Keeps buff icons for one unit, one GameObject per ability ID, cloned from a prefab as children
 * and stored in a reactive dictionary. Adding an ID that is already present first removes the old
 * entry. Every removal destroys the icon through the subscription made in Awake, then re-checks
 * hidden icons so a freed slot gets filled. DisplayChange decides visibility each time an icon is
 * placed, so at most five show while the rest stay hidden. Hate icons use the two reserved IDs and
 * a sprite loaded by name.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UniRx;
using Unity.Linq;
using System;
using UnityEngine.UI;
using Codex.Core;

namespace Codex
{
    public class BuffIconController : MonoBehaviour
    {
        [SerializeField] private GameObject detailBuffIconRes;

        private ReactiveDictionary<int, GameObject> buffIcons = new ReactiveDictionary<int, GameObject>();

        /// <summary>
        /// Reserved keys for the two hate icons; an ability whose ID equals either would share that
        /// dictionary slot.
        /// </summary>
        public static readonly int ABILITY_HATE = 9999;
        public static readonly int ABILITY_HATE_TARGET = 9998;
        private readonly int DISPLAY_ICON_NUM = 6;

        public List<int> BuffIconIds => buffIcons.Keys.ToList();

        void Awake ()
        {
            // The dictionary has already dropped the entry when this fires, so the removed icon no
            // longer counts toward the visible limit.
            buffIcons.ObserveRemove()
                .Subscribe(value =>
                {
                    Unity.Linq.GameObjectExtensions.Destroy(value.Value);

                    // バフを削除して一つ空きたスロットが出来るので，
                    // まだバフが入っていないものに対してウィンドウの移動をかける
                    var passiveBuffGameObjects = buffIcons.Select(x => x.Value).Where(Value => !Value.GetActive()).ToList();
                    // Hidden icons are re-checked in dictionary order, and each one made visible
                    // counts against the next, so with four left showing only the first hidden
                    // icon comes back.
                    foreach (var passiveBuffGameObject in passiveBuffGameObjects)
                    {
                        DisplayChange(passiveBuffGameObject);
                    }
                }).AddTo(gameObject);
        }

        public void RemoveIcon(int abilityId)
        {
            if (buffIcons.ContainsKey(abilityId))
            {
                buffIcons.Remove(abilityId);
            }
        }

        /// <summary>
        /// プレイヤー,エネミー問わずバフアイコンを追加
        /// </summary>
        /// <param name="ability"></param>
        /// <param name="isPlayer"></param>
        public void AddIcon(Datapool.Staticdata.Ability ability, bool isPlayer = false) 
        {
            // Re-adding an ID replaces its icon: the old one is destroyed and hidden icons are
            // reshuffled before the new one takes a slot.
            if(buffIcons.ContainsKey(ability.ID)) 
            {
                buffIcons.Remove(ability.ID);
            }

            var obj = gameObject.Add(detailBuffIconRes);
            var detailBuffIconController = obj.GetComponent<DetailBuffIconController>();
            obj.name = $"{ability.ID}({ability.name})";

            if (isPlayer)
            {
                detailBuffIconController.enabled = true;
                detailBuffIconController.SetPlayerBuff(ability);
            }
            else
            {
                detailBuffIconController.enabled = true;
                detailBuffIconController.SetEnemyBuff(ability);
            }
            
            var image = obj.GetComponent<Image>();
            CodexUtil.CreateBuffIcon(image, ability.buff_icon);
            image.SetNativeSize();
            // Added before DisplayChange so the new icon's own entry matches the x == obj test and
            // is counted.
            buffIcons.Add(ability.ID, obj.gameObject);

            DisplayChange(obj.gameObject);
        }

        public void FlashingIcon(int abilityId)
        {
            GameObject gObj = null;
            if(buffIcons.TryGetValue(abilityId, out gObj)) {
                gObj.SafeAddComponent<FlashingAnimation>();
            }
        }

        public void DeleteFlashingIcon(int abilityId)
        {
            GameObject gObj = null;
            if(buffIcons.TryGetValue(abilityId, out gObj)) {
                gObj.RemoveComponent<FlashingAnimation>();
                var image = gObj.GetComponent<Image>();
                // Alpha is set back to 1 so the icon is left fully opaque wherever the flash
                // stopped.
                image.SetAlpha(1);
            }
        }

        /// <summary>
        /// バフアイコンのスロットが満杯になっている場合は非表示
        /// </summary>
        /// <param name="obj"></param>
        private void DisplayChange(GameObject obj)
        {
            // Counts the shown icons plus the one being placed, so at most five are shown.
            if (buffIcons.Select(x => x.Value).Count(x => x == obj || x.activeSelf) >= DISPLAY_ICON_NUM)
            {
                // With five icons shown, a new one brings the count to six and is hidden; once a
                // shown icon is removed, re-checking it gives five and it is shown.
                obj.SetActive(false);
            }
            else
            {
                obj.SetActive(true);
            }
        }
        
        public void CreateHateIcon()
        {
            var sprite = SpriteLoader.loadSprite("condition_hate001");
            CreateHateIconCore(ABILITY_HATE, sprite);
        }

        public void RemoveHateIcon()
        {
            RemoveIcon(ABILITY_HATE);
        }

        public void CreateHateTargetIcon()
        {
            var sprite = SpriteLoader.loadSprite("condition_hate002");
            CreateHateIconCore(ABILITY_HATE_TARGET, sprite);
        }

        public void RemoveHateTargetIcon()
        {
            RemoveIcon(ABILITY_HATE_TARGET);
        }

        private void CreateHateIconCore(int abilityId, Sprite sprite)
        {
            // Unlike AddIcon, an existing hate icon is kept rather than replaced, and no
            // DetailBuffIconController is set up.
            if(!buffIcons.ContainsKey(abilityId)) {
                var image = gameObject.Add(detailBuffIconRes).GetComponent<Image>();
                image.sprite = sprite;
                image.SetNativeSize();
                buffIcons.Add(abilityId, image.gameObject);
                
                DisplayChange(image.gameObject);
            }
        }

        public void RemoveAll()
        {
            // Keys are copied first because each RemoveIcon changes the dictionary.
            var buffIds = buffIcons.Keys.ToArray();
            foreach (var buffId in buffIds)
            {
                RemoveIcon(buffId);
            }
        }
    }
}
