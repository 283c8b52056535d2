/*
 * Drives MSMethodGenerator end to end against a seeded database and template methods written to
 * files. Each case builds the generator, optionally sets user options, transforms the template,
 * saves to an .exp file and loads it back through TestMethods to check its functions and channels.
 * Further cases check the failure messages in StatusReport, the range flags from
 * CheckCompositeDataRanges and the retention times RetentionTimeManager derives through relative
 * retention time chains. The instrument comes from TestMethods.Instrument, and some cases alter it
 * to reach instrument-dependent paths.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CompoundDatabaseClassLibrary;
using MassSpectrometerClassLibrary;
using Xunit;

namespace MSMethodClassLibrary.Tests
{
    public class MSMethodGeneratorTests
    {
        // Analysis 1: Alpha (ES+, MRM ions 1 and 2, RT 1.5, method 7), Beta (APCI-, MRM ion 1, RRT 1.5 to Alpha, method 8),
        // Gamma (ES+, SIR, RT 4). Analysis 2: Delta, whose masses are out of the instrument's range. Analysis 3: Epsilon, whose
        // collision energy is under the lowest mass and whose cone voltage is over the instrument's range.
        const string Data = @"
            INSERT INTO IonMode VALUES (1, 'ES+', 0, 0), (2, 'APCI-', 1, 1);
            INSERT INTO Compound VALUES (1, 'Alpha', 'C6H6', '78.05', 'benzene'), (2, 'Beta', 'C2H6O', '', ''), (3, 'Gamma', '', '', ''),
                (4, 'Delta', '', '', ''), (5, 'Epsilon', '', '', '');
            INSERT INTO AcquisitionDetails VALUES (11, 100.5, 50.25, 20, 30), (12, 100.5, 60, 25, 35), (13, 200, 80, 15, 20),
                (14, 300, 0, 0, 40), (15, 2500, 2, 20, 30), (16, 1, 2100, 20, 30), (17, 100, 50, 2, 200);
            INSERT INTO IonDetails VALUES (21, 1, 'PosMRM', 11, 12, NULL, NULL, NULL), (22, 2, 'PosMRM', 13, NULL, NULL, NULL, NULL),
                (23, 1, 'PosSIR', 14, NULL, NULL, NULL, NULL), (24, 1, 'PosMRM', 15, 16, NULL, NULL, NULL), (25, 1, 'PosMRM', 17, NULL, NULL, NULL, NULL);
            INSERT INTO QuantitationDetails VALUES (31, 1, 7, 1, 21, 1.5, false, 0, NULL), (32, 1, 8, 2, 22, 0, true, 1.5, 31),
                (33, 1, 0, 3, 23, 4, false, 0, NULL), (34, 2, 0, 4, 24, 1, false, 0, NULL), (35, 3, 0, 5, 25, 1, false, 0, NULL);";

        /// <summary>
        /// The generated MRM functions carry this template's span of 0.2, as the asserts below
        /// show; the SIR template's span of 0.1 is carried the same way.
        /// </summary>
        const string MRMTemplate = "Function 0\nFunction 2\nStartTime 1\nEndTime 5\nStartMass 1\nEndMass 3000\nSpan 0.2\nPICScanChannel 1\n"
            + "Channel 100 50 0.025 0.005 30 20 1\nCompoundName Template\n";
        const string SIRTemplate = "Function 2\nFunction 1\nStartTime 0\nEndTime 6\nStartMass 10\nEndMass 1000\nSpan 0.1\n"
            + "Channel 300 0 0.1 0.005 25 0 0\nCompoundName Template\n";

        /// <summary>
        /// Outcome of one Generate call; Saved stays null unless the transform succeeded.
        /// </summary>
        class Run
        {
            public MSMethodGenerator Generator;
            public bool Transformed;
            public MSMethod Saved;
            public string TemplateFile;
        }

        /// <summary>
        /// Uses the constructor overload that takes the instrument directly; when no export
        /// configuration is given, a default one that exports all five ions is used.
        /// </summary>
        static MSMethodGenerator Generator(CompoundDatabase db, CompoundDatabase.TransMode mode, int analysisID, MSInstrument instrument,
            IonExportModeConfiguration ionExportModeConfig = null)
        {
            IonModeDataset ionModeDS = new IonModeDataset();
            ionModeDS.FillFromDB(db);
            IonDetailsDataSet ionDetailsDS = new IonDetailsDataSet();
            ionDetailsDS.FillFromDB(db);
            CompositeBaseDataSet dataSet = new CompositeBaseDataSet(mode, new List<int> { analysisID }, true);
            return new MSMethodGenerator(db, ionModeDS, mode, dataSet, instrument, ionDetailsDS, ionExportModeConfig ?? new IonExportModeConfiguration());
        }

        /// <summary>
        /// Options run after construction and before PrepareForTransform, so settings such as
        /// MethodID are set for the whole transform.
        /// </summary>
        static Run Generate(string template, CompoundDatabase.TransMode mode, int analysisID = 1, MSInstrument instrument = null,
            System.Action<MSMethodGenerator> options = null, IonExportModeConfiguration ionExportModeConfig = null)
        {
            Run run = new Run { TemplateFile = TestMethods.Write(template) };
            run.Generator = Generator(TestDatabase.Create(Data), mode, analysisID, instrument ?? TestMethods.Instrument(), ionExportModeConfig);
            options?.Invoke(run.Generator);
            // The && skips Transform when PrepareForTransform fails, and Transformed records
            // either failure.
            run.Transformed = run.Generator.PrepareForTransform(run.TemplateFile) && run.Generator.Transform(run.TemplateFile);
            if (run.Transformed)
            {
                // The path of a newly written empty file, with its extension changed to .exp, is
                // the save target.
                string savedFile = Path.ChangeExtension(TestMethods.Write(""), ".exp");
                Assert.True(run.Generator.SaveFile(savedFile), run.Generator.StatusReport);
                // Reading the saved text back means the asserts check what was written to disk,
                // not the generator's in-memory state.
                run.Saved = TestMethods.Load(File.ReadAllText(savedFile));
            }
            return run;
        }

        /// <summary>
        /// Packs a function's type, time window, mass window, ion mode, polarity and span; the PIC
        /// scan channel exists only on QuadMRMAcqFunction, so any other function gives -1.
        /// </summary>
        static object[] FunctionValues(AcquisitionFunction f)
        {
            return new object[] { f.FunctionType, f.FunctionStartTime, f.FunctionEndTime, f.FunctionStartMass, f.FunctionEndMass,
                f.FunctionIonMode, f.FunctionPolarity, f.GetSpan(), f is QuadMRMAcqFunction ? ((QuadMRMAcqFunction)f).GetPICScanChannel() : -1 };
        }

        /// <summary>
        /// Values of channel i (zero-based), in the order the channel asserts list them.
        /// </summary>
        static object[] ChannelValues(AcquisitionFunction f, uint i)
        {
            return new object[] { f.GetSirMass(i), f.GetSirMass2(i), f.GetCollisionEnergy(i), f.GetConeVoltage(i), f.GetChannelDwell(i),
                f.GetChannelDelay(i), f.GetAutoDwellFlag(i), f.GetCompoundName(i), f.GetCompoundFormula(i), f.GetCompoundComment(i) };
        }

        [Fact]
        public void GeneratesAnMRMMethodWithAFunctionPerCompound()
        {
            CompoundDatabase db = TestDatabase.Create(Data);
            // This case uses the constructor without an instrument argument, and sets the global
            // instrument before building it.
            MSGlobals.CurrentInstrument = TestMethods.Instrument();
            IonModeDataset ionModeDS = new IonModeDataset();
            ionModeDS.FillFromDB(db);
            IonDetailsDataSet ionDetailsDS = new IonDetailsDataSet();
            ionDetailsDS.FillFromDB(db);
            CompositeBaseDataSet dataSet = new CompositeBaseDataSet(CompoundDatabase.TransMode.PosMRM, new List<int> { 1 }, true);
            MSMethodGenerator generator = new MSMethodGenerator(db, ionModeDS, CompoundDatabase.TransMode.PosMRM, dataSet, ionDetailsDS, new IonExportModeConfiguration());
            string template = TestMethods.Write(MRMTemplate), saved = Path.ChangeExtension(TestMethods.Write(""), ".exp");

            Assert.True(generator.Transform(template), generator.StatusReport);
            Assert.True(generator.SaveFile(saved), generator.StatusReport);

            MSMethod method = TestMethods.Load(File.ReadAllText(saved));
            Assert.Equal(template, method.ExperimentName);
            // Ion details 23 is PosSIR, so only the two MRM ion details of analysis 1 map to
            // functions, numbered from 1.
            Assert.Equal(new Dictionary<int, int> { { 21, 1 }, { 22, 2 } }, generator.MapIonDetailsIDToFunctionNumber);
            Assert.Equal(2u, method.GetFunctionCount());
            AcquisitionFunction alpha = method.GetFunction(1), beta = method.GetFunction(2);
            // Alpha's window ends at 3.5 with RT 1.5. Beta has no RT of its own but RRT 1.5
            // against Alpha, giving 1.5 × 1.5 = 2.25, and its window ends 0.75 later at 4.25, the
            // same gap as between the two retention times. Beta's APCI and Negative come from its
            // ion mode 2 in the database.
            Assert.Equal(new object[] { MSDefinitions.FunctionType.QMRM, 1.0, 3.5, 5.0, 2000.0, MSDefinitions.InstrumentIonMode.ES,
                MSDefinitions.Polarity.Positive, 0.2, 0 }, FunctionValues(alpha));
            Assert.Equal(new object[] { MSDefinitions.FunctionType.QMRM, 0.25, 4.25, 5.0, 2000.0, MSDefinitions.InstrumentIonMode.APCI,
                MSDefinitions.Polarity.Negative, 0.2, 0 }, FunctionValues(beta));
            Assert.Equal(2u, alpha.GetNumChannels());
            // Formula and mass are joined with a comma, and the info comes before " - Exported
            // from the compound database"; Beta, with empty mass and info, gets only its formula
            // and only the fixed text.
            Assert.Equal(new object[] { 100.5, 50.25, 20.0, 30.0, 0.025, 0.003, true, "Alpha", "C6H6,78.05", "benzene - Exported from the compound database" },
                ChannelValues(alpha, 0));
            Assert.Equal(new object[] { 100.5, 60.0, 25.0, 35.0 }, ChannelValues(alpha, 1).Take(4));
            Assert.Equal(new object[] { 200.0, 80.0, 15.0, 20.0, 0.025, 0.003, true, "Beta", "C2H6O", "Exported from the compound database" },
                ChannelValues(beta, 0));
        }

        [Fact]
        public void GeneratesASIRMethod()
        {
            // Analysis 1 under PosSIR selects only Gamma (quantitation 33).
            Run run = Generate(SIRTemplate, CompoundDatabase.TransMode.PosSIR);

            Assert.True(run.Transformed, run.Generator.StatusReport);
            Assert.Equal(1u, run.Saved.GetFunctionCount());
            AcquisitionFunction gamma = run.Saved.GetFunction(1);
            Assert.Equal(new object[] { MSDefinitions.FunctionType.QSIR, 1.0, 7.0, 10.0, 1000.0, MSDefinitions.InstrumentIonMode.ES,
                MSDefinitions.Polarity.Positive, 0.1, -1 }, FunctionValues(gamma));
            // Gamma's acquisition details 14 give parent 300, no product, collision energy 0 and
            // cone voltage 40; the auto-dwell flag is false here, unlike on the MRM channels.
            Assert.Equal(new object[] { 300.0, 0.0, 0.0, 40.0, 0.1, 0.003, false, "Gamma", "", "Exported from the compound database" },
                ChannelValues(gamma, 0));
        }

        [Fact]
        public void AppliesTheUsersOptions()
        {
            MSInstrument instrument = TestMethods.Instrument();
            // APPI negative is in neither database ion mode, so it can only reach the function
            // through UserFixedIonMode.
            instrument.IonModes.CurrentIonMode = new IonModeData(MSDefinitions.InstrumentIonMode.APPI, MSDefinitions.Polarity.Negative);
            IonExportModeConfiguration ionExportModeConfig = new IonExportModeConfiguration();
            // Index 1 is the second ion (AcquisitionDetails2), so Alpha's ion from acquisition
            // details 12 is dropped.
            ionExportModeConfig[1].Export = false;

            Run run = Generate(MRMTemplate, CompoundDatabase.TransMode.PosMRM, 1, instrument, generator =>
            {
                generator.UserFixedDwellTime = 0.5;
                generator.UserFixedIonMode = true;
                generator.AcquisitionTime = 12;
                // MethodID 7 matches only Alpha's quantitation, so Beta (method 8) gets no
                // function.
                generator.MethodID = 7;
            }, ionExportModeConfig);

            Assert.True(run.Transformed, run.Generator.StatusReport);
            Assert.Equal(1u, run.Saved.GetFunctionCount());
            AcquisitionFunction alpha = run.Saved.GetFunction(1);
            // Picks the start and end times and the ion mode and polarity: the window runs from 0
            // to the AcquisitionTime of 12, and the ion mode is the instrument's.
            Assert.Equal(new object[] { 0.0, 12.0, MSDefinitions.InstrumentIonMode.APPI, MSDefinitions.Polarity.Negative },
                FunctionValues(alpha).Skip(1).Take(2).Concat(FunctionValues(alpha).Skip(5).Take(2)));
            Assert.Equal(1u, alpha.GetNumChannels());
            // The one remaining channel is acquisition details 11, with the user's fixed dwell of
            // 0.5.
            Assert.Equal(new object[] { 100.5, 50.25, 0.5 }, new object[] { alpha.GetSirMass(0), alpha.GetSirMass2(0), alpha.GetChannelDwell(0) });
        }

        [Fact]
        public void ReportsWhatStopsTheTransform()
        {
            // Dropping that line leaves the SIR template without a function that MRM mode accepts;
            // the message is followed by the template path.
            Run noFunction = Generate(SIRTemplate.Replace("Function 2\n", ""), CompoundDatabase.TransMode.PosMRM);
            Assert.False(noFunction.Transformed);
            Assert.Contains("Unable to find a valid MRM function in the method.\n" + noFunction.TemplateFile, noFunction.Generator.StatusReport);

            MSInstrument sirOnly = TestMethods.Instrument();
            // Without QMRM the instrument does not support the template's function type, which
            // stops the transform.
            sirOnly.FunctionTypes.Remove(MSDefinitions.FunctionType.QMRM);
            Run unsupported = Generate(MRMTemplate, CompoundDatabase.TransMode.PosMRM, 1, sirOnly);
            Assert.False(unsupported.Transformed);
            Assert.Contains("Unable to proceed, this instrument does not support Function Type:", unsupported.Generator.StatusReport);

            // No quantitation has analysis 99, so MRM mode has no data.
            Run noData = Generate(MRMTemplate, CompoundDatabase.TransMode.PosMRM, 99);
            Assert.False(noData.Transformed);
            Assert.Contains("This Analysis contains no data for acquisition mode : MRM", noData.Generator.StatusReport);
        }

        [Fact]
        public void CheckCompositeDataRangesFlagsValuesOutsideTheInstrumentsRanges()
        {
            CompoundDatabase db = TestDatabase.Create(Data);
            MSInstrument unknown = TestMethods.Instrument();
            unknown.InstrumentType = MassLynxInstrumentType.Unknown;

            // Analysis 1 has every mass and voltage in range, so no flag is set.
            Assert.Equal(0, CheckRanges(db, 1, TestMethods.Instrument()));
            // Delta's two ions have parents 2500 and 1 and products 2 and 2100, raising all four
            // mass flags, which are combined with bitwise OR into one int.
            Assert.Equal((int)(MSMethodGenerator.RANGE_STATE.MASS_MAX_PARENT_VALUE | MSMethodGenerator.RANGE_STATE.MASS_MIN_PARENT_VALUE
                | MSMethodGenerator.RANGE_STATE.MASS_MAX_PRODUCT_VALUE | MSMethodGenerator.RANGE_STATE.MASS_MIN_PRODUCT_VALUE),
                CheckRanges(db, 2, TestMethods.Instrument()));
            // The same data with an Unknown instrument type raises no flags.
            Assert.Equal(0, CheckRanges(db, 2, unknown));
            // Epsilon's cone voltage of 200 sets only CV_MAX_VALUE; its collision energy of 2
            // raises no flag.
            Assert.Equal((int)MSMethodGenerator.RANGE_STATE.CV_MAX_VALUE, CheckRanges(db, 3, TestMethods.Instrument()));
        }

        static int CheckRanges(CompoundDatabase db, int analysisID, MSInstrument instrument)
        {
            // Only the composite set and the instrument carry data here; the ion mode and ion
            // details sets are passed in unfilled.
            CompositeBaseDataSet dataSet = new CompositeBaseDataSet(CompoundDatabase.TransMode.PosMRM, new List<int> { analysisID }, true);
            MSMethodGenerator generator = new MSMethodGenerator(db, new IonModeDataset(), CompoundDatabase.TransMode.PosMRM, dataSet, instrument,
                new IonDetailsDataSet(), new IonExportModeConfiguration());
            return generator.CheckCompositeDataRanges(dataSet);
        }

        [Fact]
        public void RetentionTimeOfARelativeRetentionTimeChainIsTheProductOfItsRRTsTimesTheLastRT()
        {
            // Analysis 1 holds a one-step chain, analysis 2 a two-step chain, and analysis 3 a
            // cycle between 6 and 7 plus a reference from 8 to a quantitation 99 that does not
            // exist.
            CompoundDatabase db = TestDatabase.Create(@"
                INSERT INTO IonMode VALUES (1, 'ES+', 0, 0);
                INSERT INTO Compound VALUES (1, 'A', '', '', '');
                INSERT INTO AcquisitionDetails VALUES (11, 100, 50, 20, 30);
                INSERT INTO IonDetails VALUES (21, 1, 'PosMRM', 11, NULL, NULL, NULL, NULL);
                INSERT INTO QuantitationDetails VALUES (1, 1, 0, 1, 21, 0, true, 1.5, 2), (2, 1, 0, 1, 21, 4, false, 0, NULL),
                    (3, 2, 0, 1, 21, 0, true, 1.5, 4), (4, 2, 0, 1, 21, 0, true, 2, 5), (5, 2, 0, 1, 21, 3, false, 0, NULL),
                    (6, 3, 0, 1, 21, 0, true, 2, 7), (7, 3, 0, 1, 21, 0, true, 3, 6), (8, 3, 0, 1, 21, 0, true, 2, 99);");
            CompositeBaseDataSet dataSet = new CompositeBaseDataSet(CompoundDatabase.TransMode.PosMRM, new List<int> { 1, 2, 3 }, true);
            dataSet.FillFromDB(db);
            RetentionTimeManager retentionTimeMgr = new RetentionTimeManager(dataSet);

            // Traced: 1 gives 1.5 × RT 4 of quantitation 2 = 6; 2 keeps its own RT 4; 3 gives 1.5
            // × 2 × RT 3 of quantitation 5 = 9; the cycle from 6 gives 6, the product 2 × 3 of its
            // two RRTs; 8, whose reference is missing, gives 0.
            Assert.Equal(new[] { 6f, 4f, 9f, 6f, 0f }, new[] { 1, 2, 3, 6, 8 }.Select(id => retentionTimeMgr.GetRetentionTime((CompositeBaseDataRow)dataSet.GetRow(id))));
        }
    }
}
