/*
 * Centers the world map on the tile under a minimap click.
 */
using UnityEngine;

public class WorldGUIMiniMap : MonoBehaviour {

	void OnClick(){
		Vector3 point = transform.InverseTransformPoint(UICamera.lastHit.point);
		float aspectX = (transform.GetComponent<Collider>() as BoxCollider).size.x;
		float aspectY = (transform.GetComponent<Collider>() as BoxCollider).size.y;
		// The collider size is the map's share of each axis. For example, size 0.5 and local x 0.4
		// give 0.8 - 0.5 = 0.3, which is tile 12 on a 40-wide plane.
		float normX = 1.0f / aspectX * point.x - (1.0f - aspectX);
		float normY = 1.0f / aspectY * point.y  - (1.0f - aspectY);
		WorldPlaneData plane = WorldMapControl.controledPlane;
		int x = Mathf.RoundToInt(normX * plane.width);
		int y = Mathf.RoundToInt(normY * plane.height);
		x = Mathf.Clamp(x, 0, plane.width - 1);
		y = Mathf.Clamp(y, 0, plane.height - 1);
		WorldGlobal.mapControl.CenterAt(plane.tiles[x,y], false);
	}
}
