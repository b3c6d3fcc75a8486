/*
 * Special spell object that holds the BCMine it is linked to.
 */
using System.Xml.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

public class SSOMine : SpecialSpellObject
{
    public BCMine mine;
}
