/// <summary>
/// A manager kept as a Singleton&lt;T&gt;; Singletons.CleanAllSingletons calls SingletonClean on each
/// one to drop the state of the game that is being left.
/// </summary>
public interface IManager
{
	void SingletonClean();
}
