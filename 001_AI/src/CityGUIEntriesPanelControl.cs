/*
 * Coordinates the city window's side panels with iTween, sliding the panel group in and out from
 * either the left or the right edge. ClaimControl sets currentPanel and computes maxPages;
 * PrevPage, NextPage, Page and HandleScroll all rely on those values, so it must run first.
 * ShowPanel hides the other panels before showing the clicked one. It and HidePanel drive
 * ShowTween and HideTween and keep the open-button highlights in step with currentButton. The
 * static left and simple flags are shared by all instances and read by the panels to pick entry
 * templates and page sizes.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Класс управляет боковыми панелями в городском окне
/// </summary>
public class CityGUIEntriesPanelControl : MonoBehaviour 
{
	/// <summary>
	/// One button per page: only the first maxPages are active, the current page's label is white
	/// and the rest are grey.
	/// </summary>
	public CityGUIPageButton[]          pagesButtons;
	public CityGUIPrevNextPageButton    prevSmallButton;
	public CityGUIPrevNextPageButton    nextSmallButton;
	public CityGUIPrevNextPageButton    prevBigButton;
	public CityGUIPrevNextPageButton    nextBigButton;
	
	/// <summary>
	/// Overwritten in Start with every CityGUIEntriesPanel component on moveTransform.
	/// </summary>
	public List<CityGUIEntriesPanel>    panels;

	/// <summary>
	/// The Up transforms are the hidden positions and the Down transforms the shown ones for each
	/// side; panels tween from Up to Down when shown and back to Up when hidden.
	/// </summary>
	public Transform                    leftDown;
	public Transform                    leftUp;

	public Transform                    rightDown;
	public Transform                    rightUp;

	/// <summary>
	/// Carries the panel components and is what the tweens move; OnHideComplete deactivates it once
	/// a hide tween ends.
	/// </summary>
	public Transform                    moveTransform;
	/// <summary>
	/// Hidden while the panels open on the right, and shown again when they hide or move left.
	/// </summary>
	public Transform                    rightContent;
	public Transform                    switchButton;
	public Transform					openButtonsParent;
	
	/// <summary>
	/// Page count for currentPanel, clamped to 1..12 in ClaimControl.
	/// </summary>
	public int                          maxPages;
	
	public static bool                  left = true;
	//are panels simplified
	public static bool                  simple;
	
	public CityGUIEntriesPanel          currentPanel;
	public CityGUIShowBuildingPanelButton currentButton;
	public UILabel						header;
	//animation time
	public float                        tweenTime = 0.3f;

	/// <summary>
	/// Running sum of negated scroll deltas; it resets to 0 whenever it passes ±0.1 and turns a
	/// page.
	/// </summary>
	private float startScroll;
	
	/// <summary>
	/// Сразу же получаем компоненты панелей с moveTransform
	/// </summary>
	void Start()
	{
		panels = moveTransform.GetComponents<CityGUIEntriesPanel>().ToList();
	}
	
	/// <summary>
	/// Вызывается каждый раз при открытии города, задается количество страниц панели, сбрасывается вид
	/// </summary>
	/// <param name="panel"></param>
	public void ClaimControl(CityGUIEntriesPanel panel)
	{
		// Returning early keeps the current page when the same panel claims control again;
		// SwitchSimple clears currentPanel first to force a recount.
		if (currentPanel == panel) return;
		
		currentPanel = panel;
        currentPanel.page = 0;
		
        // If the page size were 10, 25 entries would give ceil(2.5) = 3 pages; zero entries give
        // 0, which the clamp raises to 1, so the first page button stays active. pagesButtons
        // needs at least maxPages elements for the indexing below.
        maxPages = Mathf.CeilToInt((float)panel.GetEntriesCount() / (simple ? CityGUIEntriesPanel.SIMPLE_COUNT : CityGUIEntriesPanel.BIG_COUNT));
        maxPages = Mathf.Clamp(maxPages, 1, 12);
		
		for (int i = 0; i < pagesButtons.Length; i++)
		{
			pagesButtons[i].GetComponent<UILabel>().color = (i == 0) ? Color.white : Color.gray;
			if (i < maxPages)
			{
				pagesButtons[i].gameObject.SetActive(true);
			}
			else
			{
				pagesButtons[i].gameObject.SetActive(false);
			}
		}
        // Anchors the small next button to the last visible page button.
        nextSmallButton.GetComponent<UIAnchor>().widgetContainer = pagesButtons[maxPages - 1].GetComponent<UIWidget>();
	} 



	/// <summary>
	/// Get prev page
	/// </summary>
	public void PrevPage()
	{
		// Nothing happens on page 0.
		if (currentPanel.page > 0)
		{
            currentPanel.page--;
			Page(currentPanel.page);
		}
	}
	
	/// <summary>
	/// Get next page
	/// </summary>
	public void NextPage()
	{
        // Keeps page within 0..maxPages-1.
        if (currentPanel.page + 1 < maxPages)
		{
            currentPanel.page++;
			Page(currentPanel.page);
		}
	}
	
	/// <summary>
	/// Get page
	/// </summary>
	/// <param name="page"></param>
	public void Page(int page)
	{
		// Out-of-range requests are ignored; a valid one rebuilds the panel's entries and
		// recolours the page buttons.
		if (page >= 0 && page < maxPages)
		{
            currentPanel.page = page;
            currentPanel.ReShowEntries();
			for (int i = 0; i < pagesButtons.Length; i++)
			{
				pagesButtons[i].GetComponent<UILabel>().color = (i == currentPanel.page) ? Color.white : Color.gray;
			}
		}
	}
	

    
    /// <summary>
    /// Показываем/убираем панель. Если убираем панель, а другие уже показаны, делаем замену
    /// </summary>
    /// <param name="button"></param>
    public void ShowPanel(CityGUIShowBuildingPanelButton button)
    {
        // The button names its panel by the component type name on moveTransform.
        CityGUIEntriesPanel panel = (CityGUIEntriesPanel)moveTransform.GetComponent(button.myPanelClassName);
        List<CityGUIEntriesPanel> others = panels.Where(p => p != panel).ToList();
        bool othersShowed = others.Any(p => p.showed);

        currentButton = button;
        
        // Three cases: with nothing shown, the group slides in; with another panel shown, contents
        // swap without moving; with this panel shown, it hides and the group slides out.
        if (!panel.showed && !othersShowed)
        {
            ShowTween();
            panel.ShowEntries(false);
            panel.showed = true;
        }
        else if (!panel.showed && othersShowed)
        {
            others.ForEach(p => p.HideEntries(false));
            others.ForEach(p => p.showed = false);
            panel.ShowEntries(false);
            panel.showed = true;
        }
        else if (panel.showed)
        {
            panel.HideEntries(false);
            panel.showed = false;
            HideTween();
            currentButton = null;
        }
        
        RefreshShowButtons();
        // The header copies the text of the button's child named Label, even when the panel has
        // just been hidden.
        header.text = button.transform.FindChild("Label").GetComponent<UILabel>().text;
    }
    
    public void HidePanel()
    {
        // Hides every shown panel and slides the group out; unlike ShowPanel, it leaves the header
        // text unchanged.
        List<CityGUIEntriesPanel> showed = panels.Where(p => p.showed).ToList();
        
        foreach (CityGUIEntriesPanel panel in showed)
        {
            panel.showed = false;
            panel.HideEntries(false);
        }

        HideTween();
        currentButton = null;
        RefreshShowButtons();
    }
	
	/// <summary>
	/// Обновляем открытую панель
	/// </summary>
	public void RefreshPanel(bool deep)
	{
        // deep rebuilds the rows with ReShowEntries; otherwise RefreshEntries only updates labels
        // on existing rows.
        List<CityGUIEntriesPanel> showed = panels.Where(p => p.showed).ToList();

        foreach (CityGUIEntriesPanel panel in showed)
        {
            if (deep) panel.ReShowEntries();
            else panel.RefreshEntries();
        }
	}
    
    
    /// <summary>
    /// Анимация паналек
    /// </summary>
    public void ShowTween()
    {
        // The group jumps to the current side's hidden position, is activated and tweens to the
        // shown position.
        if (left)
        {
            moveTransform.position = leftUp.position;
            moveTransform.gameObject.SetActive(true);
            rightContent.gameObject.SetActive(true);
            iTween.MoveTo(moveTransform.gameObject, leftDown.position, tweenTime);
        }
        else
        {
            moveTransform.position = rightUp.position;
            moveTransform.gameObject.SetActive(true);
            rightContent.gameObject.SetActive(false);
            iTween.MoveTo(moveTransform.gameObject, rightDown.position, tweenTime);
        }
        RefreshSwitchButton();
    }
    
    public void HideTween()
    {
        if (left)
        {
            // OnHideComplete deactivates moveTransform only after the tween ends, so the group
            // stays visible while sliding out.
            iTween.MoveTo(moveTransform.gameObject, 
                           iTween.Hash("position", leftUp.position, "time", tweenTime, 
                                       "oncomplete", "OnHideComplete", "oncompletetarget", gameObject));
        }
        else
        {
            iTween.MoveTo(moveTransform.gameObject,
                          iTween.Hash("position", rightUp.position, "time", tweenTime, 
                                      "oncomplete", "OnHideComplete", "oncompletetarget", gameObject));
        }
        // rightContent reappears at the start of the hide, not at its end.
        rightContent.gameObject.SetActive(true);
    }


    /// <summary>
    /// Перемещаем боковую панельку
    /// </summary>
    public void SwitchSide()
    {
        // Two-step move: the group slides out on the current side, then the completion callback
        // jumps it to the other side's hidden spot and slides it in; left flips only in that
        // callback.
        if (left)
        {
            rightContent.gameObject.SetActive(false);
            iTween.MoveTo(moveTransform.gameObject, 
                          iTween.Hash("position", leftUp.position, "time", tweenTime,
                                      "oncomplete", "OnLeftComplete", "oncompletetarget", gameObject));
        }
        else
        {
            rightContent.gameObject.SetActive(true);
            iTween.MoveTo(moveTransform.gameObject, 
                          iTween.Hash("position", rightUp.position, "time", tweenTime,
                                      "oncomplete", "OnRightComplete", "oncompletetarget", gameObject));
        }
    }

    
    /// <summary>
    /// Сворачивает\разворачивает все боковые панели
    /// </summary>
    public void SwitchSimple()
    {
        simple = !simple;
        var temp = currentPanel;
        currentPanel = null; //to refresh state if switch back
        // ClaimControl resets the page to 0 and recounts maxPages for the new page size, then the
        // rows are rebuilt with the other template.
        ClaimControl(temp);
        if (currentPanel != null) currentPanel.ReShowEntries();
    }
    /// <summary>
    /// Обновляем кнопку смены стороны
    /// </summary>
    void RefreshSwitchButton()
    {
        // The arrow is turned 180 degrees while panels are on the left and left unrotated on the
        // right.
        if (!left)
        {
            switchButton.localRotation = Quaternion.identity;
        }
        else
        {
            switchButton.localRotation = Quaternion.Euler(0f, 0f, 180f);
        }
    }
    
    /// <summary>
    /// Активируем кнопку показа активной панели
    /// </summary>
    void RefreshShowButtons()
    {
        // Only currentButton keeps its active sprite; when currentButton is null, every show
        // button under openButtonsParent is turned off.
        if (currentButton != null)
        {
            currentButton.transform.FindChild("active").GetComponent<UISprite>().enabled = true;
        }
        openButtonsParent.GetComponentsInChildren<CityGUIShowBuildingPanelButton>()
                         .Where(b => b != currentButton)
                         .ToList()
                         .ForEach(b => b.transform.FindChild("active").GetComponent<UISprite>().enabled = false);
    }

    
    /// <summary>
    /// iTween callback at the end of the left slide-out: places the group at the right hidden
    /// position and slides it down.
    /// </summary>
    void OnLeftComplete()
    {
        moveTransform.position = rightUp.position;
        iTween.MoveTo(moveTransform.gameObject, 
                      iTween.Hash("position", rightDown.position, "time", tweenTime));
        left = false;
        RefreshSwitchButton();
    }
    
    /// <summary>
    /// Mirror of OnLeftComplete for a switch back to the left side.
    /// </summary>
    void OnRightComplete()
    {
        moveTransform.position = leftUp.position;
        iTween.MoveTo(moveTransform.gameObject, 
                      iTween.Hash("position", leftDown.position, "time", tweenTime));
        left = true;
        RefreshSwitchButton();
    }
    void OnHideComplete()
    {
        moveTransform.gameObject.SetActive(false);
    }

    
    public void HandleScroll(float delta, CityGUIEntriesPanel panel)
    {
        if (currentPanel == null) return;
        // A given panel that is not shown ignores the scroll; a null panel lets it through.
        if (panel != null && !panel.showed) return;
        
        // Deltas of -0.06 twice sum to 0.12, which is past 0.1, so the next page opens; positive
        // deltas past 0.1 go back a page.
        startScroll -= delta;
        if (startScroll > 0.1f)
        {
            startScroll = 0f;
            NextPage();
        }
        else if (startScroll < -0.1f)
        {
            startScroll = 0f;
            PrevPage();
        }
    }
}
