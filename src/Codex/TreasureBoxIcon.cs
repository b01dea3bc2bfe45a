/*
 * Shows one drop icon with a count. SetData sets the sprite, remembers its name and sets the
 * count; SetGetNum shows the number only when it is above 1, so a single drop has no label. The
 * static fields hold sprite names for boxes and the pouch.
 */
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using Datapool.Staticdata;

namespace Codex
{
	public class TreasureBoxIcon : MonoBehaviour
	{
		[SerializeField]
		Image imageBox;
		[SerializeField]
		Text textGetNum;

		public string spriteName { get; set; }
		public int getNum { get; set; }

		public static readonly string[] treasure_box_sprite_name= new string[]{
			"battle_drop_black",
			"battle_drop_silver",
			"battle_drop_gold",
			"battle_drop_rainbow"
		};
		public static readonly string porch_sprite_name = "battle_drop_hukuro";

		public void SetData( Sprite sprite , int num = 1)
		{
			imageBox.sprite = sprite;
			spriteName = sprite.name;
			SetGetNum( num );
		}

		public void SetGetNum( int num )
		{
			textGetNum.text = num.ToString();
			textGetNum.gameObject.SetActive( 1 < num ? true : false );
			getNum = num;
		}
	} // end of TreasureBoxIcon
} // end of namespace Codex
