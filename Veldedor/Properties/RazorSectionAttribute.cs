/*
 * Empty marker attribute for methods and parameters, carrying no data.
 */
using System;

namespace Veldedor.Properties
{
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, Inherited = true)]
	public sealed class RazorSectionAttribute : Attribute {}
}
