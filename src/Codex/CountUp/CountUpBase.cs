/*
 * Holds the settings for one count-up effect. CountUpSetting carries the start and end values, the
 * effect type, optional before and after numbers, and a debug__ block of particle timings.
 * CountUpParticle reads that block.
 */
using Datapool;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using Codex;
using System;
using UniRx;

namespace Codex.CountUp
{
    [System.Serializable]
    public struct debug__ {
        public float upper_duration;//Upper系の動作時間
        public float pivotY_end;
        public float angle_end;//0.0fから起動完了までにパーティクルが回転する角度。
        public float angle_duration;

        /// <summary>
        /// Example with defaults: 1.3 s × 0.3 = 0.39 s wait before the angle tween starts.
        /// </summary>
        public float angle_delay;//この値(0.0~1.0)を掛ける事で角度を変更する値を準備段階で回転させる事が出来る。
        public float fadeOut_duration;
        public float fadeOut_delay;

        /// <summary>
        /// With at least one argument the unset parameters take these defaults. new debug__() with
        /// no arguments gives the all-zero struct instead.
        /// </summary>
        public debug__(float u = 1.3f, float ye=15, float ae = 30, float ad = 0.3f, float ady = 0.3f, float fod = 0.1f, float fody = 0.01f) {
            upper_duration = u;
            pivotY_end = ye;
            angle_end = ae;
            angle_duration = ad;
            angle_delay = ady;
            fadeOut_duration = fod;
            fadeOut_delay = fody;
        }
    }

    public class CountUpSetting{

        /// <summary>
        /// Left as the all-zero struct when the constructor without a debug__ argument is used.
        /// </summary>
        public debug__ D;

        public CountUpSetting(int _from, int _to, STATUS_UPDATE_EFFECT _type, int _before = 0, int _after = 0){
            fromValue = _from;
            toValue = _to;
            type = _type;
            before = _before;
            after = _after;

        }
        /// <summary>
        /// Same as the constructor above, but also stores the particle timing block.
        /// </summary>
        public CountUpSetting(int _from, int _to, debug__ debug, STATUS_UPDATE_EFFECT _type, int _before = 0, int _after = 0){
            fromValue = _from;
            toValue = _to;
            type = _type;
            before = _before;
            after = _after;
            D = debug;

        }
        public int fromValue{get; private set;}
        public int toValue{get; private set;}
        public int before{get; private set;}
        public int after{get; private set;}
        public STATUS_UPDATE_EFFECT type{get; private set;}
    }
}
