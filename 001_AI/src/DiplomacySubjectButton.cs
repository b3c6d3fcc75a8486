/*
 * One subject entry in the player's diplomacy offer editor. A right click removes it, and any
 * connected partner, then refreshes the owning action's layout and rebuilds the offer through
 * offers.GetRequest. GetSubject turns the button's type plus the data on its action into an
 * AIDiplomacySubject through AIDiplomacyRequestMaker, reading and clamping the typed amounts for
 * gold and mana. OnSubmit clamps what the player types into the inputs. While the window is in
 * RequestMode, clicks are ignored.
 */
using UnityEngine;

public class DiplomacySubjectButton : MonoBehaviour
{
    /// <summary>
    /// The action that spawned this button. GetSubject casts it to the concrete action class
    /// matching type, so the two must agree.
    /// </summary>
    public DiplomacyActionButton action;
    public AIDiplomacySubjectType type;
    public WorldSorcererLord lord;
    /// <summary>
    /// A paired button that is removed along with this one.
    /// </summary>
    public DiplomacySubjectButton connected;

    private void OnClick()
    {
        // In RequestMode the panel only displays a request, so its subjects cannot be removed.
        if (WorldGUI.diplomacy.RequestMode)
            return;

        OnClickInternal();

        // Unity's overloaded bool test treats a destroyed partner as false as well as a null one.
        if (connected)
            connected.OnClickInternal();

        // The offer is rebuilt after removal so it no longer contains the removed subjects.
        WorldGUI.diplomacy.offers.GetRequest();
    }

    private void OnClickInternal()
    {
        // In NGUI touch id -2 is the right mouse button, so a left click leaves the subject in
        // place.
        if (UICamera.currentTouchID == -2)
        {
            // DestroyImmediate removes the child before Reposition runs, so the grid closes the
            // gap at once.
            DestroyImmediate(gameObject);
            action.subjectGrid.Reposition();

            // An expanded parent is collapsed and re-expanded to refresh its list. A collapsed
            // parent is re-enabled and expanded. With no parent, the action checks its own grid.
            if (action.parent != null && action.parent.Expanded)
            {
                action.parent.OnExpand(false);
                action.parent.OnExpand(true);
            }
            else if (action.parent != null && !action.parent.Expanded)
            {
                action.parent.SetEnableAction(true);
                action.parent.OnExpand(true);
            }

            else if (action.parent == null)
            {
                action.CheckAction(action.subjectGrid);
            }
        }
    }

    /// <summary>
    /// Returns null for MAP, for any type not listed, and for MAIN_RESOURCE when the action is
    /// neither gold nor mana.
    /// </summary>
    public AIDiplomacySubject GetSubject()
    {
        AIDiplomacySubject response = null;

        switch (type)
        {
            #region City

            case AIDiplomacySubjectType.CITY:
                {
                    response = AIDiplomacyRequestMaker.GetCity((action as DiplomacyCitiesAction).city);
                }
                break;

            #endregion City

            #region Info

            case AIDiplomacySubjectType.INFO:
                {
                    response = AIDiplomacyRequestMaker.GetInfo((action as DiplomacyLordsAction).lord);
                }
                break;

            #endregion Info

            #region Item

            case AIDiplomacySubjectType.ITEMS:
                {
                    response = AIDiplomacyRequestMaker.GetItems((action as DiplomacyItemsAction).item);
                }
                break;

            #endregion Item

            #region Main Resource

            case AIDiplomacySubjectType.MAIN_RESOURCE:
                {
                    // This is an exact type comparison, so a subclass of DiplomacyGoldAction would
                    // not match.
                    if (((object)action).GetType() == typeof(DiplomacyGoldAction))
                    {
                        //Amount
                        var inttemp = 0;
                        // A failed parse leaves 0. The amount is then capped at the lord's gold,
                        // so typing 500 with 320 gold gives 320.
                        int.TryParse(transform.FindChild("Input0").GetComponent<UIInput>().text, out inttemp);
                        inttemp = Mathf.Clamp(inttemp, 0, (int)lord.Gold);

                        //Turns
                        if ((action as DiplomacyGoldAction).turn)
                        {
                            var turnCount = 0;
                            int.TryParse(transform.FindChild("Input1").GetComponent<UIInput>().text, out turnCount);
                            // A missing or invalid turn count becomes 1, and the value is capped
                            // at 99.
                            turnCount = Mathf.Clamp(turnCount, 1, 99);

                            // Gold goes in the first amount slot and mana in the third. One-time
                            // offers pass -2 as the turn count instead of a parsed value.
                            response = AIDiplomacyRequestMaker.GetMainResources(inttemp, 0, 0, 0, turnCount);
                        }
                        else
                        {
                            response = AIDiplomacyRequestMaker.GetMainResources(inttemp, 0, 0, 0, -2);
                        }
                    }
                    else if (((object)action).GetType() == typeof(DiplomacyManaAction))
                    {
                        //Amount
                        var inttemp = 0;
                        int.TryParse(transform.FindChild("Input0").GetComponent<UIInput>().text, out inttemp);
                        inttemp = Mathf.Clamp(inttemp, 0, (int)lord.manaCrystals);

                        //Turns
                        if ((action as DiplomacyManaAction).turn)
                        {
                            var turnCount = 0;
                            int.TryParse(transform.FindChild("Input1").GetComponent<UIInput>().text, out turnCount);
                            turnCount = Mathf.Clamp(turnCount, 1, 99);

                            response = AIDiplomacyRequestMaker.GetMainResources(0, 0, inttemp, 0, turnCount);
                        }
                        else
                        {
                            response = AIDiplomacyRequestMaker.GetMainResources(0, 0, inttemp, 0, -2);
                        }
                    }
                }
                break;

            #endregion Main Resource

            #region Map

            case AIDiplomacySubjectType.MAP:
                break;

            #endregion Map

            #region Spells

            case AIDiplomacySubjectType.SPELL:
                {
                    response = AIDiplomacyRequestMaker.GetSpells((action as DiplomacySpellsAction).spell);
                }
                break;

            #endregion Spells

            #region State Change

            case AIDiplomacySubjectType.STATE_CHANGE:
                {
                    response = AIDiplomacyRequestMaker.GetStateChange((action as DiplomacyStateAction).state, 0);
                }
                break;

            #endregion State Change

            #region Unit

            case AIDiplomacySubjectType.UNIT:
                {
                    response = AIDiplomacyRequestMaker.GetUnits((action as DiplomacyUnitsAction).unit);
                }
                break;

            #endregion Unit

            #region World Resource

            case AIDiplomacySubjectType.WORLD_RESOURCE:
                {
                    response = AIDiplomacyRequestMaker.GetWorldResource((action as DiplomacyWorldResAction).res);
                }
                break;

                #endregion World Resource
        }

        return response;
    }

    /// <summary>
    /// NGUI calls this when an input is submitted, and UIInput.current is that input. Input0 is
    /// clamped from 0 to the lord's gold or mana, and any other input is treated as a turn count
    /// clamped from 1 to tbTurnCountCap. Text that is not a number resets to 0 or 1. Only the label
    /// text is rewritten.
    /// </summary>
    private void OnSubmit()
    {
        var num = 0;

        if (((object)action).GetType() == typeof(DiplomacyManaAction))
        {
            if (UIInput.current.gameObject.name == "Input0")
            {
                if (int.TryParse(UIInput.current.text, out num))
                {
                    UIInput.current.label.text = Mathf.Clamp(num, 0, (int)lord.manaCrystals).ToString();
                }
                else
                {
                    UIInput.current.label.text = "0";
                }
            }
            else
            {
                if (int.TryParse(UIInput.current.text, out num))
                {
                    UIInput.current.label.text = Mathf.Clamp(num, 1, AIConstants.Diplomacy.tbTurnCountCap).ToString();
                }
                else
                {
                    UIInput.current.label.text = "1";
                }
            }
        }
        else if (((object)action).GetType() == typeof(DiplomacyGoldAction))
        {
            if (UIInput.current.gameObject.name == "Input0")
            {
                if (int.TryParse(UIInput.current.text, out num))
                {
                    UIInput.current.label.text = Mathf.Clamp(num, 0, (int)lord.Gold).ToString();
                }
                else
                {
                    UIInput.current.label.text = "0";
                }
            }
            else
            {
                if (int.TryParse(UIInput.current.text, out num))
                {
                    UIInput.current.label.text = Mathf.Clamp(num, 1, AIConstants.Diplomacy.tbTurnCountCap).ToString();
                }
                else
                {
                    UIInput.current.label.text = "1";
                }
            }
        }
        else if (((object)action).GetType() == typeof(DiplomacyWorldResAction))
        {
            // World resources have no amount field, so only the Input1 turn count is checked.
            if (UIInput.current.gameObject.name == "Input1")
            {
                if (int.TryParse(UIInput.current.text, out num))
                {
                    UIInput.current.label.text = Mathf.Clamp(num, 1, AIConstants.Diplomacy.tbTurnCountCap).ToString();
                }
                else
                {
                    UIInput.current.label.text = "1";
                }
            }
        }
    }
}
