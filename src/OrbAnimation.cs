/*
 * Pulses an object's scale between roughly 0.4 and 0.6 on every axis. Index sets the starting
 * scale and direction: even numbers shrink first and odd numbers grow. Update moves the stored
 * scale by 0.5 per second and reverses when the current x scale leaves that range.
 */
using UnityEngine;

public class OrbAnimation : MonoBehaviour
{
	private bool isUp = false;
	private Vector3 minScale = new Vector3(0.4f, 0.4f, 0.4f);
	private Vector3 maxScale = new Vector3(0.6f, 0.6f, 0.6f);
	private Vector3 Nowscale = new Vector3(0.5f, 0.5f, 0.5f);
	public void Index(int num,Vector3 scale)
	{
		Nowscale = scale;
		if(num % 2 == 0)
		{
			isUp = false;
		}
		else
		{
			isUp = true;
		}

	}

	void Update () 
	{
        if (transform.localScale.x < minScale.x && !isUp)
        {
            isUp = true;
        }
        if (transform.localScale.x > maxScale.x && isUp)
        {
            isUp = false;
        }

		if (isUp)
		{
			// The scale is applied before it is stepped, so the displayed value trails the stored
			// one by one frame.
			transform.localScale = Nowscale;
			Nowscale.x += (Time.deltaTime * 0.5f);
			Nowscale.y += (Time.deltaTime * 0.5f);
			Nowscale.z += (Time.deltaTime * 0.5f);
		}
		else
		{
			transform.localScale = Nowscale;
			Nowscale.x -= (Time.deltaTime * 0.5f);
			Nowscale.y -= (Time.deltaTime * 0.5f);
			Nowscale.z -= (Time.deltaTime * 0.5f);
		}
	}
}
