/*
 * Builds a mass spectrometer acquisition method from a template method file and the compound rows
 * of a composite dataset. PrepareForTransform loads the template, keeps the first function that
 * matches the transition mode, records its dwell, span, time window and PIC scan channel, clears
 * its channels and removes the other functions. Transform then clones that function once per
 * ion-details ID and adds one channel per exportable acquisition-details row. It sets each
 * function's time window, clamps function masses to instrument limits, records function numbers
 * and PIC channels, and names the experiment after the template. Messages accumulate in a
 * StringBuilder read through StatusReport, and Dispose or the finalizer releases the MSMethod.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using MassLynxSecurity;
using UtilityClassLibrary;
using CompoundDatabaseClassLibrary;
using MassSpectrometerClassLibrary;
using ResourceClassLibrary;

namespace MSMethodClassLibrary
{
	public class MSMethodGenerator
	{
		#region private members
		
		/// <summary>
		/// Collects warnings and errors from every step; it is only ever appended to, so messages
		/// from repeated calls pile up.
		/// </summary>
		private StringBuilder						sbStatusReport;
		
		private CompoundDatabase.TransMode			optionsMode;

		private CompositeBaseDataSet				compositeDataSet;

		private CompoundDatabase					db;

		private IonModeDataset						ionModeDS;

		/// <summary>
		/// Template function that every generated function is cloned from; after the first clone is
		/// added it is replaced by that clone.
		/// </summary>
		private AcquisitionFunction					baseFS;

		private RetentionTimeManager				retentionTimeMgr;

		private MSMethod							msMethod;

		/// <summary>
		/// Filled by CreateMapping after the functions are sorted, and read by PopulatePICS to find
		/// each ion's function.
		/// </summary>
		Dictionary<int, int>						mapIonDetailsIDToFunctionNumber		= new Dictionary<int, int>();
		/// <summary>
		/// One acquisition function per ion-details ID; rows that share an ion-details ID share a
		/// function and become extra channels in it.
		/// </summary>
		Dictionary<int, AcquisitionFunction>		mapIonDetailsIDToFunctionSection	= new Dictionary<int, AcquisitionFunction>();

		/// <summary>
		/// Set only after a successful PrepareForTransform, so Transform skips reloading the
		/// template when the caller prepared it already.
		/// </summary>
		private bool								hasBeenPrepared						= false;

		protected  IonModeHelper					ionModeHelper;

		private bool								userFixedIonMode					= false;

		/// <summary>
		/// Zero means each channel takes the template's dwell time; any other value overrides it
		/// for every channel.
		/// </summary>
		private double								userFixedDwellTime					= 0;

		private	bool								baseAutoDwell                       = false;
		/// <summary>
		/// The base values stay at -1 unless the template function had at least one channel when
		/// ApplyFilter read it.
		/// </summary>
		private double								baseDwellTime						= -1;
		private double								baseSpan							= -1;

		private double								baseFSStartTime;
		private double								baseFSEndTime;

		/// <summary>
		/// -1 means each function's window is centred on the compound's retention time; any other
		/// value makes every function run from 0 to this time.
		/// </summary>
		private float								acquisitionTime						= -1;

		/// <summary>
		/// -1 means the template had no PIC scan channel, and PopulatePICS then does nothing.
		/// </summary>
		private int									basePICScanChannel					= -1;
		
		private MSInstrument						instrument							= null;
		
		/// <summary>
		/// -1 exports rows from every quantitation method; any other value keeps only rows with
		/// that method ID.
		/// </summary>
		private int									methodID							= -1;

		private IonDetailsDataSet					ionDetailsDS;

		private IonExportModeConfiguration			ionExportModeConfig;

		#endregion

		#region public members

		/// <summary>
		/// Bit flags that CheckCompositeDataRanges combines with OR, so one result can report
		/// several limits at once.
		/// </summary>
		public enum RANGE_STATE
		{
			OK								= 0x00,

			MASS_MAX_PARENT_VALUE			= 0x01,
			MASS_MIN_PARENT_VALUE			= 0x02,
			MASS_MAX_PRODUCT_VALUE			= 0x04,
			MASS_MIN_PRODUCT_VALUE			= 0x08,
			CE_MAX_VALUE					= 0x10,
			CE_MIN_VALUE					= 0x20,
			CV_MAX_VALUE					= 0x40,
			CV_MIN_VALUE					= 0x80,

		};

		#endregion

		#region properties

		public string StatusReport
		{
			get
			{ 
				return sbStatusReport.ToString();
			}
		}

		public Dictionary<int, int> MapIonDetailsIDToFunctionNumber
		{ 
			get
			{ 
				return mapIonDetailsIDToFunctionNumber;
			}
		}

		public float AcquisitionTime
		{
			get
			{
				return acquisitionTime;
			}
			set
			{
				acquisitionTime = value;
			}
		}

		public bool UserFixedIonMode
		{
			get
			{
				return userFixedIonMode;
			}
			set
			{
				userFixedIonMode = value;
			}
		}

		public double UserFixedDwellTime 
		{
			get
			{
				return userFixedDwellTime;
			}
			set
			{
				userFixedDwellTime = value;
			}
		}

		public MSInstrument Instrument
		{
			get
			{
				return instrument;
			}
		}

		public int MethodID
		{
			get
			{
				return methodID;
			}
			set
			{
				methodID = value;
			}
		}
		#endregion
		
		#region construction/destruction

		/// <summary>
		/// Uses the globally current instrument; the other constructor takes the instrument
		/// explicitly.
		/// </summary>
		public MSMethodGenerator(CompoundDatabase database, IonModeDataset ionModeDS, CompoundDatabase.TransMode opMode, CompositeBaseDataSet dataSet, IonDetailsDataSet ionDetailsDS, IonExportModeConfiguration ionExportModeConfig)
		{
			Initialise(database, ionModeDS, opMode, dataSet, ionDetailsDS, ionExportModeConfig);

			SetupInstrument(MSGlobals.CurrentInstrument);
		}

		public MSMethodGenerator(CompoundDatabase database, IonModeDataset ionModeDS, CompoundDatabase.TransMode opMode, CompositeBaseDataSet dataSet, MSInstrument instrument, IonDetailsDataSet ionDetailsDS, IonExportModeConfiguration ionExportModeConfig)
		{
			Initialise(database, ionModeDS, opMode, dataSet, ionDetailsDS, ionExportModeConfig);
			
			SetupInstrument(instrument);
		}

		/// <summary>
		/// The RetentionTimeManager and IonModeHelper are built here from the datasets passed in,
		/// so they see the same data the generator exports.
		/// </summary>
		private void Initialise(CompoundDatabase database, IonModeDataset ionModeDS, CompoundDatabase.TransMode opMode, CompositeBaseDataSet dataSet, IonDetailsDataSet ionDetailsDS, IonExportModeConfiguration ionExportModeConfig)
		{
			this.db				= database;
			compositeDataSet	= dataSet;
			this.ionModeDS		= ionModeDS;
			optionsMode			= opMode;
			retentionTimeMgr	= new RetentionTimeManager(compositeDataSet);

			sbStatusReport		= new StringBuilder();

			ionModeHelper		= new IonModeHelper(ionModeDS);

			this.ionDetailsDS		= ionDetailsDS;
			this.ionExportModeConfig	= ionExportModeConfig;
		}

		private void SetupInstrument(MSInstrument instrument)
		{
			this.instrument = instrument;
			try
			{
				// If this throws, msMethod stays null and only the status report and the logger
				// record the failure.
				msMethod = new MSMethod(instrument, instrument);
			}
            catch (Exception ex)
			{
				sbStatusReport.Append("\nFailed to create Method Experiment");
				Logger.LOGGER.HandleException(ex);
			}
		}

		/// <summary>
		/// The finalizer calls the same Dispose, and Dispose sets msMethod to null, so a second
		/// call does nothing.
		/// </summary>
		~MSMethodGenerator()
		{
			Dispose();
		}

		public virtual void Dispose()
		{
			if (msMethod != null)
			{
				msMethod.Dispose();
				msMethod = null;
			}
		}
		#endregion
		
		#region public methods
		
		/// <summary>
		/// Returns false with the method's own status appended when there is no method or the save
		/// request is refused; SaveHandler is passed as the save callback.
		/// </summary>
		public bool SaveFile(String strMethodFile)
		{
			String strFile = Path.GetFileName(strMethodFile);
			SecureApp.SecuritySaveCallback Save = new SecureApp.SecuritySaveCallback(SaveHandler);
				
			if (msMethod != null && SecureApp.RequestSave(15202, 3009, 3008, strMethodFile, strFile, Save, IntPtr.Zero, IntPtr.Zero))
			{
				return true;
			}
			
			sbStatusReport.AppendLine("\nUnable to proceed:");
			sbStatusReport.AppendLine(msMethod != null ? msMethod.StatusReport : "");

			return false;
		}

		private bool SaveHandler(String strFile, IntPtr ptr, IntPtr sigStruct)
		{
			return msMethod.SaveMethodFile(strFile);
			
		}

		/// <summary>
		/// Loads the template and reduces it to a single base function; any failure or exception
		/// leaves hasBeenPrepared false.
		/// </summary>
		public bool PrepareForTransform(String templateMethodFileName)
		{
			try
			{
				if (!msMethod.LoadMethodFile(templateMethodFileName))
				{
					sbStatusReport.Append("\nUnable to proceed:" + msMethod.StatusReport);
					return false;
				}
				if (!ApplyFilter( templateMethodFileName))
					return false;
			}
            catch (Exception ex)
			{
				sbStatusReport.Append("\nException thrown:");
				sbStatusReport.Append(ex.Message);
				Logger.LOGGER.HandleException(ex);
				return false;
			}
			hasBeenPrepared = true;
			return true;
		}

		/// <summary>
		/// Steps run in a fixed order: prepare, check that the instrument supports the function
		/// type, build functions and channels, apply function settings, then name the experiment.
		/// Any failure appends a reason and returns false.
		/// </summary>
		public bool Transform(String templateMethodFileName)
		{
			try
			{
				if (!hasBeenPrepared && !PrepareForTransform(templateMethodFileName))
					return false;
				
				if (!IsInstrumentOK())
				{
					sbStatusReport.Append("\nUnable to proceed, this instrument does not support Function Type:" + baseFS.FunctionType.ToString());
					return false;
				}

				if (!AddFunctionSections())
					return false;
	
				if (!PopulateFunctionSections())
				{
					sbStatusReport.Append("\nUnable to Populate Function Sections (" + msMethod.LastError + ")");
					return false;
				}
				if (!PopulateGeneralSection(templateMethodFileName))
				{
					sbStatusReport.Append("\nUnable to Populate General Section (" + msMethod.LastError + ")");
					return false;
				}
			}
            catch (Exception ex)
			{
				sbStatusReport.Append("\nException thrown:");
				sbStatusReport.Append(ex.Message);
				Logger.LOGGER.HandleException(ex);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Sorts first so that the function numbers read here match the positions that
		/// CheckFunctionPosition leaves.
		/// </summary>
		private void CreateMapping()
		{
			int						ionDetailsID;
			AcquisitionFunction		acqFn;
			int						funcNumber;

			mapIonDetailsIDToFunctionNumber.Clear();
			SortFunctionGroups();

			foreach (KeyValuePair<int, AcquisitionFunction> kvp in mapIonDetailsIDToFunctionSection)
			{
				ionDetailsID	= kvp.Key;
				acqFn			= kvp.Value;
				funcNumber		= msMethod.GetFunctionNumber(acqFn);

				mapIonDetailsIDToFunctionNumber.Add(ionDetailsID, funcNumber);
			}
		}

		/// <summary>
		/// Calls GetFunctionNumber and CheckFunctionPosition for each function in the ion-details
		/// map; the returned numbers are not kept.
		/// </summary>
		public void SortFunctionGroups()
		{
			AcquisitionFunction fn;

			foreach (KeyValuePair<int, AcquisitionFunction> kvp in mapIonDetailsIDToFunctionSection)
			{
				fn = kvp.Value;
				msMethod.GetFunctionNumber(fn);
				msMethod.CheckFunctionPosition(fn);
			}
		}

		/// <summary>
		/// Returns 0 for an unknown instrument. Otherwise it ORs one flag for each limit any row
		/// breaks: a positive IsWithinRange result sets the MAX flag and a negative result sets the
		/// MIN flag. For example, a parent mass above the maximum and a CE below the minimum give
		/// 0x01 | 0x20 = 0x21.
		/// </summary>
		public int CheckCompositeDataRanges(CompositeBaseDataSet dataSet)
		{
			if (Instrument.InstrumentType == MassLynxInstrumentType.Unknown)
				return 0;

			int state = 0;
			// CheckDataset loads the rows from the database when the set is still empty.
			if (CheckDataset(dataSet))
			{

				MSInstrumentConfig config = Instrument.Config;

				foreach (KeyValuePair<int, DataRow> kvp in compositeDataSet.Dic)
				{
					CompositeBaseDataRow dr = kvp.Value as CompositeBaseDataRow;

					int returnValue = config.MassValue.IsWithinRange(dr.AcquisitionDetails_ParentMass);
					if (returnValue > 0)
					{
						state |= (int)RANGE_STATE.MASS_MAX_PARENT_VALUE;
					}
					else if (returnValue < 0)
					{
						state |= (int)RANGE_STATE.MASS_MIN_PARENT_VALUE;
					}

					returnValue = config.MassValue.IsWithinRange(dr.AcquisitionDetails_ProductMass);
					if (returnValue > 0)
					{
						state |= (int)RANGE_STATE.MASS_MAX_PRODUCT_VALUE;
					}
					else if (returnValue < 0)
					{
						state |= (int)RANGE_STATE.MASS_MIN_PRODUCT_VALUE;
					}

					returnValue = config.CollisionEnergy.IsWithinRange(dr.AcquisitionDetails_CE);
					if (returnValue > 0)
					{
						state |= (int)RANGE_STATE.CE_MAX_VALUE;
					}
					else if (returnValue < 0)
					{
						state |= (int)RANGE_STATE.CE_MIN_VALUE;
					}

					returnValue = config.ConeVoltage.IsWithinRange(dr.AcquisitionDetails_CV);
					if (returnValue > 0)
					{
						state |= (int)RANGE_STATE.CV_MAX_VALUE;
					}
					else if (returnValue < 0)
					{
						state |= (int)RANGE_STATE.CV_MIN_VALUE;
					}
				}
			}
			return state;
		}
		#endregion
		#region private methods
		
		private bool IsInstrumentOK()
		{
			if (!Instrument.FunctionTypes.Contains(baseFS.FunctionType))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns false with the method's status appended when no template function matches the
		/// transition mode.
		/// </summary>
		private bool ApplyFilter(String templateMethodFileName)
		{
			baseFS = msMethod.FindFirstMatchingFunction( optionsMode, templateMethodFileName);
			if (baseFS != null) 
			{
				uint iNumChannels = baseFS.GetNumChannels();
				// With zero channels the base dwell, span, times and PIC channel keep their
				// defaults.
				if (iNumChannels > 0)
				{
					baseAutoDwell = baseFS.GetAutoDwellFlag(0);
					baseDwellTime = baseFS.GetChannelDwell(0);
					baseSpan      = baseFS.GetSpan();
					baseFSStartTime = baseFS.FunctionStartTime;
					baseFSEndTime	= baseFS.FunctionEndTime;
					if (baseFS is QuadMRMAcqFunction)
						basePICScanChannel = (baseFS as QuadMRMAcqFunction).GetPICScanChannel();
				}

				// Clears the template's channels and applies the instrument's current ion mode and
				// polarity; AddFunctionSections may later override these per ion.
				baseFS.RemoveAllChannels();	
				SetFunctionIonMode(Instrument.IonModes.CurrentIonMode.IonMode);
				SetFunctionPolarity(Instrument.IonModes.CurrentIonMode.Polarity);

				return msMethod.RemoveAllOtherFunctions(baseFS, optionsMode);
			}
			sbStatusReport.Append(msMethod.StatusReport);
			return false;
		}

		public void SetFunctionIonMode(MSDefinitions.InstrumentIonMode ionMode)
		{
			baseFS.FunctionIonMode = ionMode;
		}

		public void SetFunctionPolarity(MSDefinitions.Polarity polarity)
		{
			baseFS.FunctionPolarity = polarity;
		}

		/// <summary>
		/// Walks the composite rows once, adding each acquisition-details ID at most once and only
		/// for the selected method and export rules. It creates one cloned function per ion-details
		/// ID and gives each function channel indexes 0, 1, 2 and so on, in row order.
		/// </summary>
		private bool AddFunctionSections()
		{
			mapIonDetailsIDToFunctionSection.Clear();
			List<int> lstAcquisitionDetailsIdsAdded = new List<int>();
			bool replacedBaseMethod = false;

			if (CheckDataset(compositeDataSet))
			{
				Dictionary<AcquisitionFunction, uint> mapAcqnFnToChannelIndex = new Dictionary<AcquisitionFunction, uint>();
				foreach(KeyValuePair<int, DataRow> kvp in compositeDataSet.Dic)
				{
					CompositeBaseDataRow compRow = kvp.Value as CompositeBaseDataRow;

					// MethodID -1 accepts every row.
					if (MethodID == -1 || compRow.QuantitationDetails_MethodID == MethodID)
                    {

                        if (IsOKToExport(compRow) && !lstAcquisitionDetailsIdsAdded.Contains(compRow.AcquisitionDetails_ID))
                        {
                            lstAcquisitionDetailsIdsAdded.Add(compRow.AcquisitionDetails_ID);
                            AcquisitionFunction currentFS = null;
                            if (mapIonDetailsIDToFunctionSection.ContainsKey(compRow.QuantitationDetails_IonDetailsID))
                            {
                                currentFS = mapIonDetailsIDToFunctionSection[compRow.QuantitationDetails_IonDetailsID];
                            }
                            else
                            {
                                // The first clone is made from the template function; later clones
                                // are made from the function that replaced it, which may already
                                // hold channels.
                                currentFS = baseFS.Clone();

                                // With a user-fixed ion mode the clone keeps the mode and polarity
                                // set on the base function in ApplyFilter.
                                if (!UserFixedIonMode)
                                {
                                    IonModeData ionData = ionModeHelper.GetIonModeData(compRow.IonDetailsID_IonModeID);

                                    currentFS.FunctionIonMode = ionData.IonMode;
                                    currentFS.FunctionPolarity = ionData.Polarity;
                                }

                                if (!msMethod.AddNewFunction(currentFS))
                                {
                                    sbStatusReport.AppendFormat("\nError : Unable to add new Function\nTotal functions added[{0}]", msMethod.GetFunctionCount());
                                    return false;
                                }
                                else
                                {
                                    // The first added function takes the template's place: the
                                    // template is deleted from the method and baseFS points to the
                                    // clone, so the output keeps no empty template function.
                                    if (!replacedBaseMethod)
                                    {
                                        msMethod.DeleteFunction(baseFS);
                                        baseFS = currentFS;
                                        replacedBaseMethod = true;
                                    }
                                    else
                                    {
                                        currentFS.RemoveAllChannels();	//force 0 entry to be deleted.
                                    }
                                }
                                // Runs before the channels are cleared, using the row that created
                                // the function; later rows for the same ion do not change the
                                // window.
                                PopulateFunctionSectionRetentionTime(currentFS, compRow);

                                mapIonDetailsIDToFunctionSection.Add(compRow.QuantitationDetails_IonDetailsID, currentFS);
                                currentFS.RemoveAllChannels(); //force 0 entry to be deleted.
                            }

                            uint iFnIndex = 0;
                            // Tracks the next channel index for each function; the first row gets
                            // 0 and each later row gets the previous index plus 1.
                            if (mapAcqnFnToChannelIndex.ContainsKey(currentFS))
                            {
                                iFnIndex = mapAcqnFnToChannelIndex[currentFS];
                                iFnIndex++;
                                mapAcqnFnToChannelIndex[currentFS] = iFnIndex;
                            }
                            else
                            {
                                mapAcqnFnToChannelIndex.Add(currentFS, iFnIndex);
                            }
                            PopulateChannelSubSection(currentFS, iFnIndex, compRow);
                        }
                    }
				}
			}
			else
			{
				sbStatusReport.Append("\nThis Analysis contains no data for acquisition mode : " + CompoundDatabase.GetAcquisitionMode(optionsMode));
				return false;
			}
			
			return true;
		}

        /// <summary>
        /// Export eligibility depends only on the ion export mode rules.
        /// </summary>
        private bool IsOKToExport(CompositeBaseDataRow compRow)
        {
            return IsMemberOfIonExportMode(compRow);
        }

        /// <summary>
        /// The ion-details row holds up to five acquisition-details slots. The slot that matches
        /// the row's acquisition-details ID selects the export rule at the same position, and the
        /// first match wins. A row that matches no slot, or a null row, is not exported.
        /// </summary>
        private bool IsMemberOfIonExportMode(CompositeBaseDataRow compRow)
        {
            if (compRow != null)
            {
                IonDetailsDataRow ionDetailsRow = ionDetailsDS[compRow.QuantitationDetails_IonDetailsID];

                if (ionDetailsRow.AcquisitionDetails1 == compRow.AcquisitionDetails_ID)
                    return ionExportModeConfig[0].IsRuleValid(0f);
                if (ionDetailsRow.AcquisitionDetails2 == compRow.AcquisitionDetails_ID)
                    return ionExportModeConfig[1].IsRuleValid(0f);
                if (ionDetailsRow.AcquisitionDetails3 == compRow.AcquisitionDetails_ID)
                    return ionExportModeConfig[2].IsRuleValid(0f);
                if (ionDetailsRow.AcquisitionDetails4 == compRow.AcquisitionDetails_ID)
                    return ionExportModeConfig[3].IsRuleValid(0f);
                if (ionDetailsRow.AcquisitionDetails5 == compRow.AcquisitionDetails_ID)
                    return ionExportModeConfig[4].IsRuleValid(0f);
            }
            return false;
        }
        
		private void PopulateChannelSubSection(AcquisitionFunction currentFS, uint iIndex, CompositeBaseDataRow compRow)
		{
			if (currentFS != null && compRow != null)
			{
				String strCompound = compRow.Compound_Name;

				// The index starts at 0 and the check is strictly greater, so indexes up to and
				// including the maximum are added. A higher index adds a warning and skips the
				// row.
				if (iIndex > MSDefinitions.MAX_MAXIMUM_SENSITIVITY_MASSES)
				{
					sbStatusReport.Append("\nWarning : Unable to add new Channel - Maximum reached");
					sbStatusReport.Append("\n\t Compound : " + strCompound +"AquisitionDetailsID [" + compRow.AcquisitionDetails_ID + "] IonDetailsID ["+ compRow.QuantitationDetails_IonDetailsID  +"] - Maximum reached\n");
					return;
				}

				String strCompoundDetails = "";

				// The details are the formula and the mass joined by a comma, or the formula
				// alone; without a formula they are empty.
				if (compRow.Compound_Formula.Length > 0 && compRow.Compound_Mass.Length > 0)
					strCompoundDetails = compRow.Compound_Formula + "," + compRow.Compound_Mass;
				else if (compRow.Compound_Formula.Length > 0)
					strCompoundDetails = compRow.Compound_Formula;
				
				String strChannelComment = "";
				if (compRow.Compound_Info.Length > 0)
				{
					// Leaves room for the resource suffix and the " - " separator so that the full
					// comment is at most 255 characters. For example, with a 20-character suffix
					// the limit is 255 - 20 - 3 = 232. A 300-character info is cut to 229
					// characters plus "...", giving 232 + 3 + 20 = 255.
					int iMaxCommentLength = 255 - ResourceMgr.GetString("String_ChannelComment").Length
												- " - ".Length ;

					if (compRow.Compound_Info.Length > iMaxCommentLength)
					{
						iMaxCommentLength -= "...".Length;
						strChannelComment += compRow.Compound_Info.Substring(0, iMaxCommentLength);
						strChannelComment += "...";
					}
					else
					{
						strChannelComment += compRow.Compound_Info;
					}
					strChannelComment += " - ";
				}
				
				strChannelComment += ResourceMgr.GetString("String_ChannelComment");

				double dwellTime = baseDwellTime;
				if (UserFixedDwellTime != 0)
				{
					dwellTime = UserFixedDwellTime;
				}

				// Every channel uses the instrument's minimum inter-channel delay.
				double interChannelDelay = Instrument.Config.InterChannelDelay.Min;

				currentFS.AddChannel(compRow.AcquisitionDetails_ParentMass,
									 compRow.AcquisitionDetails_ProductMass,
									 dwellTime,
									 interChannelDelay,
									 compRow.AcquisitionDetails_CV,
									 compRow.AcquisitionDetails_CE,
									 strCompound,
									 strCompoundDetails,
									 strChannelComment,
									 baseAutoDwell);
			}
		}

		/// <summary>
		/// Function numbers run from 1 to the function count inclusive. Mapping and PIC setup run
		/// only after every function is populated.
		/// </summary>
		private bool PopulateFunctionSections()
		{	
			uint iFunctions = msMethod.GetFunctionCount();

			for (uint iLoop = 1; iLoop < iFunctions + 1; iLoop++)
			{
				AcquisitionFunction currentFS = msMethod.GetFunction(iLoop);
				if (currentFS != null)
				{
					if (!PopulateFunctionSection(currentFS))
						return false;
				}
			}

			CreateMapping();
			PopulatePICS();
			return true;
		}

		/// <summary>
		/// For each ion, it reads the MRM details of the ion's first acquisition-details slot from
		/// the database. It then sets the PIC scan channel to the last channel in the ion's
		/// function whose parent and product masses match.
		/// </summary>
		private void PopulatePICS()
		{
			if (basePICScanChannel >= 0)
			{
				foreach (KeyValuePair<int, int> kvp in mapIonDetailsIDToFunctionNumber)
				{
					int iIonDetailsId = kvp.Key;
					uint iFunctionNumber = (uint)kvp.Value;

					IonDetailsDataRow ionDetailsRow = ionDetailsDS[iIonDetailsId];

					double dbParent=0, dbProduct=0;

					// Each ion makes a new database query here.
					MRMAcquisitionDetailsDataSet mrmAcqDS = new MRMAcquisitionDetailsDataSet(ionDetailsRow.AcquisitionDetails1);
					mrmAcqDS.FillFromDB(db);

					foreach (KeyValuePair<int, DataRow> kvpDR in mrmAcqDS.Dic)
					{
						MRMAcquisitionDetailsDataRow acDR = kvpDR.Value as MRMAcquisitionDetailsDataRow;
						dbParent  = acDR.AcquisitionDetails_ParentMass;
						dbProduct = acDR.AcquisitionDetails_ProductMass;

						AcquisitionFunction currentFS = msMethod.GetFunction(iFunctionNumber);

						uint iNumChannels = currentFS.GetNumChannels();
						for (uint iLoop = 0; iLoop < iNumChannels; iLoop++)
						{
							double dbFnParent  = currentFS.GetSirMass(iLoop);
							double dbFnProduct = currentFS.GetSirMass2(iLoop);

							if (approxEqual(dbFnParent, dbParent) && 
								approxEqual(dbFnProduct, dbProduct) &&
								currentFS is QuadMRMAcqFunction) 
							{
								(currentFS as QuadMRMAcqFunction).SetPICScanChannel((int)iLoop);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The difference must lie strictly between -5e-323 and 5e-323, a range of only a few of
		/// the smallest subnormal doubles, so in practice only identical values match.
		/// </summary>
		private static bool approxEqual(double left, double right)
		{
			double difference = left - right;
			return ((-5e-323 < difference) && (difference < 5e-323)) ;
		}

		/// <summary>
		/// Applies the template span and PIC channel to every function. PopulatePICS later replaces
		/// the PIC channel when the template had one.
		/// </summary>
		private bool PopulateFunctionSection(AcquisitionFunction currentFS)
		{
			if (currentFS != null)
			{
				currentFS.SetSpan(baseSpan);

				if (currentFS is QuadMRMAcqFunction)
				{
					(currentFS as QuadMRMAcqFunction).SetPICScanChannel(basePICScanChannel);
				}

				MSDefinitions.LimitProperty limit = Instrument.Config.MassValue;
				// Any nonzero IsWithinRange result, on either side, resets the start mass to the
				// limit's Min and the end mass to the limit's Max.
				if (limit.IsWithinRange(currentFS.FunctionStartMass) != 0)
				{
					currentFS.FunctionStartMass = limit.Min;
				}
				if (limit.IsWithinRange(currentFS.FunctionEndMass) != 0)
				{
					currentFS.FunctionEndMass = limit.Max;
				}
				return true;
			}
			return false;
		}
		
		private void PopulateFunctionSectionRetentionTime(AcquisitionFunction currentFS, CompositeBaseDataRow compRow)
		{	
			if (currentFS != null && compRow != null)
			{
				// A fixed acquisition time overrides the retention-time window for every function.
				if (acquisitionTime != -1)
				{
					currentFS.FunctionStartTime = 0;
					currentFS.FunctionEndTime = acquisitionTime;
				}
				else
				{
					// The window is half the template's duration on each side of the retention
					// time, with a negative duration treated as 0. For example, with a template
					// running from 2 to 12 the half-width is 5. A retention time of 8 gives 3 to
					// 13. A retention time of 3 gives an end of 8, and the start falls back to the
					// template start of 2 because 3 is less than 5.
					float rt = retentionTimeMgr.GetRetentionTime(compRow);
					double totalTime = baseFSEndTime - baseFSStartTime;
					if (totalTime < 0)
						totalTime = 0;
					
					double windowWidth = totalTime * 0.5; //size of the window.
					currentFS.FunctionEndTime = rt + windowWidth;
					if (rt >= windowWidth)
					{
						currentFS.FunctionStartTime = rt - windowWidth;
					}
					else
					{
						currentFS.FunctionStartTime = baseFSStartTime;
					}
				}
			}
		}

		private bool PopulateGeneralSection(String templateMethodFileName)
		{
			// A null or empty name fails this step, and Transform then reports the general section
			// error.
			if (templateMethodFileName == null || templateMethodFileName.Length == 0)
				return false;
			
			msMethod.ExperimentName = templateMethodFileName;
			return true;
		}

		/// <summary>
		/// Loads from the database only when the set has no rows, and reassigns compound names
		/// after loading. It returns false only if the set is still empty after loading.
		/// </summary>
		private bool CheckDataset(CompositeBaseDataSet dataSet)
		{
			bool dataExists = true;
			if (dataSet.Rows == 0)
			{
				dataSet.FillFromDB(db);
				dataSet.ReAssignCompoundNames(ionModeDS);

				if (dataSet.Rows == 0)
					dataExists = false;
			}
			return dataExists;
		}

		/// <summary>
		/// Always returns true for any file name.
		/// </summary>
		public bool MethodTemplateFileIsCompatible(String templateMethodFileName)
		{
			return true;
		}
		#endregion
	}
}
