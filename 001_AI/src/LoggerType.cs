/// <summary>
/// Output format of a Logger log file.
/// </summary>
public enum LoggerType
{
	CSV,
	HTML
}
