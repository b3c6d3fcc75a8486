/// <summary>
/// Start-battle button of the arena screen. Update re-checks the condition every frame: the flag
/// turns on only when all arena panels have been visited and both sides have at least one queued
/// unit. The label colour tracks the flag. A click starts the custom battle only while the flag is
/// set, and the hover tooltip explains what is missing only while it is not. OnDisable reuses Start
/// to reset the flag and colour to inactive.
/// </summary>
public class ArenaDoneButton : MainGUITopMenuButton
{
    bool goddamnedPlayerCanClickAndNoOneCanStopHim = false;
    void Start()
    {
        goddamnedPlayerCanClickAndNoOneCanStopHim = false;
        transform.FindChild("Label").GetComponent<UILabel>().color = MainGUI.me.singlePlayerPanel.inactiveButtonColor;
    }

    void OnDisable()
    {
        Start();
    }

    void Update()
    {
        if (MainGUI.me.arenaPanel.AllPanelsVisited && ArenaPanel.unitsToCreate1.Count > 0 && ArenaPanel.unitsToCreate2.Count > 0)
        {
            goddamnedPlayerCanClickAndNoOneCanStopHim = true;
            transform.FindChild("Label").GetComponent<UILabel>().color = MainGUI.me.singlePlayerPanel.activeButtonColor;
        }
        else
        {
            goddamnedPlayerCanClickAndNoOneCanStopHim = false;
            transform.FindChild("Label").GetComponent<UILabel>().color = MainGUI.me.singlePlayerPanel.inactiveButtonColor;
        }
    }

    void OnClick()
    {
        if (goddamnedPlayerCanClickAndNoOneCanStopHim)
        {
            ArenaPanel.StartCustomBattle();
        }
    }

    void OnTooltip(bool over)
    {
        // While the button is enabled, hovering leaves the tooltip untouched.
        if (!goddamnedPlayerCanClickAndNoOneCanStopHim)
        {
            if (over)
                UITooltip.ShowText(Localization.Localize("mmA_VisitOtherPanelsFirst"));
            else
                UITooltip.ShowText(string.Empty);
        }
    }
}
