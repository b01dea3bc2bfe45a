using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Datapool.Staticdata;
using UnityEngine;

namespace Codex
{
    /// <summary>
    /// BattleResourceCache's guardian voices, ability effect prefabs and the release of enemy
    /// guardian copies a coming wave no longer needs.
    /// </summary>
    public partial class BattleResourceCache
    {
        /// <summary>
        /// Loads the voice lines a guardian speaks in battle (VoicePlayer.Play's types): a party
        /// member's attack, special, hit, buff, finishing and start lines and its death line; an
        /// enemy's attack, hit, appearance and death lines.
        /// </summary>
        public IEnumerator PreloadVoice(int voiceId, bool isPlayer)
        {
            if (voiceId == 0 || SingletonBase<VoicePlayer>.Instance == null)
                yield break;
            var voice = DatapoolFinderEx.findById<Voice, int>(DATAPOOL.ROOT.Voice, voiceId);
            if (voice == null)
                yield break;

            var names = new List<string> { voice.normal_attack, voice.attack_a, voice.attack_b, voice.attack_c, voice.hit, voice.hit_b };
            if (isPlayer)
                names.AddRange(new[] { voice.sp, voice.buf, voice.crushing, voice.start_a, voice.start_b, voice.dead_player });
            else
                names.AddRange(new[] { voice.pop, voice.dead_enemy });

            foreach (var name in names.Where(n => !string.IsNullOrEmpty(n)).Distinct())
                yield return StartCoroutine(SingletonBase<VoicePlayer>.Instance.PreLoad(voiceId, name));
        }

        /// <summary>
        /// Caches the prefabs the abilities' effects show (one pooled copy each): the invoke
        /// effects and their camera works, the hit effects and their camera works and the special
        /// camera work, for each ability's whole series and its awakened series.
        /// </summary>
        public IEnumerator CacheAbilityEffect(int[] abilityIds, bool loadImmidiate)
        {
            if (abilityIds.NullOrEmpty())
                yield break;

            var abilities = SeriesOf(abilityIds);
            var prefabs = new List<string>();
            var cameraWorks = new List<int>();

            foreach (var ability in abilities)
            {
                InvokeEffect invoke;
                if (ability.invokefx_id != 0 && DATAPOOL.ROOT.InvokeEffect.TryGetValue(ability.invokefx_id.ToString(), out invoke) && invoke.effect != null)
                {
                    foreach (var effect in invoke.effect)
                    {
                        prefabs.Add(GetEffectPrefabName(effect.effect_id, null, invoke.ID));
                        cameraWorks.Add(effect.camera_id);
                    }
                }

                Hiteffect hit;
                if (ability.hitfx_id != 0 && DATAPOOL.ROOT.Hiteffect.TryGetValue(ability.hitfx_id.ToString(), out hit))
                {
                    prefabs.Add(GetEffectPrefabName(hit.ae_ep_def_id, hit.hitfx_name, hit.ID));
                    prefabs.Add(GetEffectPrefabName(hit.ae_pe_def_id, hit.hitfx_name, hit.ID));
                    cameraWorks.AddRange(new[] { hit.ae_pe_def_camera_work_id1, hit.ae_pe_def_camera_work_id2, hit.ae_pe_def_camera_work_id3, hit.ae_pe_def_camera_work_id4, hit.ae_pe_def_camera_work_id5 });
                }

                cameraWorks.Add(ability.sp_camwork);
            }

            var loads = new List<Coroutine>();
            foreach (var prefab in prefabs.Distinct())
                loads.Add(StartCoroutine(LoadRequest(new RequestInfo(PreCacheInstanceType.Effect, prefab, null, 1, PreCacheFrequencyType.Mid), loadImmidiate)));
            foreach (var camWork in cameraWorks.Where(id => id != 0).Distinct())
                loads.Add(StartCoroutine(CacheEffectCameraWork(camWork.ToString(), loadImmidiate)));

            foreach (var load in loads)
                yield return load;
        }

        /// <summary>The abilities with every member of their series and of their awakened series.</summary>
        static Ability[] SeriesOf(int[] abilityIds)
        {
            var given = abilityIds
                .Where(id => id != 0)
                .Select(id => DatapoolFinderEx.findById(DATAPOOL.ROOT.Ability, id))
                .Where(a => a != null)
                .ToArray();
            var awakened = given
                .Where(a => a.awk_id != 0)
                .Select(a => DatapoolFinderEx.findById(DATAPOOL.ROOT.Ability, a.awk_id))
                .Where(a => a != null);
            return given.Concat(awakened)
                .SelectMany(a => a.series != 0 ? DatapoolFinder.findbySeries(DATAPOOL.ROOT.Ability, a.series) : new[] { a })
                .Concat(given)
                .Distinct()
                .ToArray();
        }

        /// <summary>
        /// Before a new wave is cached: drops the pooled copies (and the cached prefab) of every
        /// enemy guardian that is not among the coming enemies, then frees the unused assets.
        /// Copies already handed out to the field are the caller's and stay.
        /// </summary>
        public IEnumerator DestroyEnemyGuardianPreCache(int[] comingEnemyIds)
        {
            var keep = new HashSet<string>((comingEnemyIds ?? new int[0]).Select(id => GetGuardianPrefabName(id, true)));
            var drop = gameObjectChacheDir
                .Where(kv => kv.Value.InstanceType == PreCacheInstanceType.EnemyGuardian && !keep.Contains(kv.Key))
                .Select(kv => kv.Key)
                .ToList();
            if (drop.Count == 0)
                yield break;

            foreach (var key in drop)
            {
                var cacheObj = gameObjectChacheDir[key];
                foreach (var instance in cacheObj.PreCachedInstanceList)
                    UnityEngine.Object.Destroy(instance);
                cacheObj.PreCachedInstanceList.Clear();
                cacheObj.PrefabObject = null;
                gameObjectChacheDir.Remove(key);
                if (Debug.isDebugBuild)
                    CodexUtil.DLog("Released enemy guardian cache " + key);
            }
            yield return null;
            yield return Resources.UnloadUnusedAssets();
        }
    }
}
