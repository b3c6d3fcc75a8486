/*
 * The scroll wheel moves the scroll bar opposite to delta, scaled by speed: delta 0.1 with speed
 * 0.5 lowers scrollValue by 0.05.
 */
using UnityEngine;

public class ScrollBarMouseInput : MonoBehaviour 
{
	public float speed;

	void OnScroll (float delta)
	{
		GetComponent<UIScrollBar>().scrollValue -= delta * speed;
	}
}
