/// <summary>
/// How armies are placed at the start of a battle: by hand or automatically.
/// </summary>
public enum DeployMode
{
	STANDARD,
	SMART
}
