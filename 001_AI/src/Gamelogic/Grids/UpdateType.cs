namespace Gamelogic.Grids
{	
	/// <summary>
	/// Describes the type of update for GLGrids Base Shapes
	/// </summary>
	[System.Serializable]
	public enum UpdateType
	{
		/// <summary>
		/// In this option, the base shape will attempt to automatically detect that the user is in the editor
		/// and update as needed.
		/// </summary>
		/// <remarks>
		/// This should work in most cases, but there is no catch all when the user calls Update() in the editor, 
		/// and <see cref="EditorManual"/> might be needed.
		/// </remarks>
		EditorAuto, 

		/// <summary>
		/// For editors, it is possible that sometimes the shape it does not update properly. Provided that there
		/// is no other problem, the UpdateType can be set to Manual, and <see cref="Gamelogic.Grids.ITileGrid.__UpdatePresentation"/>
		/// can be called manually to make sure it updates. This needs to be called after each change in the grid settings.
		/// </summary>
		EditorManual,

		/// <summary>
		/// In some cases, grids contain members initialized at program start, and when that happens, the grid
		/// structure would need to be updated at that time, by setting UpdateType to GameStart.
		/// </summary>
		GameStart
	}
}
