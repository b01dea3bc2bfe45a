/*
 * Serializable pairing of an index with an array of GameObjects named gcamera.
 */
namespace Codex
{
    using System;
    using UnityEngine;

    [Serializable]
    public class GachaGCamera
    {
        public int index;
        public GameObject[] gcamera;
    }
}
