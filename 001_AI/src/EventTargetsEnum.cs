/// <summary>
/// Which of the current ruler's cities an event affects: one city picked at random among those it
/// can target, or every city it can target (and the cities founded while it lasts).
/// </summary>
[System.SerializableAttribute()]
public enum EventTargetsEnum
{
    OneCity,
    AllCities
}
