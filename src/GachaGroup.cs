/// <summary>
/// Three nested levels of gacha data: a GachaGroup holds AAAItems entries, each pairing a rarity
/// and a percent with an array of AAA entries that carry a type, an item_id and their own percent;
/// nothing here checks the percents or nulls.
/// </summary>
public class GachaGroup
{
    public GachaGroup()
    {
    }

    public int n
    {
        get; set;
    }

    public AAAItems[] items
    {
        get; set;
    }
}

//Rarityごと
public class AAAItems
{
    public AAAItems()
    {
    }

    public int rarity
    {
        get; set;
    }

    public double percent
    {
        get; set;
    }

    public AAA[] items
    {
        get; set;
    }

}

/// <summary>
/// Leaf entry of the nesting; its percent is separate from the enclosing AAAItems percent.
/// </summary>
public class AAA
{
    public AAA()
    {
    }

    public int type
    {
        get; set;
    }

    public int item_id
    {
        get; set;
    }

    public double percent
    {
        get; set;
    }
}
