/*
 * Shows a sorcerer lord's portrait, name, fame, twelve tier circles and its disciplines split by
 * cost sign into positive and negative lists. OpenWindow picks the lord, resets scroll tracking,
 * builds both lists and fills everything; the Fill methods write a run of entries from a start
 * index and blank the remaining slots. Each scrollbar change shifts that run by one entry, tracked
 * in lastPStart or lastNStart.
 */
using System.Collections.Generic;
using System.Linq;

public class MirrorPanel : GenericGUIWindow
{
	/// <summary>
	/// Kept between opens; OpenWindow without an external lord replaces it with the current
	/// player's faction.
	/// </summary>
	public WorldSorcererLord lord;

	public List<UnityEngine.Texture2D> portraits = new List<UnityEngine.Texture2D>();

	public UIScrollBar positiveScrollbar;

	public UIScrollBar negativeScrollbar;

	public List<DisciplineEnum> positiveDisciplines = new List<DisciplineEnum>();

	public List<DisciplineEnum> negativeDisciplines = new List<DisciplineEnum>();

	/// <summary>
	/// Lists at or below this size hide their scrollbar; scrolling stops once the start index
	/// reaches count minus this value.
	/// </summary>
	public int maxDisciplines = 18;

	public UITexture portrait;

	public UILabel lordNameLabel;

	public UILabel fameLabel;

	public UILabel fameValueLabel;

	public int fameValueOffset;

	public UILabel[] positiveLabels = new UILabel[8];

	public UILabel[] negativeLabels = new UILabel[8];

	public MirrorCircleContainer[] circles = new MirrorCircleContainer[12];

	/// <summary>
	/// Scroll value seen at the previous change, compared with the new one to tell direction.
	/// </summary>
	public float lastPvalue;

	public float lastNValue;

	/// <summary>
	/// Index of the first entry shown in each list; both reset to zero on open.
	/// </summary>
	public int lastPStart;

	public int lastNStart;

	public override void CloseWindow()
	{
		this.gameObject.SetActive(false);
		base.CloseWindow();
	}

	/// <summary>
	/// Passing true keeps the given lord instead of switching to the current player.
	/// </summary>
	public void OpenWindow(WorldSorcererLord externalLord)
	{
		this.lord = externalLord;
		this.OpenWindow(true);
	}

	public void OpenWindow(bool externalLord = false)
	{
		this.lastNValue = 0f;
		this.lastPvalue = 0f;
		this.lastPStart = 0;
		this.lastNStart = 0;
		this.gameObject.SetActive(true);
		WorldGlobal.gui.activeGUIWindow.Add(base.GetComponent<GenericGUIWindow>());
		if (!externalLord)
		{
			this.lord = WorldGlobal.currentPlayerFaction;
		}
		// Matches a texture named by the template's iconId plus "_big"; List.Find yields null when
		// none matches.
		this.portrait.mainTexture = this.portraits.Find((UnityEngine.Texture2D t) => t.name == this.lord.template.iconId.ToString() + "_big");
		// Disciplines whose cost is exactly zero land in neither list.
		this.positiveDisciplines = (from a in this.lord.disciplines
		where Constants.GetDisciplineCost(a) > 0
		select a).ToList<DisciplineEnum>();
		this.negativeDisciplines = (from a in this.lord.disciplines
		where Constants.GetDisciplineCost(a) < 0
		select a).ToList<DisciplineEnum>();
		if (this.positiveDisciplines.Count <= this.maxDisciplines)
		{
			this.positiveScrollbar.gameObject.SetActive(false);
		}
		else
		{
			this.positiveScrollbar.gameObject.SetActive(true);
			this.positiveScrollbar.onChange = new UIScrollBar.OnScrollBarChange(this.OnPositiveSliderChange);
			// With 24 positive disciplines the bar spans 8/24, a third of the track.
			this.positiveScrollbar.barSize = 8f / (float)this.positiveDisciplines.Count;
			this.positiveScrollbar.scrollValue = 0f;
		}
		if (this.negativeDisciplines.Count <= this.maxDisciplines)
		{
			this.negativeScrollbar.gameObject.SetActive(false);
		}
		else
		{
			this.negativeScrollbar.gameObject.SetActive(true);
			this.negativeScrollbar.onChange = new UIScrollBar.OnScrollBarChange(this.OnNegativeSliderChange);
			this.negativeScrollbar.scrollValue = 0f;
		}
		this.lordNameLabel.text = this.lord.Name;
		this.FillCircles();
		this.FillDisciplines();
		this.fameValueLabel.text = string.Format(Localization.Localize(this.fameValueLabel.key), this.lord.Fame.ToString());
	}

	public void FillCircles()
	{
		for (int i = 0; i < 12; i++)
		{
			this.circles[i].Init(this.lord.tiers[i]);
		}
	}

	public void FillDisciplines()
	{
		this.FillPositiveDisciplines(0);
		this.FillNegativeDisciplines(0);
	}

	public void FillPositiveDisciplines(int start)
	{
		int num = 0;
		int disciplineIndex = start;
		// Fills slots from start until the list runs out, e.g. five entries from start 0 fill
		// slots 0 to 4; the second loop blanks the rest and disables their colliders so empty
		// slots stop reacting to the pointer.
		for (int disciplinePosition = 0; disciplinePosition < 19; disciplinePosition++)
		{
			if (disciplineIndex >= this.positiveDisciplines.Count)
			{
				break;
			}
			this.positiveLabels[disciplinePosition].key = "discipline" + this.positiveDisciplines[disciplineIndex].ToString();
			this.positiveLabels[disciplinePosition].translate = true;
			this.positiveLabels[disciplinePosition].Localize();
			// The label's MirrorDisciplineObject takes the same discipline so its tooltip matches
			// the text.
			this.positiveLabels[disciplinePosition].gameObject.GetComponent<MirrorDisciplineObject>().discipline = this.positiveDisciplines[disciplineIndex];
			this.positiveLabels[disciplinePosition].gameObject.GetComponent<UnityEngine.Collider>().enabled = true;
			num++;
			disciplineIndex++;
		}
		for (int i = num; i < 19; i++)
		{
			this.positiveLabels[i].translate = false;
			this.positiveLabels[i].text = string.Empty;
			this.positiveLabels[i].gameObject.GetComponent<UnityEngine.Collider>().enabled = false;
		}
	}

	public void FillNegativeDisciplines(int start)
	{
		int num = 0;
		int disciplineIndex = start;
		for (int disciplinePosition = 0; disciplinePosition < 19; disciplinePosition++)
		{
			if (disciplineIndex >= this.negativeDisciplines.Count)
			{
				break;
			}
			this.negativeLabels[disciplinePosition].translate = true;
			this.negativeLabels[disciplinePosition].key = "discipline" + this.negativeDisciplines[disciplineIndex].ToString();
			this.negativeLabels[disciplinePosition].Localize();
			this.negativeLabels[disciplinePosition].gameObject.GetComponent<MirrorDisciplineObject>().discipline = this.negativeDisciplines[disciplineIndex];
			this.negativeLabels[disciplinePosition].gameObject.GetComponent<UnityEngine.Collider>().enabled = true;
			num++;
			disciplineIndex++;
		}
		for (int i = num; i < 19; i++)
		{
			this.negativeLabels[i].translate = false;
			this.negativeLabels[i].text = string.Empty;
			this.negativeLabels[i].gameObject.GetComponent<UnityEngine.Collider>().enabled = false;
		}
	}

	public void OnPositiveSliderChange(UIScrollBar sb)
	{
		// Only the direction matters, so each change moves the list one entry however far the bar
		// jumped; with 20 entries and maxDisciplines 18, start can reach 0, 1 or 2.
		if (sb.scrollValue > this.lastPvalue)
		{
			if (this.lastPStart + 1 <= this.positiveDisciplines.Count - this.maxDisciplines)
			{
				this.FillPositiveDisciplines(++this.lastPStart);
			}
		}
		else if (this.lastPStart - 1 >= 0)
		{
			// An unchanged or lower value scrolls back one entry while start is above zero.
			this.FillPositiveDisciplines(--this.lastPStart);
		}
		this.lastPvalue = sb.scrollValue;
	}

	public void OnNegativeSliderChange(UIScrollBar sb)
	{
		if (sb.scrollValue > this.lastNValue)
		{
			if (this.lastNStart + 1 <= this.negativeDisciplines.Count - this.maxDisciplines)
			{
				this.FillNegativeDisciplines(++this.lastNStart);
			}
		}
		else if (this.lastNStart - 1 >= 0)
		{
			this.FillNegativeDisciplines(--this.lastNStart);
		}
		this.lastNValue = sb.scrollValue;
	}
}
