/// <summary>
/// Layout of the event window.
/// </summary>
public enum RandomEventGUITypeEnum
{
}
