/// <summary>
/// State of the end-of-turn reminder on the world map. A turn starts in DEFAULT (also called
/// NONE); a first click on the end-turn button with nothing left to do arms SECONDPASS, in which
/// the armies skipped this turn are reminded once more, and the next click ends the turn.
/// </summary>
public enum EOTFlag
{
    DEFAULT = 0,
    NONE = DEFAULT,
    SECONDPASS = 1
}
