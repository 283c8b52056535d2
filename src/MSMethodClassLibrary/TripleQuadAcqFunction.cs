using System;

namespace MSMethodClassLibrary
{
	/// <summary>
	/// Triple Quad Acquisition Function, all triple quad acqusition functions have
	/// this functionality
	/// </summary>
	public abstract class TripleQuadAcqFunction : QuadAcqFunction
	{
		#region Constructor
		/// <summary>
		/// Routes through the handle constructor with zero pointers, keeping one construction path
		/// down to AcquisitionFunction.
		/// </summary>
		public TripleQuadAcqFunction() : this(IntPtr.Zero, IntPtr.Zero)
		{
		}

		public TripleQuadAcqFunction(IntPtr methodExpInstance, IntPtr func) 
			:  base(methodExpInstance, func)
		{
		}
		#endregion
	}
}
