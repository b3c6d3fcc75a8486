/*
 * On click, calls SendMail when sendMailB is set and stores PlayerPrefs dontshow = 1 when the
 * second toggle's collectData is on. It then quits the application.
 */
using UnityEngine;

public class SendFeedbackButton : MonoBehaviour
{
    public UIInput input1;
    public UIInput input2;
    public UIInput input3;
    public UIInput input4;
    public UIInput input5;
    public UIInput input6;

    public CollectSSToogle t1;
    public CollectSSToogle t2;
    public bool sendMailB = true;
    void OnClick()
    {
        if (sendMailB)
        SendMail();


        if (t2.collectData) 
        {
            PlayerPrefs.SetInt("dontshow",1);
        }
        Application.Quit();
    }

    public void SendMail()
    {
        
    }

}
