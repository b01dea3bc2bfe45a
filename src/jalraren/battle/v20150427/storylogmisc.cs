/*
 * Extension helpers for battle story timelines. They convert side codes and flags, and slice a
 * timeline into groups sharing turn and action id. They also test those groups for player or enemy
 * ability uses and deferred effects, find the hit and fire entries that concern one enemy
 * guardian, and trim a list after its last marker entry. The array helpers only read their input,
 * while removelast_as changes the list it is given.
 */
using Datapool.Staticdata;
using Codex;
using System.Collections.Generic;
using System.Linq;


namespace jalraren.battle.v20150427
{
  public static class  storylogmisc
  {
  // public functions

  static internal CDXsidecode[] sidemap = new CDXsidecode[]
  {
    CDXsidecode.PLAYER, CDXsidecode.ENEMY
  };

  /// <summary>
  /// Splits on comma-space and drops pieces ending in '=', so "a=1, b=, c=2" becomes "a=1 c=2".
  /// </summary>
  public static string  _excludenull(this string str)
  {
    string[] strarr = str.Split(new string[]{", "}, System.StringSplitOptions.None).
      Where<string>(o => o.Last<char>() != '=').
      ToArray<string>();

    return dictionarymisc.Join(strarr, " ");
  }


  /// <summary>
  /// -1 gives UNKNOWN, 0 gives PLAYER and 1 gives ENEMY through sidemap; any other value falls
  /// outside that two-entry array.
  /// </summary>
  public static CDXsidecode  decode(this int self)
  {
    if (self == -1)
      return CDXsidecode.UNKNOWN;
    return sidemap[self];
  }
  public static int  AsInt(this bool self)
  {
    return self ? 1 : 0;
  }
  /// <summary>
  /// Any positive value is true, while zero and negatives are false.
  /// </summary>
  public static bool  AsBool(this int self)
  {
    return self > 0;
  }
  public static bool  IsEmpty(this int[][] self)
  {
    return self == null || self.Length == 0;
  }

  // 簡易検索系

  public static CDXsidecode  as_sidecode(this IAnyGuardian whom)
  {
    // Anything that is not a PlayerGuardian, null included, takes the value 1.
    return (CDXsidecode)(whom is PlayerGuardian ? 0 : 1);
  }
  public static CDXsidecode  as_sidecode(this AnyTeam whom)
  {
    return (CDXsidecode)(whom is PlayerTeam ? 0 : 1);
  }


  /// <summary>
  /// GroupBy keeps the order in which each (turn, action_id) pair first appears, and merges entries
  /// that are not adjacent: (1,a),(1,b),(1,a) yields [[e0,e2],[e1]].
  /// </summary>
  internal static JALRARENTimeLine[][]   SliceByTurnActionID(this JALRARENTimeLine[] self)
  {
    List<JALRARENTimeLine[]> output = new List<JALRARENTimeLine[]>();

    JALRARENTimeLine[] array = self;
    var source
      = array.GroupBy(o => new { o.turn, o.action_id }).ToArray();

    for(int i = 0 ; i < source.Count() ; ++ i)
      output.Add(source[i].ToArray<JALRARENTimeLine>());

    return output.ToArray();
  }

  public static bool  has_PlayerActions(this JALRARENTimeLine[] self)
  {
    JALRARENTimeLine[] array = self;
    return array.Any<JALRARENTimeLine>(o => o.side == CDXsidecode.PLAYER && o.does == CDXstorytype.ABILITY_USE);
  }

  public static bool  has_EnemyActions(this JALRARENTimeLine[] self)
  {
    JALRARENTimeLine[] array = self;
    return array.Any<JALRARENTimeLine>(o => o.side == CDXsidecode.ENEMY && o.does == CDXstorytype.ABILITY_USE);
  }

  public static bool  has_PlayerPoisonnes(this JALRARENTimeLine[] self)
  {
    JALRARENTimeLine[] array = self;
    // Deferred effects are the ABILITY_DIFFERED entries, tested here on the player side.
    return array.Any<JALRARENTimeLine>(o => o.side == CDXsidecode.PLAYER && o.does == CDXstorytype.ABILITY_DIFFERED);
  }

  public static bool  has_EnemyPoisonnes(this JALRARENTimeLine[] self)
  {
    JALRARENTimeLine[] array = self;
    return array.Any<JALRARENTimeLine>(o => o.side == CDXsidecode.ENEMY && o.does == CDXstorytype.ABILITY_DIFFERED);
  }

  public static bool  IsEmpty(this JALRARENTimeLine[] self)
  {
    JALRARENTimeLine[] array = self;
    return array.Count<JALRARENTimeLine>() == 0;
  }
  public static bool  _is(this JALRARENTimeLine[] self, CDXstorytype story)
  {
    return self.Any<JALRARENTimeLine>(o => o.does == story);
  }
  public static bool  _is(this JALRARENTimeLine[] self, CDXstorytype story, CDXsidecode side)
  {
    return self.Any<JALRARENTimeLine>(o => o.does == story && o.side == side);
  }


  /// <summary>
  /// Null gives an empty string and an empty array gives "[]". For {3,5} the loop builds ",3,5" and
  /// Substring drops the leading comma, giving "[3,5]".
  /// </summary>
  public static string  _to_string(this int[] ids)
  {
    if (ids == null)
      return string.Empty;

    string output = string.Empty;
    foreach(int id in ids)
      output += "," + id;

    if (output.Length == 0)
      return "[]";

    return "[" + output.Substring(1) + "]";
  }

  public static void  removelast_as(this List<JALRARENTimeLine> pool, CDXstorytype story, JALRARENTimeLine data)
  {
    // Only the final entry is examined. It is removed only when both its story type and its
    // ability_id match.
    JALRARENTimeLine poistion = pool.Last<JALRARENTimeLine>();
    if (poistion.does == story)
    {
      if (poistion.ability_id == data.ability_id)
        pool.Remove(poistion);
    }
  }

  public static JALRARENTimeLine  findPlayerGuardianUses(this JALRARENTimeLine[] pool, int[] abilities)
  {
    // Returns the first player ABILITY_USE whose what is listed in abilities, or null when none
    // is.
    var serach
      = pool.Where<JALRARENTimeLine>(ob =>
          ob.side == CDXsidecode.PLAYER && ob.does == CDXstorytype.ABILITY_USE && abilities.Any<int>(id => id == ob.what)
        ).FirstOrDefault<JALRARENTimeLine>();

    return serach;
  }

  public static void  findHitMe(
    this JALRARENTimeLine[] pool,
    EnemyGuardian who,
    out JALRARENTimeLine fire,
    out JALRARENTimeLine hit,
    out JALRARENTimeLine[] multihit
  )
  {
    // Every out value starts as null, so an early return leaves all three unset.
    fire = hit = null;
    multihit = null;

    JALRARENTimeLine[] serachhit
      = pool.Where<JALRARENTimeLine>
          (ob => ob.side == CDXsidecode.ENEMY && (ob.does == CDXstorytype.ABILITY_HIT || ob.does == CDXstorytype.DAMAGE) && ob.who == who.order).ToArray<JALRARENTimeLine>();

    if (serachhit.Length == 0)
      return;

    {
      // multihit is set only when more than one DAMAGE entry targets this guardian; a single hit
      // leaves it null.
      IEnumerable<JALRARENTimeLine> multihittest = serachhit.Where<JALRARENTimeLine>(ox => ox.does == CDXstorytype.DAMAGE);
      if (multihittest.Count<JALRARENTimeLine>() > 1)
        multihit = multihittest.ToArray<JALRARENTimeLine>();
    }
    hit = serachhit[0];

    // fire is the first player ABILITY_USE anywhere in the pool and does not depend on which hit
    // was found.
    JALRARENTimeLine[] serachfire
      = pool.Where<JALRARENTimeLine>
          (ob => ob.side == CDXsidecode.PLAYER && ob.does == CDXstorytype.ABILITY_USE).ToArray<JALRARENTimeLine>();
    if (serachfire.Length > 0)
      fire = serachfire[0];
  }

  internal static List<JALRARENTimeLine>  cropFromMarker(this List<JALRARENTimeLine> checkregion, CDXstorytype marker)
  {
    // Without the marker, the same list comes back unchanged.
    if (checkregion.Any<JALRARENTimeLine>(o => o.does == marker))
    {
      // Entries after the last marker are kept, minus any bookmark types; [A, M, B, M, C, K] with
      // K a bookmark gives [C].
      int index = checkregion.IndexOf(checkregion.Where<JALRARENTimeLine>(o => o.does == marker).Last<JALRARENTimeLine>());
      var enumerator = checkregion.Skip<JALRARENTimeLine>(index + 1).Where<JALRARENTimeLine>(o => !CDXTLbuilder.bookmarkmarker.Any<CDXstorytype>(x => o.does == x)).ToList<JALRARENTimeLine>();
      checkregion = enumerator;
    }

    return checkregion;
  }

  }

}
