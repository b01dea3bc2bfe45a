/*
 * A two-value status enum in which NOT_SELECION is 0 and SELECION is 1.
 */
namespace GIGALE
{
	public enum FRIEND_STATUS
	{
		NOT_SELECION,
		SELECION,
	}
}
