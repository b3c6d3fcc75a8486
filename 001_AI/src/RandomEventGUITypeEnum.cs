/// <summary>
/// Layout of the event window: an acknowledgement, or two or three choices.
/// </summary>
public enum RandomEventGUITypeEnum
{
    SingleAction,
    TwoChoices,
    ThreeChoices
}
