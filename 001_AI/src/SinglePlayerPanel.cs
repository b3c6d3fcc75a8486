/// <summary>
/// The single player menu: a top menu whose tabs are the single player panels (as the hot seat
/// menu is for local multiplayer); its button colours are shared by the arena's done button.
/// </summary>
public class SinglePlayerPanel : MainGUITopMenuPanel
{
}
