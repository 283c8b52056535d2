/*
 * Wraps one native SIR acquisition object. Init creates it from a native function pointer and
 * CleanUp destroys it and resets the handle to IntPtr.Zero, so Init has to come first. Most
 * overrides forward to a matching export of ExportedAcquisitions.dll, passing the handle as the
 * thiscall object pointer. GetSirMass2, SetSirMass2, GetCollisionEnergy and SetCollisionEnergy are
 * answered locally with 0 or false and never reach native code. Only one mass per channel is
 * forwarded, and the string getters copy the native ANSI buffer into a managed string before
 * passing the pointer to FreeCoTaskMem.
 */
using System;
using System.Runtime.InteropServices;

	namespace MSMethodClassLibrary
	{
	/// <summary>
	/// Public and derived directly from QuadAcqFunction, not from the triple quad layer that the
	/// MRM wrapper uses.
	/// </summary>
	public class QuadSIRAcqFunction : QuadAcqFunction
		{
			#region Constructor
			/// <summary>
			/// Passes IntPtr.Zero for both handles to the quad and AcquisitionFunction
			/// constructors.
			/// </summary>
			public QuadSIRAcqFunction() : this(IntPtr.Zero, IntPtr.Zero)
			{
			}

			public QuadSIRAcqFunction(IntPtr methodExpInstance, IntPtr func) 
				: base(methodExpInstance, func)
			{
			}
			#endregion

			#region Implementation
			/// <summary>
			/// Stores the new native handle in the shared field that every forwarding method reads
			/// through ExportedAcqFunctionInstance.
			/// </summary>
			public override void Init(IntPtr func)
			{
				exportedAcqFunctionInstance = CreateInstance(func);
			}

			/// <summary>
			/// Destroys the native object first and then zeroes the field, so later calls pass
			/// IntPtr.Zero instead of a handle that no longer points at a live object.
			/// </summary>
			public override void CleanUp()
			{
				DestroyInstance(exportedAcqFunctionInstance);
				exportedAcqFunctionInstance = IntPtr.Zero;
			}

			public override double GetSirMass(uint nIndex)
			{
			      // The only mass a channel has here. It is the value AddChannel takes as
			      // dParentMass.
			      return GetSirMass(ExportedAcqFunctionInstance, nIndex);
			}

			public override bool SetSirMass(uint nIndex, double dMass)
			{
				return SetSirMass(ExportedAcqFunctionInstance, nIndex, dMass);
			}

			/// <summary>
			/// There is no second mass, so this returns 0 for every nIndex without touching the
			/// handle.
			/// </summary>
			public override double GetSirMass2(uint nIndex)
			{
				return 0;
			}

			/// <summary>
			/// Always returns false and stores nothing, so callers must read false as "not set".
			/// </summary>
			public override bool SetSirMass2(uint nIndex, double dMass)
			{
				return false;
			}

			public override uint GetNumChannels()
			{
				// The signed native count is cast to uint. In an unchecked context a negative
				// count wraps to a large value.
				return (uint) GetNumChannels(ExportedAcqFunctionInstance);
			}

			public override void SetChannelDelay(uint iChannel, double dVal)
			{
				// The native setter is void, so there is no success result to return.
				SetChannelDelay(ExportedAcqFunctionInstance, iChannel, dVal);
			}

			public override double GetChannelDelay(uint iChannel)
			{
				return GetChannelDelay(ExportedAcqFunctionInstance, iChannel);
			}

			public override void SetAutoDwellFlag(uint iChannel, bool bFlag)
			{
				// The flag is marshalled with default four-byte bool marshalling.
				SetAutoDwellFlag( ExportedAcqFunctionInstance, iChannel, bFlag);
			}

			public override bool GetAutoDwellFlag(uint iChannel)
			{
				return GetAutoDwellFlag(ExportedAcqFunctionInstance, iChannel);
			}


			public override void SetChannelDwell(uint iChannel, double dVal)
			{
				// This is also a void native call, so a rejected dwell goes unreported.
				SetChannelDwell(ExportedAcqFunctionInstance, iChannel, dVal);
			}

			public override double GetChannelDwell(uint iChannel)
			{
				return GetChannelDwell( ExportedAcqFunctionInstance, iChannel);
			}


			/// <summary>
			/// Returns false without using the handle, so it gives the same answer before Init and
			/// after CleanUp.
			/// </summary>
			public override bool SetCollisionEnergy(uint iChannel, double dVal) 
			{
				return false;  // no collision energy possible...
			}

			public override double GetCollisionEnergy(uint iChannel) 
			{
				// Always 0, for every channel.
				return 0;
			}

			public override bool SetConeVoltage(uint iChannel, double dVal)
			{
				// The native cone voltage setter is void, so the true on the next line is returned
				// whatever the native side did with dVal.
				SetConeVoltage(ExportedAcqFunctionInstance,
					iChannel, dVal);
				return true;
			}

			public override double GetConeVoltage(uint iChannel)
			{
				return GetConeVoltage( ExportedAcqFunctionInstance, iChannel);
			}
			
			public override bool SetCompoundName(uint iChannel, string sCompoundName)
			{
				// The string is passed with the default ANSI marshalling.
				return SetCompoundName( ExportedAcqFunctionInstance, iChannel,
					sCompoundName);
			}
	
			public override string GetCompoundName(uint iChannel)
			{
				// Uses the static helper below, which copies the buffer and then frees it.
				return GetCompoundName( ExportedAcqFunctionInstance, iChannel);
			}

			public override bool SetCompoundFormula(uint iChannel, string sFormula)
			{
				return SetCompoundFormula(ExportedAcqFunctionInstance, iChannel,
					sFormula);
			}
	
			public override string GetCompoundFormula(uint iChannel)
			{
				return GetCompoundFormula(ExportedAcqFunctionInstance,
					iChannel);
			}
		
			public override bool SetCompoundComment(uint iChannel, string sComment)
			{
				return SetCompoundComment(ExportedAcqFunctionInstance,
					iChannel, sComment);
			}
	
			public override string GetCompoundComment(uint iChannel)
			{
				return GetCompoundComment(ExportedAcqFunctionInstance,
					iChannel);
			}
			public override void SetSpan(double dVal)
			{
				// The span is a single value for the function, not a per-channel value.
				SetSpan(ExportedAcqFunctionInstance, dVal);
			}
	
			public override double GetSpan()
			{
				return GetSpan( ExportedAcqFunctionInstance );
			}

			public override bool AddChannel(
				double dParentMass, double dDaughterMass, double dDwellTime, 
				double dInterChannelDelay, double dConeVoltage, double dCollisionEnergy,
				string sCompoundName, string sCompoundFormula, string sCompoundComment, bool autoDwellFlag)
			{
				// The native SIR AddChannel takes no daughter mass or collision energy, so those
				// two arguments are not passed. For AddChannel(500.3, 200.1, 0.1, 0.02, 30, 25,
				// ...), the native call receives 500.3, 0.1, 0.02 and 30 plus the three strings
				// and the flag; 200.1 and 25 are not passed.
				return AddChannel(ExportedAcqFunctionInstance, dParentMass,
					dDwellTime, dInterChannelDelay, dConeVoltage, sCompoundName, 
					sCompoundFormula, sCompoundComment, autoDwellFlag);
			}
			public override void RemoveAllChannels()
			{
				// Clears every channel of the native object behind the handle.
				RemoveAllChannels( ExportedAcqFunctionInstance );
			}

			public void Show(uint iFuncNumber, string title)
			{

			}
			#endregion

		    #region pInvoke
			/// <summary>
			/// A cdecl static export that wraps func and returns the handle that Init keeps.
			/// </summary>
			[DllImport("ExportedAcquisitions.dll", EntryPoint="?CreateInstance@CExportedSIRAcquisitionFunction@@SAPAV1@PAVCQuadSIRAcqFunction@@@Z", CallingConvention=CallingConvention.Cdecl)]
			public static extern IntPtr CreateInstance(IntPtr pFunc);

			[DllImport("ExportedAcquisitions.dll", EntryPoint="?DestroyInstance@CExportedSIRAcquisitionFunction@@SAXPAV1@@Z", CallingConvention=CallingConvention.Cdecl)]
			public static extern void DestroyInstance(IntPtr pThis);

			/// <summary>
			/// I1 reads the success result as a one-byte bool.
			/// </summary>
			[DllImport("ExportedAcquisitions.dll", EntryPoint="?SetSirMass@CExportedSIRAcquisitionFunction@@QAE_NIN@Z", CallingConvention=CallingConvention.ThisCall)]
			[return: MarshalAs(UnmanagedType.I1)]
			public static extern bool SetSirMass(IntPtr pThis, uint nIndex, double dMass);

			[DllImport("ExportedAcquisitions.dll", EntryPoint="?GetChannelDelay@CExportedSIRAcquisitionFunction@@QBENI@Z", CallingConvention=CallingConvention.ThisCall)]
			public static extern double GetChannelDelay(IntPtr pThis, uint channel);

			[DllImport("ExportedAcquisitions.dll", EntryPoint="?GetChannelDwell@CExportedSIRAcquisitionFunction@@QBENI@Z", CallingConvention=CallingConvention.ThisCall)]
			public static extern double GetChannelDwell(IntPtr pThis, uint channel);

			/// <summary>
			/// There is no MarshalAs attribute, so the default four-byte bool return marshalling
			/// applies.
			/// </summary>
			[DllImport("ExportedAcquisitions.dll", EntryPoint="?GetAutoDwellFlag@CExportedSIRAcquisitionFunction@@QAEHI@Z", CallingConvention=CallingConvention.ThisCall)]
			public static extern bool GetAutoDwellFlag(IntPtr pThis, uint iChannel ); 

			[DllImport("ExportedAcquisitions.dll", EntryPoint="?SetAutoDwellFlag@CExportedSIRAcquisitionFunction@@QAEXI_N@Z", CallingConvention=CallingConvention.ThisCall)]
			public static extern void SetAutoDwellFlag(IntPtr pThis, uint iChannel, bool bFlag );

			[DllImport("ExportedAcquisitions.dll", EntryPoint="?GetConeVoltage@CExportedSIRAcquisitionFunction@@QBENI@Z", CallingConvention=CallingConvention.ThisCall)]
			public static extern double GetConeVoltage(IntPtr pThis, uint channel);

			[DllImport("ExportedAcquisitions.dll", EntryPoint="?GetNumChannels@CExportedSIRAcquisitionFunction@@QBEHXZ", CallingConvention=CallingConvention.ThisCall)]
			public static extern int GetNumChannels(IntPtr pThis);

			[DllImport("ExportedAcquisitions.dll", EntryPoint="?GetSirMass@CExportedSIRAcquisitionFunction@@QBENI@Z", CallingConvention=CallingConvention.ThisCall)]
			public static extern double GetSirMass(IntPtr pThis, uint channel);

			[DllImport("ExportedAcquisitions.dll", EntryPoint="?SetChannelDelay@CExportedSIRAcquisitionFunction@@QAEXIN@Z", CallingConvention=CallingConvention.ThisCall)]
			public static extern void SetChannelDelay(IntPtr pThis, uint channel, double channel_delay);

			[DllImport("ExportedAcquisitions.dll", EntryPoint="?SetChannelDwell@CExportedSIRAcquisitionFunction@@QAEXIN@Z", CallingConvention=CallingConvention.ThisCall)]
			public static extern void SetChannelDwell(IntPtr pThis, uint channel, double dwell_time);

			/// <summary>
			/// Returns nothing, which is why the managed SetConeVoltage supplies its own true.
			/// </summary>
			[DllImport("ExportedAcquisitions.dll", EntryPoint="?SetConeVoltage@CExportedSIRAcquisitionFunction@@QAEXIN@Z", CallingConvention=CallingConvention.ThisCall)]
			public static extern void SetConeVoltage(IntPtr pThis, uint channel, double dConeVoltage);

			[DllImport("ExportedAcquisitions.dll", EntryPoint="?SetCompoundComment@CExportedSIRAcquisitionFunction@@QAE_NIPBD@Z", CallingConvention=CallingConvention.ThisCall)]
			[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SetCompoundComment(IntPtr pThis, uint channel, 
			string strText);

			[DllImport("ExportedAcquisitions.dll", EntryPoint="?SetCompoundFormula@CExportedSIRAcquisitionFunction@@QAE_NIPBD@Z", CallingConvention=CallingConvention.ThisCall)]
			[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SetCompoundFormula(IntPtr pThis, uint channel, 
			string strText);

			[DllImport("ExportedAcquisitions.dll", EntryPoint="?SetCompoundName@CExportedSIRAcquisitionFunction@@QAE_NIPBD@Z", CallingConvention=CallingConvention.ThisCall)]
			[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SetCompoundName(IntPtr pThis, uint channel, 
			string strText);

			[DllImport("ExportedAcquisitions.dll", EntryPoint="?GetSpan@CExportedSIRAcquisitionFunction@@QAENXZ", CallingConvention=CallingConvention.ThisCall)]
			public static extern double GetSpan(IntPtr pThis);

			[DllImport("ExportedAcquisitions.dll", EntryPoint="?SetSpan@CExportedSIRAcquisitionFunction@@QAEXN@Z", CallingConvention=CallingConvention.ThisCall)]
			public static extern void SetSpan(IntPtr pThis, double dVal);

			/// <summary>
			/// Eight values follow pThis, and the positional order must match the managed call
			/// above: parent mass, dwell, delay, cone voltage, the three strings, then the flag.
			/// </summary>
			[DllImport("ExportedAcquisitions.dll", EntryPoint="?AddChannel@CExportedSIRAcquisitionFunction@@QAE_NNNNNPBD00_N@Z", CallingConvention=CallingConvention.ThisCall)]
			[return: MarshalAs(UnmanagedType.I1)]
			public static extern bool AddChannel(
				  IntPtr pThis, double dParentMass, double dDwellTime, 
				 double dInterChannelDelay, double dConeVoltage,
				 string sCompoundName, string sCompoundFormula, string sCompoundComment,
                 bool autoDwellFlag);

			[DllImport("ExportedAcquisitions.dll", EntryPoint="?RemoveAllChannels@CExportedSIRAcquisitionFunction@@QAEXXZ", CallingConvention=CallingConvention.ThisCall)]
			public static extern void RemoveAllChannels(IntPtr pThis);      
	


		/// <summary>
		/// Returns a raw pointer to a native character buffer, which the public wrapper below turns
		/// into a string.
		/// </summary>
		[DllImport("ExportedAcquisitions.dll", EntryPoint="?GetCompoundName@CExportedSIRAcquisitionFunction@@QBEPBDI@Z", CallingConvention=CallingConvention.ThisCall)]
		private static extern IntPtr GetCompoundNameszString(IntPtr pThis, uint channel);

		/// <summary>
		/// The copy has to happen before FreeCoTaskMem releases the buffer. For IntPtr.Zero,
		/// PtrToStringAnsi returns null.
		/// </summary>
		public static string GetCompoundName(IntPtr pThis, uint channel)
		{

			IntPtr unmanagedPointer = GetCompoundNameszString(pThis, channel);

			string retVal = Marshal.PtrToStringAnsi(unmanagedPointer);

			FreeCoTaskMem(unmanagedPointer);

			return (retVal);
		}

		
		[DllImport("ExportedAcquisitions.dll", EntryPoint="?GetCompoundComment@CExportedSIRAcquisitionFunction@@QBEPBDI@Z", CallingConvention=CallingConvention.ThisCall)]
		private static extern IntPtr GetCompoundCommentszString(IntPtr pThis, uint channel);

		/// <summary>
		/// Follows the same fetch, copy, then release order as GetCompoundName.
		/// </summary>
		public static string GetCompoundComment(IntPtr pThis, uint channel)
		{

			IntPtr unmanagedPointer = GetCompoundCommentszString(pThis, channel);

			string retVal = Marshal.PtrToStringAnsi(unmanagedPointer);

			FreeCoTaskMem(unmanagedPointer);

			return (retVal);

		}

		[DllImport("ExportedAcquisitions.dll", EntryPoint="?GetCompoundFormula@CExportedSIRAcquisitionFunction@@QBEPBDI@Z", CallingConvention=CallingConvention.ThisCall)]
		private static extern IntPtr GetCompoundFormulaszString(IntPtr pThis, uint channel);

		/// <summary>
		/// Follows the same pattern for the formula: the copy happens first and the pointer is
		/// released after it.
		/// </summary>
		public static string GetCompoundFormula(IntPtr pThis, uint channel)
		{
			IntPtr unmanagedPointer = GetCompoundFormulaszString(pThis, channel);
			string retVal = Marshal.PtrToStringAnsi(unmanagedPointer);
			FreeCoTaskMem(unmanagedPointer);
			return (retVal);

		}
        #endregion
	}
}
