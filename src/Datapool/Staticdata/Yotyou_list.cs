/*
 * Settable record of an ID, an int effect_space and a prefab string.
 */
using UnityEngine;
namespace Datapool.Staticdata
{
	public class Yotyou_list
	{
		public Yotyou_list()
		{
		}

		public int ID
		{
			get; set;
        }

		public int effect_space
		{
			get;
			set;
        }

		public string prefab
		{
			get; set;
		}
	}
}
