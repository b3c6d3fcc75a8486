/*
 * Runs the sorcerer lord creator screen. It builds a button for each loaded discipline and for
 * each available lord template. It then keeps those buttons, the tier buttons, the name, the bio
 * and the portrait in step with the chosen template. A preset template locks editing and shows its
 * disciplines as wrapped text labels. A custom or null template unlocks the grids and tracks a
 * point budget: the start budget minus tier button values and discipline costs. Each hide writes
 * the current choices into lordParams, and ShowFirstTimeAfterSetActive later feeds that template
 * back into Refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LordCreatorPanel : MainGUIGenericPanel
{
	public GameObject disciplinePrefab;
	public GameObject lordPrefab;
	public GameObject tierUpPrefab;
	public GameObject changePortrait;
	public GameObject hintLabel;
	public Color selectedDisciplineColor;
	public Color unselectedDisciplineColor;
	public Color disabledDisciplineColor;
	public Color hoverDisciplineCOlor;
	public UIGrid pDisciplinesGrid;
	public UIGrid nDisciplinesGrid;
	public UIGrid lordsGrid;
	public UIGrid colorsGrid;
	public UILabel remainingPointsLabel;
	public UILabel pDisciplineDescLabel;
	public UILabel nameLabel;
	public UILabel bioLabel;
	public UITexture lordTexture;
	public Transform circleButtonsParent;
	public UIScrollBar pScrollBar;
	public NewSorcererLordParams lordParams;
	public List<DisciplineEnum> pickedDisciplines = new List<DisciplineEnum>();
	public List<DisciplineEnum> allDisciplines = new List<DisciplineEnum>();
	private SorcererLordTemplate presetTemplate;
	public int portraitId;
	private int remainingPoints;

	/// <summary>
	/// Refilled as a side effect of reading PickedColor, with the value of every unselected color
	/// swatch, inactive ones included.
	/// </summary>
	public static List<Color> NotPicked;


	/// <summary>
	/// Reading returns the colorValue of the first selected swatch under colorsGrid. Setting clicks
	/// the first swatch whose colorValue equals the given color, so the change goes through that
	/// swatch's own click handling.
	/// </summary>
	public Color32 PickedColor{
		get{
			NotPicked = colorsGrid.GetComponentsInChildren<LordCreatorColorChoose>(true).ToList().Where(cc => !cc.selected).Select(cc => (Color)cc.colorValue).ToList();
			return colorsGrid.GetComponentsInChildren<LordCreatorColorChoose>(true).ToList().Find(cc => cc.selected).colorValue;
		}
		set{
			colorsGrid.GetComponentsInChildren<LordCreatorColorChoose>(true).ToList().Find(cc => cc.colorValue.Equals(value)).OnClick();
		}
	}

	public LordCreatorSelectTemplateButton customButton;
	public UIDraggablePanel dragPanel;
	/// <summary>
	/// Tier value per circle, indexed by each tier button's circle field; ShowFirstTime and Refresh
	/// either make it 12 zeros or clone it from a template.
	/// </summary>
	public int[] tiers;

	[Header("Preset things")]
	public GameObject presetPositiveLabelsParent;
	public GameObject presetNegativeLabelsParent;
	public UILabel labelTemplate;
	public UILabel titleLabelTemplate;
	public List<GameObject> objectsToDisableWhenPreset = new List<GameObject>();
	public int maxWidthForPreset = 400;
	public float labelOffset = 10f;
	public float containerOffset = 30f;
	public List<LordCreatorSelectTemplateButton> templateButtons = new List<LordCreatorSelectTemplateButton>();

	/// <summary>
	/// Budget left after spending: the stored start points minus the tier button sum and the
	/// discipline costs. Example: 10 start points, tier buttons at 2 and 1, and disciplines costing
	/// 3 and -2 give 10 - 3 - 1 = 6, so negative disciplines give points back. The setter only
	/// replaces the start budget.
	/// </summary>
	public int RemainingPoints {
		get {
			int point = remainingPoints - GetCirclePoints () - GetDisciplinesPoints ();
			return point;
		}
		set {
			remainingPoints = value;
		}
	}

	/// <summary>
	/// Same arithmetic as RemainingPoints, written to the label; call it after any tier or
	/// discipline change.
	/// </summary>
	public void RefreshPoints () {
		int point = remainingPoints - GetCirclePoints () - GetDisciplinesPoints ();
		remainingPointsLabel.text = point.ToString ();
	}

	public int GetCirclePoints () {
		// Sums the live tier fields of the active tier buttons, not the tiers array.
		return circleButtonsParent.GetComponentsInChildren<LordCreatorTierButton>().Sum (b => b.tier);
	}

	public int GetDisciplinesPoints () {
		int sum = 0;
		foreach (var item in pickedDisciplines) {
			sum += Constants.GetDisciplineCost (item);
		}
		return sum;
	}

	public bool StartSpellsEnabled {
		get {
			// True once the tier entries sum above zero.
			return tiers.Sum () > 0;
		}
	}

	protected override void ShowFirstTime ()
	{
		// Every circle starts at tier 0 and nothing is picked before the start budget is loaded.
		tiers = new int[12];
		pickedDisciplines.Clear();
		Utils.DestroyChildren (nDisciplinesGrid.transform);
		Utils.DestroyChildren (pDisciplinesGrid.transform);
		remainingPoints = Constants.Other.lordCreatorStartPoints;

		// Sorting by enum name gives the buttons a fixed order.
		allDisciplines = Constants.GetLoadedDisciplines().OrderBy(d => d.ToString()).ToList();

		int posId = 10;
		int negId = 10;

		foreach (var disc in allDisciplines) {		
			// Zero-cost disciplines count as positive here, but the preset layout in Refresh lists
			// only strictly positive or strictly negative ones.
			bool positive = (Constants.GetDisciplineCost (disc) >= 0);
			
			// Every discipline gets a button in the positive grid; Refresh later deactivates the
			// negative ones there.
			GameObject discObj = Instantiate (disciplinePrefab);
			discObj.name = (posId++).ToString();
			discObj.transform.parent = pDisciplinesGrid.transform;
			discObj.transform.localPosition = Vector3.zero;
			discObj.transform.localScale = disciplinePrefab.transform.localScale;
			discObj.GetComponent<UIDragPanelContents> ().draggablePanel = dragPanel;
			var disciponent = discObj.GetComponent<LordCreatorDisciplineButton> ();
			disciponent.discipline = disc;
			disciponent.positive = positive;
			
			// A negative discipline also gets a second button in the negative grid, and this one
			// gets no drag panel link.
			if (!positive)
			{
				discObj = Instantiate (disciplinePrefab);
				discObj.name = (negId++).ToString();
				discObj.transform.parent = nDisciplinesGrid.transform;
				discObj.transform.localPosition = Vector3.zero;
				discObj.transform.localScale = disciplinePrefab.transform.localScale;
				disciponent = discObj.GetComponent<LordCreatorDisciplineButton> ();
				disciponent.discipline = disc;
				disciponent.positive = positive;
			}
		}

		// The scroll bar is hidden only when both grids hold at most 19 buttons. The positive grid
		// holds one button per discipline, so 20 loaded disciplines keep the bar.
		if (pDisciplinesGrid.transform.childCount <= 19 && nDisciplinesGrid.transform.childCount <= 19) {
			pScrollBar.gameObject.SetActive (false);
		}

		pDisciplinesGrid.repositionNow = true;
		nDisciplinesGrid.repositionNow = true;



		posId = 10;
		// Templates that DLCManager reports unavailable get no button. The others are kept in
		// templateButtons so that a selection can clear every frame.
		foreach (var st in Constants.SLTemplates) {
			if(!DLCManager.IsAvailable(st))
				continue;

			GameObject lordObj = Instantiate (lordPrefab);
			lordObj.name = (posId++).ToString();
			lordObj.transform.parent = lordsGrid.transform;
			lordObj.transform.localPosition = Vector3.zero;
			lordObj.transform.localScale = lordsGrid.transform.localScale;
			var lordComponent = lordObj.GetComponent<LordCreatorSelectTemplateButton> ();
			lordComponent.template = st;
			templateButtons.Add (lordComponent);
		}

		lordsGrid.repositionNow = true;
		// Includes inactive tier buttons, so each one gets its textures and starts from the zeroed
		// tiers.
		foreach (var bComponent in circleButtonsParent.GetComponentsInChildren<LordCreatorTierButton>(true)) {
			bComponent.CreateTierUpTextures ();
			bComponent.Set (tiers [bComponent.circle], false);
		}
	}

	protected override void ShowFirstTimeAfterSetActive ()
	{
		// Restores whatever template lordParams holds, such as one written by
		// SetSorcererLordParams on an earlier hide.
		Refresh (lordParams.template, true);
	}

	public override void Hide (bool hideForSec)
	{
		// Runs on every hide, so lordParams holds the latest choices even when the panel is hidden
		// only briefly.
		SetSorcererLordParams();

		// A full hide removes the positive discipline buttons, the template buttons and the
		// tier-up textures that ShowFirstTime created.
		if (!hideForSec) {
			Utils.DestroyChildrenImmidiate (pDisciplinesGrid.transform);
			Utils.DestroyChildrenImmidiate (lordsGrid.transform);
			foreach (var bComponent in circleButtonsParent.GetComponentsInChildren<LordCreatorTierButton>(true)) {
				bComponent.RemoveTierUpTextures ();
			}
		}
		
		base.Hide (hideForSec);
	}

	/// <summary>
	/// Switches the whole screen to a template: a preset locks editing, null resets to a blank
	/// custom lord, and any other template loads its tiers and disciplines for editing. For a
	/// preset, firstClick true makes the method run once more with false, which ends the recursion.
	/// </summary>
	public void Refresh (SorcererLordTemplate template, bool firstClick = true)
	{
		bool preset = false;
		// presetTemplate is cleared for anything but a preset. CurrentTemplateInstance,
		// SetSorcererLordParams and the parameterless Refresh use this field to tell the two modes
		// apart.
		if (template != null && template.preset) {
			preset = true;
			presetTemplate = template;
		} else {
			presetTemplate = null;
		}

		objectsToDisableWhenPreset.ForEach (a => a.SetActive (!preset));

		pDisciplinesGrid.maxPerLine = 1;
		nDisciplinesGrid.maxPerLine = 1;
		pDisciplinesGrid.repositionNow = true;
		nDisciplinesGrid.repositionNow = true;

		if (template == null) {
			tiers = new int[12];
			pickedDisciplines.Clear();
			nameLabel.text = Localization.Localize ("creator_name");
			bioLabel.text = "Type your bio here";

			IconsManager.SetPortrait (CurrentTemplateInstance, lordTexture);
		} else {
			// Cloning the tiers and copying the discipline list keep on-screen edits from changing
			// the template object.
			tiers = template.tiers.Clone () as int[];
			pickedDisciplines = new List<DisciplineEnum> (template.disciplines);
			if (template.preset) {
				// Preset names and bios come from localization keys built from the template id.
				// Custom ones fall back to the default texts when empty.
				nameLabel.text = Localization.Localize ("lord_" + template.id + "_name").ToUpper ();
			} else if (string.IsNullOrEmpty (template.name)) {
				nameLabel.text = Localization.Localize ("creator_name");
			} else {
				nameLabel.text = template.name.ToUpper ();
			}

			if (template.preset) {
				bioLabel.text = Localization.Localize ("lord_" + template.id + "_bio");
			} else if (string.IsNullOrEmpty (template.bio)) {
				bioLabel.text = "Type your bio here";
			} else {
				bioLabel.text = template.bio;
			}
			IconsManager.SetPortrait (template, lordTexture);
		}

		// Tier buttons take the new tiers and accept input only outside preset mode.
		foreach (var bComponent in circleButtonsParent.GetComponentsInChildren<LordCreatorTierButton>(true)) {
			bComponent.tier = tiers [bComponent.circle];
			bComponent.Set (tiers [bComponent.circle], true);
			bComponent.inputAllowed = !preset;
		}

		// The grandparents of the grids are the containers shown only for custom lords.
		pDisciplinesGrid.transform.parent.parent.gameObject.SetActive (!preset);
		nDisciplinesGrid.transform.parent.parent.gameObject.SetActive (!preset);
		remainingPointsLabel.enabled = !preset;

		changePortrait.SetActive (!preset);
		hintLabel.SetActive (!preset);

		nameLabel.transform.parent.GetComponent<Collider> ().enabled = !preset;
		bioLabel.transform.parent.GetComponent<Collider> ().enabled = !preset;
		// The bio holder is shown only for presets, and its collider is disabled then, so the bio
		// is read-only.
		bioLabel.transform.parent.gameObject.SetActive (preset);
		if (!preset ) {

			Utils.DestroyChildrenImmidiate (presetPositiveLabelsParent.transform);
			Utils.DestroyChildrenImmidiate (presetNegativeLabelsParent.transform);

			foreach (var dComponent in pDisciplinesGrid.GetComponentsInChildren<LordCreatorDisciplineButton>(true)) {
				dComponent.clickEnabled = true;
				// Selection follows pickedDisciplines. Each grid then keeps active only the
				// buttons of its own sign, so a negative discipline shows once, in the negative
				// grid.
				dComponent.selected = pickedDisciplines.Contains (dComponent.discipline);
				dComponent.gameObject.SetActive (true);
				dComponent.gameObject.SetActive (dComponent.positive);
				dComponent.Refresh (preset);
			}

			foreach (var dComponent in nDisciplinesGrid.GetComponentsInChildren<LordCreatorDisciplineButton>(true)) {
				dComponent.clickEnabled = true;
				dComponent.selected = pickedDisciplines.Contains (dComponent.discipline);
				dComponent.gameObject.SetActive (true);
				dComponent.gameObject.SetActive (!dComponent.positive);
				dComponent.Refresh (preset);
			}



			pDisciplinesGrid.repositionNow = true;
			nDisciplinesGrid.repositionNow = true;

			RefreshPoints ();
		
		} else {
			bioLabel.enabled = true;

			// Preset layout: rows of labels that begin with a title, placed left to right and
			// wrapped once xoffs reaches maxWidthForPreset.
			float xoffs = 0;

			Vector3 labelBounds = NGUIMath.CalculateRelativeWidgetBounds (bioLabel.transform).size;

			float yoffs = 0;
			
			Utils.DestroyChildrenImmidiate (presetPositiveLabelsParent.transform);



			// Places the positive block below the bio text, by the bio's scaled height plus
			// containerOffset.
			presetPositiveLabelsParent.transform.localPosition = new Vector3(presetPositiveLabelsParent.transform.localPosition.x, bioLabel.transform.localPosition.y - (labelBounds.y * bioLabel.transform.localScale.y + containerOffset), 0);

			int disId = -1;
			var positives = template.disciplines.Where(a => Constants.GetDisciplineCost(a) > 0).ToList();
			var count = positives.Count;
			foreach (var dis in positives) {
				// disId -1 marks the first pass. The title is placed and disId becomes 0, so from
				// then on disId counts the placed disciplines.
				if (disId == -1) {
					var title = Instantiate(titleLabelTemplate);
					title.key = "mirror_positiveDisciplines";
					title.Localize();
					title.transform.parent = presetPositiveLabelsParent.transform;
					title.transform.localScale = labelTemplate.transform.localScale;
					title.transform.localPosition = new Vector3(xoffs, yoffs,0);

					Bounds titleBounds = NGUIMath.CalculateRelativeWidgetBounds (title.transform);
					xoffs += titleBounds.size.x * title.transform.localScale.x + labelOffset;

					disId++;
				}
				string disLocal = Localization.Localize("discipline" + dis);
				// A comma follows every discipline but the last. With 3 disciplines disId runs 0,
				// 1, 2, and only 0 and 1 are below count - 1 = 2.
				if(disId < count - 1)
					disLocal += ", ";

				var posLabel = Instantiate(labelTemplate);
				posLabel.text = disLocal;
				posLabel.transform.parent = presetPositiveLabelsParent.transform;
				posLabel.transform.localScale = labelTemplate.transform.localScale;
				posLabel.transform.localPosition = new Vector3(xoffs, yoffs,0);
				NGUITools.AddWidgetCollider(posLabel.gameObject);
				posLabel.gameObject.GetComponent<UniversalTooltip>().text = Utils.GetDisciplineTooltip(dis);

				Bounds bound = NGUIMath.CalculateRelativeWidgetBounds (posLabel.transform);
				xoffs += bound.size.x * posLabel.transform.localScale.x + labelOffset;

				// The wrap test runs after a label is placed, so a label can reach past
				// maxWidthForPreset. Example: width 400, offset 10, a title 100 wide and labels
				// 150 wide give xoffs 110, 270 and 430, so the third label starts a new row at 0.
				if (xoffs >= maxWidthForPreset) {
					xoffs = 0;
					yoffs -= bound.size.y * posLabel.transform.localScale.y;
				}

				disId++;
			}

			disId = -1;
			var negatives = template.disciplines.Where(a => Constants.GetDisciplineCost(a) < 0).ToList();
			count = negatives.Count;

			xoffs = 0;

			Vector3 bound3 = NGUIMath.CalculateRelativeWidgetBounds (presetPositiveLabelsParent.transform).size;

			Utils.DestroyChildrenImmidiate (presetNegativeLabelsParent.transform);
			// The negative block is moved down from the positive block by that block's height,
			// less half of containerOffset.
			presetNegativeLabelsParent.transform.localPosition = new Vector3(presetNegativeLabelsParent.transform.localPosition.x, presetPositiveLabelsParent.transform.localPosition.y -(bound3.y - containerOffset / 2), 0);

			// Same layout as the positive loop; yoffs carries over from that loop instead of
			// starting at 0.
			foreach (var dis in negatives) {
				if (disId == -1) {
					var title = Instantiate(titleLabelTemplate);
					title.key = "mirror_negativeDisciplines";
					title.Localize();
					title.transform.parent = presetNegativeLabelsParent.transform;
					title.transform.localScale = labelTemplate.transform.localScale;
					title.transform.localPosition = new Vector3(xoffs, yoffs,0);
					
					Bounds titleBounds = NGUIMath.CalculateRelativeWidgetBounds (title.transform);
					xoffs += titleBounds.size.x * title.transform.localScale.x + labelOffset;
					
					disId++;
				}
				string disLocal = Localization.Localize("discipline" + dis);
				if(disId < count - 1)
					disLocal += ", ";
				
				var negLabel = Instantiate(labelTemplate);
				negLabel.text = disLocal;
				negLabel.transform.parent = presetNegativeLabelsParent.transform;
				negLabel.transform.localScale = labelTemplate.transform.localScale;
				negLabel.transform.localPosition = new Vector3(xoffs, yoffs,0);
				NGUITools.AddWidgetCollider(negLabel.gameObject);
				negLabel.gameObject.GetComponent<UniversalTooltip>().text = Utils.GetDisciplineTooltip(dis);
				
				Bounds bound2 = NGUIMath.CalculateRelativeWidgetBounds (negLabel.transform);
				xoffs += bound2.size.x * negLabel.transform.localScale.x + labelOffset;

				if (xoffs >= maxWidthForPreset) {
					xoffs = 0;
					yoffs -= bound2.size.y * negLabel.transform.localScale.y;
				}
				
				disId++;
			}
			if(firstClick)
				Refresh(template, false);
		}
	}

	/// <summary>
	/// Redraws the discipline buttons and the points after a button changes. Outside preset mode,
	/// only the positive buttons in the positive grid are refreshed, because the negative copies
	/// there stay inactive.
	/// </summary>
	public void Refresh ()
	{
		foreach (Transform a in pDisciplinesGrid.transform) {
			var disComponent = a.GetComponent<LordCreatorDisciplineButton>();
			if (presetTemplate == null && disComponent.positive || presetTemplate != null)
				disComponent.Refresh (false);
		}

		foreach (Transform a in nDisciplinesGrid.transform) {
			var disComponent = a.GetComponent<LordCreatorDisciplineButton>();
			disComponent.Refresh (false);
		}

		RefreshPoints ();
	}

	/// <summary>
	/// A preset returns the shared preset object. Otherwise each call builds a new template from
	/// the screen, with an id one above the largest existing template id, AIID -1, and copies of
	/// the discipline list and tiers.
	/// </summary>
	public SorcererLordTemplate CurrentTemplateInstance
	{
		get
		{
			if(presetTemplate != null)
				return presetTemplate;
			return  
				new SorcererLordTemplate()
			{
				id = Constants.SLTemplates.Max(s => s.id) + 1,
					iconId = portraitId,
					AIID = -1,
					disciplines = new List<DisciplineEnum>(pickedDisciplines),
					name = nameLabel.text,
					bio = bioLabel.text,
					tiers = tiers.Clone () as int[]
			};
		}
	}

	/// <summary>
	/// Writes the chosen color and template into lordParams. Unlike CurrentTemplateInstance, a name
	/// label still showing the default text is replaced by one of nine built-in names.
	/// </summary>
	public void SetSorcererLordParams ()
	{
		lordParams.color = PickedColor;
		if(presetTemplate != null)
			lordParams.template = presetTemplate;
		else
		{
			
			lordParams.template = new SorcererLordTemplate ();
			lordParams.template.id = Constants.SLTemplates.Max(s => s.id) + 1;
			lordParams.template.iconId = portraitId;
			lordParams.template.AIID = -1;
			lordParams.template.disciplines = new List<DisciplineEnum>(pickedDisciplines);
			if (nameLabel.text != Localization.Localize ("creator_name")) {
				lordParams.template.name = nameLabel.text;
			} else {
				var nameRandom = new string[] {"Oxiut","Igdore","Camlius","Melai","Danfeno","Chitltian","Zorgadal","Ysma","Tlimoran"};
				// Random.Range with int bounds excludes the upper bound, so any index from 0 to 8
				// can be picked.
				lordParams.template.name = nameRandom[UnityEngine.Random.Range(0, nameRandom.Length)];
			}
			lordParams.template.bio = bioLabel.text;
			lordParams.template.tiers = tiers.Clone () as int[];
		}
	}
}
