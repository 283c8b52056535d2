/*
 * Runs one export from the command line. It checks for a connection string and sets the global
 * instrument. It then lets the user pick options in SelectMSMethod, loads ion modes and ion
 * details from the compound database, and has MSMethodGenerator turn the chosen template into a
 * method file. The result goes both to the console and to a message box, and the exit code is 0
 * only when the method was both transformed and saved.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CompoundDatabaseClassLibrary;
using MassSpectrometerClassLibrary;
using MSMethodClassLibrary;

namespace ExportMethod
{
    /// <summary>
    /// Example caller of the export dialog: shows SelectMSMethod and, on OK, generates the method from the compound
    /// database whose connection string is the first argument
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            // Without a connection string nothing else runs: the usage text goes to the console
            // and a message box, and the process exits with 1.
            if (args.Length == 0)
            {
                string usage = "Usage: ExportMethod.exe <compound database connection string>";
                Console.WriteLine(usage);
                MessageBox.Show(usage, "Export");
                return 1;
            }
            // The global instrument is set before the dialog opens and before the generator is
            // built.
            MSGlobals.CurrentInstrument = CreateInstrument();

            using (SelectMSMethod dialog = new SelectMSMethod())
            {
                // A cancelled dialog exits with 1 before any database connection is opened.
                if (dialog.ShowDialog() != DialogResult.OK)
                    return 1;

                CompoundDatabase db = new CompoundDatabase(args[0]);
                IonModeDataset ionModeDS = new IonModeDataset();
                ionModeDS.FillFromDB(db);
                IonDetailsDataSet ionDetailsDS = new IonDetailsDataSet();
                ionDetailsDS.FillFromDB(db);
                CompositeBaseDataSet dataSet = new CompositeBaseDataSet(dialog.GetTransMode(), dialog.GetIDs(), dialog.IsAnalysisMode());

                MSMethodGenerator generator = new MSMethodGenerator(db, ionModeDS, dialog.GetTransMode(), dataSet, ionDetailsDS, new IonExportModeConfiguration());
                // Because of the short-circuit &&, SaveFile runs only when Transform returned
                // true, so a failed transform never writes to the save path.
                bool bSaved = generator.Transform(dialog.GetTemplateMethodFile()) && generator.SaveFile(dialog.GetSaveMethodFile());

                // StatusReport is appended directly after the path, with no separator in between.
                string report = (bSaved ? "Saved " : "Not saved: ") + dialog.GetSaveMethodFile() + generator.StatusReport;
                Console.WriteLine(report);
                MessageBox.Show(report, "Export");
                return bSaved ? 0 : 1;
            }
        }

        /// <summary>
        /// The example's instrument: a triple quadrupole in ES+
        /// </summary>
        private static MSInstrument CreateInstrument()
        {
            MSInstrument instrument = new MSInstrument();
            instrument.InstrumentType = MassLynxInstrumentType.TripleQuadrupole;
            // Accepted masses run from 2 to 2048 and the inter-channel delay from 0.003 to 0.1;
            // the collision energy and cone voltage limits are left null.
            instrument.Config.MassValue = new MSDefinitions.LimitProperty(2, 2048);
            instrument.Config.InterChannelDelay = new MSDefinitions.LimitProperty(0.003, 0.1);
            instrument.FunctionTypes = new List<MSDefinitions.FunctionType> { MSDefinitions.FunctionType.QSIR, MSDefinitions.FunctionType.QMRM, MSDefinitions.FunctionType.MRM };
            instrument.IonModes.CurrentIonMode = new IonModeData(MSDefinitions.InstrumentIonMode.ES, MSDefinitions.Polarity.Positive);
            return instrument;
        }
    }
}
