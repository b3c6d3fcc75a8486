/*
 * Holds inspector data for a land detail: plane and tile type lists, a size and a shared material.
 */
using UnityEngine;

public class LandDetailTemplate : MonoBehaviour
{
  public PlaneType[] planes;
  public WorldTileType[] tiles;
  public LandDetailSize size;
  public Material sharedMaterial;

  public LandDetailTemplate()
  {
  }
}
