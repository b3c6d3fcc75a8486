/*
 * Turns one attack's per-damage-type totals into floating HUD readouts and on-hit particles for
 * the defender. PrepareInfo shakes the cameras on a critical hit, clears the lists, and passes the
 * sorted damages to ContinuePreparation. ContinuePreparation builds a container that follows the
 * defender under the "HUD root" object. It lays out one element per damage type and hands the
 * container a copy of the element list before starting its animation.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DamageHUDController : MonoBehaviour {

	private bool canUpdate;
	public List<OnHitParticleContainer> particles = new List<OnHitParticleContainer>();

	public List<DamageHUDElement> elements = new List<DamageHUDElement>();
	public List<DamageElement> dataElements = new List<DamageElement>();

	public int maxObjectsPerLine;
	public int Yoffset;
	public int Xoffset;

	public GameObject damageElementPrefab;
	public GameObject parentObject;

	public void PrepareInfo(AttackResults ar, BattleUnit defender){
		if (ar.AtLeastOneCrit){
			// The shake camera list is rebuilt from every object tagged MainCamera on each
			// critical hit.
			var obj = GameObject.FindGameObjectsWithTag("MainCamera").ToList();
			BattleGlobal.cameraShake.cameras.Clear();
			foreach(var cam in obj){
				BattleGlobal.cameraShake.cameras.Add(cam.GetComponent<Camera>());
			}
			BattleGlobal.cameraShake.Shake();
		}
		elements.Clear();
		dataElements.Clear();
		ContinuePreparation(defender, ar.GetSortedDamagesByDamage());
	}

	/// <summary>
	/// Appends to dataElements, so only the Clear in PrepareInfo keeps results from earlier calls
	/// out.
	/// </summary>
	public void ContinuePreparation(BattleUnit defender, Dictionary<DamageType, int> totals){
		foreach(var pair in totals){
			DamageElement elem;
			elem.type = pair.Key;
			elem.damage = pair.Value;
			dataElements.Add(elem);
		}
		var parent 							= (GameObject) Instantiate(parentObject);
		parent.transform.parent 			= GameObject.Find("HUD root").transform;
		parent.transform.localScale			= Vector3.one;
		parent.transform.position 			= Vector3.zero;
		parent.transform.localPosition		= Vector3.zero;
		parent.GetComponent<UIFollowTarget>().target 		= defender.unitCollider.transform;
		parent.GetComponent<UIFollowTarget>().enabled		= true;
		parent.GetComponent<UIFollowTarget>().gameCamera		= CameraControl.perspectiveCamera;

		dataElements = dataElements.OrderByDescending(a => a.damage).ToList();
		var counter = 0;
		var x = 0f;
		var y = 0f;
		foreach(var element in dataElements){
			var con = ((GameObject) Instantiate(damageElementPrefab)).GetComponent<DamageHUDElement>();
			// A negative value is shown as "+" and its magnitude: -5 shows "+5" and 12 shows "12".
			// The sprite name is the damage type's enum name.
			con.label.text = (element.damage<0?"+":string.Empty)+Mathf.Abs(element.damage);
			con.sprite.spriteName = element.type.ToString();
			con.transform.parent = parent.transform.GetChild(0);
			con.gameObject.transform.localPosition = new Vector3(x,y);
			con.transform.localScale = Vector3.one;
			// The row wraps after counter exceeds maxObjectsPerLine, so each row holds
			// maxObjectsPerLine + 1 elements. Example: with 2, elements one to three share row one
			// and the fourth starts row two at x 0. Otherwise x advances by Xoffset plus the
			// label's scaled width plus the sprite's x scale.
			if ((++counter)>maxObjectsPerLine){
				counter = 0;
				x = 0;
				y += Yoffset;
			}else{
				x += Xoffset + con.label.relativeSize.x * con.label.gameObject.transform.localScale.x + con.sprite.gameObject.transform.localScale.x;
			}
			elements.Add(con);
		}
		// A copy is passed, so a later PrepareInfo clearing elements does not empty a readout that
		// is still animating.
		parent.GetComponent<DamageHUDContainer>().elements = new List<DamageHUDElement>(elements);
		StartCoroutine(parent.GetComponent<DamageHUDContainer>().AnimationMain(parent));
	}

	public struct DamageElement{
		public DamageType type;
		public int damage;
	}

	/// <summary>
	/// Contains no yield other than the early break, so it runs to completion on its first step.
	/// </summary>
	public IEnumerator SpawnParticles(BattleUnit defender, AttackResults ar, UnitSpeedInfo rusi = null){
		if (ar==null) yield break;

		foreach(var pair in ar.GetSortedDamagesByDamage()){
			OnHitParticleContainer container = null;

			// A custom particle for the damage type on the unit's speed info takes priority over
			// the controller's own list. Types with neither are skipped.
			if (rusi!=null && rusi.customOnHitParticles.Any(a=>a.damageType == pair.Key)){
				container = rusi.customOnHitParticles.Find(a => a.damageType == pair.Key);
			}else{
				container = particles.Find(a => a.damageType == pair.Key);
			}
			if (container == null){

				continue;
			}
			var newParticle = (GameObject) Instantiate(container.gameObject);
			newParticle.transform.parent = defender.membersParent.transform;
			// Places the particle 0.3 above the height sampled at the defender's position.
			var height = BattleGlobal.SampleHeight(defender.membersParent.transform.position)+0.3f;
			newParticle.transform.localPosition = new Vector3(0, height,0);
			newParticle.transform.localScale = Vector3.one;
		}
	}

}
