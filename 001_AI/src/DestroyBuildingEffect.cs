using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

[Serializable]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough]
public class DestroyBuildingEffect : SpellEffect
{
	public bool all;

	[XmlIgnore]
	public bool allSpecified;

	public float chance;

	public override System.Collections.IEnumerator Apply(WFCity targetCity, SpellResolutionResults resResults)
	{
		if (all)
		{
			for (int i = targetCity.buildings.Count; i > 0; --i)
			{
				if (targetCity.buildings[i - 1].underConstruction == false)
				{
					if (chance < 100)
					{
						if (UnityEngine.Random.Range(0, 100) <= chance)
						{
							if (targetCity.CapturedBy.isControledByPlayer == true)
							{
								WorldGUI.infoMessagesManager.CreateNewMessage_BuildingDestroyed(targetCity, targetCity.buildings[i - 1], null);
							}
							targetCity.RemoveBuilding(targetCity.buildings[i - 1], true);
						}
					}
					else
					{
						if (targetCity.CapturedBy.isControledByPlayer == true)
						{
							WorldGUI.infoMessagesManager.CreateNewMessage_BuildingDestroyed(targetCity, targetCity.buildings[i - 1], null);
						}
						targetCity.RemoveBuilding(targetCity.buildings[i - 1], true);
					}
				}
			}
		}
		else
		{
			bool found = false;
			List<WFCityBuilding> tempList = new List<WFCityBuilding>(targetCity.buildings);
			tempList = tempList.Where(a => a.underConstruction == false).ToList();
			tempList.Shuffle();

			for (int i = tempList.Count; i > 0; --i)
			{
				if (chance < 100)
				{
					if (UnityEngine.Random.Range(0, 100) <= chance)
					{
						if (targetCity.CapturedBy.isControledByPlayer == true)
						{
							WorldGUI.infoMessagesManager.CreateNewMessage_BuildingDestroyed(targetCity, tempList[i - 1], null);
						}
						targetCity.RemoveBuilding(tempList[i - 1], true);
						tempList.RemoveAt(i - 1);
						found = true;
						break;
					}
				}
				else
				{
					if (targetCity.CapturedBy.isControledByPlayer == true)
					{
						WorldGUI.infoMessagesManager.CreateNewMessage_BuildingDestroyed(targetCity, tempList[i - 1], null);
					}
					targetCity.RemoveBuilding(tempList[i - 1], true);
					tempList.RemoveAt(i - 1);
					found = true;
					break;
				}
			}

			if (found == false)
			{
				tempList.Shuffle();
				for (int i = tempList.Count; i > 0; --i)
				{
					if (targetCity.CapturedBy.isControledByPlayer == true)
					{
						WorldGUI.infoMessagesManager.CreateNewMessage_BuildingDestroyed(targetCity, tempList[i - 1], null);
					}
					targetCity.RemoveBuilding(tempList[i - 1], true);
					tempList.RemoveAt(i - 1);
					found = true;
					break;
				}
			}
		}

		FinishApplying();

		yield break;
	}


	public override MultiKeyContainer DefaultEffectInfo()
	{
		if (all)
		{
			effectDescription.key = "effectDestroyBuildingAll";
			effectDescription.args.Clear();
			effectDescription.args.Add(chance.ToString());
		}
		else
		{
			effectDescription.key = "effectDestroyBuilding";
			effectDescription.args.Clear();
		}
		return effectDescription;
	}
}
