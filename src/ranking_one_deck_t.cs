/// <summary>
/// Deck shown for a ranking row; cache.gd is its guardian.
/// </summary>
public class ranking_one_deck_t {
  public ranking_one_deck_t() { }
  public cache_userdata_t cache { get; set; }
}
