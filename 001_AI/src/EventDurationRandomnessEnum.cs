/// <summary>
/// How a running event ends. Infinite: it lasts until a turn's roll falls under its chance to end
/// (BaseRandomEvent.interruptChance). Value: it lasts a number of turns
/// (BaseRandomEvent.finalDuration). A save writes 0 for the first and 1 for the second; the
/// loaders read them back under the names constant/Random and random, which are the same values.
/// </summary>
public enum EventDurationRandomnessEnum
{
    Infinite = 0,
    Value = 1,
    constant = Infinite,
    Random = Infinite,
    random = Value
}
