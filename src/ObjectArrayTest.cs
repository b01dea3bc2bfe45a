/*
 * Builds the list 1 through 9, removes the values 2, 5, 6, 7 and 8, and logs the list before and
 * after, leaving 1, 3, 4, 9.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Codex;

public class ObjectArrayTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
		var list = new List<int>();
		for (var i = 1; i < 10; i++) {
			list.Add (i);
		}
		CodexUtil.DLog ("list.toString ()" + list.toString ());
		var removeds = new [] { 2,5,6,7,8 };
		foreach(var removed in removeds) {
		  list.RemoveAll(x => x == removed);
		}
		CodexUtil.DLog ("list.toString ()" + list.toString ());
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
