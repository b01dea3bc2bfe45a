/// <summary>
/// Two arrays of gacha_extract_items_t, main and omake, each null until set.
/// </summary>
public class gacha_lottery_t {
  public gacha_lottery_t() { }
  public gacha_extract_items_t[] main { get; set; }
  public gacha_extract_items_t[] omake { get; set; }
}
