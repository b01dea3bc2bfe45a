/// <summary>
/// Functionitem row ids the client asks for by name: the shop's own constants
/// (ShopExtensions.FUNCTION_ITEM_ADD_GEAR_BOX is the gear box extension, 10).
/// </summary>
public static class FunctionItem
{
	public enum ID
	{
		GEAR_STORAGE = Codex.shop.ShopExtensions.FUNCTION_ITEM_ADD_GEAR_BOX,
	}
}
