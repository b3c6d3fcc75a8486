/*
 * Context-menu commands read or replace the sibling Terrain's data asset, keeping
 * currentTerrainData pointing at the asset the Terrain now uses.
 */
using UnityEngine;

[RequireComponent(typeof(Terrain))]
public class TerrainDataSetter : MonoBehaviour {
    public TerrainData terrainDataToChange;
    public TerrainData currentTerrainData;
    [ContextMenu("FindCurrentTerrainData")]
    public void FindCurrent()
    {
        currentTerrainData = GetComponent<Terrain>().terrainData;
    }

    [ContextMenu("AssignTerrainData")]
    public void AssignTerrainData()
    {
        GetComponent<Terrain>().terrainData = terrainDataToChange;
        GetComponent<Terrain>().Flush();
        // Re-reads the asset so currentTerrainData matches the one just assigned.
        FindCurrent();
    }
}
