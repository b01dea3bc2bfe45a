/*
 * Switches a button between its normal and highlighted look by swapping the Image sprite and
 * firing the matching Normal or Pressed animator trigger. Awake needs an Animator on the same
 * object, since it fires Normal at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
	[RequireComponent(typeof(Image))]
	public class SkillButtonHilight : MonoBehaviour
	{
		[SerializeField]
		Sprite normalSprite;
		[SerializeField]
		Sprite hilgihtSprite;
		Image buttonImage;
		Animator animator;

		public bool hilight = true;

		void Awake()
		{
			buttonImage = GetComponent<Image>();
			animator = GetComponent<Animator>();
			animator.SetTrigger("Normal");
		}

		public void PointerEnter()
		{
			buttonImage.sprite = hilgihtSprite;
			animator.SetTrigger("Pressed");
		}
		
		public void PointerExit()
		{
			buttonImage.sprite = normalSprite;
			animator.SetTrigger("Normal");
		}
	} // end of SkillButtonHilight
} // end of namespace Codex
