using UnityEngine;

/// <summary>
/// Eases the object's world Y toward height and can destroy it on arrival.
/// </summary>
public class Rise : MonoBehaviour
{
    public bool destroyOnTarget = false;
    public float riseSpeed = 3f;
    public float height = 3;

    void Update()
    {
        Vector3 pos = transform.position;
        // with lerp never gets to target.y, so must finish at random step i guess
        pos.y = Mathf.Lerp(pos.y, height, (riseSpeed / Mathf.Abs(pos.y - height)) * Time.deltaTime);
        transform.position = pos;
        if (Mathf.Abs(transform.position.y - height) < 0.01f)
        {
            if (destroyOnTarget)
            {
                Destroy(gameObject);
            }
        }

    }
}
