/*
 * Gacha record that groups a title and id with a selector, an int array r_list, a consume-type int
 * and arrays of rares and items; all are plain settable properties, so arrays stay null until
 * assigned.
 */
using Datapool.Staticdata;

public class GachaRarity
{
    public GachaRarity()
    {
    }

    public string title
    {
        get; set;
    }

    public int id
    {
        get; set;
    }

    public Gacha_title_info_v2_selector selector
    {
        get; set;
    }

    public int[] r_list
    {
        get; set;
    }

    public int _consume_type
    {
        get; set;
    }

    public Gacha_title_info_v2_rares[] rares
    {
        get; set;
    }

    public Gacha_title_info_v2_items[] items
    {
        get; set;
    }
}
