/*
 * Displays a localized error and, for non-null retry actions, a retry button, storing each
 * action's type and data in parallel lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class PBEMErrorPopup : MonoBehaviour
{
    public UILabel errorLabel;
    public PBEMRetryButton retryButton;
    
    /// <summary>
    /// Same index as actions; Show clears both first so old retries don't remain.
    /// </summary>
    public List<object[]> datas = new List<object[]>();
    public List<UnityPBEMClient.ActionType> actions = new List<UnityPBEMClient.ActionType>();
    
    public void Show(string errKey, Pair<UnityPBEMClient.ActionType, object[]>[] retryActions)
    {
        gameObject.SetActive(true);
        errorLabel.text = Localization.Localize(errKey);
        
        datas.Clear();
        actions.Clear();
        
        // Null hides the retry button; an empty array still shows it with nothing stored.
        if (retryActions != null)
        {
            retryButton.gameObject.SetActive(true);
            foreach (Pair<UnityPBEMClient.ActionType, object[]> item in retryActions)
            {
                actions.Add(item.First);
                datas.Add(item.Second);
            }
        }
        else
        {
            retryButton.gameObject.SetActive(false);
        }
    }
    
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
