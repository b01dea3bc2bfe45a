/*
 * Records the RectTransform's anchored position at Awake so callers can read that starting
 * position later.
 */
using UnityEngine;

public class PlayerStatus : MonoBehaviour {
	
	private Vector2 _oldPos;
	private RectTransform rt;
	void Awake () {
		rt = GetComponent<RectTransform> ();
		_oldPos = new Vector2 (rt.anchoredPosition.x, rt.anchoredPosition.y);
	}
	
	public Vector2 oldPos 
	{
		get { return _oldPos; }
	}
}
