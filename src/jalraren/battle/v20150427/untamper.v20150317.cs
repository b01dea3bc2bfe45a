/*
 * Slot store that keeps each value XORed with a per-instance random seed, so get undoes put, and
 * untouched slots read back as zero.
 */
using System;

namespace jalraren.battle.v20150427
{
  class untamper_3 : untamper_0
  {
    internal  readonly int    seed = new Random().Next();
    internal                  int[] storage;

    public  untamper_3(int size)
    {
      storage = new int[size];
      for(int i =0; i < size; ++ i)
        storage[i] = seed;
    }
    public  void  put(int pos, int value)
    {
      storage[pos] = value ^ seed;
    }
    public  int   get(int pos)
    {
      return storage[pos] ^ seed;
    }
  }
}
