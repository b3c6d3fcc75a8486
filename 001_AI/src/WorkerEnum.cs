/// <summary>
/// What a worker button of the city screen does.
/// </summary>
public enum WorkerEnum
{
	BUILDER_PLUS,
	BUILDER_MINUS,
	RESEARCHER_PLUS,
	RESEARCHER_MINUS
}
