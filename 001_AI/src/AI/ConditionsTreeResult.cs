/*
 * Holds the result of one tree run.
 */
namespace AI
{
    /// <summary>
    /// Run creates a new instance and passes it to every node it checks.
    /// </summary>
    public class ConditionsTreeResult
    {
    }
}
