/*
 * Holds an inspector-editable array of icon entries, each pairing a name with a 2D scale.
 */
using System;
using UnityEngine;

public class IconsSizeManager : MonoBehaviour
{
    [Serializable]
    public class IconTemplate
    {
        public string name;
        public Vector2 scale;
    }

    public IconsSizeManager.IconTemplate[] icons;

    public IconsSizeManager()
    {
    }
}
