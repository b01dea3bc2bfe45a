using System;

namespace jalraren.battle.v20150427
{
	/// <summary>
	/// Marks a battle task as bookkeeping: it still runs once both teams are wiped out, and it is
	/// kept when an abort drops the rest of the queue (battlesequenceimpl.attackAction).
	/// </summary>
	internal interface IBattleClosure
	{
	}

	/// <summary>
	/// Marks a battle task that may insert work behind itself; only these tasks are handed the
	/// queue when they run.
	/// </summary>
	internal interface ISequenceModifier
	{
	}

	/// <summary>
	/// Marks a task that splits the queue: battlesequenceimpl.append puts new work in front of the
	/// first one found.
	/// </summary>
	internal interface IBattleTaskSplitter
	{
	}

	/// <summary>
	/// Marks a bullet task after which the drop and angry review runs (abilitymotioning).
	/// </summary>
	internal interface IAngryCheckTrigger
	{
	}

	/// <summary>
	/// Marks an error after which the battle can carry on.
	/// </summary>
	public interface IRecoverableGameError
	{
	}

	/// <summary>
	/// The player side is wiped out: the rest of the turn is skipped.
	/// </summary>
	public class PendingTaskAborting : Exception
	{
	}

	/// <summary>
	/// Both sides are wiped out: only the prompt is left to run.
	/// </summary>
	public class PendingTaskFullAborting : Exception
	{
	}

	/// <summary>
	/// The enemy side is beaten (all dead, or the boss dead under a boss clear rule).
	/// </summary>
	public class PendingTaskAbortingCauseWin : Exception
	{
	}

	/// <summary>
	/// The enemy half was asked for while the player half is still due.
	/// </summary>
	public class AlreadyPlayerHalf : Exception
	{
	}

	/// <summary>
	/// The player half was asked for while the enemy half is still due.
	/// </summary>
	public class AlreadyEnemyHalf : Exception
	{
	}
}
