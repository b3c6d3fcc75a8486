/*
 * Drives the forge equipment screen. It lists the player faction's items in a grid of named cells,
 * filtered by the toggled sort buttons, and shows the selected hero's seven equipment slots and 3D
 * model. Hero mode narrows the grid to 5 items per row and shows up to four hero buttons, paged
 * one hero at a time; outside hero mode, rows hold 13 items. FillHeroes picks the page and calls
 * SelectHero, which loads the model, fills the slots through ShowUnitEQ and RefreshSlots, and then
 * rebuilds the grid with FillItems. The drop and sort scripts call FillItems after each equip,
 * unequip or filter change, so the grid follows the faction's items.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class ForgeEQPanel : MonoBehaviour
{    
    public ForgeShowHeroButton heroButton;
    /// <summary>
    /// Item index that the grid was last filled from.
    /// </summary>
    public int lastOffset;
    /// <summary>
    /// Holds the item cells, each named by its row and then a two-digit column, so row 2 column 5
    /// is "205". FillItems and Cheat look cells up by that name.
    /// </summary>
    public UIGrid itemsGrid;
    /// <summary>
    /// Frame cells that use the same names as the item cells. ForgeShowHeroButton always changes
    /// this grid's row width together with itemsGrid.
    /// </summary>
    public UIGrid framesGrid;
    /// <summary>
    /// Equipment slot widgets in the order ShowUnitEQ fills them: main hand, off hand, head, chest,
    /// cloak, ring 1, ring 2.
    /// </summary>
    public ItemsDragableSlotForge[] slots;

    public ItemsSortButton allButton;
    public ItemsSortButton[] sortButtons;

    public GameObject nextButton;
    public GameObject prevButton;
    public Vector3 popupOnLeft;
    public Vector3 popupOnRight;

    /// <summary>
    /// Hero whose slots are shown. It is null until a hero is selected, and drops onto slots check
    /// it before equipping.
    /// </summary>
    public WorldUnitData currentHero;
    public ForgeHeroButton currentHeroButton;

    /// <summary>
    /// Plane that dragged items and slots raycast against in OnDrag. A ray that misses it sends the
    /// dragged widget back.
    /// </summary>
    public Collider eqCollider;

    public ForgeHeroButton[] heroButtons;
    public GameObject heroPanel;
    /// <summary>
    /// Found by name on the first SelectHero call and kept after that, like unitSpawnPoint.
    /// </summary>
    Camera unitSpawnCamera;
    Transform unitSpawnPoint;

    /// <summary>
    /// Objects that ForgeShowHeroButton hides while hero mode is on and shows again when it is off.
    /// </summary>
    public List<GameObject> rightSideToDisable = new List<GameObject>();
    public List<GameObject> leftSideToDisable = new List<GameObject>();

    /// <summary>
    /// Chooses between 5 and 13 items per row, and between a cap of 35 and 103 items, in FillItems.
    /// </summary>
    public bool heroModeEnabled;
    public UILabel heroNameLabel;

    /// <summary>
    /// Index of the hero shown on the first of the four hero buttons. NextHero never moves it past
    /// 2.
    /// </summary>
    public int heroIndex;

    public UIAtlas newAtlas;

    /// <summary>
    /// Brings the toggle button's mode in line with the panel's stored mode, then refills the grid
    /// from its first item.
    /// </summary>
    void OnEnable()
    {
        if (heroModeEnabled){
            heroButton.mode = true;
        }else{
            heroButton.mode = false;
        }

        FillItems();
    }

    /// <summary>
    /// Collects the item types of every toggled sort button, filters the faction's items by them,
    /// writes the items row by row into the named cells, then blanks and drag-blocks each cell
    /// after the last item.
    /// </summary>
    public void FillItems(int startIndex = 0){
        int itemsPerRow = heroModeEnabled ? 5 : 13;
        lastOffset = startIndex; // Save last prev Position

        if (prevButton != null) {
            if (startIndex > 0) {
                prevButton.SetActive(true);
            } else {
                prevButton.SetActive(false);
            }
        }

        List<ItemType> activeTypes = new List<ItemType>();
        foreach (ItemsSortButton isb in sortButtons) {
            if (isb.toogleOn) {
                activeTypes.AddRange(isb.types);
            }
        }
        // Several buttons may share a type, so duplicate types are dropped.
        activeTypes = activeTypes.Distinct().ToList();

        // When no filter is toggled, everything the all button covers is shown.
        if(activeTypes.Count == 0){
            activeTypes.AddRange(allButton.types);
        }

        List<Item> items;
        items = WorldGlobal.currentPlayerFaction.items.Where(
            delegate (Item i) {
                return activeTypes.Contains(i.type);
            }).ToList();

        if (nextButton != null) {
            // The next-page button is shown only while more than startIndex + 16 items match.
            if (items.Count > startIndex + 16) {
                nextButton.SetActive(true);
            } else {
                nextButton.SetActive(false);
            }
        }

        // start is clamped to 0..Count-1, so an empty list gives start 0, end 0 and times 0.
        int start = Mathf.Clamp(startIndex, 0, Mathf.Max(items.Count - 1, 0));
        int end = Mathf.Clamp(start + 103, 0, items.Count);

        // times caps how many cells get filled and counts from start, e.g. 50 items in
        // hero mode fill 35 cells.
        int times = Mathf.Min((heroModeEnabled?35:103), end - start);

        int row = 0;
        int i2 = 0;
        int index = 0;
        int pCount = 0;
        int iCount = 0;
        // Fills at most 7 rows. A cell is found by row plus two-digit column, so row 1 column 3 is
        // "103".
        for (row = 0; row < 7; row++){
            if (iCount >= times) {
                break;
            }

            for (i2 = 0; i2 < itemsPerRow; i2++){
                if (iCount >= times) {
                    break;
                }

                ItemsDragableItemForge itemCell = null;
                itemCell = itemsGrid.transform.FindChild(row.ToString() + i2.ToString("D2")).gameObject.GetComponent<ItemsDragableItemForge>();

                itemCell.blockDrag = false;
                // start + iCount stays in range because iCount < times <= end - start <= Count -
                // start.
                itemCell.item = items[start + iCount];
                itemCell.itemSprite.spriteName = "item_" + items[start + iCount].spawnId;
                itemCell.itemSprite.enabled = true;

                // Equipped items glow, and the drag scripts read this glow to refuse dragging
                // them.
                if (items[start + iCount].IsEquiped) {
                    itemCell.glowSprite.enabled = true;
                } else {
                    itemCell.glowSprite.enabled = false;
                }


                index = pCount + 1;     // plus one in second coord
                pCount++;
                iCount++;

            }
        }

        // if in last row we don't have
        // 13 elements, empty cells are not initialized
        // so we are doing it here.
        if (row > 0) {
            // After the loop, row is one past the last row touched, so it steps back. Example: 7
            // items at 5 per row end with row 2 and i2 2, which gives row 1 with columns 2 to 4 to
            // clear. With no items, row and i2 stay 0, so row 0 is cleared from its first cell.
            --row;
        }
        // If the last row was filled completely, i2 equals itemsPerRow and this loop clears
        // nothing.
        for (int j = i2; j < itemsPerRow; j++) {

            ItemsDragableItemForge itemCell = null;
            itemCell = itemsGrid.transform.FindChild(row.ToString() + j.ToString("D2")).gameObject.GetComponent<ItemsDragableItemForge>();

            itemCell.blockDrag = true;
            itemCell.item = null;
            itemCell.itemSprite.enabled = false;
            itemCell.glowSprite.enabled = false;
        }

        // Clears every row below, up to and including row 7, which the fill loop never reaches.
        for (int j = row+1; j <= 7; j++) {
            for (int k = 0; k < itemsPerRow; k++) {
                ItemsDragableItemForge itemCell = null;
                itemCell = itemsGrid.transform.FindChild(j.ToString() + k.ToString("D2")).gameObject.GetComponent<ItemsDragableItemForge>();

                itemCell.blockDrag = true;
                itemCell.item = null;
                itemCell.itemSprite.enabled = false;
                itemCell.glowSprite.enabled = false;
            }
        }
    }

    /// <summary>
    /// Sets each sort button's glow to match its toggle state.
    /// </summary>
    public void RefreshSortButtons(){
        foreach (ItemsSortButton sortButton in sortButtons) {
            sortButton.glow.enabled = sortButton.toogleOn;
        }
    }

    /// <summary>
    /// Makes the clicked button the only toggled filter. Every other sort button, and the all
    /// button unless it was the one clicked, is switched off and unlit.
    /// </summary>
    public void DisableSortButtons(ItemsSortButtonForge button){
        foreach (ItemsSortButton sortButton in sortButtons) {
            if(button == sortButton){
                continue;
            }

            sortButton.toogleOn = false;
            sortButton.glow.enabled = false;
        }

        if(allButton != button){
            allButton.toogleOn = false;
            allButton.glow.enabled = false;
        }
    }

    /// <summary>
    /// Moves the hero buttons one hero forward. This only happens with more than four heroes, and
    /// the first shown index stops at 2.
    /// </summary>
    public void NextHero(){
        int heroesCount = WorldTurnManager.currentFaction.GetHeroes().Count;
        if(heroesCount > 4 && heroIndex < 2){
            FillHeroes(heroIndex+1);
        }
        
    }

    /// <summary>
    /// Moves the hero buttons one hero back, never below index 0.
    /// </summary>
    public void PreviousHero(){
        int heroesCount = WorldTurnManager.currentFaction.GetHeroes().Count;
        if(heroesCount > 4 && heroIndex > 0){
            FillHeroes(heroIndex-1);
        }
    }

    /// <summary>
    /// Puts the heroes from start onward on the four buttons; for example, start 1 with 6 heroes
    /// shows heroes 1 to 4. Buttons past the last hero have their sprite hidden. The first button
    /// is then selected, so every page change also changes the selected hero.
    /// </summary>
    public void FillHeroes(int start = 0){
        heroIndex = start;

        int count = 0;
        List<WorldUnitData> heroes = WorldTurnManager.currentFaction.GetHeroes();
        for (int i = 0, j = start; j < heroes.Count && i < 4; ++j, ++i) {
            heroButtons[i].unit = heroes[j];
            heroButtons[i].sprite.enabled = true;
            IconsManager.SetIcon(heroes[j], heroButtons[i].sprite);
            ++count;
        }

        for (int i = count; i < 4; ++i) {
            heroButtons[i].sprite.enabled = false;
        }

        SelectHero(heroButtons[0]);
    }

    /// <summary>
    /// Turns hero mode on, moves the glow to this button and swaps the model under the spawn point.
    /// It fills the slots before the grid, so FillItems runs with 5 items per row.
    /// </summary>
    public void SelectHero(ForgeHeroButton heroButton){
        heroModeEnabled = true;
        heroPanel.SetActive(true);

        if(currentHeroButton != null){
            currentHeroButton.glow.enabled = false;
        }

        currentHero = heroButton.unit;
        currentHeroButton = heroButton;

        heroButton.glow.enabled = true;

        if (unitSpawnPoint == null) {
            unitSpawnPoint = GameObject.Find("UnitSpawnPoint").transform;
        }

        if (unitSpawnCamera == null) {
            unitSpawnCamera = GameObject.Find("UnitSpawnCamera").GetComponent<Camera>();
        }

        // Removes the existing first child before adding the new model, so each selection leaves
        // one model under the spawn point.
        if (unitSpawnPoint.childCount > 0) {
            Destroy(unitSpawnPoint.GetChild(0).gameObject);
        }

        Vector3 finalScale;
        // GetWorldSpawn returns the prefab, and through finalScale the scale applied after
        // parenting.
        GameObject player = Instantiate(heroButton.unit.spawn.GetWorldSpawn(out finalScale), Vector3.zero, Quaternion.identity) as GameObject;
        // The model is parented with zero local position and rotation so it sits exactly on the
        // spawn point.
        player.transform.parent = unitSpawnPoint;
        player.transform.localPosition = Vector3.zero;
        player.transform.localRotation = Quaternion.identity;
        player.transform.localScale = finalScale;

        UnitPanel.SetLayer(player, LayerMask.NameToLayer("OffScreen"));
        unitSpawnCamera.enabled = true;

        heroNameLabel.text = Localization.Localize(heroButton.unit.stats.name);
        ShowUnitEQ(heroButton.unit);
        FillItems();
    }

    public void ShowHeroes(){
        heroPanel.SetActive(true);
        FillHeroes();
    }

    public void HideHeroes(){
        heroPanel.SetActive(false);
    }
    
    /// <summary>
    /// Binds the seven slot widgets to the hero's container slots. A slot the container lacks is
    /// bound to null and keeps its old sprite state in RefreshSlots. A null unit instead gives
    /// every widget a fresh NONE-type slot and hides its sprite.
    /// </summary>
    public void ShowUnitEQ(WorldUnitData unit){
        if (unit != null){
            RefreshSortButtons();

            ItemSlot slot;
            if (unit.stats.itemsContainer.GetSlot(ItemSlotType.MAIN_HAND, out slot)) {
                slots[0].slot = slot;
            } else {
                slots[0].slot = null;
            }

            if (unit.stats.itemsContainer.GetSlot(ItemSlotType.OFF_HAND, out slot)) {
                slots[1].slot = slot;
            } else {
                slots[1].slot = null;
            }

            if (unit.stats.itemsContainer.GetSlot(ItemSlotType.HEAD, out slot)) {
                slots[2].slot = slot;
            } else {
                slots[2].slot = null;
            }

            if (unit.stats.itemsContainer.GetSlot(ItemSlotType.CHEST, out slot)) {
                slots[3].slot = slot;
            } else {
                slots[3].slot = null;
            }

            if (unit.stats.itemsContainer.GetSlot(ItemSlotType.CLOAK, out slot)) {
                slots[4].slot = slot;
            } else {
                slots[4].slot = null;
            }

            if (unit.stats.itemsContainer.GetSlot(ItemSlotType.RING_1, out slot)) {
                slots[5].slot = slot;
            } else {
                slots[5].slot = null;
            }

            if (unit.stats.itemsContainer.GetSlot(ItemSlotType.RING_2, out slot)) {
                slots[6].slot = slot;
            } else {
                slots[6].slot = null;
            }

            RefreshSlots();

        }else{
            // Clear slots
            foreach (ItemsDragableSlotForge slot in slots) {
                slot.slot = new ItemSlot();
                slot.slot.type = ItemSlotType.NONE;
                slot.GetComponent<UISprite>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Shows each bound slot with its item's sprite, or with "empty_" plus the slot type, such as
    /// "empty_HEAD". Widgets bound to null are left unchanged.
    /// </summary>
    public void RefreshSlots(){
        foreach (ItemsDragableSlotForge slot in slots) {
            if (slot.slot != null) {
                slot.GetComponent<UISprite>().enabled = true;
                if (slot.slot.item != null) {
                    slot.GetComponent<UISprite>().spriteName = "item_" + slot.slot.item.spawnId.ToString();
                }else{
                    slot.GetComponent<UISprite>().spriteName = "empty_" + slot.slot.type.ToString();
                }
            }

        }
    }

    [ContextMenu("CheatFill")]
    public void Cheat(){
        int row = 0;
        int i2 = 0;
        for (row = 0; row <= 7; row++) {


            for (i2 = 0; i2 <= 12; i2++) {


                GameObject item = itemsGrid.transform.FindChild(row.ToString() + i2.ToString("D2")).gameObject;


                GameObject frame = framesGrid.transform.FindChild(row.ToString() + i2.ToString("D2")).gameObject;

                item.GetComponent<ItemsDragableItemForge>().glowSprite.atlas = newAtlas;
                frame.transform.FindChild("frame").GetComponent<UISprite>().atlas = newAtlas;
            }
        }
    }

}
