/*
 * Subclass of MainGUIGenericPanel that adds no members of its own.
 */
using UnityEngine;

public class OptionsGUIAGPanel : MainGUIGenericPanel {
}
