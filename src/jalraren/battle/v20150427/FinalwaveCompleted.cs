/*
 * Declares a member-less exception type, told apart from other exceptions only by its type.
 */
namespace jalraren.battle.v20150427
{
	public class FinalWaveCompleted : System.Exception
	{
	}
}
