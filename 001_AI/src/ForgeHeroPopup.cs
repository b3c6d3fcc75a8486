/*
 * Holds references for a hero popup: a model spawn point and its item slots.
 */
using UnityEngine;

public class ForgeHeroPopup : MonoBehaviour {
    public GameObject heroSpawnPoint;
    public ItemsDragableSlot[] slots;


}
