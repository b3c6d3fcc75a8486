/*
 * A mutable generic pair whose equality and hash code come from the default comparers of both
 * element types.
 */
using System;
using System.Collections.Generic;

public sealed class Pair<TFirst, TSecond> : IEquatable<Pair<TFirst, TSecond>>
{
  private TFirst first;
  private TSecond second;

  public Pair(TFirst first, TSecond second)
  {
    this.first = first;
    this.second = second;
  }

  public TFirst First
  {
    get
    {
      return this.first;
    }
    set
    {
      this.first = value;
    }
  }

  public TSecond Second
  {
    get
    {
      return this.second;
    }
    set
    {
      this.second = value;
    }
  }

  public bool Equals(Pair<TFirst, TSecond> other)
  {
    // Equals(object) passes null for objects of any other type, so they compare unequal here.
    if (other == null)
      return false;
    else
      return EqualityComparer<TFirst>.Default.Equals(this.First, other.First) && EqualityComparer<TSecond>.Default.Equals(this.Second, other.Second);
  }

  public override bool Equals(object o)
  {
    return this.Equals(o as Pair<TFirst, TSecond>);
  }

  public override int GetHashCode()
  {
    // Combines the hashes as first*37 + second; for example, hashes 2 and 5 give 79. Changing
    // First or Second changes the hash, so pairs should not be changed while used as dictionary
    // keys.
    return EqualityComparer<TFirst>.Default.GetHashCode(this.first) * 37 + EqualityComparer<TSecond>.Default.GetHashCode(this.second);
  }
}
