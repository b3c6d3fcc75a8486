/*
 * Holds a unit icon's movement type sprite and the points label that ArmyInfo fills in.
 */
using UnityEngine;

public class ArmyInfoMovement : MonoBehaviour
{
	public UISprite typeIcon;
	public UILabel counter;
}
