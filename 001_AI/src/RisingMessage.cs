/*
 * Floating label that drifts upward at Speed units per second and destroys itself 0.75 seconds
 * after Start. OnGUI draws it at the object's screen position. It shows text from
 * SetMessage(string), or, after SetMessage(int), a texture stitched from digit columns of the
 * Numbers strip.
 */
using UnityEngine;

public class RisingMessage : MonoBehaviour {

    public float Speed;
    public Texture2D Numbers;
    public GUIStyle RisingMessageStyle;
    private string message;
    private int DisplayNumber;
    /// <summary>
    /// Once CreateLabel has built this, OnGUI draws it instead of the text.
    /// </summary>
    private Texture2D DisplayLabel;

	void Start () 
	{
        Destroy(gameObject, 0.75f);
	}
	
	void Update () 
	{
        transform.Translate(Vector3.up * Speed * Time.deltaTime);
	}
		
	void OnGUI() 
	{
        // Screen points start bottom-left while GUI rects start top-left, hence Screen.height
        // minus y; the extra 15 pixels place the label slightly higher.
        Vector3 screenLabelPos = Camera.main.WorldToScreenPoint(transform.position);
        if(DisplayLabel != null){
            int width = DisplayLabel.width / 3;
            int height = DisplayLabel.height / 3;
            GUI.DrawTexture(new Rect(screenLabelPos.x - width / 2, Screen.height - (screenLabelPos.y + 15), width, height), DisplayLabel);
        } else {
            GUI.Label(new Rect(screenLabelPos.x - 100, Screen.height - (screenLabelPos.y + 15), 200, 12), message, RisingMessageStyle);
        }
    }
	
	public void SetColor(string currentColor) 
	{
		// Any other color name leaves the style unchanged.
		switch(currentColor)
		{
            case "red":
                RisingMessageStyle.normal.textColor = new Color(0.6f, 0f, 0f, 1f);
                break;
            case "green":
                RisingMessageStyle.normal.textColor = new Color(0f, 0.9f, 0f, 1f);
                break;
            case "white":
                RisingMessageStyle.normal.textColor = new Color(1f, 1f, 1f, 1f);
                break;
		}	
	}

	public int GetColor() 
	{
		return 0;
	}

	public void SetMessage(string currentMessage) 
	{
		message = currentMessage;
	}
    public void SetMessage(int currentMessage)
    {
        DisplayNumber = currentMessage;
        CreateLabel();        
    }

	public string GetMessage() 
	{
		return message;
	}

    /// <summary>
    /// Makes two passes over the digits, least significant first: one sums widths to size the
    /// texture, the other fills it right to left. For 105, widths 45, 56 and 35 give 136, and 5
    /// lands at x 91, 0 at x 35 and 1 at x 0. The do-while still emits one digit for 0.
    /// </summary>
    private void CreateLabel()
    {

        int currentNumber = DisplayNumber;
        int width = 0;
        int lastNumWidth = 0;
        int lastNumber;
      
        
        do
        {
            lastNumber = currentNumber % 10;
            width += GetWidth(lastNumber);
            currentNumber = currentNumber / 10;

        } while (currentNumber > 0);
                
        // Numbers must be at least 128 pixels tall, since each digit copies rows 0 to 127.
        DisplayLabel = new Texture2D(width, 128);
        
        currentNumber = DisplayNumber;
        int accWidth = width;

        do
        {
            lastNumber = currentNumber % 10;
            lastNumWidth = GetWidth(lastNumber);
            accWidth -= lastNumWidth;


            DisplayLabel.SetPixels(accWidth, 0, lastNumWidth, 128, Numbers.GetPixels(GetOffset(lastNumber), 0, lastNumWidth, 128));
            currentNumber = currentNumber / 10;
        } while (currentNumber > 0);

        // Apply uploads the SetPixels changes; without it the drawn texture would not show them.
        DisplayLabel.Apply();

    }

    /// <summary>
    /// Pixel width of each digit's column in Numbers; anything outside 0 to 9 gives 0.
    /// </summary>
    private int GetWidth(int number)
    {
        switch (number)
        {
            case 0:
                return 56;
            case 1:
                return 35;
            case 2:
                return 48;
            case 3:
                return 45;
            case 4:
                return 68;
            case 5:
                return 45;
            case 6:
                return 58;
            case 7:
                return 46;
            case 8:
                return 49;
            case 9:
                return 58;
        }
        return 0;

    }

    /// <summary>
    /// Left x of each digit's column in Numbers, paired with GetWidth to form the copy rectangle.
    /// </summary>
    private int GetOffset(int number)
    {
        switch (number)
        {
            case 0:
                return 0;
            case 1:
                return 57;
            case 2:
                return 92;
            case 3:
                return 141;
            case 4:
                return 186;
            case 5:
                return 254;
            case 6:
                return 299;
            case 7:
                return 358;
            case 8:
                return 405;
            case 9:
                return 454;
        }
        return 0;
    }
}
