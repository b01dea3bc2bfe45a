/*
 * Holds one stat row: SetText shows only the first string, and PlayFadeOut plays the row's exit
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Codex
{
  public class RankUpParam : MonoBehaviour
  {
    [SerializeField]
    private Text firstText;
    [SerializeField]
    private Animator animator;

    public void SetText(string first, string second = "", string third = "")
    {
      this.firstText.text = first;
    }

    public void PlayFadeOut()
    {
      this.animator.Play("RankUpParam@out");
    }
  }
}
