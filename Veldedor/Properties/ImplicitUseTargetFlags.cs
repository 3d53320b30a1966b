using System;

// ReSharper disable InconsistentNaming
namespace Veldedor.Properties
{
	/// <summary>
	/// Bit flags: WithMembers is 1|2 = 3, and Default equals Itself (1).
	/// </summary>
	[Flags]
	public enum ImplicitUseTargetFlags
	{
		/// <summary>
		/// Marked with <see cref="ImplicitUseTargetFlags.Itself"/>
		/// </summary>
		Default				= Itself,

		/// <summary>
		/// Indicates implicit use of the target itself
		/// </summary>
		Itself				= 1,

		/// <summary>
		/// Indicates implicit use of the target's members (i.e. members of enums)
		/// </summary>
		Members				= 2,

		/// <summary>
		/// Indicates that everything may be considered used
		/// </summary>
		WithMembers			= Itself | Members,
	}
}
