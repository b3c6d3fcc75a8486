/*
 * Data records: a spell circle and tier requirement, and an item ability's price modifier,
 * prerequisites and allowed item types.
 */
using System.Collections.Generic;

public class MagicCirclePrerequisite
{
    public SpellCircle circle;
    public int tier;
}
public class ItemSpecialAbilityInfo
{     
    public ItemSpecialAbility type;

    public int basePriceModifier;

    public List<MagicCirclePrerequisite> prerequisites;

    public List<ItemType> itemTypes;

    public List<ItemSubType> itemSubTypes;
}
