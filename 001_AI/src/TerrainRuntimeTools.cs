/*
 * Lets gameplay code edit a Unity terrain's detail (grass) layers and texture splat weights at
 * runtime, then puts them back. Start snapshots every detail layer and the full alphamap array.
 * The edit methods each take a world position or a grid coordinate; world positions are turned
 * into detail-grid or alphamap-grid cells by the two GetTerrainCoords methods. OnDestroy writes
 * the snapshots back, so Start must have run before this component is destroyed.
 */
using UnityEngine;

public class TerrainRuntimeTools : MonoBehaviour {
    Terrain terrain;
    int detailsNumber;
    /// <summary>
    /// One full-size snapshot grid per detail prototype, indexed by layer number, restored in
    /// OnDestroy.
    /// </summary>
    int[][,] details;
    float[,,] alphamaps;

    void Start() {
        terrain = gameObject.GetComponent<Terrain>();
        detailsNumber = terrain.terrainData.detailPrototypes.Length;
        details = new int[detailsNumber][,];
        for(int i = 0; i < detailsNumber; i++) {
            details[i] = terrain.terrainData.GetDetailLayer(0, 0, terrain.terrainData.detailWidth, terrain.terrainData.detailHeight, i);
        }
        alphamaps = terrain.terrainData.GetAlphamaps(0, 0, terrain.terrainData.alphamapWidth, terrain.terrainData.alphamapHeight);
    }

    void Update() {
    }

    /// <summary>
    /// The Vector3 overloads in this class convert the world position to a grid cell and forward to
    /// the TerrainCoord overload.
    /// </summary>
    public void RemoveAllDetailsAtCircle(Vector3 pos, int radious) {
        RemoveAllDetailsAtCircle(GetTerrainCoordsForDetails(pos), radious);
    }
    public void RemoveAllDetailsAtCircle(TerrainCoord coord, int radious) {
        for(int i = 0; i < detailsNumber; i++) {
            RemoveDetailsAtCircle(coord, radious, i);
        }
    }

    public void RemoveDetailsAtCircle(Vector3 pos, int radious, int layer) {
        RemoveDetailsAtCircle(GetTerrainCoordsForDetails(pos), radious, layer);
    }
    public void RemoveDetailsAtCircle(TerrainCoord coord, int radious, int layer) {
        if(layer > terrain.terrainData.detailPrototypes.Length) {
            return;
        }
        TerrainCoord normalize = new TerrainCoord();
        // coord is the circle centre, so the radius is subtracted to get the lower corner of a
        // 2r-by-2r block; e.g. centre (100,80), radius 5 gives corner (95,75) covering cells
        // 95..104 and 75..84.
        normalize.x = coord.x - radious;
        normalize.y = coord.y - radious;

        // A zero-filled block, so every cell in the whole square is cleared, including its corners
        // outside the circle.
        int[,] empty = new int[radious * 2, radious * 2];
        terrain.terrainData.SetDetailLayer(normalize.x, normalize.y, layer, empty);
    }

    public int ChangeDetailsAtCircle(Vector3 pos, int radious, int addChance, int removeChance, int layer) {
        return ChangeDetailsAtCircle(GetTerrainCoordsForDetails(pos), radious, addChance, removeChance, layer);
    }
    public int ChangeDetailsAtCircle(TerrainCoord coord, int radious, int addChance, int removeChance, int layer) {
        if(layer > terrain.terrainData.detailPrototypes.Length) {
            return 0;
        }
        int removedCount = 0;

        TerrainCoord normalize = new TerrainCoord();
        normalize.x = coord.x - radious;
        normalize.y = coord.y - radious;

        int[,] detail = terrain.terrainData.GetDetailLayer(normalize.x, normalize.y, radious * 2, radious * 2, layer);
        for(int i = 0; i < radious * 2; i++) {
            for(int j = 0; j < radious * 2; j++) {
                Vector2 point = new Vector2(i, j);
                Vector2 center = new Vector2(radious, radious);
                // Only cells strictly inside the circle are touched; with radius 5 the corner cell
                // (0,0) is about 7.07 from (5,5) and is skipped.
                if(Vector2.Distance(point, center) < radious) {
                    // Only a density of exactly 1 counts as present; any other value is treated as
                    // empty and may be set to 1.
                    if(detail[i, j] == 1) {
                        // Random.Range(0, 100) on ints yields 0..99, so a chance of 30 succeeds 30
                        // times in 100, 100 always and 0 never.
                        if(Random.Range(0, 100) < removeChance) {
                            detail[i, j] = 0;
                            removedCount++;
                        }
                    } else {
                        if(Random.Range(0, 100) < addChance) {
                            detail[i, j] = 1;
                        }
                    }
                }
            }
        }
        terrain.terrainData.SetDetailLayer(normalize.x, normalize.y, layer, detail);

        // Counts removals only; added cells are not reported.
        return removedCount;
    }

    public void RemoveDetailsAtArea(Vector3 min, Vector3 max, int layer) {
        // With chance -1 every roll (0..99) is greater than -1, so every cell in the area becomes
        // 0.
        ChangeDetailsAtArea(min, max, -1, layer);
    }
    public void ChangeDetailsAtArea(Vector3 min, Vector3 max, int chance, int layer) {
        ChangeDetailsAtArea(GetTerrainCoordsForDetails(min), GetTerrainCoordsForDetails(max), chance, layer);
    }
    public void ChangeDetailsAtArea(TerrainCoord min, TerrainCoord max, int chance, int layer) {
        if(layer > terrain.terrainData.detailPrototypes.Length) {
            return;
        }
        // Reads the whole layer, edits the rectangle in place and writes the whole layer back.
        int[,] detail = terrain.terrainData.GetDetailLayer(0, 0, terrain.terrainData.detailWidth, terrain.terrainData.detailHeight, layer);

        int minX;
        int maxX;
        // Sorting each axis lets the corners be passed in either order; the upper bound is
        // exclusive.
        if(min.x < max.x) {
            minX = min.x;
            maxX = max.x;
        } else {
            minX = max.x;
            maxX = min.x;
        }

        int minY;
        int maxY;
        if(min.y < max.y) {
            minY = min.y;
            maxY = max.y;
        } else {
            minY = max.y;
            maxY = min.y;
        }

        // Detail arrays are indexed [y, x], so the outer loop runs over rows.
        for(int i = minY; i < maxY; i++) {
            for(int j = minX; j < maxX; j++) {
                int a;
                // A cell becomes 1 when the roll is at most chance, so chance 50 hits 51 of the
                // 100 values; existing cells are overwritten either way.
                if(Random.Range(0, 100) > chance) {
                    a = 0;
                } else {
                    a = 1;
                }
                detail[i, j] = a;
            }
        }
        terrain.terrainData.SetDetailLayer(0, 0, layer, detail);
    }

    public void PaintTextureAtCircle(Vector3 pos, int radious, int layer, float alpha) {
        PaintTextureAtCircle(GetTerrainCoordsForAlphamaps(pos), radious, layer, alpha);
    }
    public void PaintTextureAtCircle(TerrainCoord coord, int radious, int layer, float alpha) {
        if(layer > terrain.terrainData.splatPrototypes.Length) {
            return;
        }

        TerrainCoord normalizeMin = new TerrainCoord();
        TerrainCoord normalizeMax = new TerrainCoord();
        // The block is clamped to the alphamap, so near an edge it is smaller than 2r on that
        // side.
        normalizeMin.x    = Mathf.Max(coord.x - radious, 0);
        normalizeMin.y    = Mathf.Max(coord.y - radious, 0);
        normalizeMax.x    = Mathf.Min(coord.x + radious, terrain.terrainData.alphamapWidth);
        normalizeMax.y    = Mathf.Min(coord.y + radious, terrain.terrainData.alphamapHeight);

        int width = normalizeMax.x - normalizeMin.x;
        int height = normalizeMax.y - normalizeMin.y;
        float[,,] alphaMaps = terrain.terrainData.GetAlphamaps(normalizeMin.x, normalizeMin.y, width, height);
        for(int i = 0; i < height; i++) {
            for(int j = 0; j < width; j++) {
                // The point is in absolute grid cells, so the circle stays centred on coord even
                // after clamping shifts the block's corner.
                Vector2 point = new Vector2(normalizeMin.x + j, normalizeMin.y + i);
                Vector2 center = new Vector2(coord.x, coord.y);
                if(Vector2.Distance(point, center) < radious) {
                    // Only this layer's weight is set; the other layers' weights at that cell keep
                    // their values.
                    alphaMaps[i, j, layer] = alpha;
                }
            }
        }
        terrain.terrainData.SetAlphamaps(normalizeMin.x, normalizeMin.y, alphaMaps);
    }

    public TerrainCoord GetTerrainCoordsForDetails(Vector3 worldPosition) {
        TerrainCoord ans = new TerrainCoord();
        Vector3 terrainLocalPos = worldPosition - terrain.transform.position;
        // InverseLerp clamps to 0..1, so positions off the terrain map to the edge; e.g. size
        // 1000, local x 500, detailWidth 1024 gives cell 512.
        ans.x = (int)(Mathf.InverseLerp(0f, terrain.terrainData.size.x, terrainLocalPos.x) * terrain.terrainData.detailWidth);
        ans.y = (int)(Mathf.InverseLerp(0f, terrain.terrainData.size.z, terrainLocalPos.z) * terrain.terrainData.detailHeight);
        return ans;
    }
    public TerrainCoord GetTerrainCoordsForAlphamaps(Vector3 worldPosition) {
        TerrainCoord ans = new TerrainCoord();
        Vector3 terrainLocalPos = worldPosition - terrain.transform.position;
        ans.x = (int)(Mathf.InverseLerp(0f, terrain.terrainData.size.x, terrainLocalPos.x) * terrain.terrainData.alphamapWidth);
        ans.y = (int)(Mathf.InverseLerp(0f, terrain.terrainData.size.z, terrainLocalPos.z) * terrain.terrainData.alphamapHeight);
        return ans;
    }

    void OnDestroy() {
        // Restores the snapshots taken in Start, undoing all runtime edits.
        for(int i = 0; i < detailsNumber; i++) {
            terrain.terrainData.SetDetailLayer(0, 0, i, details[i]);
        }
        terrain.terrainData.SetAlphamaps(0, 0, alphamaps);
    }
}
