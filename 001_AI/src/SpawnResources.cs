using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

/// <summary>
/// Event effect that puts one new resource in the target city's range: a mineral, a plant or
/// game, whichever fits a free tile first (tried in random order; see SpawnMineral, SpawnFlora
/// and SpawnFauna).
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class SpawnResources : BaseEventEffect
{
	[XmlIgnore]
	private BaseEventEffect spawned;

	public override IEnumerator Apply(WFCity target)
	{
		List<BaseEventEffect> kinds = new List<BaseEventEffect> { new SpawnMineral(), new SpawnFlora(), new SpawnFauna() };
		spawned = null;
		while (kinds.Count > 0 && spawned == null)
		{
			BaseEventEffect kind = kinds[UnityEngine.Random.Range(0, kinds.Count)];
			kinds.Remove(kind);

			int before = target.AdjacentTileList.Count(t => t.resource != WorldTileResources.NONE);
			IEnumerator run = kind.Apply(target);
			while (run.MoveNext())
			{
				yield return run.Current;
			}
			if (target.AdjacentTileList.Count(t => t.resource != WorldTileResources.NONE) > before)
			{
				spawned = kind;
			}
		}
		yield break;
	}

	public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
	{
		if (spawned != null)
		{
			spawned.EventInfo(manager, ev);
		}
		else
		{
			MultiKeyContainer container = new MultiKeyContainer();
			container.key = "event_" + ToString() + "_desc";
			manager.descriptions.Add(container);
		}
	}
}
