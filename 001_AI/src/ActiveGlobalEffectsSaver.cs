/*
 * Writes and reads back the permanent and temporary global enchantments of every sorcerer faction
 * as nested, brace-delimited text, one block per faction. SaveActiveEffects appends lines to a
 * list supplied by the caller. Each container's own Save() output is wrapped in indented
 * Enchantment blocks under five sections in a fixed order. LoadActiveEffects is a coroutine that
 * walks the same text with the inherited line cursor (GetLine, NextLine, currentSplitLine) and
 * rebuilds Saved*EnchantmentContainer records, handing each list to the faction's matching Load
 * method. Each section loader expects the cursor on its section header and leaves it on the next
 * one, so the section order must stay identical in saving and loading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

//This script is for saving all the existing and temporary (but still active global enchantments.
//Needs all the managers in existence to load/save, so should be called once they're created.
public class ActiveGlobalEffectsSaver : SaverLoaderTemplate {
	
	SaveLoadManager slMgr;
	
	//Assuming for now that this will all be exported to one file.
	public ActiveGlobalEffectsSaver(SaveLoadManager mgr){

		this.slMgr = mgr;
	}

	/// <summary>
	/// Appends to contents rather than returning a list, so the caller decides where this block
	/// sits in the output. Each faction gets one ActiveEnchantments block holding its ID and then
	/// five sections: Unit, City, Node, Player, Tile. LoadFactionEnchantments reads them back in
	/// exactly that order.
	/// </summary>
	public void SaveActiveEffects(List<string> contents){

		// Only factions with IsSorcerer set are written, and the foreach below casts each of them
		// to WorldSorcererLord.
		var ctn = 
		from l in WorldTurnManager.ActiveFactions
		where l.IsSorcerer == true
		select l;

		foreach (WorldSorcererLord sl in ctn){
			contents.Add("ActiveEnchantments= {");
			// Must be the line directly after the block header, because LoadFactionEnchantments
			// reads the faction ID from that line's last token.
			contents.Add(Tabs(1) + "FactionID=" + sl.factionID);

			contents.Add(Tabs(1)+"UnitEnchantments= {");
			foreach (GlobalUnitEnchantmentContainer uEnchCont in sl.globalUnitEnchantments){
				contents.Add(Tabs(2)+"Enchantment= {");
				List<string> saveUEnch = new List<string>();
				saveUEnch = uEnchCont.Save();
				foreach (string line in saveUEnch){
					// Save() lines are indented one level deeper than their Enchantment header.
					// The loader only inspects a line's first and last tokens.
					contents.Add(Tabs(3)+line);
				}
				contents.Add(Tabs(2)+"}");
			}

			// Temporary containers go into the same section after the permanent ones, with no
			// separate marker. On load, each record is told apart only by the isTemporary value
			// read from its first line.
			foreach (GlobalUnitEnchantmentContainer tuEnchCont in sl.temporaryUnitEnchantments){
				contents.Add(Tabs(2)+"Enchantment= {");
				List<string> saveUEnch = new List<string>();
				saveUEnch = tuEnchCont.Save();
				foreach (string line in saveUEnch){
					contents.Add(Tabs(3)+line);
				}
				contents.Add(Tabs(2)+"}");
			}
			contents.Add(Tabs(1)+"}");



			
			contents.Add(Tabs(1)+"CityEnchantments= {");
			foreach (GlobalCityEnchantmentContainer cEnchCont in sl.globalCityEnchantments){
				contents.Add(Tabs(2)+"Enchantment= {");
				List<string> saveCEnch = new List<string>();
				saveCEnch = cEnchCont.Save();
				foreach (string line in saveCEnch){
					contents.Add(Tabs(3)+line);
				}
				contents.Add(Tabs(2)+"}");
			}

			foreach (GlobalCityEnchantmentContainer tcEnchCont in sl.temporaryCityEnchantments){
				contents.Add(Tabs(2)+"Enchantment= {");
				List<string> savetCEnch = new List<string>();
				savetCEnch = tcEnchCont.Save();
				foreach (string line in savetCEnch){
					contents.Add(Tabs(3)+line);
				}
				contents.Add(Tabs(2)+"}");
			}
			contents.Add(Tabs(1)+"}");



			
			contents.Add(Tabs(1)+"NodeEnchantments= {");
			foreach (GlobalNodeEnchantmentContainer nEnchCont in sl.globalNodeEnchantments){
				contents.Add(Tabs(2)+"Enchantment= {");
				List<string> saveNEnch = new List<string>();
				saveNEnch = nEnchCont.Save();
				foreach (string line in saveNEnch){
					contents.Add(Tabs(3)+line);
				}
				contents.Add(Tabs(2)+"}");
			}

			foreach (GlobalNodeEnchantmentContainer tnEnchCont in sl.temporaryNodeEnchantments){
				contents.Add(Tabs(2)+"Enchantment= {");
				List<string> savetNEnch = new List<string>();
				savetNEnch = tnEnchCont.Save();
				foreach (string line in savetNEnch){
					contents.Add(Tabs(3)+line);
				}
				contents.Add(Tabs(2)+"}");
			}
			contents.Add(Tabs(1)+"}");

			
			// The Player section holds lord enchantments. It is read by LoadPlayerEnchantments and
			// passed on to LoadLordEnchantments.
			contents.Add(Tabs(1)+"PlayerEnchantments= {");
			foreach (GlobalPlayerEnchantmentContainer pEnchCont in sl.globalPlayerEnchantments){
				contents.Add(Tabs(2)+"Enchantment= {");
				List<string> savePEnch = new List<string>();
				savePEnch = pEnchCont.Save();
				foreach (string line in savePEnch){
					contents.Add(Tabs(3)+line);
				}
				contents.Add(Tabs(2)+"}");
			}

			foreach (GlobalPlayerEnchantmentContainer tpEnchCont in sl.temporaryPlayerEnchantments){
				contents.Add(Tabs(2)+"Enchantment= {");
				List<string> savetPEnch = new List<string>();
				savetPEnch = tpEnchCont.Save();
				foreach (string line in savetPEnch){
					contents.Add(Tabs(3)+line);
				}
				contents.Add(Tabs(2)+"}");
			}
			contents.Add(Tabs(1)+"}");



			
			contents.Add(Tabs(1)+"TileEnchantments= {");
			foreach (GlobalTileEnchantmentContainer tEnchCont in sl.globalTileEnchantments){
				contents.Add(Tabs(2)+"Enchantment= {");
				List<string> saveTEnch = new List<string>();
				saveTEnch = tEnchCont.Save();
				foreach (string line in saveTEnch){
					contents.Add(Tabs(3)+line);
				}
				contents.Add(Tabs(2)+"}");
			}

			foreach (GlobalTileEnchantmentContainer ttEnchCont in sl.temporaryTileEnchantments){
				contents.Add(Tabs(2)+"Enchantment= {");
				List<string> savettEnch = new List<string>();
				savettEnch = ttEnchCont.Save();
				foreach (string line in savettEnch){
					contents.Add(Tabs(3)+line);
				}
				contents.Add(Tabs(2)+"}");
			}
			contents.Add(Tabs(1)+"}");




			// Closes the faction block. On load, the line after this either starts another
			// ActiveEnchantments block or ends the loading loop.
			contents.Add("}");
		}



	}
	
	/// <summary>
	/// Loads all the global enchantments from the file.
	/// </summary>
	/// <returns>The active effects.</returns>
	public IEnumerator LoadActiveEffects() {


		// Only ProcessLine's default branch clears this flag. Loading therefore runs until it
		// reaches a line whose first token isn't ActiveEnchantments.
		continueLoad = true;
		
		// Fills currentSplitLine with the first line, which ProcessLine inspects.
		GetLine();
		
		while (continueLoad == true) {
			// Each step runs as a coroutine on the SaveLoadManager singleton and is awaited before
			// the extra one-frame yield. As a result, one faction block is handled per loop pass.
			yield return Singleton<SaveLoadManager>.Me.StartCoroutine(ProcessLine(currentSplitLine));
			yield return null;
		}
	}

	/// <summary>
	/// Dispatches on the first token. An ActiveEnchantments line loads a whole faction block, and
	/// the following NextLine steps past that block's closing brace. Any other first token stops
	/// the loop and leaves that line current.
	/// </summary>
	IEnumerator ProcessLine(string[] split){
		switch(split[0]){
		case "ActiveEnchantments":
			LoadFactionEnchantments();	
			NextLine();
			break;


		default:
			continueLoad = false;
			break;			
		}
		yield return null;
	}


	/// <summary>
	/// Expects the cursor on the ActiveEnchantments header. After reading the faction ID, it moves
	/// onto the UnitEnchantments header. The five section loaders then run in the saver's order,
	/// each consuming its section through the closing brace.
	/// </summary>
	public void LoadFactionEnchantments(){

		NextLine();//move past the opening { (only one line)
		// Only the last token of the FactionID line is converted to the ID.
		int fID = System.Convert.ToInt32(currentSplitLine[currentSplitLine.Length -1]);

		// Yields null if no active faction has this ID or if it isn't a WorldSorcererLord. The
		// section loaders receive whatever this returns.
		WorldSorcererLord wsl = WorldTurnManager.ActiveFactions.Find(l => l.factionID == fID) as WorldSorcererLord;

		NextLine();

		LoadUnitEnchantments(wsl);
		LoadCityEnchantments(wsl);
		LoadNodeEnchantments(wsl);
		LoadPlayerEnchantments(wsl);
		LoadTileEnchantments(wsl);
	}
	
	
	//So I suppose that will generate one unit enchantment ID indexed list of unit ID indexed lists of spells, each containing a list. All application should be done later, though, which is fine as long as the loading is near the end.
	public void LoadUnitEnchantments(WorldSorcererLord slord){

		NextLine();//skip the opening { for globalSpells
		List<SavedUnitEnchantmentContainer> loadedUnitEnchs = new List<SavedUnitEnchantmentContainer>();

		// The cursor now sits on an Enchantment= { header or, for an empty section, on the
		// section's closing brace. In the empty case the loop ends at once and an empty list is
		// passed on.
		while (currentSplitLine[currentSplitLine.Length-1] != "}"){
			SavedUnitEnchantmentContainer suec = new SavedUnitEnchantmentContainer();

			NextLine();
			// The record's first line carries its values from token 1 onward: spell ID, infusion
			// count, DC, isTemporary and duration. Token 0 is skipped.
			suec.spellID = System.Convert.ToInt32(currentSplitLine[1]);
			suec.infusionCount = System.Convert.ToInt32(currentSplitLine[2]);
			suec.DC = System.Convert.ToInt32(currentSplitLine[3]);
			suec.isTemporary = System.Convert.ToBoolean(currentSplitLine[4]);
			suec.duration = System.Convert.ToInt32(currentSplitLine[5]);
			
			NextLine();

			// An optional line starting with Failed may follow the values line. It is stepped over
			// and nothing from it is kept.
			if (currentSplitLine[0] == "Failed"){
				NextLine();
			}

			// Each managed target opens with a line ending in {. For example, 42 3 1 { gives unit
			// unique ID 42, faction ID 3 and spell position 1. The loop stops on the first line
			// not ending in {, expected to be the Enchantment's closing brace, which the outer
			// loop's last NextLine steps past.
			while (currentSplitLine[currentSplitLine.Length-1] == "{"){
				SingleManagedUnitEnchantment smue = new SingleManagedUnitEnchantment();			

				int unitUID = System.Convert.ToInt32(currentSplitLine[0]);
				int facID = System.Convert.ToInt32(currentSplitLine[1]);

				//gets the faction from the UniqueID of their units (probably fine since we'll only be checking one enchantment-unit connection at a time) and then gets the unit.
				WorldFaction wf = WorldTurnManager.ActiveFactions.Find(f => f.factionID == facID);
				// Searches the armies of faction facID in order and takes the first unit whose
				// uniqueId matches.
				foreach (WorldArmyData w in wf.armies){
					WorldUnitData wu  = w.units.Find(un => un.uniqueId == unitUID);
					if (wu != null){
						smue.unit = wu;
						break;
					}
				}

				// A unit that no army holds is logged with its unit ID, faction ID and spell ID.
				// The target is still added to the record.
				if (smue.unit == null)
					Debug.Log(unitUID + " " + facID + " " + suec.spellID);

				smue.spellPositionOnUnit = System.Convert.ToInt32(currentSplitLine[2]);

				NextLine();
				// Each line up to the target's closing brace is one saved effect. Token 0 is its
				// local ID and the remaining tokens are kept in order as strings, so 0 a b becomes
				// local ID 0 with saved effect [a, b].
				while (currentSplitLine[currentSplitLine.Length-1] != "}"){
					EfectLocalID_SavedEffectPair efleIDpair = new EfectLocalID_SavedEffectPair();
					efleIDpair.localID = System.Convert.ToInt32(currentSplitLine[0]);

					for (int i = 1; i < currentSplitLine.Length; i++){
						efleIDpair.savedEffect.Add(currentSplitLine[i]);
					}

					smue.savedSpells.Add(efleIDpair);
					
					NextLine();
				}
				suec.managedSpells.Add(smue);
				// Steps past the target's closing brace onto the next target header or the
				// Enchantment's closing brace.
				NextLine();
			}
			loadedUnitEnchs.Add(suec);
			NextLine();
		}

		// All records of the section are handed to the lord in a single call.
		slord.LoadUnitEnchantments(loadedUnitEnchs);

		NextLine();//moves past the "}" at the end
	}


	/// <summary>
	/// Uses the same record layout as LoadUnitEnchantments; only the target header and what it
	/// resolves to differ.
	/// </summary>
	public void LoadCityEnchantments(WorldSorcererLord slord){

		NextLine();//skip the opening { for globalSpells
		List<SavedCityEnchantmentContainer> loadedCityEnchs = new List<SavedCityEnchantmentContainer>();		
		
		while (currentSplitLine[currentSplitLine.Length-1] != "}"){
			SavedCityEnchantmentContainer suec = new SavedCityEnchantmentContainer();
			
			NextLine();
			suec.spellID = System.Convert.ToInt32(currentSplitLine[1]);
			suec.infusionCount = System.Convert.ToInt32(currentSplitLine[2]);
			suec.DC = System.Convert.ToInt32(currentSplitLine[3]);
			suec.isTemporary = System.Convert.ToBoolean(currentSplitLine[4]);
			suec.duration = System.Convert.ToInt32(currentSplitLine[5]);
			
			NextLine();
			
			if (currentSplitLine[0] == "Failed"){
				NextLine();
			}
			
			while (currentSplitLine[currentSplitLine.Length-1] == "{"){
				SingleManagedCityEnchantment smce = new SingleManagedCityEnchantment();

				//whoops, no wonder it wasn't applying. I guess this is an exception to the anti-reference rule
				smce.city = WorldUniverse.planes[System.Convert.ToInt32(currentSplitLine[2])].tiles[System.Convert.ToInt32(currentSplitLine[0]), 
				                                                                                    System.Convert.ToInt32(currentSplitLine[1])].worldFeature as WFCity;
	
				NextLine();
				while (currentSplitLine[currentSplitLine.Length-1] != "}"){
					EfectLocalID_SavedEffectPair efleIDpair = new EfectLocalID_SavedEffectPair();
					efleIDpair.localID = System.Convert.ToInt32(currentSplitLine[0]);
					
					for (int i = 1; i < currentSplitLine.Length; i++){
						efleIDpair.savedEffect.Add(currentSplitLine[i]);
					}
					
					smce.savedSpells.Add(efleIDpair);
					
					NextLine();
				}
				suec.managedSpells.Add(smce);
				NextLine();
			}
			loadedCityEnchs.Add(suec);
			NextLine();
		}


		slord.LoadCityEnchantments(loadedCityEnchs);

		NextLine();//moves past the "}" at the end
		
	}


	public void LoadNodeEnchantments(WorldSorcererLord slord){
		
		NextLine();//skip the opening { for globalSpells
		List<SavedNodeEnchantmentContainer> loadedNodeEnchs = new List<SavedNodeEnchantmentContainer>();		
		
		while (currentSplitLine[currentSplitLine.Length-1] != "}"){
			SavedNodeEnchantmentContainer suec = new SavedNodeEnchantmentContainer();
			
			NextLine();
			suec.spellID = System.Convert.ToInt32(currentSplitLine[1]);
			suec.infusionCount = System.Convert.ToInt32(currentSplitLine[2]);
			suec.DC = System.Convert.ToInt32(currentSplitLine[3]);
			suec.isTemporary = System.Convert.ToBoolean(currentSplitLine[4]);
			suec.duration = System.Convert.ToInt32(currentSplitLine[5]);
			
			NextLine();
			
			if (currentSplitLine[0] == "Failed"){
				NextLine();
			}
			
			while (currentSplitLine[currentSplitLine.Length-1] == "{"){
				SingleManagedNodeEnchantment smne = new SingleManagedNodeEnchantment();
				
				// Same coordinate layout as the city target. A tile whose feature isn't a WFNode
				// gives null.
				smne.node = WorldUniverse.planes[System.Convert.ToInt32(currentSplitLine[2])].tiles[System.Convert.ToInt32(currentSplitLine[0]), 
				                                                                                    System.Convert.ToInt32(currentSplitLine[1])].worldFeature as WFNode;
				
				NextLine();
				while (currentSplitLine[currentSplitLine.Length-1] != "}"){
					EfectLocalID_SavedEffectPair efleIDpair = new EfectLocalID_SavedEffectPair();
					efleIDpair.localID = System.Convert.ToInt32(currentSplitLine[0]);
					
					for (int i = 1; i < currentSplitLine.Length; i++){
						efleIDpair.savedEffect.Add(currentSplitLine[i]);
					}
					
					smne.savedSpells.Add(efleIDpair);
					
					NextLine();
				}
				suec.managedSpells.Add(smne);
				NextLine();
			}
			loadedNodeEnchs.Add(suec);
			NextLine();
		}
		
		
		slord.LoadNodeEnchantments(loadedNodeEnchs);
		
		NextLine();//moves past the "}" at the end
		
	}


	
	
	/// <summary>
	/// Reads the PlayerEnchantments section, where each target is a lord rather than a map object.
	/// The result goes to the lord's LoadLordEnchantments.
	/// </summary>
	public void LoadPlayerEnchantments(WorldSorcererLord slord){
		
		NextLine();//skip the opening { for globalSpells
		List<SavedLordEnchantmentContainer> loadedLordEnchs = new List<SavedLordEnchantmentContainer>();		
		
		while (currentSplitLine[currentSplitLine.Length-1] != "}"){
			SavedLordEnchantmentContainer suec = new SavedLordEnchantmentContainer();
			
			NextLine();
			suec.spellID = System.Convert.ToInt32(currentSplitLine[1]);
			suec.infusionCount = System.Convert.ToInt32(currentSplitLine[2]);
			suec.DC = System.Convert.ToInt32(currentSplitLine[3]);
			suec.isTemporary = System.Convert.ToBoolean(currentSplitLine[4]);
			suec.duration = System.Convert.ToInt32(currentSplitLine[5]);
			
			NextLine();
			
			if (currentSplitLine[0] == "Failed"){
				NextLine();
			}
			
			while (currentSplitLine[currentSplitLine.Length-1] == "{"){
				SingleManagedLordEnchantment smle = new SingleManagedLordEnchantment();
				
				// Token 0 is the target lord's faction ID and token 1 is the spell's position on
				// that lord. A faction that isn't a WorldSorcererLord gives null.
				smle.lord = WorldTurnManager.ActiveFactions.Find(f => f.factionID == System.Convert.ToInt32(currentSplitLine[0])) as WorldSorcererLord;
				
				smle.spellPositionOnLord = System.Convert.ToInt32(currentSplitLine[1]);
				
				NextLine();
				while (currentSplitLine[currentSplitLine.Length-1] != "}"){
					EfectLocalID_SavedEffectPair efleIDpair = new EfectLocalID_SavedEffectPair();
					efleIDpair.localID = System.Convert.ToInt32(currentSplitLine[0]);
					
					for (int i = 1; i < currentSplitLine.Length; i++){
						efleIDpair.savedEffect.Add(currentSplitLine[i]);
					}
					
					smle.savedSpells.Add(efleIDpair);
					
					NextLine();
				}
				suec.managedSpells.Add(smle);
				NextLine();
			}
			loadedLordEnchs.Add(suec);
			NextLine();
		}
		
		
		slord.LoadLordEnchantments(loadedLordEnchs);
		
		NextLine();//moves past the "}" at the end
		
	}

	
	public void LoadTileEnchantments(WorldSorcererLord slord){
		
		NextLine();//skip the opening { for globalSpells
		List<SavedTileEnchantmentContainer> loadedTileEnchs = new List<SavedTileEnchantmentContainer>();		
		
		while (currentSplitLine[currentSplitLine.Length-1] != "}"){
			SavedTileEnchantmentContainer suec = new SavedTileEnchantmentContainer();
			
			NextLine();
			suec.spellID = System.Convert.ToInt32(currentSplitLine[1]);
			suec.infusionCount = System.Convert.ToInt32(currentSplitLine[2]);
			suec.DC = System.Convert.ToInt32(currentSplitLine[3]);
			suec.isTemporary = System.Convert.ToBoolean(currentSplitLine[4]);
			suec.duration = System.Convert.ToInt32(currentSplitLine[5]);
			
			NextLine();
			
			if (currentSplitLine[0] == "Failed"){
				NextLine();
			}
			
			while (currentSplitLine[currentSplitLine.Length-1] == "{"){
				SingleManagedTileEnchantment smte = new SingleManagedTileEnchantment();
				
				// Stores the tile itself from planes[token 2].tiles[token 0, token 1], with no
				// feature cast, so any tile can be a target.
				smte.tile = WorldUniverse.planes[System.Convert.ToInt32(currentSplitLine[2])].tiles[System.Convert.ToInt32(currentSplitLine[0]), 
				                                                                                    System.Convert.ToInt32(currentSplitLine[1])];
				
				NextLine();
				while (currentSplitLine[currentSplitLine.Length-1] != "}"){
					EfectLocalID_SavedEffectPair efleIDpair = new EfectLocalID_SavedEffectPair();
					efleIDpair.localID = System.Convert.ToInt32(currentSplitLine[0]);
					
					for (int i = 1; i < currentSplitLine.Length; i++){
						efleIDpair.savedEffect.Add(currentSplitLine[i]);
					}
					
					smte.savedSpells.Add(efleIDpair);
					
					NextLine();
				}
				suec.managedSpells.Add(smte);
				NextLine();
			}
			loadedTileEnchs.Add(suec);
			NextLine();
		}
		
		
		// This is the last section of the faction block. Its trailing NextLine leaves the cursor
		// on the faction's closing brace, which ProcessLine's NextLine then steps past.
		slord.LoadTileEnchantments(loadedTileEnchs);
		
		NextLine();//moves past the "}" at the end
	}

	public void LoadPlaneEnchantments(WorldSorcererLord slord){

	}
	
}
