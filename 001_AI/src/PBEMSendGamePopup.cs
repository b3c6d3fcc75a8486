/*
 * Form for a new play-by-email session: CheckInput checks that four numeric fields parse as int
 * and the name is non-empty, showing a localized error otherwise, and SendSave builds the session
 * detail from the same fields.
 */
using UnityEngine;

public class PBEMSendGamePopup : MonoBehaviour
{
    public UIInput nameInput;
    public UIInput passwordInput;
    public UIInput turnTimeInput;
    public UIInput joinTimeInput;
    public UIInput downloadLimitInput;
    public UIInput skipCountInput;
    public UILabel errLabel;

    public void Show()
    {
        gameObject.SetActive(true);
        errLabel.text = string.Empty;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public bool CheckInput()
    {
        errLabel.text = string.Empty;
        int product;
        // product is only a parse target; "12" passes, while "" or "1.5" fails. The password is
        // not checked and may be empty.
        if (int.TryParse(joinTimeInput.text, out product) && int.TryParse(turnTimeInput.text, out product)
            && int.TryParse(downloadLimitInput.text, out product) && int.TryParse(skipCountInput.text, out product)
            && !string.IsNullOrEmpty(nameInput.text))
        {
            return true;
        }
        else
        {
            errLabel.text = Localization.Localize("pbem_create_wrongData");
            return false;
        }
    }

    public void SendSave()
    {
        // int.Parse throws on unparseable text, so call this only after CheckInput returns true.
        Singleton<UnityPBEMClient>.Me.newSessionDetail = UnityPBEMClient.GetFullSessionDetail(MainGlobal.gameParams,
            passwordInput.text, nameInput.text, int.Parse(joinTimeInput.text), int.Parse(turnTimeInput.text),
            int.Parse(downloadLimitInput.text), int.Parse(skipCountInput.text));
    }
}
