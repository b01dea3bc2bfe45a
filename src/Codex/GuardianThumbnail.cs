/*
 * Fills a thumbnail cell from a guardian record, setting the portrait sprite and material plus the
 * element and rarity badges.
 */
using Datapool.Staticdata;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
	public class GuardianThumbnail : Object2D
	{
		[SerializeField]
		private Image thumbnail;

		[SerializeField]
		private Image element;

		[SerializeField]
		private Image rarity;

		public void SetGuardian(Player_guardian p)
		{
			this.thumbnail.sprite = p.Sprite();
			this.thumbnail.material = p.Material();
			this.element.sprite = p.elementSprite();
			this.rarity.sprite = p.raritySprite();
		}
	}
}
