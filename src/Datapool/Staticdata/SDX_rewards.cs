namespace Datapool.Staticdata
{
	/// <summary>
	/// Marks the Areainfo_*_reward column types; each declares its own item/num/per/type.
	/// </summary>
	public interface SDX_rewards
	{
	}
}
