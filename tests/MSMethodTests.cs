/*
 * xUnit tests that load method text through TestMethods and then drive MSMethod and its
 * acquisition functions: looking functions up and filtering them by transition mode, editing
 * channels, cloning, adding and deleting functions, saving and reloading, and the failures
 * reported in StatusReport. Each test loads its own MSMethod from a fresh temp file, so tests
 * share no state. Functions are numbered from 1 and channels are indexed from 0.
 */
using System.IO;
using System.Linq;
using CompoundDatabaseClassLibrary;
using MassSpectrometerClassLibrary;
using Xunit;

namespace MSMethodClassLibrary.Tests
{
    public class MSMethodTests
    {
        /// <summary>
        /// Reduces a method to the ordered type of each function, so a test can check which
        /// functions a filter kept and in what order.
        /// </summary>
        static MSDefinitions.FunctionType[] TypesOf(MSMethod method)
        {
            return method.AcquisitionFunctions.Select(function => function.FunctionType).ToArray();
        }

        [Fact]
        public void OpenAMethodFileAndListItsCompoundsOnce()
        {
            // The first function has three channels with Alpha twice. The last compound name
            // contains a comma, and the test expects it kept whole.
            MSMethod method = TestMethods.Load(@"Function 2
Channel 100 50 0.02 0.005 30 20 0
CompoundName Alpha
Channel 110 60 0.02 0.005 30 20 0
CompoundName Beta
Channel 100 70 0.02 0.005 30 20 0
CompoundName Alpha
Function 1
Channel 300 0 0.1 0.005 25 0 0
CompoundName Gamma, with a comma
");

            // GetFunction(1) is the first function in the file; false keeps every channel's name,
            // duplicates included.
            Assert.Equal(new[] { "Alpha", "Beta", "Alpha" }, method.GetFunction(1).GetCompoundNames(false));
            // On the whole method, true gives each name once, in order of first appearance across
            // all functions.
            Assert.Equal(new[] { "Alpha", "Beta", "Gamma, with a comma" }, method.GetCompoundNames(true));
        }

        [Fact]
        public void LoadingAMissingOrUnreadableFileFailsAndSaysSo()
        {
            MSMethod method = new MSMethod(TestMethods.Instrument(), TestMethods.Instrument());

            // A path in a folder that does not exist makes loading return false rather than throw.
            Assert.False(method.LoadMethodFile(Path.Combine(Path.GetTempPath(), "missing", "method.exp")));
            // A file that exists but holds only a channel line, with no function line before it,
            // fails as well.
            Assert.False(method.LoadMethodFile(TestMethods.Write("Channel 1 2 3\n")));
            Assert.Contains("Unable to load the MS method file.", method.StatusReport);
        }

        [Fact]
        public void FiltersFunctionsByMode()
        {
            MSMethod method = TestMethods.Load(TestMethods.Template);
            // NegativeMRM still finds function 1, the template's MRM function, even though the
            // instruments are set up for ES+.
            Assert.Same(method.GetFunction(1), method.FindFirstMatchingFunction(CompoundDatabase.TransMode.NegativeMRM, "t.exp"));
            AcquisitionFunction sir = method.FindFirstMatchingFunction(CompoundDatabase.TransMode.PosSIR, "t.exp");
            Assert.IsType<QuadSIRAcqFunction>(sir);

            // Keeping only the given function leaves a single function, of type QSIR.
            Assert.True(method.RemoveAllOtherFunctions(sir, CompoundDatabase.TransMode.PosSIR));
            Assert.Equal(new[] { MSDefinitions.FunctionType.QSIR }, TypesOf(method));

            // Each filter starts from a freshly loaded template, because the previous call changed
            // the method in place.
            method = TestMethods.Load(TestMethods.Template);
            // KeepFunctions drops both the SIR function and the type 0 function, leaving only the
            // MRM one.
            Assert.True(method.KeepFunctions(CompoundDatabase.TransMode.PosMRM));
            Assert.Equal(new[] { MSDefinitions.FunctionType.QMRM }, TypesOf(method));

            method = TestMethods.Load(TestMethods.Template);
            // Only the SIR function goes; the MRM and type 0 functions stay in order, and the type
            // 0 one becomes function 2, loaded as UnknownAcqFunction.
            Assert.True(method.RemoveFunctions(CompoundDatabase.TransMode.PosSIR));
            Assert.Equal(new[] { MSDefinitions.FunctionType.QMRM, (MSDefinitions.FunctionType)0 }, TypesOf(method));
            Assert.IsType<UnknownAcqFunction>(method.GetFunction(2));
        }

        [Fact]
        public void AModeWithNoFunctionIsReported()
        {
            // Neither a type 0 function nor a type 1 (SIR) function counts as an MRM function.
            MSMethod method = TestMethods.Load("Function 0\nFunction 1\n");

            Assert.Null(method.FindFirstMatchingFunction(CompoundDatabase.TransMode.PosMRM, "scan.exp"));
            // The message is followed by a newline and the file name passed to the lookup.
            Assert.Contains("Unable to find a valid MRM function in the method.\nscan.exp", method.StatusReport);
        }

        [Fact]
        public void EditsChannelsThroughTheMRMAndSIRWrappers()
        {
            MSMethod method = TestMethods.Load(TestMethods.Template);
            AcquisitionFunction mrm = method.GetFunction(1), sir = method.GetFunction(2);

            // The new channel goes at index 1. As the getters confirm, the arguments are first
            // mass, second mass, dwell, delay, cone voltage, collision energy, name, formula,
            // comment and auto dwell flag.
            Assert.True(mrm.AddChannel(200, 80, 0.05, 0.004, 35, 15, "Beta", "C2H6O", "a comment, with commas", false));
            Assert.True(mrm.SetSirMass(1, 201) && mrm.SetSirMass2(1, 81) && mrm.SetCollisionEnergy(1, 16) && mrm.SetConeVoltage(1, 36));
            mrm.SetChannelDwell(1, 0.06);
            mrm.SetChannelDelay(1, 0.007);
            mrm.SetAutoDwellFlag(1, true);
            Assert.True(mrm.SetCompoundName(1, "Beta 2") && mrm.SetCompoundFormula(1, "C2H5") && mrm.SetCompoundComment(1, "changed"));
            // Reading index 2, one past the last channel, gives 0.0 instead of throwing, while
            // setting there returns false.
            Assert.Equal(new object[] { 2u, 201.0, 81.0, 16.0, 36.0, 0.06, 0.007, true, "Beta 2", "C2H5", "changed", 0.0 },
                new object[] { mrm.GetNumChannels(), mrm.GetSirMass(1), mrm.GetSirMass2(1), mrm.GetCollisionEnergy(1), mrm.GetConeVoltage(1),
                    mrm.GetChannelDwell(1), mrm.GetChannelDelay(1), mrm.GetAutoDwellFlag(1), mrm.GetCompoundName(1),
                    mrm.GetCompoundFormula(1), mrm.GetCompoundComment(1), mrm.GetSirMass(2) });
            Assert.False(mrm.SetSirMass(2, 1));

            // On a SIR function the same call keeps the first mass and cone voltage, but stores 0
            // for second mass and collision energy, and those two setters return false.
            Assert.True(sir.AddChannel(400, 90, 0.2, 0.004, 40, 12, "Delta", "", "", false));
            Assert.Equal(new object[] { 400.0, 0.0, 0.0, 40.0, false, false }, new object[] { sir.GetSirMass(1), sir.GetSirMass2(1),
                sir.GetCollisionEnergy(1), sir.GetConeVoltage(1), sir.SetSirMass2(1, 5), sir.SetCollisionEnergy(1, 5) });

            // The PIC scan channel exists only on the MRM wrapper, hence the cast.
            QuadMRMAcqFunction mrmWrapper = (QuadMRMAcqFunction)mrm;
            mrmWrapper.SetPICScanChannel(1);
            mrm.SetSpan(0.5);
            Assert.Equal(new object[] { 1, 0.5 }, new object[] { mrmWrapper.GetPICScanChannel(), mrm.GetSpan() });
            mrm.RemoveAllChannels();
            Assert.Equal(0u, mrm.ChannelCount);
        }

        [Fact]
        public void CloneAndCreateFunctionMakeFunctionsOutsideTheExperiment()
        {
            MSMethod method = TestMethods.Load(TestMethods.Template);
            AcquisitionFunction mrm = method.GetFunction(1);

            // The clone is independent: renaming its channel and moving its start time leave the
            // original at its loaded name and start time 1. The clone keeps masses 100 and 50 and
            // span 0.2, and GetFunctionNumber gives 0 because it is not in the experiment.
            AcquisitionFunction clone = mrm.Clone();
            clone.SetCompoundName(0, "Clone");
            clone.FunctionStartTime = 2;
            Assert.IsType<QuadMRMAcqFunction>(clone);
            Assert.Equal(new object[] { "Template MRM, first", 1.0, 100.0, 50.0, 0.2, 0 },
                new object[] { mrm.GetCompoundName(0), mrm.FunctionStartTime, clone.GetSirMass(0), clone.GetSirMass2(0), clone.GetSpan(),
                    method.GetFunctionNumber(clone) });

            // CreateFunction builds an empty function of the requested type without adding it, so
            // the method keeps three functions.
            AcquisitionFunction created = mrm.CreateFunction(MSDefinitions.FunctionType.QSIR);
            Assert.IsType<QuadSIRAcqFunction>(created);
            Assert.Equal(0u, created.GetNumChannels());
            Assert.Equal(3u, method.GetFunctionCount());
            // Describe renders the exported instance as text in which a QSIR function shows as
            // type 1.
            Assert.Contains("Function type 1", AcquisitionFunction.Describe(created.ExportedAcqFunctionInstance));
        }

        [Fact]
        public void AddsAndDeletesExperimentFunctions()
        {
            MSMethod method = TestMethods.Load(TestMethods.Template);
            AcquisitionFunction sir = method.GetFunction(2), clone = method.GetFunction(1).Clone();

            // Adding appends the clone as function 4, after the three template functions.
            Assert.True(method.AddNewFunction(clone));
            Assert.Equal(new object[] { 4u, 4, 2 }, new object[] { method.GetFunctionCount(), method.GetFunctionNumber(clone), method.GetFunctionNumber(sir) });
            // Deleting by number renumbers the rest: SIR moves from 2 to 1 and the clone from 4 to
            // 3.
            Assert.True(method.DeleteFunction(1));
            Assert.Equal(new object[] { 1, 3 }, new object[] { method.GetFunctionNumber(sir), method.GetFunctionNumber(clone) });
            // Deleting by reference works once; the repeat finds nothing, and number 3 no longer
            // exists with two functions left.
            Assert.True(method.DeleteFunction(sir));
            Assert.False(method.DeleteFunction(sir));
            Assert.False(method.DeleteFunction(3));
            // With the type 0 function first and the clone second, the clone stays function 2.
            method.CheckFunctionPosition(clone);
            Assert.Equal(new[] { (MSDefinitions.FunctionType)0, MSDefinitions.FunctionType.QMRM }, TypesOf(method));
            Assert.Same(clone, method.GetFunction(2));
        }

        [Fact]
        public void SaveAndLoadAgainGivesTheSameMethod()
        {
            MSMethod method = TestMethods.Load(TestMethods.Template);
            AcquisitionFunction mrm = method.GetFunction(1);
            // The channel carries values that test the text format: a mass with nine decimals, a
            // formula with a comma, and a comment with commas and a double space. The final true
            // sets the auto dwell flag.
            mrm.AddChannel(200.123456789, 80.1, 0.05, 0.004, 35, 15, "Beta", "C2H6O,46.07", "Comment, with  spaces", true);
            mrm.FunctionIonMode = MSDefinitions.InstrumentIonMode.APCI;
            mrm.FunctionPolarity = MSDefinitions.Polarity.Negative;
            mrm.FunctionScanTime = 0.3;
            method.ExperimentName = "Saved experiment";
            string path = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString("N") + ".exp");

            // StatusReport is the assertion message, so a failed save shows its reason.
            Assert.True(method.SaveMethodFile(path), method.StatusReport);
            // A new MSMethod reads the file, so nothing can carry over from the first object.
            MSMethod loaded = new MSMethod(TestMethods.Instrument(), TestMethods.Instrument());
            Assert.True(loaded.LoadMethodFile(path));

            Assert.Equal("Saved experiment", loaded.ExperimentName);
            Assert.Equal(Describe(method), Describe(loaded));
        }

        /// <summary>
        /// Flattens a method into one bar-joined line per function, followed by one per channel.
        /// The first mass uses the round-trip format R so a lost digit shows, and non-MRM functions
        /// put -1 for the PIC scan channel.
        /// </summary>
        static string[] Describe(MSMethod method)
        {
            return method.AcquisitionFunctions.SelectMany(f => new[] { string.Join("|", f.FunctionType, f.FunctionStartTime, f.FunctionEndTime,
                f.FunctionScanTime, f.FunctionStartMass, f.FunctionEndMass, f.FunctionIonMode, f.FunctionPolarity, f.GetSpan(),
                f is QuadMRMAcqFunction ? ((QuadMRMAcqFunction)f).GetPICScanChannel() : -1) }
                .Concat(Enumerable.Range(0, (int)f.GetNumChannels()).Select(i => string.Join("|", f.GetSirMass((uint)i).ToString("R"),
                    f.GetSirMass2((uint)i), f.GetChannelDwell((uint)i), f.GetChannelDelay((uint)i), f.GetConeVoltage((uint)i),
                    f.GetCollisionEnergy((uint)i), f.GetAutoDwellFlag((uint)i), f.GetCompoundName((uint)i), f.GetCompoundFormula((uint)i),
                    f.GetCompoundComment((uint)i))))).ToArray();
        }

        [Fact]
        public void SavingWithoutTheExpExtensionOrToAMissingFolderFailsAndSaysSo()
        {
            MSMethod method = TestMethods.Load(TestMethods.Template);
            // A name without the extension fails with a message naming .exp; a .txt name fails
            // too.
            Assert.False(method.SaveMethodFile(Path.Combine(Path.GetTempPath(), "no-extension")));
            Assert.Contains("The MS method file name needs the .exp extension.", method.StatusReport);
            Assert.False(method.SaveMethodFile(Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString("N") + ".txt")));

            string missingFolder = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString("N"));
            // A missing folder fails, and StatusReport holds both the general message with the
            // full path and a line naming the folder.
            Assert.False(method.SaveMethodFile(Path.Combine(missingFolder, "method.exp")));
            Assert.Contains("Unable to save the MS method file.\n" + Path.Combine(missingFolder, "method.exp"), method.StatusReport);
            Assert.Contains("Failed to save to non-existent Path " + missingFolder, method.StatusReport);
        }
    }
}
