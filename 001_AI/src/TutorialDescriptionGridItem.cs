/*
 * Holds the label that shows one description row in the tutorial grid.
 */
using UnityEngine;

public class TutorialDescriptionGridItem : MonoBehaviour
{
    public UILabel description;
}
