/*
 * Holds terrain generation settings for each plane type and land coverage, plus the materials,
 * prefabs and colours used to build a plane. TerrainTypesGenerationContainer finds a
 * TerrainTypesGenerationInfo by plane type and land coverage, and falls back to the first entry
 * when none matches. It then hands out that entry's root TerrainTypesGenerationLevel tree and its
 * neighbour texture rules. XmlIgnore keeps the two double arrays out of XML serialization.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Xml.Serialization;

/// <summary>
/// One node in a tree of levels; subLevels nests further nodes of the same type, so the tree can
/// have any depth.
/// </summary>
public class TerrainTypesGenerationLevel
{
    public float floor;
    public float ceil;
    public TerrainTypesGenerationLevel[] subLevels;
    public WorldTileType levelTileType;
    public int textureRangeMin;
    public int textureRangeMax;
    public bool useMapGenarationTypeInsteadRatio;
    public float ratio;
    public bool useParentLayerForTextures;
    public bool useRootLayerForTextures;

    /// <summary>
    /// XmlIgnore keeps these arrays out of XML, so an object read from XML has them null until
    /// other code fills them.
    /// </summary>
    [XmlIgnore]
    public double[] layerSubLevels;
    [XmlIgnore]
    public double[] layerTextureNumbers;
}

public class TerrainAroundTypeTexture
{
    public int textureNumber;
    public WorldTileType type;
    public NeighbourCount neighbourCount;
    public bool includeMe;
}

/// <summary>
/// Generation flags and tuning values for one plane type at one land coverage value; the
/// container's lookups require both fields to match exactly.
/// </summary>
public class TerrainTypesGenerationInfo
{
    public PlaneType planeType;
    public int landCoverage;
    public TerrainTypesGenerationLevel rootLevel;
    public List<TerrainAroundTypeTexture> aroundTextures; 
    public bool treesRandomXY;
    public bool generateRivers;
    public bool generateHills;
    public bool generateMountains;
    public bool generateDetails;
    public bool generateTrees;
    public bool generateFoam;
    public bool generateResources;
    public bool generateFeatures;
    public bool generateGateways;
    public bool setTreesAroundMountains;
    public bool useCloudsInsteadOfWater;

    public float treesXYRadious;
    public float detailsDensity;
    public float mountainsDensity;
    public float hillsDensity;
    public float neutralCitiesDensity;
    public float waterHeight;
    public float seabedHeight;
    public float swampHeight;
    public float swampWaterHeightOffset;

    public float heightMult;

    public float treesScaleMinMaxMultiX;
    public float treesScaleMinMaxMultiY;

    public float swampHeightRandomMinMaxX;
    public float swampHeightRandomMinMaxY;
    public float hillHeightAdd;
    public float hillHeightMult;
    public float hillN8HeightAdd;
    public float hillN8HeightMult;
    public WorldTileType seaType;
    public int hillTextureMin;
    public int hillTextureMax;
    public int mountainTextureMin;
    public int mountainTextureMax;
    public int[] cityTextures;
}

public class TerrainTypesGenerationContainer
{
    public List<TerrainTypesGenerationInfo> infos;

    /// <summary>
    /// Returns the root level of the first info whose planeType and landCoverage both match, and
    /// puts that info in the out parameter. With no match it falls back to infos[0] whatever its
    /// plane type, and only an empty list gives null for both. When several entries match, the
    /// first one wins.
    /// </summary>
    public TerrainTypesGenerationLevel GetTTGL(PlaneType planeType, int landCov, out TerrainTypesGenerationInfo info)
    {
        TerrainTypesGenerationInfo mtemp = infos.FirstOrDefault(t => t.planeType == planeType && t.landCoverage == landCov);
        if (mtemp != null)
        {
            info = mtemp;
            return mtemp.rootLevel;
        }
        else
        {
            if (infos.Count > 0)
            {
                info = infos[0];
                return infos[0].rootLevel;
            }
        }
        info = null;
        return null;
    }

    /// <summary>
    /// Uses the same lookup and fallback as GetTTGL but returns the neighbour texture rules
    /// instead; it returns null only when infos is empty.
    /// </summary>
    public List<TerrainAroundTypeTexture> GetTATT(PlaneType planeType, int landCov)
    {
        TerrainTypesGenerationInfo mtemp = infos.FirstOrDefault(t => t.planeType == planeType && t.landCoverage == landCov);
        if (mtemp != null)
        {
            return mtemp.aroundTextures;
        }
        else
        {
            if (infos.Count > 0)
            {
                return infos[0].aroundTextures;
            }
        }
        return null;
    }
}

/// <summary>
/// A per-plane component whose public fields Unity serializes, apart from the dictionaries: ground,
/// water and swamp materials, mountain and tree prefabs, minimap colours and water options.
/// </summary>
public class PlaneCreationInfo : MonoBehaviour 
{
    /// <summary>
    /// Defaults to 10 unless it is overridden on the component.
    /// </summary>
    public int treesMeshGenCount = 10;

    public PlaneType planeType;

    public Material groundMaterial;
    public Material coastMaterial;
    public Material riverMaterial;
    public Material waterMaterial;

    public Material[] fowMaterial;

    public Texture2D[] treesTexturesISO;

    public GameObject[] mountain1x1;
    public GameObject[] mountain2x1;
    public GameObject[] mountain1x2;
    public GameObject[] mountain2x2;

    public GameObject[] mountain3x1;
    public GameObject[] mountain1x3;
    public GameObject[] mountainT;
    public GameObject[] mountainL;

    public Vector3 treesScale;
    public GameObject[] trees;
    public int treesPerTile;

    public Material foamMaterial;

    /// <summary>
    /// Unity does not serialize Dictionary fields, so rootLevel, aroundTextures and infos are not
    /// filled from the inspector and start out null.
    /// </summary>
    public Dictionary<int, TerrainTypesGenerationLevel> rootLevel;

    public Dictionary<int, List<TerrainAroundTypeTexture>> aroundTextures;

    public Dictionary<int, TerrainTypesGenerationInfo> infos;

    public WaterQuality waterQuality;

    public bool waterEdgeBlend;

    public Material seabedMaterial;
    public Material swampWaterMaterial;
    public Material swampWaterInvisibleMaterial;
    public Color[] minimapColors;

    public Color grayscaleMult;
    public Color invisibleGrayColor;
}
