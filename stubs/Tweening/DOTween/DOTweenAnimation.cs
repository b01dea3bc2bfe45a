// Stand-in for DOTween Pro's DG.Tweening.DOTweenAnimation component: the game only names it in
// a using alias, so it is an empty component.
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour { }
}
