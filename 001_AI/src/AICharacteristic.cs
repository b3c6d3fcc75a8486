/// <summary>
/// Character traits of an AI lord; their slider and diplomacy influences come from the AI
/// constants. Saved by name. The code names no trait; the one member is there because the AI
/// constants' XmlSerializer cannot read an enum that has none.
/// </summary>
public enum AICharacteristic
{
	AGGRESIVE
}
