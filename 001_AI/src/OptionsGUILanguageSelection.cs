/*
 * Fills a popup with the language keys from Localization and selects the current language. A
 * selection sets that language and relocalizes every UILabel, including inactive ones, because
 * FindObjectsOfTypeAll also returns inactive objects.
 */
using UnityEngine;

[RequireComponent(typeof(UIPopupList))]
public class OptionsGUILanguageSelection : MonoBehaviour {

    void Start()
    {
        var popup = GetComponent<UIPopupList>();

        popup.items.Clear();

        foreach (var s in Localization.instance.languages.Keys)
        {
            popup.items.Add(s);
        }

        popup.selection = Localization.instance.currentLanguage;
    }

    void OnSelectionChange(string selection)
    {
        Localization.instance.currentLanguage = selection;

        UILabel[] labels = Resources.FindObjectsOfTypeAll<UILabel>();

        for (int i = 0; i < labels.Length; i++)
        {
            labels[i].Localize();
        }

        // Until WorldGlobal is initialized, the options top menu is laid out again because its
        // label widths change with the text.
        if (!WorldGlobal.isInitialized)
        {
            MainGUI.me.optionsGUIPanel.RepositioneMenu ();
        }
    }
}
