/*
 * Shows one SpriteInfo as a bracketed label of sheet, sprite name and load count, and tints the
 * outline by that count.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Codex
{
	public class SpriteInfoCell : MonoBehaviour {
		[SerializeField]
		private Text _text;
		[SerializeField]
		private UnityEngine.UI.Outline oLine;
		public void SetParam( SpriteInfo info)
		{
			_text.text = string.Format ("【{0}】【{1}】【{2}】", info.tpsheet,info.SpriteImage.name, info.LoadCount);
			// A count of 1 gives green, a count above 3 gives red, and any other count (0, 2, 3 or
			// negative) gives yellow.
			oLine.effectColor = info.LoadCount != 1 ? (info.LoadCount > 3 ? Color.red : Color.yellow) : Color.green;
		}
	}


}
