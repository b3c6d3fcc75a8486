/*
 * A click loads the CustomBattleMapLoader scene, replacing the current one.
 */
using UnityEngine;

public class EnterCustomBattleModeButton : MonoBehaviour 
{
	void OnClick()
	{
        Application.LoadLevel("CustomBattleMapLoader");
    }
}
