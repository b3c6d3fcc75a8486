/// <summary>
/// Drives one magic-circle tier selector in the lord creator: left clicks, right clicks and
/// horizontal drags move tier within 0 to 9, and each accepted value goes through Set. Set writes
/// the value into the creator's tiers array at index circle, swaps the on/off icon, shows the tier
/// in the label and lights that many of nine arc textures. CreateTierUpTextures must run before
/// Set, because SetLevelSprites reads the array it builds. OnPress records the drag start, OnDrag
/// flags a drag so the click that ends it is ignored, and OnClick and OnDrag finish by calling the
/// creator's Refresh.
/// </summary>
public class LordCreatorTierButton : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Nine arc textures, indexed from left to right. The field is null until CreateTierUpTextures
    /// runs and becomes null again after RemoveTierUpTextures.
    /// </summary>
    private UITexture[] tierLevelTextures;
    public UISprite tierSprite;
    public UILabel tierLevelLabel;
    public bool dragStart;
    /// <summary>
    /// Index of this circle in the creator's tiers array. Awake also reads it to pick the icon, so
    /// it must be set before Awake runs.
    /// </summary>
    public int circle;
    public int tier;
    public bool inputAllowed = true;
    private string iconOn;
    private string iconOff;
    /// <summary>
    /// Start point of a drag. OnDrag only uses the x of currentXZ minus xz, so the stored start
    /// value cancels out and only the summed drag deltas count.
    /// </summary>
    private UnityEngine.Vector2 xz;
    private UnityEngine.Vector2 currentXZ;
    /// <summary>
    /// Tier at press time; each drag offset is added to this base.
    /// </summary>
    private int startTier;
    private void Awake()
    {
        string iconName = string.Empty;
        // Circles 1 to 11 map to their own names. Circle 0 and any other value fall through to
        // default and use life.
        switch (this.circle)
        {
            default:
                iconName = "life";
                break;
            case 1:
                iconName = "death";
                break;
            case 2:
                iconName = "air";
                break;
            case 3:
                iconName = "earth";
                break;
            case 4:
                iconName = "fire";
                break;
            case 5:
                iconName = "water";
                break;
            case 6:
                iconName = "augmentation";
                break;
            case 7:
                iconName = "biomancy";
                break;
            case 8:
                iconName = "destruction";
                break;
            case 9:
                iconName = "mentalism";
                break;
            case 10:
                iconName = "protection";
                break;
            case 11:
                iconName = "summoning";
                break;
        }
        // Sprite names are the base name plus _1, used when tier is above 0, or plus _0; circle 4
        // gives fire_1 and fire_0.
        this.iconOn = iconName + "_1";
        this.iconOff = iconName + "_0";
    }
    
    public void CreateTierUpTextures()
    {
        // pi/8 radians (22.5 degrees) between neighbours. With offsets -4 to 4, the nine textures
        // span -90 to +90 degrees, a half circle of radius 60 around the button.
        float angleDiff = 0.3926991f;
        float radians = 60f;
        this.tierLevelTextures = new UITexture[9];
        for (int i = 0; i < 9; i++)
        {
            // Example: i = 0 gives angle -pi/2 and position (-60, 0); i = 4 gives (0, 60) straight
            // above; i = 8 gives (60, 0).
            float xx = UnityEngine.Mathf.Sin((i - 4) * angleDiff) * radians;
            float zz = UnityEngine.Mathf.Cos((i - 4) * angleDiff) * radians;
            UnityEngine.GameObject go = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(MainGUI.me.lordCreator.tierUpPrefab);
            go.transform.parent = this.transform;
            go.transform.localPosition = new UnityEngine.Vector3(xx, zz, 0f);
            go.transform.localScale = MainGUI.me.lordCreator.tierUpPrefab.transform.localScale;
            go.name = i.ToString();
            this.tierLevelTextures[i] = go.GetComponent<UITexture>();
            // Each texture gets 0.1 less than the one before: 0 for i = 0, down to -0.8 for i = 8.
            go.GetComponent<NGUITextureUtils>().waitForIt = i * -0.1f;
        }
    }

    public void RemoveTierUpTextures()
    {
        // If the array is already null, nothing is destroyed and the field stays null.
        if (this.tierLevelTextures != null)
        {
            foreach (UITexture obj in this.tierLevelTextures)
            {
                UnityEngine.Object.Destroy(obj.gameObject);
            }
        }
        this.tierLevelTextures = null;
    }
    public void Set(int tier, bool force = false)
    {
        // When the creator reports negative remaining points and force is false, nothing changes:
        // the tier, the tiers array and the visuals keep their values.
        if (MainGUI.me.lordCreator.RemainingPoints >= 0 || force)
        {
            this.tier = tier;
            MainGUI.me.lordCreator.tiers[this.circle] = this.tier;
            if (tier > 0)
            {
                this.tierSprite.spriteName = this.iconOn;
                // The label shows Utils.ToRoman of the tier, while tier 0 shows the plain text 0.
                this.tierLevelLabel.text = Utils.ToRoman(tier);
            }
            else
            {
                this.tierSprite.spriteName = this.iconOff;
                this.tierLevelLabel.text = "0";
            }
            this.SetLevelSprites(this.tier);
        }
    }

    private void SetLevelSprites(int tier)
    {
        for (int i = 0; i < this.tierLevelTextures.Length; i++)
        {
            // Lights the first tier textures; tier 3 enables indices 0 to 2 and disables 3 to 8.
            this.tierLevelTextures[i].enabled = (i < tier);
        }
    }
    
    private void OnClick()
    {
        // A drag that began on this press sets dragStart, so the click that ends the drag changes
        // nothing.
        if (!inputAllowed || this.dragStart)
        {
            return;
        }
        // NGUI reports -1 for the left mouse button and -2 for the right; left raises the tier and
        // right lowers it.
        if (UICamera.currentTouchID == -1)
        {
            // Raising needs at least one point left, while the lowering branch below has no points
            // check.
            if (MainGUI.me.lordCreator.RemainingPoints > 0)
            {
                this.tier++;
                // The sound plays only for new tiers 1 to 8, so reaching 0 or 9, or a value that
                // is then clamped, is silent.
                if (this.tier > 0 && this.tier < 9)
                {
                    MasterAudio.PlaySoundAndForget("ui_main_menu_tier", 1f, null, 0f, null);
                }
                if (this.tier < 0)
                {
                    this.tier = 0;
                    this.Set(0, false);
                }
                else if (this.tier > 9)
                {
                    this.tier = 9;
                    this.Set(9, false);
                }
                else
                {
                    this.Set(this.tier, false);
                }
            }
        }
        else if (UICamera.currentTouchID == -2)
        {
            this.tier--;
            if (this.tier > 0 && this.tier < 9)
            {
                MasterAudio.PlaySoundAndForget("ui_main_menu_tier", 1f, null, 0f, null);
            }
            if (this.tier < 0)
            {
                this.tier = 0;
                this.Set(0, false);
            }
            else if (this.tier > 9)
            {
                this.tier = 9;
                this.Set(9, false);
            }
            else
            {
                this.Set(this.tier, false);
            }
        }
        MainGUI.me.lordCreator.Refresh();
    }

    private void OnPress(bool isDown)
    {
        if (isDown)
        {
            this.dragStart = false;
        }
        if (!inputAllowed)
        {
            return;
        }
        if (isDown)
        {
            this.xz = new UnityEngine.Vector2(this.transform.position.x, this.transform.position.z);
            this.currentXZ = this.xz;
            this.startTier = this.tier;
        }
    }

    private void OnDrag(UnityEngine.Vector2 delta)
    {
        if (!inputAllowed)
        {
            return;
        }
        this.currentXZ += delta;
        this.dragStart = true;
        // Ten units of horizontal movement make one tier step. From startTier 2, dragging 34 right
        // gives round(3.4) = 3 and tier 5; dragging 40 left gives -4 and tier -2, which is clamped
        // to 0.
        int tierOffset = UnityEngine.Mathf.RoundToInt((this.currentXZ.x - this.xz.x) / 10f);
        // Tier before this event, used to tell whether the event changed it and to restore it.
        int tier = this.tier;
        this.tier = this.startTier + tierOffset;
        if (MainGUI.me.lordCreator.RemainingPoints >= 0)
        {
            if (tier != this.tier && this.tier > 0 && this.tier < 9)
            {
                MasterAudio.PlaySoundAndForget("ui_main_menu_tier", 1f, null, 0f, null);
            }
            if (this.tier < 0)
            {
                this.tier = 0;
                this.Set(0, false);
            }
            else if (this.tier > 9)
            {
                this.tier = 9;
                this.Set(9, false);
            }
            else
            {
                this.Set(this.tier, false);
            }
        } else {
            // With negative remaining points, the tier goes back to its value before this event
            // and Set is skipped.
            this.tier = tier;
        }
        MainGUI.me.lordCreator.Refresh();
    }
}
