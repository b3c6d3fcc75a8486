/*
 * Reads saved text line by line from two line lists held statically in SaveLoadManager, with its
 * shared linePointer and smallPointer as cursors. Each read or move stores the raw line in
 * currentLine and its tokens in currentSplitLine.
 */
using UnityEngine;


// A template for Saving and Loading code
public class SaverLoaderTemplate
{
    public string currentLine;
    public string[] currentSplitLine;
    public bool continueLoad = true;
	/// <summary>
	/// Spaces and equals signs both separate tokens, so "hp = 10" splits into "hp" and "10".
	/// </summary>
	private string[] split = { " ","="};


	public virtual string Tabs(int n)
	{
		// Tabs(2) returns two tab characters; a negative n throws.
		return new string('\t', n);
	}

	public void GetLine()
	{
		// Past the end nothing is read, and the earlier currentLine and currentSplitLine stay.
		if (SaveLoadManager.linePointer >= SaveLoadManager.loadBigContents.Count) {
			return;
		}
        currentLine = SaveLoadManager.loadBigContents[SaveLoadManager.linePointer];
        currentSplitLine = SplitLine(currentLine);
	}

    public void GetSmallLine()
    {
        if (SaveLoadManager.smallPointer >= SaveLoadManager.loadSmallContents.Count)
        {
            return;
        }
        currentLine = SaveLoadManager.loadSmallContents[SaveLoadManager.smallPointer];
        currentSplitLine = SplitLine(currentLine);
    }

    public void NextLine()
	{
		// The pointer advances even past the end, so it can sit beyond the list count.
		SaveLoadManager.linePointer++;
		if (SaveLoadManager.linePointer >= SaveLoadManager.loadBigContents.Count)
		{
			return;
		}

		currentLine = SaveLoadManager.loadBigContents[SaveLoadManager.linePointer];
		currentSplitLine = SplitLine(currentLine);
	}

    public void NextSmallLine()
    {
        SaveLoadManager.smallPointer++;
        if (SaveLoadManager.smallPointer >= SaveLoadManager.loadSmallContents.Count)
        {
            return;
        }

        currentLine = SaveLoadManager.loadSmallContents[SaveLoadManager.smallPointer];
        currentSplitLine = SplitLine(currentLine);
    }

    public void PreviousLine()
	{
		SaveLoadManager.linePointer--;
		// Below zero the pointer is clamped to 0 and no line is reread.
		if (SaveLoadManager.linePointer < 0)
		{
			SaveLoadManager.linePointer = 0;
			return;
		}

		currentLine = SaveLoadManager.loadBigContents[SaveLoadManager.linePointer];
		currentSplitLine = SplitLine(currentLine);
	}

    public void PreviousSmallLine()
    {
        SaveLoadManager.smallPointer--;
        if (SaveLoadManager.smallPointer < 0)
        {
            SaveLoadManager.smallPointer = 0;
            return;
        }

        currentLine = SaveLoadManager.loadSmallContents[SaveLoadManager.smallPointer];
        currentSplitLine = SplitLine(currentLine);
    }

    public string[] SplitLine(string line)
	{
		// Runs of separators leave empty strings, which this option drops.
		return line.Split(split, System.StringSplitOptions.RemoveEmptyEntries);
	}
}
