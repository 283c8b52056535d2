/*
 * Wraps a native acquisition-experiment object that lives in an unmanaged DLL, and keeps a managed
 * list of AcquisitionFunction wrappers alongside the native function list. The constructor creates
 * the native instance for the instrument's type. Dispose destroys it, and every instance method
 * passes the stored handle as the C++ this pointer to the P/Invoke declarations. Read loads a file
 * into the native object and then rebuilds the managed list by walking native function numbers
 * from 1. AddNewFunction and DeleteFunction change the managed list only after the native call
 * succeeds, so both sides stay in step. A static flag shared by all instances decides whether the
 * native export-from-memory state is reset before the next Read.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MassSpectrometerClassLibrary;
using UtilityClassLibrary;
using ResourceClassLibrary;

namespace MSMethodClassLibrary
{

    #region Class AcquisitionExperiment
    /// <summary>
    /// Owns one native experiment handle for its lifetime. Dispose is a plain virtual method and
    /// the class does not implement IDisposable, so callers must call Dispose explicitly to release
    /// the native instance.
    /// </summary>
    public class AcquisitionExperiment
    {
        /// <summary>
        /// Every DllImport in this class names this DLL. The runtime loads it on the first call to
        /// any of these entry points, not when the class is constructed.
        /// </summary>
        public const string DLL_NAME = "ExportedAcquisitions.dll";

        #region P/Invokes
        // C interfaces
        [DllImport(DLL_NAME, EntryPoint = "?CreateInstance@CExportedAcquisitionExperiment@@SAPAV1@H@Z", CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr CreateInstance(int nInstrumentType);

        /// <summary>
        /// Cdecl static pair with CreateInstance. Dispose calls it with the handle that
        /// CreateInstance returned.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?DestroyInstance@CExportedAcquisitionExperiment@@SAXPAV1@@Z", CallingConvention = CallingConvention.Cdecl)]
        public extern static void DestroyInstance(IntPtr ptr);

        /// <summary>
        /// For ThisCall declarations the first IntPtr argument is passed as the C++ this pointer.
        /// Each one from here on expects the handle returned by CreateInstance, which is
        /// methodExpInstance. This entry point returns a pointer to the inner experiment object.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?GetExperiment@CExportedAcquisitionExperiment@@QAEPAVCAcquisitionExperiment@@XZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static IntPtr GetExperiment(IntPtr pThis);

        [DllImport(DLL_NAME, EntryPoint = "?CreateNewExperiment@CExportedAcquisitionExperiment@@AAEPAVCAcquisitionExperiment@@XZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static IntPtr CreateNewExperiment(IntPtr pThis);

        /// <summary>
        /// The I1 return marshalling reads a one-byte bool. Declarations without it use the default
        /// four-byte BOOL marshalling for their bool results.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?ConfigureDataFile@CExportedAcquisitionExperiment@@QAE_NPAVCGenDataFile@@H_N@Z", CallingConvention = CallingConvention.ThisCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static bool ConfigureDataFile(IntPtr ptr, IntPtr pDataFile, int nExperiment, bool bLockMass);

        /// <summary>
        /// Takes the same data-file pointer and experiment number as ConfigureDataFile, but has no
        /// return value, so failure cannot be detected from the managed side.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?ConfigureDataFileAnalogs@CExportedAcquisitionExperiment@@QAEXPAVCGenDataFile@@H@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void ConfigureDataFileAnalogs(IntPtr ptr, IntPtr pDataFile, int nExperiment);

        /// <summary>
        /// Passes a native data-file pointer straight through. The caller must supply a live native
        /// object, because an IntPtr carries no type checking.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?FlushData@CExportedAcquisitionExperiment@@QAEXPAVCGenDataFile@@@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void FlushData(IntPtr ptr, IntPtr pDataFile);

        /// <summary>
        /// Returns the acquisition type as a raw int. SetAcquisitionType takes the same int form.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?GetAcquisitionType@CExportedAcquisitionExperiment@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static int GetAcquisitionType(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetEDCMaximumMode@CExportedAcquisitionExperiment@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool GetEDCMaximumMode(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetExperimentFromGlobalMemory@CExportedAcquisitionExperiment@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool GetExperimentFromGlobalMemory(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetFiringRate@CExportedAcquisitionExperiment@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static int GetFiringRate(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetInterChannelDelay@CExportedAcquisitionExperiment@@QAENXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static double GetInterChannelDelay(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetInterScanDelayNormal@CExportedAcquisitionExperiment@@QAENXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static double GetInterScanDelayNormal(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetInterScanDelaySwitch@CExportedAcquisitionExperiment@@QAENXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static double GetInterScanDelaySwitch(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetLaserEnergy@CExportedAcquisitionExperiment@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static int GetLaserEnergy(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetLaserType@CExportedAcquisitionExperiment@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static int GetLaserType(IntPtr ptr);

        /// <summary>
        /// Returns an IntPtr rather than a managed string, so the caller must interpret what the
        /// pointer refers to. No conversion is done here.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?GetPatternFilename@CExportedAcquisitionExperiment@@QAE?AVCString@@XZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static IntPtr GetPatternFilename(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetPeakParkingPortNumber@CExportedAcquisitionExperiment@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static int GetPeakParkingPortNumber(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetPeakParkingPulseWidth@CExportedAcquisitionExperiment@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static int GetPeakParkingPulseWidth(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetPlateSpeed@CExportedAcquisitionExperiment@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static int GetPlateSpeed(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetReferenceConeVoltage@CExportedAcquisitionExperiment@@QAENXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static double GetReferenceConeVoltage(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetSolventDelayMaxTemp@CExportedAcquisitionExperiment@@QAENXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static double GetSolventDelayMaxTemp(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetSolventDelayMinTemp@CExportedAcquisitionExperiment@@QAENXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static double GetSolventDelayMinTemp(IntPtr ptr);

        /// <summary>
        /// Takes an index and returns an address rather than the double itself. The value has to be
        /// read through that pointer, which refers into the native instance, so it must not be used
        /// after Dispose.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?GetSolventDelayTemp@CExportedAcquisitionExperiment@@QAEAANH@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static IntPtr GetSolventDelayTemp(IntPtr ptr, int val);

        /// <summary>
        /// Returns a char pointer. It can be turned into a string with Marshal.PtrToStringAnsi, in
        /// the same way GetExperimentName handles the name.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?GetSolventDelayTempLabel@CExportedAcquisitionExperiment@@QAEPBDXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static IntPtr GetSolventDelayTempLabel(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetUsePeakParking@CExportedAcquisitionExperiment@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool GetUsePeakParking(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?Init@CExportedAcquisitionExperiment@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool Init(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?InitSpecial@CExportedAcquisitionExperiment@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool InitSpecial(IntPtr ptr);

        /// <summary>
        /// This overload returns an int. The overload further down takes an extra function number
        /// and returns bool.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?InsertFunction@CExportedAcquisitionExperiment@@QAEHPAVCAcquisitionFunction@@@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static int InsertFunction(IntPtr ptr, IntPtr pFunc);

        [DllImport(DLL_NAME, EntryPoint = "?IsDynamicRange@CExportedAcquisitionExperiment@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool IsDynamicRange(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?IsStoringBottleInfo@CExportedAcquisitionExperiment@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool IsStoringBottleInfo(IntPtr ptr);

        /// <summary>
        /// The function to move is passed as uint and its new number as int, matching the two
        /// parameters in this order.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?MoveFunction@CExportedAcquisitionExperiment@@QAEHII@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool MoveFunction(IntPtr ptr, uint nFunctionNumberToMove, int nNewFunctionNumber);

        [DllImport(DLL_NAME, EntryPoint = "?Print@CExportedAcquisitionExperiment@@QAEXPAVCWnd@@@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void Print(IntPtr ptr, IntPtr pParentWnd);

        /// <summary>
        /// The path string is marshalled as an ANSI char pointer, the default CharSet for
        /// DllImport. The managed Read(string) below calls this and then rebuilds the function
        /// list.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?Read@CExportedAcquisitionExperiment@@QAEHPBD@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool Read(IntPtr ptr, string strExperimentFile);

        [DllImport(DLL_NAME, EntryPoint = "?ReadExperimentIntoGlobalMemory@CExportedAcquisitionExperiment@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool ReadExperimentIntoGlobalMemory(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?ReadFromExpToStruct@CExportedAcquisitionExperiment@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool ReadFromExpToStruct(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?ReadFromFunctionToStruct@CExportedAcquisitionExperiment@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool ReadFromFunctionToStruct(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?ReadFromStructToExp@CExportedAcquisitionExperiment@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool ReadFromStructToExp(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?ReadFromStructToFunction@CExportedAcquisitionExperiment@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool ReadFromStructToFunction(IntPtr ptr);

        /// <summary>
        /// The file name is passed by ref, so the native side may write back into it.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?ReadFunctions@CExportedAcquisitionExperiment@@QAEHAAVCString@@@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool ReadFunctions(IntPtr ptr, ref string strExperimentFile);

        /// <summary>
        /// The parameterless overload saves without a path. SaveFile uses the overload that takes a
        /// path.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?Save@CExportedAcquisitionExperiment@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool Save(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?Save@CExportedAcquisitionExperiment@@QAEHPBD@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool Save(IntPtr ptr, string strExperimentFile);

        /// <summary>
        /// SetAcquisitionType takes a raw int with no range check on the managed side.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?SetAcquisitionType@CExportedAcquisitionExperiment@@QAEXH@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetAcquisitionType(IntPtr ptr, int nType);

        [DllImport(DLL_NAME, EntryPoint = "?SetDivertValveControl@CExportedAcquisitionExperiment@@QAEXH@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetDivertValveControl(IntPtr ptr, bool bDivertValveControl);

        [DllImport(DLL_NAME, EntryPoint = "?SetDynamicRange@CExportedAcquisitionExperiment@@QAEXH@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetDynamicRange(IntPtr ptr, bool bDynamicRange);

        [DllImport(DLL_NAME, EntryPoint = "?SetExperimentExtension@CAcquisitionExperiment@@QAEXV?$CountedPointer@VCExperimentExtension@@@@@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetExperimentExtension(IntPtr ptr, IntPtr pExperimentExtension);

        [DllImport(DLL_NAME, EntryPoint = "?SetFiringRate@CExportedAcquisitionExperiment@@QAEXH@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetFiringRate(IntPtr ptr, int nFiringRate);

        [DllImport(DLL_NAME, EntryPoint = "?SetLaserEnergy@CExportedAcquisitionExperiment@@QAEXH@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetLaserEnergy(IntPtr ptr, int nEnergy);

        [DllImport(DLL_NAME, EntryPoint = "?SetLaserType@CExportedAcquisitionExperiment@@QAEXH@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetLaserType(IntPtr ptr, int nType);

        [DllImport(DLL_NAME, EntryPoint = "?SetNegCalibrationAvailable@CExportedAcquisitionExperiment@@QAEXH@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetNegCalibrationAvailable(IntPtr ptr, bool bNegCalibrationAvailable);

        [DllImport(DLL_NAME, EntryPoint = "?SetNegCalibrationEnabled@CExportedAcquisitionExperiment@@QAEXH@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetNegCalibrationEnabled(IntPtr ptr, bool bNegCalibrationEnabled);

        [DllImport(DLL_NAME, EntryPoint = "?SetNegCalibrationFilename@CExportedAcquisitionExperiment@@QAEXABVCString@@@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetNegCalibrationFilename(IntPtr ptr, string sFileName);

        [DllImport(DLL_NAME, EntryPoint = "?SetPatternFilename@CExportedAcquisitionExperiment@@QAEXVCString@@@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetPatternFilename(IntPtr ptr, string sFileName);

        [DllImport(DLL_NAME, EntryPoint = "?SetPeakParkingPortNumber@CExportedAcquisitionExperiment@@QAEXH@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetPeakParkingPortNumber(IntPtr ptr, int nPortNumber);

        [DllImport(DLL_NAME, EntryPoint = "?SetPeakParkingPulseWidth@CExportedAcquisitionExperiment@@QAEXH@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetPeakParkingPulseWidth(IntPtr ptr, int nPulseWidth);

        [DllImport(DLL_NAME, EntryPoint = "?SetPlateSpeed@CExportedAcquisitionExperiment@@QAEXH@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetPlateSpeed(IntPtr ptr, int nPlateSpeed);

        [DllImport(DLL_NAME, EntryPoint = "?SetPositivePolarity@CExportedAcquisitionExperiment@@QAEXH@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetPositivePolarity(IntPtr ptr, bool bPositivePolarity);

        [DllImport(DLL_NAME, EntryPoint = "?SetUsePeakParking@CExportedAcquisitionExperiment@@QAEXH@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetUsePeakParking(IntPtr ptr, bool bUsePeakParking);

        [DllImport(DLL_NAME, EntryPoint = "?SetWMode@CExportedAcquisitionExperiment@@QAEXH@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetWMode(IntPtr ptr, bool bWMode);

        /// <summary>
        /// Also marshalled as a one-byte bool, like ConfigureDataFile.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?SolventDelayTempSupported@CExportedAcquisitionExperiment@@QAE_NXZ", CallingConvention = CallingConvention.ThisCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static bool SolventDelayTempSupported(IntPtr ptr);

        /// <summary>
        /// StoreAnalogScan and StoreScan both take only the native data-file pointer and report no
        /// result.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?StoreAnalogScan@CExportedAcquisitionExperiment@@QAEXPAVCGenDataFile@@@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void StoreAnalogScan(IntPtr ptr, IntPtr pDataFile);

        [DllImport(DLL_NAME, EntryPoint = "?StoreScan@CExportedAcquisitionExperiment@@QAEXPAVCGenDataFile@@@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void StoreScan(IntPtr ptr, IntPtr pDataFile);

        [DllImport(DLL_NAME, EntryPoint = "?UpdateRunTime@CExportedAcquisitionExperiment@@QAEXXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static void UpdateRunTime(IntPtr ptr);

        /// <summary>
        /// Passes a function type as an int and a flag, and returns a function type as an int.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?Wizard@CExportedAcquisitionExperiment@@QAE?AW4FunctionType@@W42@H@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static int Wizard(IntPtr ptr, int nFuncType, bool bUseWizard);

        [DllImport(DLL_NAME, EntryPoint = "?GetReferenceCentroidAverage@CExportedAcquisitionExperiment@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static int GetReferenceCentroidAverage(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetReferenceCollisionEnergy@CExportedAcquisitionExperiment@@QBENXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static double GetReferenceCollisionEnergy(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetReferenceRepeatFrequency@CExportedAcquisitionExperiment@@QAENXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static double GetReferenceRepeatFrequency(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetReferenceScanFreq@CExportedAcquisitionExperiment@@QAEKXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static uint GetReferenceScanFreq(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetReferenceScanTime@CExportedAcquisitionExperiment@@QAENXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static double GetReferenceScanTime(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetReferenceSetMass@CExportedAcquisitionExperiment@@QBENXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static double GetReferenceSetMass(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?SetReferenceCentroidAverage@CExportedAcquisitionExperiment@@QAEXH@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetReferenceCentroidAverage(IntPtr ptr, int nCentroidAverage);

        [DllImport(DLL_NAME, EntryPoint = "?SetReferenceCollisionEnergy@CExportedAcquisitionExperiment@@QAEXN@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetReferenceCollisionEnergy(IntPtr ptr, double dCollisionEnergy);

        [DllImport(DLL_NAME, EntryPoint = "?SetReferenceConeVoltage@CExportedAcquisitionExperiment@@QAEXN@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetReferenceConeVoltage(IntPtr ptr, double dConeVoltage);

        [DllImport(DLL_NAME, EntryPoint = "?SetReferenceRepeatFrequency@CExportedAcquisitionExperiment@@QAEXN@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetReferenceRepeatFrequency(IntPtr ptr, double dRepeatFrequency);

        [DllImport(DLL_NAME, EntryPoint = "?SetReferenceScanTime@CExportedAcquisitionExperiment@@QAEXN@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetReferenceScanTime(IntPtr ptr, double dScanTime);

        [DllImport(DLL_NAME, EntryPoint = "?SetReferenceSetMass@CExportedAcquisitionExperiment@@QAEXN@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetReferenceSetMass(IntPtr ptr, double dSetMass);

        /// <summary>
        /// The index in SetSolventDelayTemp plays the same role as the index passed to
        /// GetSolventDelayTemp.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?SetSolventDelayTemp@CExportedAcquisitionExperiment@@QAEXHN@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetSolventDelayTemp(IntPtr ptr, int i, double fSolventDelayTemp);

        #region Functions
        #region get
        /// <summary>
        /// LoadAndMapFunctions calls this with numbers 1 to GetFunctionCount and skips any zero
        /// pointer it returns.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?GetFunction@CExportedAcquisitionExperiment@@QAEPAVCAcquisitionFunction@@I@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static IntPtr GetFunction(IntPtr ptr, uint nFunctionNumber);

        #endregion
        #region set
        /// <summary>
        /// Returns a bool result from the native call.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?SetExperimentNumber@CExportedAcquisitionExperiment@@QAEHH@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool SetExperimentNumber(IntPtr ptr, int nExperimentNumber);
        #endregion
        #region utility

        /// <summary>
        /// This count comes from the native object. AcquisitionFunctions.Count can be smaller when
        /// GetFunction returned zero for some numbers during loading.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?GetFunctionCount@CExportedAcquisitionExperiment@@QAEIXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static uint GetFunctionCount(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetFunctionType@CExportedAcquisitionExperiment@@QAE?AW4FunctionType@@I@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static int GetFunctionType(IntPtr ptr, uint nFunctionNumber);

        /// <summary>
        /// AddNewFunction passes true for bIncrementNumFunctions and keeps the managed wrapper only
        /// when this returns true.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?AddFunction@CExportedAcquisitionExperiment@@QAEHPAVCAcquisitionFunction@@H@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool AddFunction(IntPtr ptr, IntPtr pFunc, bool bIncrementNumFunctions);

        /// <summary>
        /// This overload takes no number. The managed DeleteFunction methods use the numbered
        /// overload below.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?DeleteFunction@CExportedAcquisitionExperiment@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool DeleteFunction(IntPtr ptr);

        /// <summary>
        /// Called by DeleteFunction(uint) only after it has checked that the number lies between 1
        /// and the managed list count.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?DeleteFunction@CExportedAcquisitionExperiment@@QAEHI@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool DeleteFunction(IntPtr ptr, uint nFunctionNumber);

        /// <summary>
        /// Inserts at a given function number. This does not touch the managed list, so a caller
        /// using it directly must keep AcquisitionFunctions in step.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?InsertFunction@CExportedAcquisitionExperiment@@QAEHPAVCAcquisitionFunction@@I@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool InsertFunction(IntPtr ptr, IntPtr pFunc, uint nFunctionNumber);

        /// <summary>
        /// The managed CheckFunctionPosition(AcquisitionFunction) looks up the function's position,
        /// adds one, and passes the result here.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?CheckFunctionPosition@CExportedAcquisitionExperiment@@QAEXH@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void CheckFunctionPosition(IntPtr ptr, int nFunctionNumber);

        [DllImport(DLL_NAME, EntryPoint = "?GetParamFile@CExportedAcquisitionExperiment@@QAEPAVCParameterFile@@XZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static IntPtr GetParamFile(IntPtr ptr);
        #endregion
        #endregion

        [DllImport(DLL_NAME, EntryPoint = "?GetMinimumMass@CExportedAcquisitionExperiment@@QAENXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static double GetMinimumMass(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetMaximumMass@CExportedAcquisitionExperiment@@QAENXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static double GetMaximumMass(IntPtr ptr);

        /// <summary>
        /// The delimiter char is passed by value, and the result is a raw pointer to a native
        /// array.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?GetExperimentParamStrings@CExportedAcquisitionExperiment@@QAEPAV?$CArray@VCString@@V1@@@D@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static IntPtr GetExperimentParamStrings(IntPtr ptr, char delim);

        [DllImport(DLL_NAME, EntryPoint = "?GetNegCalibrationFilename@CExportedAcquisitionExperiment@@QBEABVCString@@XZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static IntPtr GetNegCalibrationFilename(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetNegCalibrationEnabled@CExportedAcquisitionExperiment@@QBEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool GetNegCalibrationEnabled(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetNegCalibrationAvailable@CExportedAcquisitionExperiment@@QBEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool GetNegCalibrationAvailable(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?GetDivertValveControl@CExportedAcquisitionExperiment@@QBEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static bool GetDivertValveControl(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?CopyRawCalibCoeffs@CExportedAcquisitionExperiment@@QAEXAAURawCalibCoEffs@@AAUCalibCoefficients@CGenDataFile@@@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void CopyRawCalibCoeffs(IntPtr ptr, IntPtr src, IntPtr dest);

        [DllImport(DLL_NAME, EntryPoint = "?GetExperimentExtension@CExportedAcquisitionExperiment@@QBE?AV?$CountedPointer@VCExperimentExtension@@@@XZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static IntPtr GetExperimentExtension(IntPtr ptr);

        [DllImport(DLL_NAME, EntryPoint = "?SetExperimentName@CExportedAcquisitionExperiment@@QAEXPBD@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static void SetExperimentName(IntPtr ptr, string sName);

        /// <summary>
        /// Named differently from the native GetExperimentName because the managed static
        /// GetExperimentName(IntPtr) has the same parameter list and returns a string. C# cannot
        /// overload two methods that differ only in return type.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?GetExperimentName@CExportedAcquisitionExperiment@@QBEPBDXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static IntPtr GetExperimentszName(IntPtr ptr);

        /// <summary>
        /// Callers in this class add one to the returned position to get the 1-based function
        /// number.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = "?GetFunctionPosition@CExportedAcquisitionExperiment@@QAEHPBVCAcquisitionFunction@@@Z", CallingConvention = CallingConvention.ThisCall)]
        public extern static int GetFunctionPosition(IntPtr ptr, IntPtr pFunc);

        //START HACK: force inclusion of these methods
        [DllImport(DLL_NAME, EntryPoint = "?DummyReorderExperiment@CExportedAcquisitionExperiment@@QAEXXZ", CallingConvention = CallingConvention.ThisCall)]
        public extern static void DummyReorderExperiment(IntPtr ptr);

        //STOP HACK: force inclusion of these methods

        [DllImport(DLL_NAME, EntryPoint = "?ResetExportFromMemoryState@CExportedAcquisitionExperiment@@QAEXXZ", CallingConvention = CallingConvention.ThisCall)]
        private extern static void ResetExportFromMemoryState(IntPtr ptr);


        #endregion

        #region Properties

        public MSInstrument SourceInstrument
        {
            get { return sourceInstrument; }
        }
        /// <summary>
        /// Assigned once in the constructor and never replaced.
        /// </summary>
        private MSInstrument sourceInstrument;

        /// <summary>
        /// Set only by Read and SaveFile on their failure paths. It is never cleared on success, so
        /// it may describe an earlier failure.
        /// </summary>
        public string LastError
        {
            get { return strLastError; }
            private set { strLastError = value; }
        }
        protected string strLastError = "";

        /// <summary>
        /// Raw native handle shared by every P/Invoke call in this class. It becomes IntPtr.Zero
        /// after Dispose.
        /// </summary>
        public IntPtr MethodExpInstance
        {
            get { return methodExpInstance; }
        }
        private IntPtr methodExpInstance = IntPtr.Zero;

        /// <summary>
        /// Returns the live list itself, not a copy. Adding to it or removing from it directly
        /// bypasses the native experiment and breaks the numbering shared with native calls.
        /// </summary>
        public List<AcquisitionFunction> AcquisitionFunctions
        {
            get { return acqFuncs; }
        }
        /// <summary>
        /// Index i holds the wrapper for function number i + 1, provided that no native GetFunction
        /// call returned zero during loading.
        /// </summary>
        private List<AcquisitionFunction> acqFuncs = new List<AcquisitionFunction>();

        /// <summary>
        /// The getter converts the native char pointer to a string. The setter marshals the value
        /// as an ANSI string into the native object.
        /// </summary>
        public string ExperimentName
        {
            get { return GetExperimentName(methodExpInstance); }
            set { SetExperimentName(methodExpInstance, value); }
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Reads sourceInstrument.InstrumentType before anything else. A null instrument therefore
        /// throws before any native instance is created.
        /// </summary>
        public AcquisitionExperiment(MSInstrument sourceInstrument)
        {
            // The instrument type enum is cast to int because CreateInstance takes the native
            // instrument type as an int.
            methodExpInstance = CreateInstance((int)sourceInstrument.InstrumentType);
            this.sourceInstrument = sourceInstrument;
        }
        /// <summary>
        /// Destroys only the native experiment. The wrappers in AcquisitionFunctions are not
        /// disposed here, and a second call passes IntPtr.Zero to DestroyInstance.
        /// </summary>
        public virtual void Dispose()
        {
            DestroyInstance(methodExpInstance);
            // Zeroing the handle marks the instance as released. Later calls would pass a zero
            // this pointer to native code.
            methodExpInstance = IntPtr.Zero;
        }
        #endregion

        #region Serialize and Deserialize

        /// <summary>
        /// Static, so it is shared by every AcquisitionExperiment in the process. When true, the
        /// next Read resets the native export-from-memory state first. A successful Read sets it
        /// back to false, and a failed Read leaves it true.
        /// </summary>
        public static bool LoadMSMethodFromFileNotMemory;

        public bool Read(string sFileName)
        {
            if (LoadMSMethodFromFileNotMemory)
            {
                // The native state is reset before reading, so this Read loads from the file
                // rather than from state held in memory.
                ResetExportFromMemoryState(methodExpInstance);
            }
            // Calls the native Read overload through the handle. The managed overload differs only
            // by lacking the IntPtr parameter.
            if (Read(methodExpInstance, sFileName))
            {
                // The flag is cleared only after a successful read, so it takes effect for exactly
                // one successful load.
                LoadMSMethodFromFileNotMemory = false;
                // The native function list may have changed completely, so the managed wrappers
                // are rebuilt from scratch.
                LoadAndMapFunctions();
                return true;
            }
            else
            {
                // On failure the existing managed function list is left unchanged.
                LastError = "Failed to read to file " + sFileName;
                return false;
            }
        }

        /// <summary>
        /// This function creates a mirrored function for each native C function pointer
        /// </summary>
        private void LoadAndMapFunctions()
        {
            // Disposes the old wrappers first, so none of them stays pointing at native functions
            // from the previous experiment state.
            ClearFunctions();

            uint nFunctionCount = GetFunctionCount();
            // Walks 1-based function numbers. A count of 3 gives numbers 1, 2 and 3. The loop
            // stops when nFunctionIndex reaches nFunctionCount + 1, which is unchecked uint
            // arithmetic.
            for (uint nFunctionIndex = 1; nFunctionIndex < nFunctionCount + 1; nFunctionIndex++)
            {
                var nativeFunctionPtr = GetFunction(methodExpInstance, nFunctionIndex);
                // Numbers for which the native side returns no function are skipped. The managed
                // list is then shorter than the native count, and later list positions no longer
                // equal native numbers.
                if (IntPtr.Zero != nativeFunctionPtr)
                {
                    // Each wrapper receives both the experiment handle and its own native function
                    // pointer.
                    var newDotNetFunc = AcquisitionFunction.CreateFunction(methodExpInstance, nativeFunctionPtr);
                    acqFuncs.Add(newDotNetFunc);
                }
            }
        }
        /// <summary>
        /// Disposes every wrapper before emptying the list. A null entry would throw before Clear
        /// is reached.
        /// </summary>
        private void ClearFunctions()
        {
            for (int i = 0; i < acqFuncs.Count; i++)
            {
                acqFuncs[i].Dispose();
            }
            acqFuncs.Clear();
        }
        /// <summary>
        /// Returns false and sets LastError when the target directory does not exist or when an
        /// exception is thrown. When the native Save returns false, LastError is left untouched.
        /// </summary>
        protected bool SaveFile(string sFileName)
        {
            bool success = false;

            try
            {
                // Only the directory part is checked. The file itself may or may not exist
                // already.
                string directoryName = System.IO.Path.GetDirectoryName(sFileName);
                if (!System.IO.Directory.Exists(directoryName))
                {
                    LastError = "Failed to save to non-existent Path " + directoryName;
                    return false;
                }
                // The native Save writes the experiment to the given path and its bool result is
                // returned unchanged.
                success = Save(methodExpInstance, sFileName);
            }
            catch (Exception ex)
            {
                // Exceptions from path handling or the native call are logged and turned into a
                // false result instead of propagating.
                Logger.LOGGER.HandleException(ex);
                LastError = "Failed to save to file " + sFileName;
                return false;
            }

            return success;
        }

        #endregion
        #region Functions

        /// <summary>
        /// Retrieves the acquisition function from our C# List
        /// </summary>
        /// <param name="iFunctionNumber">Note: indexed from 1</param>
        /// <returns></returns>
        public AcquisitionFunction GetFunction(uint iFunctionNumber)
        {
            // Accepts numbers from 1 to Count. For a list of 3, the value 3 maps to index 2, while
            // 0 or 4 returns null.
            if (iFunctionNumber > 0 && iFunctionNumber <= acqFuncs.Count)
            {
                return acqFuncs[(int) iFunctionNumber -1];
            }
            return null;
        }

        public bool AddNewFunction(AcquisitionFunction acqFunc)
        {
            // Registers the function with the native experiment first. On failure nothing is added
            // to the managed list, and the caller keeps responsibility for acqFunc.
            bool didSucceed = AddFunction(methodExpInstance, acqFunc.AcqFuncThisPtr, true);
            if (didSucceed)
                acqFuncs.Add(acqFunc);
            return didSucceed;
        }
        public bool DeleteFunction(uint iFunctionNumber)
        {
            // The range is checked against the managed list. The same number is then used for the
            // native delete, which assumes both sides share one numbering.
            if (iFunctionNumber > 0 && iFunctionNumber <= acqFuncs.Count)
            {
                // The managed entry is touched only if the native delete succeeds, so a failure
                // leaves both sides as they were.
                bool bDidSucceed = DeleteFunction(methodExpInstance, iFunctionNumber);
                if (bDidSucceed)
                {
                    // The null check guards Dispose, but the entry is removed either way. Later
                    // entries shift down by one, matching the renumbering.
                    if (acqFuncs[(int)iFunctionNumber -1] != null)
                        acqFuncs[(int)iFunctionNumber - 1].Dispose();
                    acqFuncs.RemoveAt((int)iFunctionNumber - 1);
                }
                return bDidSucceed;
            }
            return false;
        }
        public bool DeleteFunction(AcquisitionFunction acqFunc)
        {
            // Matches by reference and deletes only the first matching entry. A wrapper that is
            // not in the list returns false without any native call.
            for (int i = 0; i < acqFuncs.Count; i++)
            {
                if (acqFunc == acqFuncs[i])
                {
                    // Converts the 0-based list index back to a 1-based function number. For
                    // example, index 0 becomes function 1.
                    return DeleteFunction((uint)(i+1));
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the native count, which can differ from AcquisitionFunctions.Count. See the note
        /// at LoadAndMapFunctions.
        /// </summary>
        public uint GetFunctionCount()
        {
            return GetFunctionCount(methodExpInstance);
        }
        /// <summary>
        /// Debug output that pairs each managed list index with the number obtained from the native
        /// position. Any mismatch between the two shows up here.
        /// </summary>
        public void ShowFunctionNumbers()
        {
            QPDebug.WriteLine("\nShowing FUNTION NUMBERS");
            for (int i = 0; i < acqFuncs.Count; i++)
            {
                int iFunctionNumber = GetFunctionNumber(acqFuncs[i]);
                QPDebug.WriteLine("Function @ Acq[" + i + "] is Function Number[" + iFunctionNumber + "]");
            }
        }
        /// <summary>
        /// Retrieves the FunctionNumber from our C# List (NB: calls the C++ exported code to see the actual internal stuff too.
        /// It should work i.e. we haven't broken the ae_pattern only weirded it a little bit
        /// </summary>
        /// <param name="acqFunc"></param>
        /// <returns></returns>
        public int GetFunctionNumber(AcquisitionFunction acqFunc)
        {
            // The native position plus one gives a number in the 1-based scheme used by
            // GetFunction(uint) and DeleteFunction(uint).
            int nFunctionNumber = GetFunctionPosition(methodExpInstance, acqFunc.AcqFuncThisPtr);
            return nFunctionNumber+1;
        }
        /// <summary>
        /// Calls the C++ code to check for the functions position i.e. whether it had been moved
        /// </summary>
        /// <param name="acqFunc"></param>
        public void CheckFunctionPosition(AcquisitionFunction acqFunc)
        {
            // Applies the same plus-one conversion as GetFunctionNumber before handing the number
            // to the native CheckFunctionPosition.
            int nFunctionNumber = GetFunctionPosition(methodExpInstance, acqFunc.AcqFuncThisPtr);
            CheckFunctionPosition(methodExpInstance, nFunctionNumber + 1);
        }
        /// <summary>
        /// Writes the title, then asks each wrapper to show itself along with its 1-based number
        /// derived from its list index.
        /// </summary>
        public void Show(string sTitle)
        {
            QPDebug.WriteLine(sTitle);
            for (int i = 0; i < acqFuncs.Count; i++)
            {
                if (i < acqFuncs.Count)
                    acqFuncs[i].Show((uint)(i + 1), null);
            }
        }
        #endregion
        #region HACK
        public void DummyReorderExperiment()
        {
            //this just exists to force the linker to include a a bunch of variables we need from the mass lynx lib
            //Stuff that should just be in the ae_pattern.dll and not go via this goofy hack.
        }
        public void DummyReOrderFunctions()
        {
            //this just exists to force the linker to include a a bunch of variables we need from the mass lynx lib
            //Stuff that should just be in the ae_pattern.dll and not go via this goofy hack.
        }
        #endregion
        #region HACK for Getting Experiment into the GUI
        /// <summary>
        /// converts the C++ char * to a C# string and boxes it for a managed set of variables...
        /// </summary>
        /// <param name="ptr"></param>
        /// <returns></returns>
        public static string GetExperimentName(IntPtr ptr)
        {
            // Marshal.PtrToStringAnsi returns null when the native call returns a zero pointer.
            // Because this method is static, it works with any experiment handle, not only this
            // instance's.
            return Marshal.PtrToStringAnsi(GetExperimentszName(ptr));
        }
        #endregion
    }
    #endregion
}
