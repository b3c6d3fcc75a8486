using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Rozkaz armii.
/// </summary>
public class AIArmyOrder
{
    #region // ***** FIELDS & PROPERTIES ***** //
    /// <summary>
    /// Typ rozkazu.
    /// </summary>
    public AIArmyOrderType type;
    /// <summary>
    /// Cel rozkazu.
    /// </summary>
    public WorldTileData target;
    /// <summary>
    /// Start rozkazu. (nie jest używane)
    /// </summary>
    public WorldTileData start;
    /// <summary>
    /// Armia będąca celem rozkazu. (Reinforce/Transport)
    /// </summary>
    public WorldArmyData targetArmy;
    /// <summary>
    /// ID armii będącej celem doładowuania w przypadku wczytywania gry z zapisu.
    /// </summary>
    public int targetArmyIDForLoad;
    /// <summary>
    /// ID armii będącej celem doładowuania w przypadku wczytywania gry z zapisu.
    /// </summary>
    public int targetArmyFactionIDForLoad;
    /// <summary>
    /// Czy rozkaz został już zrealizowany.
    /// </summary>
    public bool resolved = false;
    /// <summary>
    /// Czy rozkaz nie mógł być wykonany.
    /// </summary>
    public bool failed = false;
    /// <summary>
    /// Czy jednostka ma minąć rozkaz i szukać innego/wymyślić coś.
    /// </summary>
    public bool skipped = false;
    /// <summary>
    /// Czy rozkaz jest gotowy do pominięcia.
    /// </summary>
    public bool skippable;
    /// <summary>
    /// Czy rozkaz może zostać przerwany w trakcie realizacji. (Na razie nie używane)
    /// </summary>
    public bool interruptible;
    /// <summary>
    /// Elementarne rozkazy tworzące ten rozkaz.
    /// </summary>
    public List<AIArmyElementalOrder> elementalOrders = new List<AIArmyElementalOrder>();

    /// <summary>
    /// Cel rozkazu.
    /// </summary>
    public WorldTileData Target
    {
        get
        {
            // A target army no longer in its faction is cleared before Target is read.
            CheckTargetArmy();
            if (targetArmy != null) return targetArmy.Tile;
            return target;
        }
    }
    /// <summary>
    /// Czy rozkaz gotów do pominięcia.
    /// </summary>
    public bool Skippable { get { return skippable; } }
    /// <summary>
    /// Czy do rozkazu dużuwać transportowców.
    /// </summary>
    public bool CanUseShips
    { get { return type == AIArmyOrderType.ATTACK_ARMY || type == AIArmyOrderType.ATTACK_CITY || type == AIArmyOrderType.EXPLORE_FEATURE || type == AIArmyOrderType.EXPLORE || type == AIArmyOrderType.FOUND_CITY; } }
    #endregion
    #region // ***** CONSTRUCTORS & METHODS ***** //
    /// <summary>
    /// Tworzy rozkaz dla armii.
    /// </summary>
    /// <param name="skippable"> Czy rozkaz jest gotowy do pominięcia. </param>
    /// <param name="interruptible"> Czy rozkaz jest gotowo do przerwania. </param>
    public AIArmyOrder(bool skippable, bool interruptible = false)
    {
        this.skippable = skippable;
        this.interruptible = interruptible;
    }

    /// <summary>
    /// Sprawdza rozkaz
    /// </summary>
    void CheckTargetArmy()
    {
        if (targetArmy != null && !targetArmy.IsStillInFaction)
        {
            targetArmy = null;
        }
    }

    /// <summary>
    /// Pierwszy realizowany rozkaz elementarny.
    /// </summary>
    public AIArmyElementalOrder CurrentElementalOrder { get { if (elementalOrders != null && elementalOrders.Count > 0) return elementalOrders[0]; return null; } }

    /// <summary>
    /// Próbuje realizować rozkazy tworzące ten rozkaz.
    /// </summary>
    /// <param name="army"> Armia realizująca rozkaz. </param>
    /// <returns></returns>
    public IEnumerator ResolveOrder(WorldArmyData army)
    {
        Logger.Log("Resolve elemental orders.", WorldGlobal.ai, 1);
        resolved = false;
        failed = false;
        CheckTargetArmy();

        // Elemental steps run in order, each removed once resolved, until one fails or none are
        // left.
        while (CurrentElementalOrder != null)
        {
            Logger.Log(CurrentElementalOrder.type + " T: " + CurrentElementalOrder.Target, WorldGlobal.ai, 2);
            // A step with no target, e.g. one whose target army left its faction, is dropped
            // without running.
            if (CurrentElementalOrder.Target == null)
            {
                Logger.Log("Target is null. Remove order", WorldGlobal.ai, 2);
                elementalOrders.Remove(CurrentElementalOrder);
            }
            else
            {
                yield return WorldGlobal.me.StartCoroutine(CurrentElementalOrder.ResloveOrder(army, this));
                // The step may have cleared all orders, e.g. through RemoveOrders, which leaves
                // the list empty.
                if (CurrentElementalOrder == null) break;

                if (CurrentElementalOrder.failed)
                {
                    Logger.Log("Failed. Resolve ends.", WorldGlobal.ai, 2);
                    // A failed step stays first in the list, so the next call resumes from it.
                    failed = true;
                    break;
                }
                else if (CurrentElementalOrder.resolved)
                {
                    Logger.Log("Resolved. Remove order.", WorldGlobal.ai, 2);
                    // A step that is neither failed nor resolved is not removed and runs again on
                    // the next loop.
                    elementalOrders.Remove(CurrentElementalOrder);
                }
            }
        }
        // The order is resolved only when every step is gone; a failed break leaves resolved
        // false.
        if (CurrentElementalOrder == null) { resolved = true; }
        Logger.Log("Resolve elemental orders ends.", WorldGlobal.ai, 1);
    }


    public override string ToString()
    {
        if (Target == null) return "Null target.";

        string toRet = "\tOT: " + type.ToString() + "\n" +
            "\tTarget: " + Target.ToString() + "\n" +
            "\tResolved: " + resolved.ToString() + "\n" +
            "\tFailed: " + failed.ToString() + "\n" +
            "\tElemental orders:\n";

        foreach (AIArmyElementalOrder o in elementalOrders)
        {
            toRet += o.ToString();
        }
        return toRet;
    }

    public string ToStringShort()
    {
        if (Target == null) return "Null target.";

        string toRet = "\tOT: " + type.ToString() + "\n" +
            "\tTarget: " + Target.ToString() + "\n" +
            "\tResolved: " + resolved.ToString() + "\n" +
            "\tFailed: " + failed.ToString();

        return toRet;
    }
    #endregion
}
