/*
 * Each frame, moves a deployment preview to the battle tile under the mouse where placement is
 * allowed, else parks it at (1000, 1000, 1000). The attacker flag picks which side's deploy
 * permission is tested. The selected icon's unit size decides between one tile and a 2x2 block.
 */
using UnityEngine;

public class DeployMiniUnit : MonoBehaviour {
	public bool attacker;
	// Use this for initialization
	void Start () {
		transform.position = Vector3.one * 1000;
		transform.localScale *= 2;
	}
	
	// Update is called once per frame
	void Update () {
		RaycastHit hit;
		bool show = false;
		if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
		{
			if(hit.collider.tag == "BTile")
			{
				BattleTile tile = hit.collider.gameObject.GetComponent<BattleTile>();
				if(attacker)
				{
					if(DeployPanel.selectedIcon.unit.stats.size == UnitSize.S2x2)
					{
						// A 2x2 unit needs the hit tile and its up, upRight and right neighbours
						// all enabled.
						if(tile.AttackerDeployEnabled && tile.up != null && tile.up.AttackerDeployEnabled &&
						   tile.upRight != null && tile.upRight.AttackerDeployEnabled && tile.right != null && tile.right.AttackerDeployEnabled)
						{
							show = true;
						}
					}
					else
					{
						if(tile.AttackerDeployEnabled)
						{
							show = true;
						}
					}
				}
				else
				{
					if(DeployPanel.selectedIcon.unit.stats.size == UnitSize.S2x2)
					{
						if(tile.DefenderDeployEnabled && tile.up != null && tile.up.DefenderDeployEnabled &&
						   tile.upRight != null && tile.upRight.DefenderDeployEnabled && tile.right != null && tile.right.DefenderDeployEnabled)
						{
							show = true;
						}
					}
					else
					{
						if(tile.DefenderDeployEnabled)
						{
							show = true;
						}
					}
				}
			}
		}

		if(show)
		{
			Vector3 point = hit.point;
			point.x = Mathf.Round(point.x);
			point.z = Mathf.Round(point.z);
			if(DeployPanel.selectedIcon.unit.stats.size == UnitSize.S2x2)
			{
				// After snapping to the rounded tile position, shifts half a tile so a 2x2 unit
				// sits centred on its four tiles.
				point.x += 0.5f;
				point.z += 0.5f;
			}

			point.y = BattleGlobal.SampleHeight(point);
			transform.position = point;
		}
		else
		{
			transform.position = Vector3.one * 1000;
		}
	}
}
