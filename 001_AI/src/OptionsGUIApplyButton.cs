/*
 * Top-menu button whose Start and Update are empty, so its behaviour comes from
 * MainGUITopMenuButton alone.
 */
using UnityEngine;

public class OptionsGUIApplyButton : MainGUITopMenuButton
{
	public OptionsGUIApplyButton()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
