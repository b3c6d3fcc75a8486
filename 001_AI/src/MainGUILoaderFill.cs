/// <summary>
/// Rotate turns the object by axis every rate seconds until it is stopped; MainGUI starts and stops
/// it by name.
/// </summary>
public class MainGUILoaderFill : UnityEngine.MonoBehaviour
{
    public UnityEngine.Vector3 axis;
    public float rate;
    public System.Collections.IEnumerator Rotate()
    {
        while (true)
        {
            yield return new UnityEngine.WaitForSeconds(this.rate);
            base.transform.Rotate(this.axis);
        }
    }
}
