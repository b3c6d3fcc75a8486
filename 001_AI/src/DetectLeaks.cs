/*
 * Context-menu action that unloads unused assets, then forces a garbage collection.
 */
using UnityEngine;

public class DetectLeaks : MonoBehaviour {

	[ContextMenu("Clean")]
	void Clean ()
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
}
