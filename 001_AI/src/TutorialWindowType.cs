/// <summary>
/// Kinds of tutorial window; a value indexes SimpleWindowsSpawner.tutorialPrefabs, whose order in
/// the scene follows this enum.
/// </summary>
public enum TutorialWindowType
{
}
