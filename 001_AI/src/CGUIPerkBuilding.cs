/*
 * A Unity MonoBehaviour that declares no fields and runs no code of its own.
 */
using UnityEngine;

public class CGUIPerkBuilding : MonoBehaviour
{
	void Start()
	{
	
	}
	
	
	void Update()
	{
	
	}
}
