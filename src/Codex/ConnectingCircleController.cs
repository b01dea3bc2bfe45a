/*
 * Play and Stop show or hide the parent GameObject, not this object itself.
 */
using UnityEngine;
using Unity.Linq;


namespace Codex
{
	public class ConnectingCircleController : Object2D
	{

		public ConnectingCircleController ()
		{

		}

		public void Play ()
		{
			gameObject.Parent().SetActive( true );
		}

		public void Stop ()
		{
			gameObject.Parent().SetActive( false );
		}

	}
}
