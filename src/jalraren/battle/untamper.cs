/*
 * Defines an int slot store interface by position, plus a plain version that keeps each value as
 * given in a fixed-size array.
 */
namespace jalraren.battle
{
  interface untamper_0
  {
    void  put(int pos, int value);
    int   get(int pos);
  }

  class passthru : untamper_0
  {
    internal  int[] storage;

    internal  passthru(int size)
    {
      storage = new int[size];
    }
    public  void  put(int pos, int value)
    {
      storage[pos] = value;
    }
    public  int   get(int pos)
    {
      return storage[pos];
    }
  }
}
