/*
 * Wraps one native MRM acquisition object. Init creates it from a native function pointer and
 * stores its handle, so Init has to run before any other member. CleanUp destroys the object and
 * resets the handle to IntPtr.Zero, so later calls pass IntPtr.Zero. Each override forwards its
 * arguments unchanged, together with that handle, to an export of ExportedAcquisitions.dll
 * declared in the pInvoke region, and the base class's first and second SIR masses map onto the
 * parent and daughter masses of a channel. The three string getters copy the returned ANSI buffer
 * into a managed string before handing the pointer to FreeCoTaskMem.
 */
using System;
using System.Runtime.InteropServices;

	namespace MSMethodClassLibrary
	{

		/// <summary>
		/// Visible only inside this assembly. The triple quad and quad layers it derives from
		/// contain only constructors, so every behaviour here comes from these overrides and from
		/// AcquisitionFunction.
		/// </summary>
		internal class QuadMRMAcqFunction : TripleQuadAcqFunction
		{
		#region Constructor
			/// <summary>
			/// Passes IntPtr.Zero for both handles through the triple quad and quad constructors to
			/// AcquisitionFunction.
			/// </summary>
			public QuadMRMAcqFunction() : this(IntPtr.Zero, IntPtr.Zero)
			{
			}

			public QuadMRMAcqFunction(IntPtr methodExpInstance, IntPtr func) 
				:  base(methodExpInstance, func)
			{
			}
			#endregion

		#region Implementation
			/// <summary>
			/// Stores the native object created around func in the shared handle field. Every
			/// forwarding method below reads that handle through ExportedAcqFunctionInstance, so
			/// this has to run before them.
			/// </summary>
			public override void Init(IntPtr func)
			{
				exportedAcqFunctionInstance = CreateInstance(func);
			}

			/// <summary>
			/// Destroys through the field itself and then zeroes it. The field therefore never
			/// keeps the address of a destroyed native object, and any forwarding call made
			/// afterwards passes IntPtr.Zero.
			/// </summary>
			public override void CleanUp()
			{
				DestroyInstance(exportedAcqFunctionInstance);
				exportedAcqFunctionInstance = IntPtr.Zero;
			}

			/// <summary>
			/// In MRM the first SIR mass of a channel is its parent mass, and GetSirMass2 returns
			/// the matching daughter mass for the same nIndex.
			/// </summary>
			public override double GetSirMass(uint nIndex)
			{
				return GetMRMParentMass(ExportedAcqFunctionInstance, nIndex);
			}

			public override bool SetSirMass(uint nIndex, double dMass)
			{
				// dMass is a double, so this call binds to the double overload of SetMRMParentMass
				// rather than the int one. The result is the native success flag.
				return SetMRMParentMass(ExportedAcqFunctionInstance, nIndex, dMass);
			}

			public override double GetSirMass2(uint nIndex)
			{
				// The second SIR mass of a channel is its daughter mass.
				return GetMRMDaughterMass(ExportedAcqFunctionInstance, nIndex);
			}

			public override bool SetSirMass2(uint nIndex, double dMass)
			{
				// dMass is a double, so this call binds to the double overload of
				// SetMRMDaughterMass.
				return SetMRMDaughterMass(ExportedAcqFunctionInstance, nIndex, dMass);
			}

			public override bool SetCollisionEnergy(uint nIndex, double dCollisionEnergy ) 
			{
				// The collision energy is stored per channel, and the native call returns whether
				// it was accepted.
				return SetMRMCollisionEnergy( ExportedAcqFunctionInstance, nIndex, dCollisionEnergy );   
			}

			public override double GetCollisionEnergy(uint iChannel) 
			{
				return GetMRMCollisionEnergy(ExportedAcqFunctionInstance, iChannel);
			}

			public override bool SetConeVoltage(uint iChannel, double dVal)
			{
				// Unlike the SIR wrapper, the native cone voltage setter returns a flag, and that
				// flag is passed back unchanged.
				return SetMRMConeVoltage(ExportedAcqFunctionInstance, iChannel,
					dVal);
			}

			public override double GetConeVoltage(uint iChannel)
			{
				return GetMRMConeVoltage(ExportedAcqFunctionInstance, iChannel);
			}

			public override uint GetNumChannels()
			{
				// The native count is a signed int. In an unchecked context a negative value
				// wraps, so -1 would become 4294967295.
				return (uint) GetNumChannels(ExportedAcqFunctionInstance);
			}
	
			public override void SetChannelDelay(uint iChannel, double dVal)
			{
				// The native setter returns nothing, so the caller gets no result telling it
				// whether the delay was accepted.
				SetChannelDelay( ExportedAcqFunctionInstance, iChannel,
					dVal);
			}
	
			public override double GetChannelDelay(uint iChannel)
			{
				return GetChannelDelay( ExportedAcqFunctionInstance, iChannel);
			}

			public override void SetChannelDwell(uint iChannel, double dVal)
			{
				// The dwell setter is also void, which leaves the caller no way to see a rejected
				// value.
				SetChannelDwell( ExportedAcqFunctionInstance, iChannel,
					dVal);
			}
	
			public override double GetChannelDwell(uint iChannel)
			{
				return GetChannelDwell( ExportedAcqFunctionInstance, iChannel);
			}

			public override void SetAutoDwellFlag(uint iChannel, bool bFlag)
			{
				// The flag is sent with default bool marshalling as a four-byte value, unlike the
				// one-byte returns marked I1 below.
				SetAutoDwellFlag( ExportedAcqFunctionInstance, iChannel,
					bFlag);
			}
	
			public override bool GetAutoDwellFlag(uint iChannel)
			{
				return GetAutoDwellFlag( ExportedAcqFunctionInstance, iChannel);
			}

			/// <summary>
			/// This is not an override, so it is reachable only through a QuadMRMAcqFunction
			/// reference. It selects the scan channel with a signed int, not a uint.
			/// </summary>
			public void SetPICScanChannel(int ScanChannel)
			{
				SetPICScanChannel( ExportedAcqFunctionInstance, ScanChannel);
			}
	
			public int GetPICScanChannel()
			{
				return GetPICScanChannel( ExportedAcqFunctionInstance);
			}

			public override bool SetCompoundName(uint iChannel, string sCompoundName)
			{
				// The compound name is passed as a string with the default ANSI marshalling of
				// DllImport.
				return SetCompoundName( ExportedAcqFunctionInstance,
					iChannel, sCompoundName);
			}
	
			public override string GetCompoundName(uint iChannel)
			{
				// Goes through the static helper further down, which frees the native buffer after
				// copying it.
				return GetCompoundName( ExportedAcqFunctionInstance, iChannel);
			}

			public override bool SetCompoundFormula(uint iChannel, string sFormula)
			{
				return SetCompoundFormula( ExportedAcqFunctionInstance,
					iChannel, sFormula);
			}
	
			public override string GetCompoundFormula(uint iChannel)
			{
				return GetCompoundFormula( ExportedAcqFunctionInstance,
					iChannel);
			}
		
			public override bool SetCompoundComment(uint iChannel, string sComment)
			{
				return SetCompoundComment( ExportedAcqFunctionInstance,
					iChannel, sComment);
			}
	
			public override string GetCompoundComment(uint iChannel)
			{
				return GetCompoundComment( ExportedAcqFunctionInstance,
					iChannel);
			}

			public override void SetSpan(double dVal)
			{
				// The span is one value for the whole function, not a per-channel value.
				SetSpan( ExportedAcqFunctionInstance, dVal);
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
				// All ten values go to the native call in one positional call, so the order must
				// match the native parameter list. The method returns whether the native side
				// added the channel.
				return AddChannel( ExportedAcqFunctionInstance,
					dParentMass, dDaughterMass, dDwellTime, 
					dInterChannelDelay, dConeVoltage, dCollisionEnergy,
					sCompoundName, sCompoundFormula, sCompoundComment,
					autoDwellFlag);
			}
			public override void RemoveAllChannels()
			{
				RemoveAllChannels( ExportedAcqFunctionInstance );
			}

			public void Show(uint iFuncNumber, string title)
			{
			}
		#endregion
		#region pInvoke
			/// <summary>
			/// A cdecl static export that wraps the native function pointer and returns the handle
			/// that Init stores.
			/// </summary>
			[DllImport("ExportedAcquisitions.dll", EntryPoint="?CreateInstance@CExportedMRMAcquisitionFunction@@SAPAV1@PAVCQuadMRMAcqFunction@@@Z", CallingConvention=CallingConvention.Cdecl)]
			public static extern IntPtr CreateInstance(IntPtr pFunc);

			/// <summary>
			/// Takes the handle that CreateInstance returned.
			/// </summary>
			[DllImport("ExportedAcquisitions.dll", EntryPoint="?DestroyInstance@CExportedMRMAcquisitionFunction@@SAXPAV1@@Z", CallingConvention=CallingConvention.Cdecl)]
			public static extern void DestroyInstance(IntPtr pThis);  

			/// <summary>
			/// With ThisCall, pThis is passed as the native object pointer and the remaining
			/// arguments follow it.
			/// </summary>
			[DllImport("ExportedAcquisitions.dll", EntryPoint="?GetChannelDelay@CExportedMRMAcquisitionFunction@@QBENI@Z", CallingConvention=CallingConvention.ThisCall)]
			public static extern double GetChannelDelay(IntPtr pThis, uint iChannel );
	
			[DllImport("ExportedAcquisitions.dll", EntryPoint="?GetChannelDwell@CExportedMRMAcquisitionFunction@@QBENI@Z", CallingConvention=CallingConvention.ThisCall)]
			public static extern double GetChannelDwell(IntPtr pThis, uint iChannel );

			/// <summary>
			/// There is no MarshalAs attribute here, so the default four-byte bool return
			/// marshalling applies.
			/// </summary>
			[DllImport("ExportedAcquisitions.dll", EntryPoint="?GetAutoDwellFlag@CExportedMRMAcquisitionFunction@@QAEHI@Z", CallingConvention=CallingConvention.ThisCall)]
			public static extern bool GetAutoDwellFlag(IntPtr pThis, uint iChannel ); 

			[DllImport("ExportedAcquisitions.dll", EntryPoint="?SetAutoDwellFlag@CExportedMRMAcquisitionFunction@@QAEXI_N@Z", CallingConvention=CallingConvention.ThisCall)]
			public static extern void SetAutoDwellFlag(IntPtr pThis, uint iChannel, bool bFlag );

			[DllImport("ExportedAcquisitions.dll", EntryPoint="?GetPICScanChannel@CExportedMRMAcquisitionFunction@@QAEHXZ", CallingConvention=CallingConvention.ThisCall)]
			public static extern int GetPICScanChannel(IntPtr pThis); 

			[DllImport("ExportedAcquisitions.dll", EntryPoint="?SetPICScanChannel@CExportedMRMAcquisitionFunction@@QAEXH@Z", CallingConvention=CallingConvention.ThisCall)]
			public static extern void SetPICScanChannel(IntPtr pThis, int ScanChannel );

		[DllImport("ExportedAcquisitions.dll", EntryPoint="?GetMRMCollisionEnergy@CExportedMRMAcquisitionFunction@@QBENI@Z", CallingConvention=CallingConvention.ThisCall)]
		public static extern double GetMRMCollisionEnergy(IntPtr pThis, uint iChannel);

		[DllImport("ExportedAcquisitions.dll", EntryPoint="?GetMRMConeVoltage@CExportedMRMAcquisitionFunction@@QBENI@Z", CallingConvention=CallingConvention.ThisCall)]
		public static extern double GetMRMConeVoltage(IntPtr pThis, uint iChannel);

		[DllImport("ExportedAcquisitions.dll", EntryPoint="?GetMRMDaughterMass@CExportedMRMAcquisitionFunction@@QBENI@Z", CallingConvention=CallingConvention.ThisCall)]
		public static extern double GetMRMDaughterMass(IntPtr pThis, uint iChannel);

		[DllImport("ExportedAcquisitions.dll", EntryPoint="?GetMRMParentMass@CExportedMRMAcquisitionFunction@@QBENI@Z", CallingConvention=CallingConvention.ThisCall)]
		public static extern double GetMRMParentMass(IntPtr pThis, uint iChannel);

		[DllImport("ExportedAcquisitions.dll", EntryPoint="?GetNumChannels@CExportedMRMAcquisitionFunction@@QBEHXZ", CallingConvention=CallingConvention.ThisCall)]
		public static extern int GetNumChannels(IntPtr pThis);

		[DllImport("ExportedAcquisitions.dll", EntryPoint="?SetChannelDelay@CExportedMRMAcquisitionFunction@@QAEXIN@Z", CallingConvention=CallingConvention.ThisCall)]
		public static extern void SetChannelDelay(IntPtr pThis, uint iChannel, double dVal );

		[DllImport("ExportedAcquisitions.dll", EntryPoint="?SetChannelDwell@CExportedMRMAcquisitionFunction@@QAEXIN@Z", CallingConvention=CallingConvention.ThisCall)]
		public static extern void SetChannelDwell(IntPtr pThis, uint iChannel, double dVal );

		/// <summary>
		/// I1 makes the marshaller read a one-byte bool result instead of the default four-byte
		/// value.
		/// </summary>
		[DllImport("ExportedAcquisitions.dll", EntryPoint="?SetMRMCollisionEnergy@CExportedMRMAcquisitionFunction@@QAE_NIN@Z", CallingConvention=CallingConvention.ThisCall)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SetMRMCollisionEnergy(IntPtr pThis, uint iChannel, double dVal);

		[DllImport("ExportedAcquisitions.dll", EntryPoint="?SetMRMConeVoltage@CExportedMRMAcquisitionFunction@@QAE_NIN@Z", CallingConvention=CallingConvention.ThisCall)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SetMRMConeVoltage(IntPtr pThis, uint iChannel, double dVal);

		[DllImport("ExportedAcquisitions.dll", EntryPoint="?SetMRMDaughterMass@CExportedMRMAcquisitionFunction@@QAE_NIN@Z", CallingConvention=CallingConvention.ThisCall)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SetMRMDaughterMass(IntPtr pThis, uint iChannel, double dVal);

		/// <summary>
		/// A separate export taking an int mass. C# chooses between this and the double overload by
		/// argument type, so only an int argument binds here.
		/// </summary>
		[DllImport("ExportedAcquisitions.dll", EntryPoint="?SetMRMDaughterMass@CExportedMRMAcquisitionFunction@@QAE_NIH@Z", CallingConvention=CallingConvention.ThisCall)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SetMRMDaughterMass(IntPtr pThis, uint iChannel, int iVal);

		[DllImport("ExportedAcquisitions.dll", EntryPoint="?SetMRMParentMass@CExportedMRMAcquisitionFunction@@QAE_NIN@Z", CallingConvention=CallingConvention.ThisCall)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SetMRMParentMass(IntPtr pThis, uint iChannel, double dVal);

		/// <summary>
		/// The same int-versus-double overload choice applies to the parent mass.
		/// </summary>
		[DllImport("ExportedAcquisitions.dll", EntryPoint="?SetMRMParentMass@CExportedMRMAcquisitionFunction@@QAE_NIH@Z", CallingConvention=CallingConvention.ThisCall)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SetMRMParentMass(IntPtr pThis, uint iChannel, int iVal);

		[DllImport("ExportedAcquisitions.dll", EntryPoint="?SetCompoundComment@CExportedMRMAcquisitionFunction@@QAE_NIPBD@Z", CallingConvention=CallingConvention.ThisCall)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SetCompoundComment(IntPtr pThis, uint channel, 
			string strText);

		[DllImport("ExportedAcquisitions.dll", EntryPoint="?SetCompoundFormula@CExportedMRMAcquisitionFunction@@QAE_NIPBD@Z", CallingConvention=CallingConvention.ThisCall)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SetCompoundFormula(IntPtr pThis, uint channel, 
			string strText);

		[DllImport("ExportedAcquisitions.dll", EntryPoint="?SetCompoundName@CExportedMRMAcquisitionFunction@@QAE_NIPBD@Z", CallingConvention=CallingConvention.ThisCall)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SetCompoundName(IntPtr pThis, uint channel, 
			string strText);

		[DllImport("ExportedAcquisitions.dll", EntryPoint="?GetSpan@CExportedMRMAcquisitionFunction@@QAENXZ", CallingConvention=CallingConvention.ThisCall)]
		public static extern double GetSpan(IntPtr pThis);

		[DllImport("ExportedAcquisitions.dll", EntryPoint="?SetSpan@CExportedMRMAcquisitionFunction@@QAEXN@Z", CallingConvention=CallingConvention.ThisCall)]
		public static extern void SetSpan(IntPtr pThis, double dVal);

		/// <summary>
		/// The string parameters marshal as ANSI. autoDwellFlag has no MarshalAs, so it goes across
		/// as a four-byte bool.
		/// </summary>
		[DllImport("ExportedAcquisitions.dll", EntryPoint="?AddChannel@CExportedMRMAcquisitionFunction@@QAE_NNNNNNNPBD00_N@Z", CallingConvention=CallingConvention.ThisCall)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool AddChannel(
			IntPtr pThis, double dParentMass, double dDaughterMass, double dDwellTime, 
			double dInterChannelDelay, double dConeVoltage, double dCollisionEnergy,
			string sCompoundName, string sCompoundFormula, string sCompoundComment, bool autoDwellFlag);

		[DllImport("ExportedAcquisitions.dll", EntryPoint="?RemoveAllChannels@CExportedMRMAcquisitionFunction@@QAEXXZ", CallingConvention=CallingConvention.ThisCall)]
		public static extern void RemoveAllChannels(IntPtr pThis);    

		/// <summary>
		/// Returns a raw pointer to a native character buffer. The public GetCompoundName below
		/// wraps this call.
		/// </summary>
		[DllImport("ExportedAcquisitions.dll", EntryPoint="?GetCompoundName@CExportedMRMAcquisitionFunction@@QBEPBDI@Z", CallingConvention=CallingConvention.ThisCall)]
		private static extern IntPtr GetCompoundNameszString(IntPtr pThis, uint channel);

		public static string GetCompoundName(IntPtr pThis, uint channel)
		{

			IntPtr unmanagedPointer = GetCompoundNameszString(pThis, channel);

			// PtrToStringAnsi copies the text up to the first null character. For IntPtr.Zero it
			// returns null, so a missing name comes back as null.
			string retVal = Marshal.PtrToStringAnsi(unmanagedPointer);

			// This must come after the copy, because PtrToStringAnsi reads the buffer that this
			// call releases.
			FreeCoTaskMem(unmanagedPointer);

			return (retVal);

		}

		
		[DllImport("ExportedAcquisitions.dll", EntryPoint="?GetCompoundComment@CExportedMRMAcquisitionFunction@@QBEPBDI@Z", CallingConvention=CallingConvention.ThisCall)]
		private static extern IntPtr GetCompoundCommentszString(IntPtr pThis, uint channel);

		/// <summary>
		/// Follows the same steps as GetCompoundName: fetch the pointer, copy it as ANSI, then
		/// release it.
		/// </summary>
		public static string GetCompoundComment(IntPtr pThis, uint channel)
		{

			IntPtr unmanagedPointer = GetCompoundCommentszString(pThis, channel);

			string retVal = Marshal.PtrToStringAnsi(unmanagedPointer);

			FreeCoTaskMem(unmanagedPointer);

			return (retVal);

		}

		[DllImport("ExportedAcquisitions.dll", EntryPoint="?GetCompoundFormula@CExportedMRMAcquisitionFunction@@QBEPBDI@Z", CallingConvention=CallingConvention.ThisCall)]
		private static extern IntPtr GetCompoundFormulaszString(IntPtr pThis, uint channel);

		/// <summary>
		/// Follows the same copy-then-release order as the other two string getters.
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
