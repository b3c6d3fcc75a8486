/*
 * Handles the back click from lord editing as a coroutine. It first highlights spell circles that
 * still have starting spells to assign. If the lord is not a preset and has creation points left,
 * or if spells remain, it shows a confirmation popup and stops unless the player proceeds.
 * Otherwise, or after proceeding, it hides the edit panel and shows the hot-seat panel.
 */
using System.Linq;

public class LordEditBackButton : UnityEngine.MonoBehaviour
{
    private void OnClick()
    {
        base.StartCoroutine(this.OnClickCoroutine());
    }

    private System.Collections.IEnumerator OnClickCoroutine(){
        if (MainGUI.me.lordCreator.lordParams.template == null)
        {
            MainGUI.me.lordCreator.SetSorcererLordParams();
        }
        bool spellsToAssign = false;
        // Checks spell numbers 1 to 3 in order and stops after the first one with anything left,
        // so only the circles missing a spell at that number are highlighted.
        for (int spellNumber = 1; spellNumber < 4; spellNumber++)
        {
            foreach (SpellCircle circle in System.Enum.GetValues(typeof(SpellCircle)))
            {
                if (circle != SpellCircle.ALL && circle != SpellCircle.ARCANE && MainGUI.me.startSpellsPanel.GetLeftToAssign(spellNumber, circle) > 0)
                {
                    spellsToAssign = true;
                    MainGUI.me.startSpellsPanel.hovers[(int)circle].SetActive(true);
                }
            }
            if (spellsToAssign)
            {
                break;
            }
        }
        // Points left are lordCreatorStartPoints minus the tier sum minus discipline points.
        // Preset templates skip this test.
        if ((!MainGUI.me.lordCreator.lordParams.template.preset && Constants.Other.lordCreatorStartPoints - MainGUI.me.lordCreator.tiers.Sum() - MainGUI.me.lordCreator.GetDisciplinesPoints() > 0) || spellsToAssign)
        {
            yield return base.StartCoroutine(MainGUI.me.popup.ShowAndWaitForClick(spellsToAssign ? "mmSp_HaveSpellPoints" : "mmSp_HavePoints", false, false, string.Empty, new string[0]));
            if (!MainGUI.me.popup.proceed)
            {
                yield break;
            }
        }
        MainGUI.me.lordEditPanel.Hide(false);
        MainGUI.me.hotSeatPanel.Show(1);
        yield break;
    }

    private void OnHover(bool isOver)
    {
        base.transform.FindChild("hover").GetComponent<UISprite>().enabled = isOver;
    }
    private void OnEnable()
    {
        base.transform.FindChild("hover").GetComponent<UISprite>().enabled = false;
    }
}
