/*
 * Displays one tutorial: a title, a grid of description rows and, for multi-page tutorials, page
 * arrows with a page counter. TutorialManager fills it after spawning, setting ttype, maxPages and
 * TutorialDescription before calling Prepare. The page buttons then call NextPage and
 * PreviousPage, which reload the localized text for the new page. Closing goes back through
 * TutorialManager.CloseWindow with the never-again toggle.
 */
using UnityEngine;

public class TutorialWindow : GenericGUIWindow
{
    public UILabel tutorialName;
    public UIGrid descGrid;
    public TutorialDescriptionGridItem gridItemTemplate;

    private string[] tutorialDescription;

    public string[] TutorialDescription
    {
        get
        {
            return tutorialDescription;
        }
        // Setting replaces every existing row immediately with one instantiated item per string,
        // then repositions the grid; an empty array leaves the grid empty.
        set
        {
            Utils.DestroyChildrenImmidiate(descGrid.transform);

            foreach (string tDesc in value)
            {
                TutorialDescriptionGridItem temp = Instantiate(gridItemTemplate) as TutorialDescriptionGridItem;
                temp.transform.parent = descGrid.transform;
                temp.transform.localScale = Vector3.one;
                temp.transform.localPosition = Vector3.zero;
                temp.description.text = tDesc;
            }
            descGrid.Reposition();
        }
    }

    public TutorialCloseButton closeHintButton;
    public TutorialNeverAgainButton neverAgainButton;
    public TutorialHintPreviousButton previousHintButton;
    public TutorialHintNextButton nextHintButton;
    public TutorialPagePreviousButton previousPageButton;
    public TutorialPageNextButton nextPageButton;
    public UILabel _PageNumbers;
    [HideInInspector]
    public bool multiTutorial = false;
    [HideInInspector]
    public bool neverAgain = false;
    [HideInInspector]
    public TutorialType ttype;
    [HideInInspector]
    public GUIType gtype;
    [HideInInspector]
    public int maxPages = 1;
    [HideInInspector]
    public int currentPage = 1;

    public override void CloseWindow()
    {
        Singleton<TutorialManager>.Me.CloseWindow(neverAgain);
    }

    /// <summary>
    /// Page text is looked up as Tutorial_&lt;type&gt;_desc_&lt;page&gt;; the previous arrow hides
    /// on page 1, and RefreshPages brings the next arrow back.
    /// </summary>
    public void PreviousPage()
    {
        if (currentPage > 1)
        {
            currentPage--;
            TutorialDescription = Localization.Localize("Tutorial_" + ttype.ToString() + "_desc_" + currentPage).Split(new string[] {"||"}, System.StringSplitOptions.RemoveEmptyEntries);
        }

        if (currentPage == 1)
        {
            previousPageButton.Turn(false);
        }

        RefreshPages();
    }

    /// <summary>
    /// With maxPages 3 on page 2: the page becomes 3, _desc_3 is loaded, the next arrow hides, and
    /// RefreshPages shows the previous arrow and writes "3/3".
    /// </summary>
    public void NextPage()
    {

        if (currentPage < maxPages)
        {
            currentPage++;
            TutorialDescription = Localization.Localize("Tutorial_" + ttype.ToString() + "_desc_" + currentPage).Split(new string[] { "||" }, System.StringSplitOptions.RemoveEmptyEntries);
        }

        if (currentPage == maxPages)
        {
            nextPageButton.Turn(false);
        }

        RefreshPages();
    }

    /// <summary>
    /// Multi-page windows start with previous hidden and next shown; single-page windows hide the
    /// parent of the previous-page button and everything under it. Colliders are added to the close
    /// and never-again buttons so NGUI sends them clicks.
    /// </summary>
    public void Prepare(bool multiPage = false)
    {
        if (multiPage)
        {
            previousPageButton.Turn(false);
            nextPageButton.Turn(true);
            RefreshPages();
        }
        else
        {
            previousPageButton.transform.parent.gameObject.SetActive(false);
        }

        NGUITools.AddWidgetCollider(closeHintButton.gameObject);
        NGUITools.AddWidgetCollider(neverAgainButton.gameObject);
    }

    /// <summary>
    /// Only turns arrows on; turning them off is left to the callers at the first and last page.
    /// </summary>
    private void RefreshPages()
    {
        if (currentPage > 1)
        {
            previousPageButton.Turn(true);
        }
        if (currentPage < maxPages)
        {
            nextPageButton.Turn(true);
        }

        _PageNumbers.text = currentPage + "/" + maxPages;

        descGrid.Reposition();
    }

    /// <summary>
    /// Called every frame by TutorialManager.Update while a window is open, according to whether
    /// the queue holds entries.
    /// </summary>
    public void OtherHints(bool state)
    {
        if (state)
        {
            nextHintButton.gameObject.SetActive(true);
            previousHintButton.gameObject.SetActive(true);
        }
        else
        {
            nextHintButton.gameObject.SetActive(false);
            previousHintButton.gameObject.SetActive(false);
        }
    }
}
