using System;

// ReSharper disable InconsistentNaming
namespace Veldedor.Properties
{
	/// <summary>
	/// Values are distinct bits so they can be combined; Default is 1|2|4 = 7, leaving out
	/// InstantiatedNoFixedConstructorSignature (8).
	/// </summary>
	[Flags]
	public enum ImplicitUseKindFlags
	{
		/// <summary>
		/// Only entity marked with attribute considered used
		/// </summary>
		Default				= Access | Assign | InstantiatedWithFixedConstructorSignature,

		/// <summary>
		/// Indicates implicit access to the target (no warnings)
		/// </summary>
		Access				= 1,

		/// <summary>
		/// Indicates implicit assignment to the target (no warnings)
		/// </summary>
		Assign				= 2,

		/// <summary>
		/// Indicates implicit instantiation of a type with fixed constructor signature
		/// (i.e. attributes, delegates)
		/// </summary>
		InstantiatedWithFixedConstructorSignature	= 4,

		/// <summary>
		/// Indicates implicit instantiation of a type
		/// </summary>
		InstantiatedNoFixedConstructorSignature	= 8,
	}
}
