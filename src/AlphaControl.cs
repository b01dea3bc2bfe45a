/*
 * Tweens this object's Image color from its current value to a target over the given seconds,
 * writing each step back through a callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlphaControl : MonoBehaviour {

	private Image thisImage;

	private Color changeColord=new Color(0,0,0,0);





	public void ChangeColor(Color col,float time)
	{
		changeColord = col;
		thisImage=this.gameObject.GetComponent<Image>();

		LeanTween.value (this.thisImage.gameObject, ChangeValueColor, thisImage.color, col, time);
			
	}


	void ChangeValueColor(Color col)
	{
		thisImage.color = col;
	}


}
