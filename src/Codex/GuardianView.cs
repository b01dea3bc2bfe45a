/*
 * Declares an empty 2D view type deriving from Object2D.
 */
namespace Codex
{
    using UnityEngine;
    using Codex.Guardian;
    using SampleClassLibrary;
    using UnityEngine.EventSystems;
    using UniRx;

    public class GuardianView : Object2D
    {
        public GuardianView()
        {

        }
    }
}
