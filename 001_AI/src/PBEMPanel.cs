/*
 * Top menu panel for play-by-email with no behaviour of its own.
 */
using UnityEngine;

public class PBEMPanel : MainGUITopMenuPanel {
	void Start () {
	    
	}
	
	void Update () {
	    
	}
}
