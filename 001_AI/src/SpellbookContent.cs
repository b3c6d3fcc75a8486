/*
 * Holds shared widget references for a spellbook slot, and ResearchItem extends it. Both spell
 * fields are NonSerialized, so they are set at runtime and not saved by Unity.
 */
using UnityEngine;

public class SpellbookContent : MonoBehaviour
{
    public GameObject infoButton, costs;
    public SpellbookSide side;
    public GameObject particles;

    public GameObject progressBar;
    public UISprite firstCircle, secondCircle, icon, empty, frame, progressSprite;
    public UILabel name, description, tier;

    [System.NonSerialized]
    public GeneralSpell spell;
    [System.NonSerialized]
    public TacticalSpell tacticalSpell;
}
