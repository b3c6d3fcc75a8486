namespace Gamelogic.Grids
{
	// @cond FEATURE_GRID_PRESENTATION

	/// <summary>
	/// An internal interface that all grids must implement, which is used to give them the 
	/// __UpdatePresentation method, which is a hidden method that gets called by Gamelogic when 
	/// the grid should update its presentation. This is typically used for Presenter classes of the grid,
	/// which call a __UpdatePresentation with forceUpdate false when changing class variables, to make sure
	/// the presentation stays up to date.
	/// </summary>
	public interface IGLScriptableObject
	{
		/// <summary>
		/// Presenters call this with forceUpdate false whenever they change class variables. The
		/// double-underscore name marks it as hidden from ordinary use.
		/// </summary>
		void __UpdatePresentation(bool forceUpdate);
	}

	// @endcond

}
