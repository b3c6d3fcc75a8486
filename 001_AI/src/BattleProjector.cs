/*
 * Paints the battle grid overlay by copying pre-cut pixel blocks into one shared texture,
 * battleGrid, in which each board tile owns a 64x64 pixel square. Awake caches every source
 * texture's pixels and decides whether attackers are drawn as allies or enemies, so it must run
 * before any marking call. The per-unit MarkTile overload picks a color from the unit's side, its
 * invisibility, the current player and its movement points, then passes coordinates to the raw
 * MarkTile or MarkTile2x2 writers. SetPixels edits only the CPU copy, and nothing changes on
 * screen until Applier calls Apply. Batch methods such as Init and DeselectUnit call Apply once
 * after many writes.
 */
using System.Collections;
using UnityEngine;

public class BattleProjector : MonoBehaviour
{
    /// <summary>
    /// Single-tile source blocks. SetPixels needs exactly width times height colors, so each of
    /// these must be 64x64 (4096 pixels) and readable for GetPixels in Awake.
    /// </summary>
    public Texture2D goodTile;
    public Texture2D badTile;
    /// <summary>
    /// Target overlay written by every marking call. It must be readable and hold 64 pixels per
    /// tile in each direction, so a 10x8 board needs at least 640x512.
    /// </summary>
    public Texture2D battleGrid;
    public Texture2D neutralBorder;

    /// <summary>
    /// Variants drawn for invisible units, chosen instead of the plain blocks when a hidden unit is
    /// shown.
    /// </summary>
    public Texture2D goodTileInvisible;
    public Texture2D badTileInvisible;

    /// <summary>
    /// Range highlight blocks. Of these, only GREEN_RANGE is requested by the code here, through
    /// SelectUnit.
    /// </summary>
    public Texture2D greenRange;
    public Texture2D yellowRange;
    public Texture2D orangeRange;
    public Texture2D purpleRange;

    public Texture2D noPoints;

    public Texture2D noPointsInvis;
    public Texture2D noPointsInvis2x2;

    /// <summary>
    /// Blocks for multi-tile units, each written as one 128x128 square, so each needs 16384 pixels.
    /// </summary>
    public Texture2D goodTile2x2;
    public Texture2D badTile2x2;
    public Texture2D neutralTile2x2;

    public Texture2D greenRange2x2;
    public Texture2D yellowRange2x2;
    public Texture2D orangeRange2x2;
    public Texture2D purpleRange2x2;

    public Texture2D goodTile2x2Invisible;
    public Texture2D badTile2x2Invisible;

    public Texture2D purpleRangeInvisible;
    public Texture2D purpleRange2x2Invisible;

    /// <summary>
    /// Pixel caches filled once in Awake, so marking never re-reads the source textures. Edits to
    /// those textures after Awake are not picked up.
    /// </summary>
    Color[] goodColors;
    Color[] badColors;
    Color[] neutralColors;
    Color[] orangeRangeColor;
    Color[] yellowRangeColors;
    Color[] greenRangeColors;
    Color[] purpleRangeColors;
    Color[] noPointsColors;

    Color[] goodColors2x2;
    Color[] badColors2x2;
    Color[] neutralColors2x2;
    Color[] greenRangeColors2x2;
    Color[] yellowRangeColors2x2;
    Color[] orangeRangeColors2x2;
    Color[] purpleRangeColors2x2;

    Color[] goodColorInvisible;
    Color[] goodColorInvisible2x2;
    Color[] badColorInvisible;
    Color[] badColorInvisible2x2;
    Color[] purpleRangeColorInvisible;
    Color[] purpleRangeColorInvisible2x2;
    Color[] noPointsColorInvis;
    Color[] noPointsColorInvis2x2;

    /// <summary>
    /// Side colors fixed in Awake: whichever faction the local player controls is drawn as ALLY,
    /// and the other as ENEMY.
    /// </summary>
    private TileColorEnum attackerColor;
    private TileColorEnum defenderColor;

    /// <summary>
    /// Size of one tile in overlay pixels, set to 64 in Awake. The 2x2 fields are twice that.
    /// </summary>
    private int tilePixelWidth;
    private int tilePixelHeight;

    private int tilePixelWidht2x2;
    private int tilePixelHeight2x2;

    void Awake()
    {
        // GetPixels throws on a texture that is not readable, so every assigned source texture
        // needs read access enabled.
        goodColors = goodTile.GetPixels();
        badColors = badTile.GetPixels();
        neutralColors = neutralBorder.GetPixels();
        greenRangeColors = greenRange.GetPixels();
        yellowRangeColors = yellowRange.GetPixels();
        orangeRangeColor = orangeRange.GetPixels();
        purpleRangeColors = purpleRange.GetPixels();
        noPointsColors = noPoints.GetPixels();

        goodColors2x2 = goodTile2x2.GetPixels();
        badColors2x2 = badTile2x2.GetPixels();
        neutralColors2x2 = neutralTile2x2.GetPixels();
        greenRangeColors2x2 = greenRange2x2.GetPixels();
        yellowRangeColors2x2 = yellowRange2x2.GetPixels();
        orangeRangeColors2x2 = orangeRange2x2.GetPixels();
        purpleRangeColors2x2 = purpleRange2x2.GetPixels();

        goodColorInvisible = goodTileInvisible.GetPixels();
        goodColorInvisible2x2 = goodTile2x2Invisible.GetPixels();
        badColorInvisible = badTileInvisible.GetPixels();
        badColorInvisible2x2 = badTile2x2Invisible.GetPixels();
        purpleRangeColorInvisible2x2 = purpleRange2x2Invisible.GetPixels();
        purpleRangeColorInvisible = purpleRangeInvisible.GetPixels();
        noPointsColorInvis = noPointsInvis.GetPixels();
        noPointsColorInvis2x2 = noPointsInvis2x2.GetPixels();
        // Uploads the grid as authored, without regenerating mipmaps, before any tile has been
        // marked.
        battleGrid.Apply(false);

        // Reads the static faction state only once, so it must be set before this component wakes.
        // A later change of player faction is not reflected.
        if (BattleTurnControl.playerFaction == BattleTurnControl.attackerFaction)
        {
            attackerColor = TileColorEnum.ALLY;
            defenderColor = TileColorEnum.ENEMY;
        }
        else
        {
            attackerColor = TileColorEnum.ENEMY;
            defenderColor = TileColorEnum.ALLY;
        }

        // Example: tile (3, 2) maps to the pixel rectangle starting at (192, 128). A 2x2 unit
        // anchored there covers pixels 192 to 319 across and 128 to 255 up.
        tilePixelWidth = 64;
        tilePixelHeight = 64;

        tilePixelHeight2x2 = tilePixelHeight * 2;
        tilePixelWidht2x2 = tilePixelWidth * 2;
    }

    /// <summary>
    /// Paints a forced color over the unit's footprint and uploads it at once. Invisible units
    /// ignore NEUTRAL here, so this overload cannot clear them; UnMarkTile paints NEUTRAL
    /// regardless of invisibility.
    /// </summary>
    public void MarkTile(BattleUnit unit, TileColorEnum color)
    {
        if(unit.isInvisible && color == TileColorEnum.NEUTRAL)
        {
            return;
        }
        // Any size other than S1x1 is painted as one 2x2 block from the anchor tile.
        if (unit.Stats.size == UnitSize.S1x1)
        {
            MarkTile(unit.position.Tile.x, unit.position.Tile.y, color);
        }
        else
        {
            MarkTile2x2(unit.position.Tile.x, unit.position.Tile.y, color);
        }
        StartCoroutine(Applier());
    }

    /// <summary>
    /// Raw writer. It copies the cached 64x64 block for the color into the square of tile (x, y)
    /// without applying it. A color not listed in the switch writes nothing.
    /// </summary>
    public void MarkTile(int x, int y, TileColorEnum color)
    {
        switch (color)
        {
            case TileColorEnum.ALLY:
                battleGrid.SetPixels(x * tilePixelWidth, y * tilePixelHeight, tilePixelWidth, tilePixelHeight, goodColors);
                break;
            case TileColorEnum.ENEMY:
                battleGrid.SetPixels(x * tilePixelWidth, y * tilePixelHeight, tilePixelWidth, tilePixelHeight, badColors);
                break;
            case TileColorEnum.NEUTRAL:
                battleGrid.SetPixels(x * tilePixelWidth, y * tilePixelHeight, tilePixelWidth, tilePixelHeight, neutralColors);
                break;
            case TileColorEnum.GREEN_RANGE:
                battleGrid.SetPixels(x * tilePixelWidth, y * tilePixelHeight, tilePixelWidth, tilePixelHeight, greenRangeColors);
                break;
            case TileColorEnum.YELLOW_RANGE:
                battleGrid.SetPixels(x * tilePixelWidth, y * tilePixelHeight, tilePixelWidth, tilePixelHeight, yellowRangeColors);
                break;
            case TileColorEnum.ORANGE_RANGE:
                battleGrid.SetPixels(x * tilePixelWidth, y * tilePixelHeight, tilePixelWidth, tilePixelHeight, orangeRangeColor);
                break;
            case TileColorEnum.PURPLE_RANGE:
                battleGrid.SetPixels(x * tilePixelWidth, y * tilePixelHeight, tilePixelWidth, tilePixelHeight, purpleRangeColors);
                break;
            case TileColorEnum.NO_POINTS:
                battleGrid.SetPixels(x * tilePixelWidth, y * tilePixelHeight, tilePixelWidth, tilePixelHeight, noPointsColors);
                break;
            case TileColorEnum.ALLY_INVIS:
                battleGrid.SetPixels(x * tilePixelWidth, y * tilePixelHeight, tilePixelWidth, tilePixelHeight, goodColorInvisible);
                break;
            case TileColorEnum.ENEMY_INVIS:
                battleGrid.SetPixels(x * tilePixelWidth, y * tilePixelHeight, tilePixelWidth, tilePixelHeight, badColorInvisible);
                break;
            case TileColorEnum.NO_POINTS_INVIS:
                battleGrid.SetPixels(x * tilePixelWidth, y * tilePixelHeight, tilePixelWidth, tilePixelHeight, noPointsColorInvis);
                break;
            case TileColorEnum.PURPLE_RANGE_INVIS:
                battleGrid.SetPixels(x * tilePixelWidth, y * tilePixelHeight, tilePixelWidth, tilePixelHeight, purpleRangeColorInvisible);
                break;
        }
    }

    /// <summary>
    /// Same as the single-tile writer, but copies a 128x128 block whose lower-left corner is tile
    /// (x, y), so it covers (x, y) through (x+1, y+1).
    /// </summary>
    public void MarkTile2x2(int x, int y, TileColorEnum color)
    {
        switch (color)
        {
            case TileColorEnum.ALLY:
                battleGrid.SetPixels(x * tilePixelWidth, y * tilePixelHeight, tilePixelWidht2x2, tilePixelHeight2x2, goodColors2x2);
                break;
            case TileColorEnum.ENEMY:
                battleGrid.SetPixels(x * tilePixelWidth, y * tilePixelHeight, tilePixelWidht2x2, tilePixelHeight2x2, badColors2x2);
                break;
            case TileColorEnum.NEUTRAL:
                battleGrid.SetPixels(x * tilePixelWidth, y * tilePixelHeight, tilePixelWidht2x2, tilePixelHeight2x2, neutralColors2x2);
                break;
            case TileColorEnum.GREEN_RANGE:
                battleGrid.SetPixels(x * tilePixelWidth, y * tilePixelHeight, tilePixelWidht2x2, tilePixelHeight2x2, greenRangeColors2x2);
                break;
            case TileColorEnum.YELLOW_RANGE:
                battleGrid.SetPixels(x * tilePixelWidth, y * tilePixelHeight, tilePixelWidht2x2, tilePixelHeight2x2, yellowRangeColors2x2);
                break;
            case TileColorEnum.ORANGE_RANGE:
                battleGrid.SetPixels(x * tilePixelWidth, y * tilePixelHeight, tilePixelWidht2x2, tilePixelHeight2x2, orangeRangeColors2x2);
                break;
            case TileColorEnum.PURPLE_RANGE:
                battleGrid.SetPixels(x * tilePixelWidth, y * tilePixelHeight, tilePixelWidht2x2, tilePixelHeight2x2, purpleRangeColors2x2);
                break;
            case TileColorEnum.NO_POINTS:
                battleGrid.SetPixels(x * tilePixelWidth, y * tilePixelHeight, tilePixelWidht2x2, tilePixelHeight2x2, goodColors2x2);
                break;
            case TileColorEnum.ALLY_INVIS:
                battleGrid.SetPixels(x * tilePixelWidth, y * tilePixelHeight, tilePixelWidht2x2, tilePixelHeight2x2, goodColorInvisible2x2);
                break;
            case TileColorEnum.ENEMY_INVIS:
                battleGrid.SetPixels(x * tilePixelWidth, y * tilePixelHeight, tilePixelWidht2x2, tilePixelHeight2x2, badColorInvisible2x2);
                break;
            case TileColorEnum.NO_POINTS_INVIS:
                battleGrid.SetPixels(x * tilePixelWidth, y * tilePixelHeight, tilePixelWidht2x2, tilePixelHeight2x2, noPointsColorInvis2x2);
                break;
            case TileColorEnum.PURPLE_RANGE_INVIS:
                battleGrid.SetPixels(x * tilePixelWidth, y * tilePixelHeight, tilePixelWidht2x2, tilePixelHeight2x2, purpleRangeColorInvisible2x2);
                break;
        }
    }

    /// <summary>
    /// Chooses and paints a unit's current color. The side is decided by membership in
    /// AttackerAliveUnits, so any other unit is treated as a defender. Visible units get their side
    /// color. An invisible unit is shown as ALLY_INVIS to its own side's current player. To the
    /// other side it is shown as ENEMY_INVIS only when at least one living unit of that side has
    /// IllusionImmunity. Otherwise nothing is painted, and the square keeps whatever it last held.
    /// </summary>
    public void MarkTile(BattleUnit unit, bool autoApply = true)
    {
        // A null unit is ignored: nothing is written and nothing is applied.
        if (unit != null)
        {
            if (unit.Stats.size == UnitSize.S1x1)
            {
                if (BattleUnitsMenager.AttackerAliveUnits.Contains(unit))
                {
                    // Loops over every tile of the position, which for S1x1 is just the anchor
                    // tile.
                    if (unit.isInvisible)
                    {
                        // If neither side is the current player, an invisible unit is left
                        // unpainted.
                        if (BattleUnitsMenager.attacker.IsCurrentPlayer)
                        {
                            foreach (BattleTile tile in unit.position.tiles)
                            {
                                MarkTile(tile.x, tile.y, TileColorEnum.ALLY_INVIS);
                            }
                        }
                        else if (BattleUnitsMenager.defender.IsCurrentPlayer)
                        {
                            // One immune living defender is enough to reveal the invisible
                            // attacker, and the loop stops at the first match.
                            bool marking = false;
                            foreach (BattleUnit defUnit in BattleUnitsMenager.DefenderAliveUnits)
                            {
                                if (defUnit.Stats.HasAbility(SpecialAbility.IllusionImmunity))
                                {
                                    marking = true;
                                    break;
                                }
                            }
                            if (marking)
                            {
                                foreach (BattleTile tile in unit.position.tiles)
                                {
                                    MarkTile(tile.x, tile.y, TileColorEnum.ENEMY_INVIS);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Visible attacker: attackerColor is ALLY or ENEMY depending on which
                        // faction the local player controls.
                        foreach (BattleTile tile in unit.position.tiles)
                        {
                            MarkTile(tile.x, tile.y, attackerColor);
                        }
                    }
                }
                else
                {
                    // Mirror of the attacker branch with the sides swapped. The defender's own
                    // player sees ALLY_INVIS, and the attacker sees it only through an immune
                    // living attacker.
                    if (unit.isInvisible)
                    {
                        if (BattleUnitsMenager.defender.IsCurrentPlayer)
                        {
                            foreach (BattleTile tile in unit.position.tiles)
                            {
                                MarkTile(tile.x, tile.y, TileColorEnum.ALLY_INVIS);
                            }
                        }
                        else if (BattleUnitsMenager.attacker.IsCurrentPlayer)
                        {
                            bool marking = false;
                            foreach (BattleUnit attUnit in BattleUnitsMenager.AttackerAliveUnits)
                            {
                                if (attUnit.Stats.HasAbility(SpecialAbility.IllusionImmunity))
                                {
                                    marking = true;
                                    break;
                                }
                            }
                            if (marking)
                            {
                                foreach (BattleTile tile in unit.position.tiles)
                                {
                                    MarkTile(tile.x, tile.y, TileColorEnum.ENEMY_INVIS);
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (BattleTile tile in unit.position.tiles)
                        {
                            MarkTile(tile.x, tile.y, defenderColor);
                        }
                    }
                }
                // Runs after the side color, so for a player unit with no movement points left the
                // NO_POINTS block replaces it, or NO_POINTS_INVIS for an invisible unit. This
                // overlay is written even where the invisibility branch painted nothing.
                if (unit.IsPlayer && unit.CurrentMovementPoints <= 0)
                {
                    if (unit.isInvisible)
                    {
                        foreach (BattleTile tile in unit.position.tiles)
                        {
                            MarkTile(tile.x, tile.y, TileColorEnum.NO_POINTS_INVIS);
                        }
                    }
                    else
                    {
                        foreach (BattleTile tile in unit.position.tiles)
                        {
                            MarkTile(tile.x, tile.y, TileColorEnum.NO_POINTS);
                        }
                    }
                }
                // Callers that paint many units pass false here and apply once themselves.
                if (autoApply)
                {
                    StartCoroutine(Applier());
                }

            }
            else
            {
                // Multi-tile path: same decision tree, but each write is a single 2x2 block
                // anchored at the position's first tile.
                if (BattleUnitsMenager.AttackerAliveUnits.Contains(unit))
                {
                    if (unit.isInvisible)
                    {
                        if (BattleUnitsMenager.attacker.IsCurrentPlayer)
                        {
                            MarkTile2x2(unit.position.Tile.x, unit.position.Tile.y, TileColorEnum.ALLY_INVIS);
                        }
                        else if (BattleUnitsMenager.defender.IsCurrentPlayer)
                        {
                            bool marking = false;
                            foreach (BattleUnit defUnit in BattleUnitsMenager.DefenderAliveUnits)
                            {
                                if (defUnit.Stats.HasAbility(SpecialAbility.IllusionImmunity))
                                {
                                    marking = true;
                                    break;
                                }
                            }
                            if (marking)
                            {
                                MarkTile2x2(unit.position.Tile.x, unit.position.Tile.y, TileColorEnum.ENEMY_INVIS);
                            }
                        }
                    }
                    else
                    {
                        MarkTile2x2(unit.position.Tile.x, unit.position.Tile.y, attackerColor);
                    }
                }
                else
                {
                    if (unit.isInvisible)
                    {
                        if (BattleUnitsMenager.defender.IsCurrentPlayer)
                        {
                            MarkTile2x2(unit.position.Tile.x, unit.position.Tile.y, TileColorEnum.ALLY_INVIS);
                        }
                        else if (BattleUnitsMenager.attacker.IsCurrentPlayer)
                        {
                            bool marking = false;
                            foreach (BattleUnit attUnit in BattleUnitsMenager.AttackerAliveUnits)
                            {
                                if (attUnit.Stats.HasAbility(SpecialAbility.IllusionImmunity))
                                {
                                    marking = true;
                                    break;
                                }
                            }
                            if (marking)
                            {
                                MarkTile2x2(unit.position.Tile.x, unit.position.Tile.y, TileColorEnum.ENEMY_INVIS);
                            }
                        }
                    }
                    else
                    {
                        MarkTile2x2(unit.position.Tile.x, unit.position.Tile.y, defenderColor);
                    }
                }
                // Unlike the 1x1 path, this overlay also triggers when localFlags[4] is above
                // zero, even if movement points remain.
                if (unit.IsPlayer)
                {
                    if(unit.CurrentMovementPoints <= 0 || unit.Stats.localFlags[4] > 0)
                        if (unit.isInvisible)
                        {
                            MarkTile2x2(unit.position.Tile.x, unit.position.Tile.y, TileColorEnum.NO_POINTS_INVIS);
                        }
                        else
                        {
                            MarkTile2x2(unit.position.Tile.x, unit.position.Tile.y, TileColorEnum.NO_POINTS);
                        }
                }
                if (autoApply)
                {
                    StartCoroutine(Applier());
                }
            }
        }
    }

    /// <summary>
    /// Paints the unit's footprint NEUTRAL, whether or not the unit is invisible, and uploads it
    /// through Applier. It reads the current anchor tile, so call it before the unit's position
    /// changes.
    /// </summary>
    public void UnMarkTile(BattleUnit unit, bool autoApply = false)
    {
        if (unit.Stats.size == UnitSize.S1x1)
        {
            MarkTile(unit.position.Tile.x, unit.position.Tile.y, TileColorEnum.NEUTRAL);
        }
        else
        {
            MarkTile2x2(unit.position.Tile.x, unit.position.Tile.y, TileColorEnum.NEUTRAL);
        }
        StartCoroutine(Applier());
    }

    /// <summary>
    /// Full redraw. Every tile goes neutral first so stale marks vanish, then each living unit is
    /// painted on top with apply deferred, and a single Apply uploads the result. As an iterator it
    /// does nothing unless iterated, for example through StartCoroutine. Since it never yields a
    /// value, it then completes within that call.
    /// </summary>
    public IEnumerator Init()
    {
        BattleTile[,] tiles = BattleGlobal.tiles;
        int row = tiles.GetLength(0);
        int col = tiles.GetLength(1);
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < col; j++)
            {
                BattleTile tile = tiles[i, j];
                // Uses the tile's own x and y rather than the array indices, so the array's axis
                // order does not matter.
                MarkTile(tile.x, tile.y, TileColorEnum.NEUTRAL);
            }
        }
        foreach (BattleUnit unit in BattleUnitsMenager.AttackerAliveUnits)
        {
            MarkTile(unit, false);
        }
        foreach (BattleUnit unit in BattleUnitsMenager.DefenderAliveUnits)
        {
            MarkTile(unit, false);
        }
        StartCoroutine(Applier());
        yield break;
    }

    /// <summary>
    /// Repaints only the given units, with a single upload. Tiles they have left are not cleared
    /// here.
    /// </summary>
    public void RefreshFaction(System.Collections.Generic.List<BattleUnit> targets)
    {
        foreach (BattleUnit unit in targets)
        {
            MarkTile(unit, false);
        }
        StartCoroutine(Applier());
    }

    /// <summary>
    /// Highlights the unit's footprint with GREEN_RANGE but does not call Apply, so the highlight
    /// appears only when a later call uploads the texture.
    /// </summary>
    public void SelectUnit(BattleUnit target)
    {
        if (target == null)
        {
            return;
        }
        if(target.Stats.size == UnitSize.S1x1)
        {
            MarkTile(target.position.Tile.x, target.position.Tile.y, TileColorEnum.GREEN_RANGE);
        }
        else
        {
            MarkTile2x2(target.position.Tile.x, target.position.Tile.y, TileColorEnum.GREEN_RANGE);
        }
    }

    /// <summary>
    /// Same full redraw as Init, but run directly. LogicPosition's x and z equal the tile's x and
    /// y, so the squares written match Init's.
    /// </summary>
    public void DeselectUnit()
    {
        BattleTile[,] tiles = BattleGlobal.tiles;
        int row = tiles.GetLength(0);
        int col = tiles.GetLength(1);
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < col; j++)
            {
                BattleTile tile = tiles[i, j];
                MarkTile((int)tile.LogicPosition.x, (int)tile.LogicPosition.z, TileColorEnum.NEUTRAL);
            }
        }
        foreach (BattleUnit unit in BattleUnitsMenager.AttackerAliveUnits)
        {
            MarkTile(unit, false);
        }
        foreach (BattleUnit unit in BattleUnitsMenager.DefenderAliveUnits)
        {
            MarkTile(unit, false);
        }
        StartCoroutine(Applier());
    }

    /// <summary>
    /// Uploads all pending SetPixels edits, regenerating mipmaps by default. Because it yields
    /// nothing, StartCoroutine runs it to completion at once, so the upload is done when the caller
    /// regains control.
    /// </summary>
    public IEnumerator Applier()
    {
        battleGrid.Apply();
        yield break;
    }
}
