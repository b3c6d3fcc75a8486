/*
 * Scene component that holds a spell ID and its owning sorcerer.
 */
using System.Xml.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;


public class PermanentCombatEnchantmentTemplate : MonoBehaviour
{
    public int spellID;
    public WorldSorcererLord spellOwner;
}
