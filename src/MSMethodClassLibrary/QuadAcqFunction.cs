using System;

namespace MSMethodClassLibrary
{
	/// <summary>
	/// Quad Acquisition Function, all quad acqusition functions have
	/// this functionality
	/// </summary>
	public abstract class QuadAcqFunction : AcquisitionFunction
	{
		#region Constructor
		/// <summary>
		/// Passes IntPtr.Zero for both handles, so construction always runs through the
		/// two-argument constructor.
		/// </summary>
		public QuadAcqFunction() : this(IntPtr.Zero, IntPtr.Zero)
		{
		}

		public QuadAcqFunction(IntPtr methodExpInstance, IntPtr func) 
			:  base(methodExpInstance, func)
		{
		}
		#endregion

	}
}
