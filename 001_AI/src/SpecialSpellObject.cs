/*
 * Base component that stores a type value and a spell, which Unity does not serialize.
 */
using System.Xml.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

public class SpecialSpellObject : MonoBehaviour
{
    public SSOEnum type;
    [System.NonSerialized]
    public StrategicSpell spell;
}
