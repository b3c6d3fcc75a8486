/*
 * Plain data container for AI values tied to one WorldSorcererLord, with no behaviour of its own:
 * per-entry lists for factions, relations, diplomacy sliders, histories and requests, plus base
 * sliders and characteristics.
 */
using System.Collections.Generic;

public class DelayedAILoad
{
  public WorldSorcererLord sLord;
  public int lastCheckStrength;

  public List<int> factions = new List<int>();
  public List<bool> everMets = new List<bool>();
  public List<AIRelationsState> currentStates = new List<AIRelationsState>();
  public List<int> currentStateIds = new List<int>();
  public List<bool> flagRequests = new List<bool>();
  /// <summary>
  /// Unlike the lists, this starts null and must be assigned before use.
  /// </summary>
  public Dictionary<AIBaseSliderType, AIBaseSlider> baseSliders;
  public List<Dictionary<AIDiplomacySliderType, AIDiplomacySlider>> diplomacySliders = new List<Dictionary<AIDiplomacySliderType, AIDiplomacySlider>>();
  public List<List<AIRelationsStateHistory>> diplomacyHistories = new List<List<AIRelationsStateHistory>>();
  public List<List<AIDiplomacyRequest>> turnBasedRequests = new List<List<AIDiplomacyRequest>>();
  public List<AICharacteristic> characteristics = new List<AICharacteristic>();
  public List<AIDiplomacyRequestHistory> requestsHistory = new List<AIDiplomacyRequestHistory>();
}
