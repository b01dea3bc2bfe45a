/// <summary>The button state of the use-count dialog: the decide/left button, the right button and the count text.</summary>
public class bct<TLeft, TRight, TCount>
{
	public readonly TLeft leftBtn;
	public readonly TRight rightBtn;
	public readonly TCount useCount;

	public bct(TLeft leftBtn, TRight rightBtn, TCount useCount)
	{
		this.leftBtn = leftBtn;
		this.rightBtn = rightBtn;
		this.useCount = useCount;
	}
}
