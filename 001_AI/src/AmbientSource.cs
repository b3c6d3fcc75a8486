/*
 * Classifies a world patch as soft or solid ground for the ambience by comparing its 8×8 tiles
 * with the base tile type of the patch's plane, then records the patch's distance to the
 * AmbientController.
 */
using UnityEngine;

public class AmbientSource : MonoBehaviour
{

    public AmbientType type;
    public float cameraDistance;


    public void DetermineAmbientType(WorldPatchData data)
    {
        int inner = 0;
        int outer = 0;

        WorldTileType baseType = WorldTileType.SEA;

        // The plane is read from tile [0,0] alone. Planes not listed here keep SEA as the base
        // type.
        switch (data.tiles[0,0].plane.type)
        {
            case PlaneType.PRIME:
                baseType = WorldTileType.SEA;
                break;
            case PlaneType.FIRE:
                baseType = WorldTileType.LAVA;
                break;
            case PlaneType.PARADISE:
                baseType = WorldTileType.SEA;
                break;
            case PlaneType.EARTH:
                baseType = WorldTileType.QUICKSAND;
                break;
            case PlaneType.AIR:
                baseType = WorldTileType.AIR;
                break;
            case PlaneType.SHADOW:
                baseType = WorldTileType.SEA;
                break;
            case PlaneType.WATER:
                baseType = WorldTileType.SEA;
                break;
            default:
                break;
        }

        for (int x = 0; x < 8; ++x)
        {
            for (int y = 0; y < 8; ++y)
            {
                if (data.tiles[x, y].Type != baseType)
                {
                    ++inner;
                }
                else
                {
                    ++outer;
                }

            }
        }


        // A majority of base tiles gives SoftGround: 40 base tiles and 24 others give SoftGround,
        // while a 32/32 tie gives SolidGround.
        if (inner < outer)
        {
            type = AmbientType.SoftGround;
        }
        else
        {
            type = AmbientType.SolidGround;
        }

        RefreshDistance();
    }

    public void RefreshDistance()
    {
        // Measured to the controller's transform, so AmbientController.instance must already
        // exist.
        cameraDistance = Vector3.Distance(transform.position, AmbientController.instance.transform.position);
    }

    // Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
