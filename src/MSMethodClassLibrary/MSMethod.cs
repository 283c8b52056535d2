/*
 * Wraps an MS acquisition method, inherited from AcquisitionExperiment, that holds numbered
 * acquisition functions, and edits it for MRM or SIR work. Save and load calls mute the instrument
 * library's popup dialogs around the base-class SaveFile and Read calls. Search and delete helpers
 * then pick functions by type for a transfer mode. They walk indices 1 to GetFunctionCount(), and
 * deletions run from the highest index down. Errors and progress are appended to one shared
 * StringBuilder that callers read through StatusReport.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UtilityClassLibrary;
using MassSpectrometerClassLibrary;
using CompoundDatabaseClassLibrary;
using ResourceClassLibrary;

namespace MSMethodClassLibrary
{
    /// <summary>
    /// Function indices passed to GetFunction and DeleteFunction are 1-based throughout this class.
    /// </summary>
    public class MSMethod: AcquisitionExperiment
    {
        #region Properties
        /// <summary>
        /// Static and not readonly, so one value is shared by every instance and can be reassigned
        /// at run time.
        /// </summary>
        static public int MAX_IONS = 5;

        /// <summary>
        /// Native export from MSInstrument.dll; save and load pass false before touching the file
        /// and true in their finally blocks, so popups come back even after an exception.
        /// </summary>
        [System.Runtime.InteropServices.DllImportAttribute("MSInstrument.dll", EntryPoint = "MMMessageBoxSetEnabled")]
        public static extern void MMMessageBoxSetEnabled(bool bEnabled);

        public string StatusReport
        {
            get { return sbStatusReport.ToString(); }
        }
        /// <summary>
        /// Nothing in this class clears the builder, so messages from successive calls on one
        /// instance accumulate in StatusReport.
        /// </summary>
        private StringBuilder sbStatusReport = new StringBuilder();
        #endregion

        public MSMethod(MSInstrument sourceInstrument, MSInstrument targetInstrument)
            :base(sourceInstrument)
        {
  
        }

        /// <summary>
        /// Save method file.
        /// </summary>
        /// <param name="sFileName">MS acquisition file</param>
        /// <returns>True if file saved ok, false otherwise</returns>
        public bool SaveMethodFile(string sFileName)
        {
            // Check that file name is acceptable
            if(!System.IO.Path.HasExtension(sFileName) || !System.IO.Path.GetExtension(sFileName).ToUpper().Equals(".EXP"))
            {
                // The extension test uses ToUpper, so "a.exp" and "a.EXP" both pass, while "a.txt"
                // or a name with no extension fails here before the message boxes are disabled.
                sbStatusReport.AppendFormat( ResourceMgr.GetString("ErrorUnableToSaveMSMethodFile"));
                sbStatusReport.AppendFormat(ResourceMgr.GetString("ErrorMSMethodFileHasWrongExtention"));
                return false;
            }

            // Disable popup dialog boxes in acqupark, this gets reset below after the method has been saved.
            MMMessageBoxSetEnabled(false);

            // Stays false if SaveFile throws, so an exception and a plain failure return the same
            // value to the caller.
            bool bResult = false;
            try
            {
                // save the method
                bResult = SaveFile(sFileName);
                if (!bResult)
                {
                    sbStatusReport.AppendFormat(ResourceMgr.GetString("ErrorUnableToSaveMSMethodFile"));
                    sbStatusReport.AppendFormat("\n{0}", sFileName);
                }

            }
            catch (System.Exception ex)
            {
                // The exception is logged and swallowed rather than rethrown; only the status
                // report and the false result show it.
                sbStatusReport.AppendFormat(ResourceMgr.GetString("ErrorUnableToCloseMSMethodFile"), ex.Message);
                sbStatusReport.AppendFormat("\n{0}", sFileName);
                Logger.LOGGER.HandleException(ex);
            }
            finally
            {
                // LastError from the base class is appended whether the save succeeded or failed.
                if (LastError != null && LastError.Length > 0)
                {
                    sbStatusReport.Append("\n" + LastError);
                }
                MMMessageBoxSetEnabled(true);
            }

            return bResult;
        }

        /// <summary>
        /// Load the method file data.
        /// </summary>
        /// <param name="sFileName">method file (full path name)</param>
        /// <returns>True if file is OK, false otherwise</returns>
        public bool LoadMethodFile(string sFileName)
        {
            // Same pattern as SaveMethodFile but with no extension check, so any path is handed to
            // Read.
            MMMessageBoxSetEnabled(false);
            bool bResult = false;
            try
            {
                bResult = Read(sFileName);
                if (!bResult)
                {
                    sbStatusReport.AppendFormat(ResourceMgr.GetString("ErrorUnableToLoadMSMethodFile"));
                    sbStatusReport.AppendFormat("\n{0}", sFileName);
                }

            }
            catch (System.Exception ex)
            {
                // The resource string is formatted with the exception message, and the file name
                // follows on a new line.
                sbStatusReport.AppendFormat(ResourceMgr.GetString("ErrorUnableToOpenMSMethodFile"), ex.Message);
                sbStatusReport.AppendFormat("\n{0}", sFileName);
                Logger.LOGGER.HandleException(ex);
            }
            finally
            {
                if (LastError != null && LastError.Length > 0)
                {
                    sbStatusReport.Append("\n" + LastError);
                }
                MMMessageBoxSetEnabled(true);
            }
            return bResult;
        }

        /// <summary>
        /// Find a funtion that causes the MS to acquire MRM and SIR data. 
        /// </summary>
        /// <returns>Pass back the actual MS function.</returns>
        public AcquisitionFunction FindFirstMatchingFunction(CompoundDatabase.TransMode transMode, string templateMethodFileName)
        {
            // A null entry returned by GetFunction is skipped, not treated as an error.
            AcquisitionFunction returnFunction = null;
            uint nSubMethCount = GetFunctionCount();
            for (uint mindex = 1; mindex < nSubMethCount+1; mindex++)
            {
                AcquisitionFunction function = GetFunction(mindex);
                if (function != null)
                {
                    MSDefinitions.FunctionType functionType = function.FunctionType;
                    // For an MRM mode the first function of either MRM or targeted type wins; for
                    // SIR only a standard SIR function is taken. Example: types [SIR, MRM,
                    // TARGETED] in MRM mode return function 2.
                    if (CompoundDatabase.IsMRM(transMode) && IsMRM(functionType))
                    {
                        returnFunction = function;
                        break;
                    }
                    else if (CompoundDatabase.IsSIR(transMode) && IsSIR(functionType))
                    {
                        if (functionType == MSDefinitions.FunctionType.FUNC_STD_SIR_SPECTRUM)
                        {
                            returnFunction = function;
                            break;
                        }
                    }
                }
            }
            // On no match the error names the acquisition mode and the template file, and null is
            // returned.
            if (returnFunction == null)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat(ResourceMgr.GetString("ErrorUnableToFindValidFunction"),
                          CompoundDatabase.GetAcquisitionMode(transMode));
                sb.AppendFormat("\n{0}", templateMethodFileName);
                sbStatusReport.Append("\n" + sb);
                return (null);
            }
            return returnFunction;
        }

        /// <summary>
        /// Reduces the method to the single function baseFS, then checks that exactly one function
        /// is left.
        /// </summary>
        public bool RemoveAllOtherFunctions(AcquisitionFunction baseFS, CompoundDatabase.TransMode transMode)
        {
            uint nSubMethCount = GetFunctionCount();

            // A null base function fails at once, without deleting anything or writing a status
            // message.
            if (baseFS == null) return false;

            // remove the other functions
            for (uint mindex = nSubMethCount; mindex >= 1; mindex--)
            {
                // The loop runs from the last index down so each deletion only shifts functions
                // already visited. A function is kept only when the != comparison with baseFS is
                // false.
                if (baseFS != GetFunction(mindex))
                {
                    //remove the function
                    if (!DeleteFunction(mindex))
                    {
                        sbStatusReport.AppendFormat(ResourceMgr.GetString("ErrorUnableToRemoveFunction"), mindex);
                        return false;
                    }
                }
            }

            // This catches the case where baseFS matched none of the functions and every one was
            // deleted, leaving a count of 0.
            if (GetFunctionCount() != 1)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat(ResourceMgr.GetString("ErrorUnableToFindValidFunction"),
                    CompoundDatabase.GetAcquisitionMode(transMode));

                sbStatusReport.Append("\n" + sb);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes every function whose type does not fit transMode and returns true; a mode that
        /// is neither MRM nor SIR deletes nothing.
        /// </summary>
        public bool KeepFunctions(CompoundDatabase.TransMode transMode)
        {
            uint nSubMethCount = GetFunctionCount();

            // remove the other functions
            for (uint mindex = nSubMethCount; mindex >= 1; mindex--)
            {
                AcquisitionFunction function = GetFunction(mindex);
                if (function != null)
                {
                    MSDefinitions.FunctionType functionType = function.FunctionType;
                    // The first failed delete stops the pass and returns false, and any functions
                    // already removed stay removed.
                    if (CompoundDatabase.IsMRM(transMode))
                    {
                        if(!IsMRM(functionType))
                        {
                            if (!DeleteFunction(mindex))
                            {
                                sbStatusReport.AppendFormat(ResourceMgr.GetString("ErrorUnableToRemoveFunction"), mindex);
                                return false;
                            }
                        }
                    }
                    else if (CompoundDatabase.IsSIR(transMode))
                    {
                        if (!IsSIR(functionType))
                        {
                            if (!DeleteFunction(mindex))
                            {
                                sbStatusReport.AppendFormat(ResourceMgr.GetString("ErrorUnableToRemoveFunction"), mindex);
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The inverse of KeepFunctions: it deletes every function whose type does fit transMode.
        /// </summary>
        public bool RemoveFunctions(CompoundDatabase.TransMode transMode)
        {
            // NOTE:
            // the deleting functions are being kept to a minimum as if the Acqupark exceptions below are ignored
            // acqupark doesn't seem to delete param settings. 
            // This means that new settings are appended, instead of replacing the old ones.
            //
            // Error: 
            // During MRM creation: DeleteFunction #5 failed - DeleteFunction param #4 failed - Invalid Value. 
            // During SIR creation: DeleteFunction #6 failed - DeleteFunction param #4 failed - Invalid Value.

            // remove the other functions
            List<uint> functionsList = GetFunctions(transMode);
            // GetFunctions yields indices in descending order, so deleting one never moves an
            // index still waiting in the list. The type is checked again before each delete.
            foreach (uint mindex in functionsList)
            {
                AcquisitionFunction function = GetFunction(mindex);
                if (function != null)
                {
                    MSDefinitions.FunctionType functionType = function.FunctionType;
                    if (CompoundDatabase.IsMRM(transMode))
                    {
                        if (IsMRM(functionType))
                        {
                            if (!DeleteFunction(mindex))
                            {
                                sbStatusReport.AppendFormat(ResourceMgr.GetString("ErrorUnableToRemoveFunction"), mindex);
                                return false;
                            }
                        }
                    }
                    else if (CompoundDatabase.IsSIR(transMode))
                    {
                        if (IsSIR(functionType))
                        {
                            if (!DeleteFunction(mindex))
                            {
                                sbStatusReport.AppendFormat(ResourceMgr.GetString("ErrorUnableToRemoveFunction"), mindex);
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Lists the 1-based indices of functions that match transMode, from highest to lowest.
        /// Example: types [MRM, SIR, MRM] in MRM mode give [3, 1].
        /// </summary>
        List<uint> GetFunctions(CompoundDatabase.TransMode transMode)
        {
            List<uint> returnList = new List<uint>();
            uint nSubMethCount = GetFunctionCount();
            // With a count of 0 the condition fails at once, so an empty method yields an empty
            // list.
            for (uint mindex = nSubMethCount; mindex >= 1; mindex--)
            {
                AcquisitionFunction function = GetFunction(mindex);
                if (function != null)
                {
                    MSDefinitions.FunctionType functionType = function.FunctionType;
                    if (CompoundDatabase.IsMRM(transMode))
                    {
                        if (IsMRM(functionType))
                        {
                            returnList.Add(mindex);    
                        }
                    }
                    else if (CompoundDatabase.IsSIR(transMode))
                    {
                        if (IsSIR(functionType))
                        {
                            returnList.Add(mindex);    
                        }
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// Like FindFirstMatchingFunction but accepts any SIR-type function. It also writes a
        /// "finding" line followed by "...Success" or "...Failed" to the status report.
        /// </summary>
        private AcquisitionFunction FindFirstFunction(CompoundDatabase.TransMode transMode)
        {
            AcquisitionFunction returnFunction = null;

            sbStatusReport.Append("\n" + ResourceMgr.GetString("FindingBaseFunction"));

            uint nSubMethCount = GetFunctionCount();
            for (uint mindex = 1; mindex < nSubMethCount+1; mindex++)
            {
                AcquisitionFunction function = GetFunction(mindex);
                if (function != null)
                {
                    MSDefinitions.FunctionType functionType = function.FunctionType;
                    if (CompoundDatabase.IsMRM(transMode) && IsMRM(functionType))
                    {
                        returnFunction = function;
                        break;
                    }
                    // This is a separate if rather than else-if, so a mode reported as both MRM
                    // and SIR would also match a SIR function.
                    if (CompoundDatabase.IsSIR(transMode) && IsSIR(functionType))
                    {
                        returnFunction = function;
                        break;
                    }
                }
            }
            if (returnFunction == null)
            {
                // On failure the report gets "...Failed" and then the formatted error naming
                // transMode, and null is returned.
                sbStatusReport.Append("..." + ResourceMgr.GetString("Failed") );
                sbStatusReport.AppendFormat(ResourceMgr.GetString("ErrorCannotFindFunction"), transMode);
                return null;
            }

            sbStatusReport.Append("..." + ResourceMgr.GetString("Success"));
            return returnFunction;
        }

        /// <summary>
        /// The functions in the method file have a list of compounds. Get these names from the list.
        /// </summary>
        public List<string> GetCompoundNames(bool ignoreDuplicates)
        {
            // Names are merged in function order. ignoreDuplicates is passed to each function, and
            // the Contains check drops names already seen in earlier functions. Example: ["A","B"]
            // then ["B","C"] give ["A","B","C"].
            List<string> compoundNames = new List<string>();

            uint nSubMethCount = GetFunctionCount();
            for (uint mindex = 1; mindex < nSubMethCount + 1 ; mindex++)
            {
                AcquisitionFunction function = GetFunction(mindex);
                if (function != null)
                {
                    List<string> returnNames = function.GetCompoundNames(ignoreDuplicates);
                    foreach(string name in returnNames)
                    {
                        // List.Contains is a linear scan, so the merge grows quadratically with
                        // the number of distinct names.
                        if (!compoundNames.Contains(name))
                            compoundNames.Add(name);
                     }
                }
            }
            return compoundNames;
        }



        /// <summary>
        /// Both standard MRM and targeted spectra count as MRM here, so callers treat them alike.
        /// </summary>
        public bool IsMRM(MSDefinitions.FunctionType funcType)
        {
            return ((funcType == MSDefinitions.FunctionType.FUNC_STD_MRM_SPECTRUM) || (funcType == MSDefinitions.FunctionType.FUNC_STD_TARGETED_SPECTRUM)); 
        }

        /// <summary>
        /// Only the standard SIR spectrum type counts as SIR.
        /// </summary>
        public bool IsSIR(MSDefinitions.FunctionType funcType)
        {
            return (funcType == MSDefinitions.FunctionType.FUNC_STD_SIR_SPECTRUM); 
        }
    }
}
