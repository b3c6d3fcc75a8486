using UnityEngine;

/// <summary>
/// Stoned petriduhiza
/// </summary>
public class StonedCreature : MonoBehaviour {
    /// <summary>
    /// ownerem moze byc tylko unit a nie membery bo membery sa niszczone i zmieniaja sie na innego uncita co niszczy caly koncept
    /// </summary>
    public BattleUnit owner;
	// Use this for initialization
	void Start () {
        //sprawdzamy kolizje z innymi unitami nie do naszej druzyny
        gameObject.tag = "Untagged";
        // A trigger only receives OnTriggerEnter when one of the two bodies has a Rigidbody, and
        // kinematic keeps the remains from being moved by physics.
        gameObject.AddComponent<Rigidbody>().isKinematic = true;
        gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.25f;
        GetComponent<Collider>().isTrigger = true;

	}
	
	void OnTriggerEnter(Collider other) {
		// Crumbles only when an object tagged BUnit touches it and the parent's BattleUnit is not
		// the owner, so the owner's own members never set it off.
		if(other.gameObject.tag == "BUnit" && other.transform.parent.GetComponent<BattleUnit>() != owner)
        {
            Debug.Log(other.gameObject);
            Instantiate(BattleGlobal.unitsMenager.stonedPuffParticle, transform.position, BattleGlobal.unitsMenager.stonedPuffParticle.transform.rotation);
            Destroy(gameObject);
        }
    }
}
