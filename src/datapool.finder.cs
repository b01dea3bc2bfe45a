/*
 * Looks up a dictionary entry by the string form of any key value, logging an error for a null
 * dictionary and a warning on a miss, then returning default.
 */
using System.Collections.Generic;

public static class  DatapoolFinderEx
{
  public static T findById<T, T2>(this Dictionary<string, T> self, T2 id)
  {
    T instance = default(T);
    if (self == null)
    {
      Codex.CodexUtil.ELog(string.Concat("findById dictionary is null ", self));
      return instance;
    }
    self.TryGetValue(id.ToString(), out instance);
    if (instance == null)
      Codex.CodexUtil.WLog(string.Concat(new object[] { "findById can not value key is : ", id.ToString(), ". type : ", typeof(T) }));
    return instance;
  }
}
