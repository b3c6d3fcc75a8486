// Stands in for the NGUI kit: UIFont, the bitmap font a label is printed with (labels only keep a reference to it).
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
