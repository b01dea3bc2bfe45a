/*
 * bulletshell carries who fired, and with what, through a chain of IBulletTask steps. Each Invoke
 * gets the shell by ref, along with the task list and the timeline builder. The two splitter tasks
 * mark separations, and only BulletTaskSplitter advances the timeline's action id.
 */
using Datapool.Staticdata;
using System.Collections.Generic;


namespace jalraren.battle.v20150427
{
	public class bulletshell
	{
		public bulletshell ()
		{
		}

		public AnyTeam thrower_team { get; set; }

		public int thrower_pos { get; set; }

		public asAttack _atkr { get; set; }

		public IAnyGuardian thrower_ob { get; set; }

		public int chain_count { get; set; }

		public bool reflected { get; set; }

		public override string ToString ()
		{
			return string.Format ("[bulletshell: fireteam={0}, fireman={1}, _atkr={2}, " + "_fireman={3}, " + "chain_count={4}, " + "reflected={5}]", thrower_team, thrower_pos, _atkr, thrower_ob, chain_count, reflected);
		}
	}
	//----------------------------------------
	public static class bullet_tostring_misc
	{
		public static string XToString (this IBulletTask self)
		{
			var X_string = self.ToString ();
			// Tasks that are also IAngryCheckTrigger get a trailing "@" in their text.
			if (self is IAngryCheckTrigger) {
				X_string += "@";
			}
			return X_string;
		}
	}
	//----------------------------------------
	public class voidBulletTaskSplitter : IBulletTask
	{
		public voidBulletTaskSplitter ()
		{
		}

		/// <summary>
		/// Does nothing; only its dashes in ToString mark a boundary.
		/// </summary>
		public void Invoke (ref bulletshell data, List<IBulletTask> tasks, CDXTLbuilder __timeline)
		{
		}

		public override string ToString ()
		{
			return string.Format ("-------------");
		}
	}
	//----------------------------------------
	public class BulletTaskSplitter : IBulletTask
	{
		public BulletTaskSplitter ()
		{
		}

		public void Invoke (ref bulletshell data, List<IBulletTask> tasks, CDXTLbuilder __timeline)
		{
			// Advances the builder's action id, which the void splitter leaves unchanged.
			__timeline.next_action_id ();
		}

		public override string ToString ()
		{
			return string.Format ("=============");
		}
	}
}
