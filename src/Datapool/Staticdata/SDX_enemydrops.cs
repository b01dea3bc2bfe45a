namespace Datapool.Staticdata
{
	/// <summary>
	/// Marks the Enemygroup_by0..by3 drop column types; each declares its own itemid/num/rate/type.
	/// </summary>
	public interface SDX_enemydrops
	{
	}
}
