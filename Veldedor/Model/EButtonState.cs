namespace Veldedor.Model
{
    /// <summary>
    /// Button color state.
    /// </summary>
	public enum EButtonState
	{
		/// <summary>
		/// Pressed is the first member, so it is the zero value of an unset field.
		/// </summary>
		Pressed,
		Default
	}
}
