/*
 * Holds inspector-set camera reference points, move times and path areas for the title screen.
 * GetPath turns one path area into a point list: the world positions of its direct children, with
 * Vector3.zero added at the start and at the end.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Codex
{
	public class TitleCameraPath : MonoBehaviour 
	{
	    public GameObject[] ReferencePoint;
	    public float[] Time;
		public GameObject[] PathArea;
		
		public int ReferencePointNum()
		{
			return this.ReferencePoint.Length;
		}


		public int PathMoveTimeNum()
		{
			return this.Time.Length;
		}

		public int PathAreaNum()
		{
			return this.PathArea.Length;
		}



		public Vector3[]  GetPath(int index)
		{
			// An index past PathArea only gets an error log here.
			if(index >= this.PathArea.Length) 
			{
				Codex.CodexUtil.ELog ("CameraPathIndexError " + index);
			}

			Codex.CodexUtil.DLogOnlyEditor (this.gameObject.name + " 使用するカメラIndex " + index.ToString ());
			Codex.CodexUtil.DLogOnlyEditor ("ReferencePoint :" + this.ReferencePoint [index].transform.position);
			Codex.CodexUtil.DLogOnlyEditor ("カメラ移動時間 :"+Time[index]);

			string str = "";

			var path = new List<Vector3> ();
			// The path always starts and ends with Vector3.zero around the child positions, e.g. 3
			// children give 5 points.
			path.Add(Vector3.zero);

			foreach (Transform child in this.PathArea[index].transform) {
				path.Add (child.position);
			}

			Codex.CodexUtil.DLogOnlyEditor (str);
			path.Add(Vector3.zero);

			return path.ToArray();
		}
	}
}
