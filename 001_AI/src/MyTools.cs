using System.Collections.Generic;

/// <summary>
/// Small helpers of the world generator.
/// </summary>
public static class MyTools
{
	/// <summary>
	/// A random element of the list (drawn from UnityEngine.Random), or the default value (null)
	/// when it is empty.
	/// </summary>
	public static T GetRandom<T>(IList<T> list)
	{
		if (list == null || list.Count == 0)
		{
			return default(T);
		}
		return list[UnityEngine.Random.Range(0, list.Count)];
	}
}
