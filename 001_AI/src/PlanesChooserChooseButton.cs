/*
 * A toggle button for one plane type in the plane chooser: clicking flips selected, shows or hides
 * the tick and toggles the linked plane animation, while hovering shakes its symbol. Buttons that
 * also own map type and land coverage popup lists convert between those lists' string items and
 * MapGenerationType or an integer coverage value.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlanesChooserChooseButton : MonoBehaviour
{
    public PlaneType planeType;

    public bool selected;

    public UISprite tick;

    public UISprite icon;

    public GameObject symbol;

    private UILabel nameLabel;

    public UIPopupList mapType;

    public UIPopupList landCov;

    public GenericPlaneAnimation gpa;

    /// <summary>
    /// The AIR plane starts selected; Awake runs before Start, so the tick set there already shows
    /// it.
    /// </summary>
    void Awake()
    {
        if (this.planeType == PlaneType.AIR)
        {
            this.selected = true;
        }
    }

    // Use this for initialization
    public void Start()
    {
        // Icon and NameLabel are looked up as direct children by name; the label is localized with
        // the plane type's name as its key.
        this.icon = this.transform.FindChild("Icon").GetComponent<UISprite>();

        this.nameLabel = this.transform.FindChild("NameLabel").GetComponent<UILabel>();
        this.nameLabel.key = this.planeType.ToString();
        this.nameLabel.Localize();

        this.tick.enabled = this.selected;

        // Buttons without both lists skip the list setup.
        if (this.mapType == null || this.landCov == null)
        {
            return;
        }
        this.landCov.items = new List<string>();
        foreach (int key in Constants.Other.availableLandCoverages)
        {
            this.landCov.items.Add("landCoverage_" + key);
        }
        // The default coverage is the second list entry, so availableLandCoverages needs at least
        // two values.
        this.landCov.selection = this.landCov.items[1];
    }

    /// <summary>
    /// selected and the animation's own activated flag are flipped separately, each from its own
    /// current value.
    /// </summary>
    public void OnClick()
    {
        this.selected = !this.selected;
        this.tick.enabled = this.selected;
        if (this.gpa != null)
        {
            this.gpa.Clicked();
        }
    }

    private void OnHover(bool isOver)
    {
        if (symbol != null)
        {
            var shake = this.symbol.GetComponent<Shake>();
            if( shake != null )
                shake.shakeEnabled = isOver;
        }
    }

    /// <summary>
    /// Enum values without their own case fall to the default branch and select Pangea.
    /// </summary>
    public void SetMapGenerationType(MapGenerationType genType)
    {
        string t = string.Empty;
        switch (genType)
        {
            default:
            case MapGenerationType.PANGEA:
                {
                    t = "mapType_Pangea";
                    break;
                }
            case MapGenerationType.CONTINENTS2:
                {
                    t = "mapType_2C";
                    break;
                }
            case MapGenerationType.CONTINENTS3:
                {
                    t = "mapType_3C";
                    break;
                }
            case MapGenerationType.ISLANDS:
                {
                    t = "mapType_Islands";
                    break;
                }
        }
        this.mapType.selection = t;
    }

    public void SetLandCoverage(int lc)
    {
        this.landCov.selection = "landCoverage_" + lc;
    }

    /// <summary>
    /// Without a map type list, or for a selection matching no case, the result is PANGEA.
    /// </summary>
    public MapGenerationType GetMapGenerationType()
    {
        if (this.mapType == null)
        {
            return MapGenerationType.PANGEA;
        }
        switch (this.mapType.selection)
        {
            default:
            case "mapType_Pangea":
                {
                    return MapGenerationType.PANGEA;
                }
            case "mapType_2C":
                {
                    return MapGenerationType.CONTINENTS2;
                }
            case "mapType_3C":
                {
                    return MapGenerationType.CONTINENTS3;
                }
            case "mapType_Islands":
                {
                    return MapGenerationType.ISLANDS;
                }
        }
    }

    public int GetLandCoverage()
    {
        if (this.landCov == null)
        {
            return 50;
        }
        // Drops the 13-character "landCoverage_" prefix, so "landCoverage_50" yields 50; without a
        // list the result is 50, and a selection that is not the prefix followed by an integer
        // makes Substring or int.Parse throw.
        var str = this.landCov.selection.Substring(13, this.landCov.selection.Length - 13);
        return int.Parse(str);
    }
}
