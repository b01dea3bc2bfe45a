/*
 * Data record pairing a sprite with its sheet name and load count.
 */
using UnityEngine;

namespace Codex
{
	public class SpriteInfo  {

		public int LoadCount;
		public Sprite SpriteImage;
		public string tpsheet;
	}

}
