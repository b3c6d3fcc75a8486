/*
 * Holds references to two text inputs, mail and key, and defines no methods.
 */
using UnityEngine;

public class MainGUISNCheckProceedButton : MonoBehaviour {

    public UIInput mail;
    public UIInput key;
}
