namespace System.Linq
{
	/// <summary>An element with its position, as Indexed() yields it.</summary>
	public class IndexedItem<T>
	{
		public int Index { get; private set; }
		public T Element { get; private set; }

		public IndexedItem(int index, T element)
		{
			Index = index;
			Element = element;
		}
	}
}
