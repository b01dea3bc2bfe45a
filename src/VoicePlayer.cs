/*
 * Caches voice clips by asset name in two tables, one for battle voices and one for ADV voices,
 * and plays them on a small pool of AudioSources. PreLoad and PreLoadAdv load a clip through
 * SoundLoader and add it only if that name is not cached yet. Play maps a voice id and VoiceType
 * to a file name and delay from the static Voice record, and sounds only if that file was
 * preloaded. PlayAdv stops everything that is playing first, and ClearAllVoice waits for
 * non-looping sources to finish before emptying both tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using Codex;

public class VoicePlayer : SingletonBase<VoicePlayer>
{
    /// <summary>
    /// GetDamageVoiceType casts 0 or 1 to this enum, so Hit and Hit_B must stay the first two
    /// members.
    /// </summary>
    public enum VoiceType
    {
        Hit,
        Hit_B,
        PlayerDead,
        EnemyDead,
        BossPop,
        NormalAttack,
        Attack_A,
        Attack_B,
        Attack_C,
        Start_A,
        Start_B,
        Gacha,
        SpecialAttack,
        Buff,
        FinishingBrow
    }

    [System.Serializable]
    private class VoiceData
    {
        public AudioClip clip;
        public string assetName = string.Empty;

        public VoiceData(string assetName, AudioClip clip)
        {
            this.assetName = assetName;
            this.clip = clip;
        }
    }

    private string cachePath = string.Empty;

    [SerializeField, ReadOnly]
    private List<VoiceData> voiceTable = new List<VoiceData>();

    [SerializeField, ReadOnly]
    private List<VoiceData> advVoiceTable = new List<VoiceData>();

    /// <summary>
    /// Two sources by default; GetAudioSource needs index 0 to be set.
    /// </summary>
    [SerializeField]
    private AudioSource[] audioSourceArray = new AudioSource[2];

    public IEnumerator PreLoad(int voiceId, string assetName)
    {
        // An empty name or "0" means no voice, and already cached names are not loaded again.
        if (string.IsNullOrEmpty(assetName) || Find(assetName) != null || assetName == "0")
        {
            yield break;
        }

        // LoadVoice swallows errors, so a failed load adds nothing and a later PreLoad call tries
        // again.
        yield return SoundLoader.Instance.LoadVoice(voiceId, assetName).StartAsCoroutine(clip =>
        {
            voiceTable.Add(new VoiceData(assetName, clip));
        });
        
    }

    public IEnumerator PreLoadAdv(string assetName)
    {
        // Unlike PreLoad, the name "0" is not treated as empty here.
        if (string.IsNullOrEmpty(assetName) || FindAdv(assetName) != null) 
        {
            yield break;
        }

        yield return SoundLoader.Instance.LoadADVVoice(assetName).StartAsCoroutine(clip =>
        {
            advVoiceTable.Add(new VoiceData(assetName, clip));
        });
    }

    public void Play(int voiceId, VoiceType type)
    {
        // Id 0 means the character has no voice.
        if (voiceId == 0)
        {
            return;
        }

        var voiceData = DatapoolFinderEx.findById<Datapool.Staticdata.Voice, int>(DATAPOOL.ROOT.Voice, voiceId);

        if (voiceData == null)
        {
            return;
        }

        string fileName = string.Empty;
        int wait = 0;
        // Each of the fifteen VoiceType values selects its own file-name and wait pair from the
        // Voice record.
        switch (type)
        {
            case VoiceType.NormalAttack:
                fileName = voiceData.normal_attack;
                wait = voiceData.normal_attack_wait;
                break;
            case VoiceType.Attack_A:
                fileName = voiceData.attack_a;
                wait = voiceData.attack_a_wait;
                break;
            case VoiceType.Attack_B:
                fileName = voiceData.attack_b;
                wait = voiceData.attack_b_wait;
                break;
            case VoiceType.Attack_C:
                fileName = voiceData.attack_c;
                wait = voiceData.attack_c_wait;
                break;
            case VoiceType.BossPop:
                fileName = voiceData.pop;
                wait = voiceData.pop_wait;
                break;
            case VoiceType.EnemyDead:
                fileName = voiceData.dead_enemy;
                wait = voiceData.dead_enemy_wait;
                break;
            case VoiceType.Gacha:
                fileName = voiceData.gacha;
                wait = voiceData.gacha_wait;
                break;
            case VoiceType.Hit:
                fileName = voiceData.hit;
                wait = voiceData.hit_wait;
                break;
            case VoiceType.Hit_B:
                fileName = voiceData.hit_b;
                wait = voiceData.hit_b_wait;
                break;
            case VoiceType.PlayerDead:
                fileName = voiceData.dead_player;
                wait = voiceData.dead_player_wait;
                break;
            case VoiceType.SpecialAttack:
                fileName = voiceData.sp;
                wait = voiceData.sp_wait;
                break;
            case VoiceType.Start_A:
                fileName = voiceData.start_a;
                wait = voiceData.start_a_wait;
                break;
            case VoiceType.Start_B:
                fileName = voiceData.start_b;
                wait = voiceData.start_b_wait;
                break;
            case VoiceType.Buff:
                fileName = voiceData.buf;
                wait = voiceData.buf_wait;
                break;
            case VoiceType.FinishingBrow:
                fileName = voiceData.crushing;
                wait = voiceData.crushing_wait;
                break;
        }

        var data = Find(fileName);

        // Only preloaded clips play; a name that was never preloaded is skipped without error.
        if (data != null && data.clip != null)
        {
            // The wait is stored in hundredths of a second, e.g. 150 gives 1.5 s.
            float waitTime = wait == 0 ? 0f : (float)wait / 100f;
            Observable.Timer(TimeSpan.FromSeconds(waitTime))
            .Subscribe(_ => 
            {
                // The source is chosen when the timer fires, not when Play is called, and the
                // timer is disposed with this GameObject.
                var audioSource = GetAudioSource();
                audioSource.clip = data.clip;
                audioSource.volume = ApplicationManager.optionDatas.Voice;
                audioSource.Play();
            }).AddTo(this.gameObject);

        }
    }

    public VoiceType GetDamageVoiceType()
    {
        // The int overload of Random.Range excludes its upper bound, so this gives 0 or 1, i.e.
        // Hit or Hit_B.
        var value = UnityEngine.Random.Range(0, 2) == 0 ? 0 : 1;
        return (VoiceType)value;
    }

    AudioSource GetAudioSource()
    {
        // Takes the first idle source; if all are busy, source 0 is stopped and reused.
        var source = audioSourceArray.FirstOrDefault(x => x != null && !x.isPlaying);
        if(source == null)
        {
            audioSourceArray[0].Stop();
            source = audioSourceArray[0];
        }
        return source;
    }

    public IEnumerator ClearAllVoice()
    {
        foreach (var source in audioSourceArray)
        {
            // Looping sources are released at once, while non-looping ones are waited on frame by
            // frame until they stop.
            while (!source.loop)
            {
                if (source.isPlaying == false)
                {
                    break;
                }
                yield return null;
            }

            source.clip = null;
        }

        // Both tables are emptied only after every source has dropped its clip.
        voiceTable.Clear();
        advVoiceTable.Clear();
    }

    VoiceData Find(string name)
    {
        return voiceTable.Find(table => table.assetName == name);
    }

    VoiceData FindAdv(string name)
    {
        return advVoiceTable.Find(table => table.assetName == name);
    }

    public void PlayAdv(int voiceId)
    {
        if (voiceId == 0)
        {
            return;
        }

        var voiceData = DatapoolFinderEx.findById<Datapool.Staticdata.Adv_voice, int>(DATAPOOL.ROOT.Adv_voice, voiceId);

        if (voiceData == null)
        {
            return;
        }

        var data = FindAdv(voiceData.name);

        if (data != null && data.clip != null)
        {
            // Stopping every source first means an ADV line never overlaps battle voices or an
            // earlier ADV line, and GetAudioSource finds an idle source.
            StopAdvVoice();
            var audioSource = GetAudioSource();
            audioSource.clip = data.clip;
            audioSource.volume = ApplicationManager.optionDatas.Voice;
            audioSource.Play();
        }
    }

    void StopAdvVoice()
    {
        audioSourceArray
            .Where(s => s.isPlaying)
            .ForEach(s =>
                {
                    s.Stop();
                });
    }

}
