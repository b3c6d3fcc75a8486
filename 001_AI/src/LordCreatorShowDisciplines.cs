/*
 * Handlers that apply incoming values to the lord creator's disciplines panel and bio label: two
 * write the clip rectangle's y or w, and one sets the bio's maximum line count. The two completion
 * handlers switch the bio's box collider between the center and size read in Start and the
 * cPos2/cSize2 fields, so Start must run before either of them.
 */
using UnityEngine;

public class LordCreatorShowDisciplines : MonoBehaviour
{
	public bool showed = true;
	private UISprite icon;
	public UIPanel disciplinesPanel;
	public UIScrollBar scrollBar;
	public Transform toMove;
	public Vector3 showedPos;
	public Vector3 closedPos;
	public Vector3 closedPos2;

	public int bioInputMin;
	public int bioInputMax;
	private Vector3 cPos;
	private Vector3 cSize;
	
	public Vector3 cPos2;
	public Vector3 cSize2;

	public GameObject myGrid;

	private void Awake ()
	{
		// The panel's parent becomes the transform to move, replacing any value set on the field
		// before.
		toMove = disciplinesPanel.transform.parent;
		icon = this.GetComponentInChildren<UISprite> ();
	}
	private void Start()
	{
		cPos = (MainGUI.me.lordCreator.bioLabel.transform.parent.GetComponent<Collider>() as BoxCollider).center;
		cSize = (MainGUI.me.lordCreator.bioLabel.transform.parent.GetComponent<Collider>() as BoxCollider).size;
	}
	private void OnPanelWUpdate(float v)
	{
		var clip = disciplinesPanel.clipRange;
		clip.w = v;
		disciplinesPanel.clipRange = clip;
	}

	private void OnPanelYUpdate(float v)
	{
		var clip = disciplinesPanel.clipRange;
		clip.y = v;
		disciplinesPanel.clipRange = clip;
	}

	private void OnBioHeightUpdate (int v)
	{
		MainGUI.me.lordCreator.bioLabel.maxLineCount = v;
	}

	private void OnBioHeightComplete()
	{
		var box = (MainGUI.me.lordCreator.bioLabel.transform.parent.GetComponent<Collider>() as BoxCollider);
		box.size = cSize2;
		box.center = cPos2;
	}	
	private void OnBioHeightComplete2()
	{
		var box = (MainGUI.me.lordCreator.bioLabel.transform.parent.GetComponent<Collider>() as BoxCollider);
		box.size = cSize;
		box.center = cPos;
	}
}
