/// <summary>
/// One result of the battle AI's spell evaluation, kept per battle unit.
/// </summary>
[System.Serializable]
public class AISpellResults
{
}
