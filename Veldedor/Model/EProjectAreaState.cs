namespace Veldedor.Model
{
	#region EProjectAreaState
    /// <summary>
    /// State of the map.
    /// </summary>
	public enum EProjectAreaState
	{
		/// <summary>
		/// Minimized is the zero value and so the state of an unset field.
		/// </summary>
		Minimized,
		Open,
		Filtered
	}

	#endregion EProjectAreaState
}
