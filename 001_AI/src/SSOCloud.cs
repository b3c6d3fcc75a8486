/*
 * Special spell object that keeps a reference to its particle effect object.
 */
using System.Xml.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

public class SSOCloud : SpecialSpellObject
{
    public GameObject particles;
}
