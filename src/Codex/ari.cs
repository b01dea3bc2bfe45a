namespace Codex
{
    /// <summary>A picked-up item with the amount it gives (a battle drop's effect on a guardian).</summary>
    public class ari<TItem, TValue>
    {
        public readonly TItem item;
        public readonly TValue value;

        public ari(TItem item, TValue value)
        {
            this.item = item;
            this.value = value;
        }
    }
}
