/// <summary>
/// Spellbook window whose close action delegates to the battle GUI's CloseSpellbook.
/// </summary>
public class BattleSpellGUI : GenericGUIWindow
{
	public override void CloseWindow()
    {
        BattleGlobal.battleGUI.CloseSpellbook();
	}
}
