/*
 * Switches an army's selection projector between enabled and disabled looks and hides it while the
 * army moves. Every call first resets the rotation to face straight down at yaw
 * projectionRotation.
 */
using UnityEngine;

public class ArmySelectionProjector : MonoBehaviour 
{
    public Projector projector;
    public ProjectorSpriteAnimator projectorAnimation;
    public Material mat;
    public float projectionRotation = 45;
	
    public void DeactivateProjector()
    {
        transform.rotation = Quaternion.Euler(new Vector3(90,projectionRotation,0)); 
        projector.material.color = WorldGlobal.mapControl.selectionProjectorDisabled;
        projectorAnimation.enabled = false;
        // Both colours come from WorldGlobal.mapControl. Disabling also stops the sprite animator
        // and calls Setter(0) on it.
        projectorAnimation.Setter(0);
    }
    
    public void ActivateProjector()
    {
        transform.rotation = Quaternion.Euler(new Vector3(90,projectionRotation,0));
        projector.material.color = WorldGlobal.mapControl.selectionProjectorEnabled;
        projectorAnimation.enabled = true;
    }

    public void StartMove()
    {
        transform.rotation = Quaternion.Euler(new Vector3(90, projectionRotation, 0));
        projector.gameObject.SetActive(false);
    }

    public void EndMove()
    {
        transform.rotation = Quaternion.Euler(new Vector3(90, projectionRotation, 0));
        projector.gameObject.SetActive(true);
    }
}
