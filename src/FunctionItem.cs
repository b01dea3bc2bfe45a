/// <summary>
/// Functionitem row ids the client asks for by name. Rows follow CONSTPARAM.ENUM_function order
/// (recovery: stamina 1, personal 2; extension: guardian 3, stamina 4, gear 5); the guardian
/// storage row 3 is what BoxExtensionsDialog asks for.
/// </summary>
public static class FunctionItem
{
	public enum ID
	{
		GEAR_STORAGE = 5,
	}
}
