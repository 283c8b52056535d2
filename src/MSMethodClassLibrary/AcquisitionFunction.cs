/*
 * Wraps a native acquisition function from an unmanaged library so that managed code can read and
 * change its settings. Each instance holds three raw pointers: the native function, a native
 * wrapper object that Init creates around it, and the experiment that owns it. Every property
 * passes the wrapper pointer to a P/Invoke entry and caches nothing. Subclasses supply the
 * per-channel operations. The static CreateFunction factory reads the native function type and
 * picks QuadSIRAcqFunction, QuadMRMAcqFunction or UnknownAcqFunction. The wrapper must be released
 * through Dispose or CleanUp, and Clone and the instance CreateFunction both build new objects
 * that share this one's experiment pointer.
 */
namespace MSMethodClassLibrary
{
    /// <summary>
    /// Base class for Acquisition 
    /// functions - each function will
    /// be a pure virtual for each type 
    /// </summary>
    public abstract class AcquisitionFunction
    {
        /// <summary>
        /// Every DllImport in this class resolves against this file name. The library is loaded on
        /// the first native call, normally the CreateInstance made by Init during construction. A
        /// missing DLL therefore fails there with DllNotFoundException, and a missing export fails
        /// with EntryPointNotFoundException.
        /// </summary>
        public const string DLL_NAME = "ExportedAcquisitions.dll";

        /// <summary>
        /// Raw pointer to the native acquisition function itself, as handed to the constructor. The
        /// instance properties never use it; they go through the wrapper handle instead. CleanUp
        /// does not release it.
        /// </summary>
        private System.IntPtr acqFunction = default(System.IntPtr);

        /// <summary>
        /// Pointer to the native function
        /// </summary>
        public System.IntPtr AcqFuncThisPtr
        {
            get { return acqFunction; }
            // Storing a new pointer here does not rebuild the wrapper. exportedAcqFunctionInstance
            // still wraps whatever function Init received, so the properties keep reading that one
            // until Init is called with the new pointer.
            set { acqFunction = value; }
        }

        /// <summary>
        /// Pointer to the exported acqfunction
        /// </summary>
        public System.IntPtr ExportedAcqFunctionInstance
        {
            // This is the handle that every property below passes as pThis. The setter stores the
            // handle as given and does not destroy the previous one; CleanUp later destroys
            // whichever handle is stored at that time.
            get { return exportedAcqFunctionInstance; }
            set { exportedAcqFunctionInstance = value; }
        }

        /// <summary>
        /// Function Type : safety only
        /// </summary>
        public MassSpectrometerClassLibrary.MSDefinitions.FunctionType FunctionType
        {
            // The native call returns an int that is cast straight to the enum with no range
            // check. A value the enum does not define comes back as that numeric value rather than
            // throwing.
            get { return (MassSpectrometerClassLibrary.MSDefinitions.FunctionType)GetFunctionType(exportedAcqFunctionInstance); }
        }

        /// <summary>
        /// Start time
        /// </summary>
        public double FunctionStartTime
        {
            // Each get and set is a native round trip on the wrapper, so the value reflects the
            // native object's current state rather than a managed copy. After CleanUp the handle
            // passed here is IntPtr.Zero.
            get { return GetStartTime(exportedAcqFunctionInstance); }
            set { SetStartTime(exportedAcqFunctionInstance, value); }
        }

        /// <summary>
        /// End time
        /// </summary>
        public double FunctionEndTime
        {
            // No check against FunctionStartTime is made on the managed side; any ordering between
            // start and end times is left to the native setter.
            get { return GetEndTime(exportedAcqFunctionInstance); }
            set { SetEndTime(exportedAcqFunctionInstance, value); }
        }

        /// <summary>
        /// Period
        /// </summary>
        public double FunctionScanTime
        {
            // This property goes through GetScanTime and SetScanTime only. SetCycleTime is a
            // distinct native entry with no property of its own.
            get { return GetScanTime(exportedAcqFunctionInstance); }
            set { SetScanTime(exportedAcqFunctionInstance, value); }
        }
        /// <summary>
        /// Start Mass
        /// </summary>
        public double FunctionStartMass
        {
            // The mass range is not validated here. A start mass above FunctionEndMass is passed
            // through unchanged to the native setter.
            get { return GetStartMass(exportedAcqFunctionInstance); }
            set { SetStartMass(exportedAcqFunctionInstance, value); }
        }

        /// <summary>
        /// End Mass
        /// </summary>
        public double FunctionEndMass
        {
            get { return GetEndMass(exportedAcqFunctionInstance); }
            set { SetEndMass(exportedAcqFunctionInstance, value); }
        }

        /// <summary>
        /// Ion Mode
        /// </summary>
        public MassSpectrometerClassLibrary.MSDefinitions.InstrumentIonMode FunctionIonMode
        {
            // The enum crosses the boundary as its underlying integer, so each managed
            // InstrumentIonMode value carries the meaning of the native value with the same
            // number.
            get { return GetIonMode(exportedAcqFunctionInstance); }
            set { SetIonMode(exportedAcqFunctionInstance, value); }
        }

        /// <summary>
        /// Polarity
        /// </summary>
        public MassSpectrometerClassLibrary.MSDefinitions.Polarity FunctionPolarity
        {
            // Polarity is marshaled the same way as the ion mode, as the enum's underlying integer
            // in both directions.
            get { return GetPolarity(exportedAcqFunctionInstance); }
            set { SetPolarity(exportedAcqFunctionInstance, value); }
        }

        /// <summary>
        /// Channel count
        /// </summary>
        public uint ChannelCount
        {
            // This count is read-only and comes from the wrapper in the base class.
            // GetCompoundNames instead counts channels through the abstract GetNumChannels that
            // each subclass implements.
            get { return GetChannelCount(exportedAcqFunctionInstance); }
        }

        /// <summary>
        /// Wrapper handle produced by Init from the native function and released by CleanUp. It is
        /// protected, so subclasses can pass it directly to their own native calls.
        /// </summary>
        protected System.IntPtr exportedAcqFunctionInstance = default(System.IntPtr);
        /// <summary>
        /// Owning experiment pointer, which this class sets only in its constructor.
        /// CreateFunction(FunctionType) asks this experiment for a new native function, and Clone
        /// hands the pointer on to the copy, so related functions point at the same experiment.
        /// </summary>
        protected System.IntPtr exportedAcqExperimentInstance = default(System.IntPtr);

        /// <summary>
        /// With no arguments both pointers are IntPtr.Zero and Init still runs, so CreateInstance
        /// is called with a null function pointer. What that yields is decided by the native
        /// library.
        /// </summary>
        public AcquisitionFunction() : this(System.IntPtr.Zero, System.IntPtr.Zero)
        {
        }
        /// <summary>
        /// The fields are assigned before Init because Init is virtual. A subclass override runs
        /// here, before the subclass constructor body, so it can already see acqFunction and the
        /// experiment pointer but nothing the subclass constructor itself sets.
        /// </summary>
        public AcquisitionFunction(System.IntPtr methodExpInstance, System.IntPtr func)
        {
            acqFunction = func;
            exportedAcqExperimentInstance = methodExpInstance;
            Init(func);
        }

        /// <summary>
        /// Init the
        /// acquisition function
        /// </summary>
        public virtual void Init(System.IntPtr func)
        {
            // Call CleanUp before calling Init again on a live instance. This assignment replaces
            // the stored handle, and only the stored handle is ever destroyed.
            exportedAcqFunctionInstance = CreateInstance(func);
        }

        /// <summary>
        /// Deallocate memory, cleanup
        /// </summary>
        public virtual void Dispose()
        {
            // This class declares no finalizer and does not list IDisposable among its bases. The
            // native wrapper is released only when a caller invokes Dispose or CleanUp explicitly.
            CleanUp();
        }

        /// <summary>
        /// init internal items
        /// </summary>
        public virtual void CleanUp()
        {
            // Only the wrapper is destroyed; the native function in acqFunction and the experiment
            // are left alone. Zeroing the field afterwards means a second CleanUp passes
            // IntPtr.Zero to DestroyInstance, not the already freed pointer.
            DestroyInstance(exportedAcqFunctionInstance);
            exportedAcqFunctionInstance = System.IntPtr.Zero;
        }

        #region Abstract Methods
        /// <summary>
        /// Create a specific type of AcquisitionFunction using the FunctionType
        /// </summary>
        public virtual AcquisitionFunction CreateFunction(MassSpectrometerClassLibrary.MSDefinitions.FunctionType funcType)
        {
            // This works in two steps. First the experiment creates a native function of funcType;
            // then the static factory wraps it, reading the type back from the new function to
            // choose the subclass. If the experiment returns IntPtr.Zero the factory returns null,
            // so callers must handle a null result.
            System.IntPtr newFunc = CreateFunction(exportedAcqExperimentInstance, funcType);
            return CreateFunction(exportedAcqExperimentInstance, newFunc);
        }

        /// <summary>
        /// Uses the the current state of the instance to create a deep copy
        /// </summary>
        public virtual AcquisitionFunction Clone()
        {
            // The native Clone returns a new native function pointer, not a wrapper. The factory
            // wraps it in a fresh object of the subclass matching the clone's type, with its own
            // wrapper handle. A zero pointer again yields null.
            System.IntPtr clonedFunc = Clone(exportedAcqFunctionInstance);
            return CreateFunction(exportedAcqExperimentInstance, clonedFunc);
        }

        /// <summary>
        /// SIR
        /// </summary>
        public abstract double GetSirMass(uint nIndex);
        /// <summary>
        /// Set SIR
        /// </summary>
        public abstract bool SetSirMass(uint nIndex, double dMass);

        /// <summary>
        /// SIR2
        /// </summary>
        public abstract double GetSirMass2(uint nIndex);
        /// <summary>
        /// SetSIR2
        /// </summary>
        public abstract bool SetSirMass2(uint nIndex, double dMass);

        /// <summary>
        /// Set Channel Delay
        /// </summary>
        public abstract void SetChannelDelay(uint iChannel, double dVal);

        /// <summary>
        /// Get Channel Delay
        /// </summary>
        public abstract double GetChannelDelay(uint iChannel);

        /// <summary>
        /// Set Channel Dwell
        /// </summary>
        public abstract void SetChannelDwell(uint iChannel, double dVal);

        /// <summary>
        /// Get Channel Dwell
        /// </summary>
        public abstract double GetChannelDwell(uint iChannel);

        /// <summary>
        /// Set Auto Dwell Flag for a Channel
        /// </summary>
        /// <param name="iChannel">Index of the Channel</param>
        /// <param name="bFlag">Auto Dwell Flag</param>
        public abstract void SetAutoDwellFlag(uint iChannel, bool bFlag);

        /// <summary>
        /// Get Auto Dwell Flag For a Channel
        /// </summary>
        /// <param name="iChannel">Index of the Channel</param>
        /// <returns>Auto Dwell Flag of the given Channel</returns>
        public abstract bool GetAutoDwellFlag(uint iChannel);

        /// <summary>
        /// Set Collision Energy
        /// </summary>
        public abstract bool SetCollisionEnergy(uint iChannel, double dVal);

        /// <summary>
        /// Get Collision Energy
        /// </summary>
        public abstract double GetCollisionEnergy(uint iChannel);

        /// <summary>
        /// Set Cone Voltage
        /// </summary>
        public abstract bool SetConeVoltage(uint iChannel, double dVal);

        /// <summary>
        /// Get Cone Voltage
        /// </summary>
        public abstract double GetConeVoltage(uint iChannel);

        /// <summary>
        /// Set compound name
        /// </summary>
        public abstract bool SetCompoundName(uint iChannel, string sCompoundName);

        /// <summary>
        /// Get compound name
        /// </summary>
        public abstract string GetCompoundName(uint iChannel);

        /// <summary>
        /// Set compound formula
        /// </summary>
        public abstract bool SetCompoundFormula(uint iChannel, string sFormula);

        /// <summary>
        /// Get compound formula
        /// </summary>
        public abstract string GetCompoundFormula(uint iChannel);

        /// <summary>
        /// Set compound comment
        /// </summary>
        public abstract bool SetCompoundComment(uint iChannel, string sComment);

        /// <summary>
        /// Get compound comment
        /// </summary>
        public abstract string GetCompoundComment(uint iChannel);

        /// <summary>
        /// Set Span
        /// </summary>
        public abstract void SetSpan(double dVal);
        /// <summary>
        /// Get Span
        /// </summary>
        public abstract double GetSpan();

        /// <summary>
        /// Get number of channels
        /// </summary>
        public abstract uint GetNumChannels();

        /// <summary>
        /// Add Channel
        /// </summary>
        public abstract bool AddChannel(double dParentMass, double dDaughterMass, double dDwellTime, double dInterChannelDelay, double dConeVoltage, double dCollisionEnergy, string sCompoundName, string sCompoundFormula, string sCompoundComment, bool autoDwellFlag);

        /// <summary>
        /// Remove all channels
        /// </summary>
        public abstract void RemoveAllChannels();
        #endregion


        #region Native Imports
        /// <summary>
        /// Base C/C++ DLL Methods are below for access to the
        /// private member functions of the base class
        /// </summary>
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?CreateInstance@CExportedAcquisitionFunction@@SAPAV1@PAVCAcquisitionFunction@@@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern System.IntPtr CreateInstance(System.IntPtr pFunc);

        /// <summary>
        /// Releases a wrapper made by CreateInstance. Both CleanUp and the factory's short-lived
        /// type-reading wrapper use it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?DestroyInstance@CExportedAcquisitionFunction@@SAXPAV1@@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void DestroyInstance(System.IntPtr pThis);

        /// <summary>
        /// Entries declared ThisCall take the native object as their first argument, so pThis must
        /// be a wrapper handle from CreateInstance; the two Cdecl entries above are static native
        /// members and take no object. Each EntryPoint is the export's decorated C++ name and must
        /// match the DLL exactly.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetAcquisitionFunction@CExportedAcquisitionFunction@@QAEXPAVCAcquisitionFunction@@@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetAcquisitionFunction(System.IntPtr pThis, System.IntPtr pFunc);

        /// <summary>
        /// Returns a native function pointer, not a wrapper; the instance Clone turns it into a
        /// managed object through the factory.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?Clone@CExportedAcquisitionFunction@@QAEPAVCAcquisitionFunction@@XZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern System.IntPtr Clone(System.IntPtr pThis);

        /// <summary>
        /// Unlike its neighbours, this is a member of the native experiment class. Here pThis must
        /// be the experiment pointer held in exportedAcqExperimentInstance, never a function
        /// wrapper.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?CreateFunction@CExportedAcquisitionExperiment@@QAEPAVCAcquisitionFunction@@W4FunctionType@@@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern System.IntPtr CreateFunction(System.IntPtr pThis, MassSpectrometerClassLibrary.MSDefinitions.FunctionType ftType);

        /// <summary>
        /// The native return is a one-byte bool, so the I1 marshaling is needed. Without it the
        /// marshaler would read a four-byte BOOL and could take stray bytes as true.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?CopyFunction@CExportedAcquisitionFunction@@QAE_NPBVCAcquisitionFunction@@@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        public static extern bool CopyFunction(System.IntPtr pThis, System.IntPtr pFunction);

        /// <summary>
        /// This entry is private because it hands back a raw pointer; Describe is the public entry
        /// that turns it into a managed string.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?Describe@CExportedAcquisitionFunction@@QAE?AVCString@@XZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        private static extern System.IntPtr DescribeSzString(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetAcquisitionType@CExportedAcquisitionFunction@@QAEHXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern int GetAcquisitionType(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetChannelCount@CExportedAcquisitionFunction@@QBEIXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern uint GetChannelCount(System.IntPtr pThis);

        /// <summary>
        /// Declared bool without MarshalAs, so the default four-byte Win32 BOOL marshaling applies
        /// and any nonzero native result reads as true. The same holds for GetUsePeakParking,
        /// Initialise, InitialiseWizardData, Read, Save, Setup, SetResolution, SetNumChannels,
        /// isFunctionOn and isPeakDisplayTuneMode.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetEDCMaximumMode@CExportedAcquisitionFunction@@QAEHXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern bool GetEDCMaximumMode(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetEndMass@CExportedAcquisitionFunction@@QAENXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern double GetEndMass(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetEndTime@CExportedAcquisitionFunction@@QAENXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern double GetEndTime(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetFiringRate@CExportedAcquisitionFunction@@QBEHXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern int GetFiringRate(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetFunctionExtension@CExportedAcquisitionFunction@@QBE?AV?$CountedPointer@VCFunctionExtension@@@@XZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern System.IntPtr GetFunctionExtension(System.IntPtr pThis);

        /// <summary>
        /// Returns a plain int; the FunctionType property and the static factory cast it to the
        /// enum themselves.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetFunctionType@CExportedAcquisitionFunction@@QAE?AW4FunctionType@@XZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern int GetFunctionType(System.IntPtr pThis);

        
        /// <summary>
        /// Unlike GetFunctionType, this entry returns the enum directly, marshaled from its
        /// underlying integer.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetIonMode@CExportedAcquisitionFunction@@QAE?AW4InstrumentIonMode@@XZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern MassSpectrometerClassLibrary.MSDefinitions.InstrumentIonMode GetIonMode(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetLaserEnergy@CExportedAcquisitionFunction@@QBEHXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern int GetLaserEnergy(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetLaserType@CExportedAcquisitionFunction@@QBEHXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern int GetLaserType(System.IntPtr pThis);

        /// <summary>
        /// One-byte native bool, hence I1, as with CopyFunction, HasMultipleChannels and the other
        /// entries marked the same way.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetLockMassFunction@CExportedAcquisitionFunction@@QAE_NXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        public static extern bool GetLockMassFunction(System.IntPtr pThis);

        /// <summary>
        /// Hands back a raw pointer rather than a string. Nothing in this class converts it, so
        /// callers receive the pointer as is, as they do from GetProbeRampMethod.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetPatternFilename@CExportedAcquisitionFunction@@QAE?AVCString@@XZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern System.IntPtr GetPatternFilename(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetPeakParkingPortNumber@CExportedAcquisitionFunction@@QAEHXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern int GetPeakParkingPortNumber(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetPeakParkingPulseWidth@CExportedAcquisitionFunction@@QAEHXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern int GetPeakParkingPulseWidth(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetPlateSpeed@CExportedAcquisitionFunction@@QBEHXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern int GetPlateSpeed(System.IntPtr pThis);
        
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetPolarity@CExportedAcquisitionFunction@@QAE?AW4Polarity@@XZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern MassSpectrometerClassLibrary.MSDefinitions.Polarity GetPolarity(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetProbeRampMethod@CExportedAcquisitionFunction@@QAE?AVCString@@XZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern System.IntPtr GetProbeRampMethod(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetReferenceCentroidAverage@CExportedAcquisitionFunction@@QAEHXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern int GetReferenceCentroidAverage(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetReferenceCollisionEnergy@CExportedAcquisitionFunction@@QBENXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern double GetReferenceCollisionEnergy(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetReferenceConeVoltage@CExportedAcquisitionFunction@@QAENXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern double GetReferenceConeVoltage(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetReferenceRepeatFrequency@CExportedAcquisitionFunction@@QAENXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern double GetReferenceRepeatFrequency(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetReferenceScanTime@CExportedAcquisitionFunction@@QAENXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern double GetReferenceScanTime(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetReferenceSetMass@CExportedAcquisitionFunction@@QBENXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern double GetReferenceSetMass(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetScanTime@CExportedAcquisitionFunction@@QBENXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern double GetScanTime(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetStartMass@CExportedAcquisitionFunction@@QAENXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern double GetStartMass(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetStartTime@CExportedAcquisitionFunction@@QAENXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern double GetStartTime(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetUsePeakParking@CExportedAcquisitionFunction@@QAEHXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern bool GetUsePeakParking(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?HasMultipleChannels@CExportedAcquisitionFunction@@QBE_NXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        public static extern bool HasMultipleChannels(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?Initialise@CExportedAcquisitionFunction@@QAEHXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern bool Initialise(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?InitialiseWizardData@CExportedAcquisitionFunction@@QAEHXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern bool InitialiseWizardData(System.IntPtr pThis);

        /// <summary>
        /// strFileName is passed by reference. The marshaler converts it to a native string for the
        /// call and copies a string back into the managed variable afterwards.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?Read@CExportedAcquisitionFunction@@QAEHAAVCString@@I_N@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern bool Read(System.IntPtr pThis, ref string strFileName, uint nFunctionNumber, bool bFlushNotClose);

        /// <summary>
        /// Same by-reference string handling as Read, so strFileName may hold a different value
        /// after the call returns.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?Save@CExportedAcquisitionFunction@@QAEHAAVCString@@I@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern bool Save(System.IntPtr pThis, ref string strFileName, uint nFunctionNumber);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetAcquisitionType@CExportedAcquisitionFunction@@QAEXH@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetAcquisitionType(System.IntPtr pThis, int val);

        /// <summary>
        /// These static overloads share names with the abstract per-channel instance methods. C#
        /// tells them apart by the leading IntPtr, so a subclass can implement
        /// SetChannelDelay(uint, double) by calling this one with the wrapper handle.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetChannelDelay@CExportedAcquisitionFunction@@QAEXIN@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetChannelDelay(System.IntPtr pThis, uint channel, double channel_delay);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetChannelDwell@CExportedAcquisitionFunction@@QAEXIN@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetChannelDwell(System.IntPtr pThis, uint channel, double dwell_time);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetCycleTime@CExportedAcquisitionFunction@@QAEXN@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetCycleTime(System.IntPtr pThis, double cycle_time);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetEndMass@CExportedAcquisitionFunction@@QAEXN@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetEndMass(System.IntPtr pThis, double dEndMass);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetEndTime@CExportedAcquisitionFunction@@QAEXN@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetEndTime(System.IntPtr pThis, double dEndTime);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetFiringRate@CExportedAcquisitionFunction@@QAEXH@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetFiringRate(System.IntPtr pThis, int val);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetFunctionExtension@CExportedAcquisitionFunction@@QAEXV?$CountedPointer@VCFunctionExtension@@@@@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetFunctionExtension(System.IntPtr pThis, System.IntPtr pFunctionExtension);

        /// <summary>
        /// Takes the type as an int, so callers cast a FunctionType value; GetFunctionType is
        /// declared the same way on the way back.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetFunctionType@CExportedAcquisitionFunction@@QAEXW4FunctionType@@@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetFunctionType(System.IntPtr pThis, int nFunctionType);


        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetIonMode@CExportedAcquisitionFunction@@QAEXW4InstrumentIonMode@@@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetIonMode(System.IntPtr pThis, MassSpectrometerClassLibrary.MSDefinitions.InstrumentIonMode nIonMode);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetLCMPLockMassFunction@CExportedAcquisitionFunction@@QAEX_N@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetLCMPLockMassFunction(System.IntPtr pThis, bool bLockMass);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetLaserEnergy@CExportedAcquisitionFunction@@QAEXH@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetLaserEnergy(System.IntPtr pThis, int val);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetLaserType@CExportedAcquisitionFunction@@QAEXH@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetLaserType(System.IntPtr pThis, int val);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetLockMassFunction@CExportedAcquisitionFunction@@QAEX_N@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetLockMassFunction(System.IntPtr pThis, bool bLockMassFunc);

        /// <summary>
        /// The managed string is passed by value and marshaled for the duration of the call only;
        /// no value comes back into it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetPatternFilename@CExportedAcquisitionFunction@@QAEXVCString@@@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetPatternFilename(System.IntPtr pThis, string val);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetPeakParkingPortNumber@CExportedAcquisitionFunction@@QAEXH@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetPeakParkingPortNumber(System.IntPtr pThis, int val);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetPeakParkingPulseWidth@CExportedAcquisitionFunction@@QAEXH@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetPeakParkingPulseWidth(System.IntPtr pThis, int val);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetPlateSpeed@CExportedAcquisitionFunction@@QAEXH@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetPlateSpeed(System.IntPtr pThis, int val);
        
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetPolarity@CExportedAcquisitionFunction@@QAEXW4Polarity@@@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetPolarity(System.IntPtr pThis, MassSpectrometerClassLibrary.MSDefinitions.Polarity nPolarity);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetProbeRampMethod@CExportedAcquisitionFunction@@QAEXVCString@@@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetProbeRampMethod(System.IntPtr pThis, string cstrNewProbeMethod);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetReferenceCentroidAverage@CExportedAcquisitionFunction@@QAEXH@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetReferenceCentroidAverage(System.IntPtr pThis, int val);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetReferenceCollisionEnergy@CExportedAcquisitionFunction@@QAEXN@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetReferenceCollisionEnergy(System.IntPtr pThis, double val);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetReferenceConeVoltage@CExportedAcquisitionFunction@@QAEXN@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetReferenceConeVoltage(System.IntPtr pThis, double val);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetReferenceRepeatFrequency@CExportedAcquisitionFunction@@QAEXN@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetReferenceRepeatFrequency(System.IntPtr pThis, double val);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetReferenceScanTime@CExportedAcquisitionFunction@@QAEXN@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetReferenceScanTime(System.IntPtr pThis, double val);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetReferenceSetMass@CExportedAcquisitionFunction@@QAEXN@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetReferenceSetMass(System.IntPtr pThis, double val);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetScanTime@CExportedAcquisitionFunction@@QAEXN@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetScanTime(System.IntPtr pThis, double scan_time);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetStartMass@CExportedAcquisitionFunction@@QAEXN@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetStartMass(System.IntPtr pThis, double dStartMass);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetStartTime@CExportedAcquisitionFunction@@QAEXN@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetStartTime(System.IntPtr pThis, double dStartTime);

        /// <summary>
        /// Default bool parameter marshaling applies here: true is sent as 1 and false as 0. The
        /// same applies to SetFunctionOn, SetPeakDisplayTuneMode and the lock mass setters.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetUsePeakParking@CExportedAcquisitionFunction@@QAEXH@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetUsePeakParking(System.IntPtr pThis, bool val);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetUseProbeRampMethod@CExportedAcquisitionFunction@@QAEXH@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetUseProbeRampMethod(System.IntPtr pThis, int val);

        /// <summary>
        /// pwndParentWnd is a native window pointer that is passed through untouched; IntPtr.Zero
        /// is sent as is.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?Setup@CExportedAcquisitionFunction@@QAEHPAVCWnd@@@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern bool Setup(System.IntPtr pThis, System.IntPtr pwndParentWnd);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?UpdateMassLynx@CExportedAcquisitionFunction@@QBE_NXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        public static extern bool UpdateMassLynx(System.IntPtr pThis);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?UseProbeRampMethod@CExportedAcquisitionFunction@@QAEHXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern int UseProbeRampMethod(System.IntPtr pThis);
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetLockMassThreshold@CExportedAcquisitionFunction@@QAENN@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern double SetLockMassThreshold(System.IntPtr pThis, double dNewThresh);
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetResolution@CExportedAcquisitionFunction@@QAEHN@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern bool SetResolution(System.IntPtr pThis, double dNewResolution);
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetNumChannels@CExportedAcquisitionFunction@@QAEHI@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern bool SetNumChannels(System.IntPtr pThis, uint nNumSIRMasses);
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetFunctionOn@CExportedAcquisitionFunction@@QAEXH@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetFunctionOn(System.IntPtr pThis, bool bOn);
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?isFunctionOn@CExportedAcquisitionFunction@@QAEHXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern bool isFunctionOn(System.IntPtr pThis);
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetPeakDisplayTuneMode@CExportedAcquisitionFunction@@QAEXH@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetPeakDisplayTuneMode(System.IntPtr pThis, bool bOn);
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?isPeakDisplayTuneMode@CExportedAcquisitionFunction@@QAEHXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern bool isPeakDisplayTuneMode(System.IntPtr pThis);

        /// <summary>
        /// Points the wrapper at a native experiment object, and GetExperiment reads that pointer
        /// back. Neither touches exportedAcqExperimentInstance, which this class sets only in its
        /// constructor.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?SetExperiment@CExportedAcquisitionFunction@@QAEXPAVCAcquisitionExperiment@@@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern void SetExperiment(System.IntPtr pThis, System.IntPtr pExperiment);

        [System.Runtime.InteropServices.DllImport(DLL_NAME, EntryPoint = "?GetExperiment@CExportedAcquisitionFunction@@QAEPAVCAcquisitionExperiment@@XZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
        public static extern System.IntPtr GetExperiment(System.IntPtr pThis);
            #endregion

        /// <summary>
        /// expose the
        /// string with a 
        /// proper public signature
        /// </summary>
        public static string Describe(System.IntPtr pThis)
        {
            // The steps run in a fixed order: fetch the native pointer, copy its ANSI characters
            // into a managed string, then free the pointer. The copy must come before the free,
            // since PtrToStringAnsi reads that memory. A null pointer yields a null string, and
            // FreeCoTaskMem ignores IntPtr.Zero.
            System.IntPtr p = DescribeSzString(pThis);
            string retVal = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(p);
            FreeCoTaskMem(p);
            return retVal;
        }


        /// <summary>
        /// Local wrapper to free
        /// unmanaged memory 
        /// </summary>
        public static void FreeCoTaskMem(System.IntPtr p)
        {
            // It forwards to Marshal.FreeCoTaskMem, which releases memory from the COM task
            // allocator, and is public so callers holding a pointer from that allocator can free
            // it the same way.
            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(p);
        }

        /// <summary>
        /// Create a new function of the same 
        /// type as me
        /// </summary>
        public static AcquisitionFunction CreateFunction(System.IntPtr methodExpIns, System.IntPtr func)
        {
            // A null pointer, such as one from a failed native Clone or CreateFunction, gives null
            // rather than an object wrapping nothing.
            if (System.IntPtr.Zero == func)
                return null;
            //get the function type
            System.IntPtr ftIns = CreateInstance(func);
            MassSpectrometerClassLibrary.MSDefinitions.FunctionType functionType = (MassSpectrometerClassLibrary.MSDefinitions.FunctionType)GetFunctionType(ftIns);
            DestroyInstance(ftIns);
            // Passes the original func, not ftIns, which has already been destroyed at this point.
            return CreateFunction(methodExpIns, func, functionType);
        }

        /// <summary>
        /// Create a new function of the same 
        /// type as me
        /// </summary>
        private static AcquisitionFunction CreateFunction(System.IntPtr methodExpIns, System.IntPtr func, MassSpectrometerClassLibrary.MSDefinitions.FunctionType functionType)
        {
            AcquisitionFunction acq = null;
            // Maps the native type to a subclass. QSIR gives QuadSIRAcqFunction, QMRM and MRM both
            // give QuadMRMAcqFunction, and any other value, including one the enum does not name,
            // gives UnknownAcqFunction. The result is therefore never null once func is nonzero.
            switch (functionType)
            {
                case MassSpectrometerClassLibrary.MSDefinitions.FunctionType.QSIR:
                    {

                        acq = new QuadSIRAcqFunction(methodExpIns, func);
                    }
                    break;
                // This stacked label has no body of its own, so both QMRM and MRM reach the same
                // constructor.
                case MassSpectrometerClassLibrary.MSDefinitions.FunctionType.QMRM:
                case MassSpectrometerClassLibrary.MSDefinitions.FunctionType.MRM:
                    {
                        acq = new QuadMRMAcqFunction(methodExpIns, func);
                    }
                    break;
                default:
                    {
                        acq = new UnknownAcqFunction(methodExpIns, func);
                    }
                    break;
            }
            return acq;
        }

        /// <summary>
        /// Get a list of the compound names within the acquisition function
        /// </summary>
        /// <returns>a list of channel names</returns>
        public System.Collections.Generic.List<string> GetCompoundNames(bool ignoreDuplicates)
        {
            // Counts channels through the subclass's GetNumChannels and fetches each name with
            // GetCompoundName, so the result depends on the subclass implementation rather than on
            // the ChannelCount property.
            uint channelCount = GetNumChannels();
            // The count is only a capacity hint; with ignoreDuplicates set, the list can end up
            // shorter.
            System.Collections.Generic.List<string> compoundNames = new System.Collections.Generic.List<string>((int)channelCount);
            for (uint i = 0; i < channelCount; i++)
            {
                string name = GetCompoundName(i);
                if (ignoreDuplicates)
                {
                    // Contains uses ordinary string equality, which is ordinal and case sensitive,
                    // and scans the whole list each time, so the first occurrence of a name keeps
                    // its place. For names A, B, A, b the result is A, B, b. A null name is kept
                    // once, since Contains also matches null.
                    if(!compoundNames.Contains(name))
                        compoundNames.Add(name);
                }
                else
                {
                    // Without the flag, every channel adds one entry, so the list length equals
                    // the channel count and index i matches channel i.
                    compoundNames.Add(name);
                }
            }
            // With zero channels this returns an empty list, not null.
            return compoundNames;
        }

        /// <summary>
        /// intended to show the form
        /// associated with the acquisition function
        /// </summary>
        public void Show(uint funcNumber, string title)
        {
        }

    }
}
