/*
 * Component with empty Start and Update; it adds no behaviour.
 */
using UnityEngine;

public class PBEMLobbyFilterButton : MonoBehaviour
{
	public PBEMLobbyFilterButton()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
