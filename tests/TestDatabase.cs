using System;
using System.IO;
using CompoundDatabaseClassLibrary;
using Npgsql;

namespace MSMethodClassLibrary.Tests
{
    /// <summary>
    /// A new compound database for one test: a schema of its own, made from the shipped CompoundDatabase.sql, on the
    /// server that MSMETHOD_TEST_CONNECTION names
    /// </summary>
    static class TestDatabase
    {
        /// <summary>
        /// A fresh schema per call keeps tests from seeing each other's rows. A Guid in "N" form
        /// makes a name that needs no quoting.
        /// </summary>
        public static CompoundDatabase Create(string insertCommands)
        {
            string server = Environment.GetEnvironmentVariable("MSMETHOD_TEST_CONNECTION");
            string schema = "test_" + Guid.NewGuid().ToString("N");
            Execute(server, "CREATE SCHEMA " + schema);
            // With Search Path set, the schema file's unqualified tables are created in the new
            // schema and read from it.
            string connectionString = server + ";Search Path=" + schema;
            string schemaFile = Path.Combine(Path.GetDirectoryName(typeof(CompoundDatabase).Assembly.Location), "CompoundDatabase.sql");
            // The schema and the inserts go to the server as one command text. A failing insert
            // fails the test's setup.
            Execute(connectionString, File.ReadAllText(schemaFile) + insertCommands);
            return new CompoundDatabase(connectionString);
        }

        private static void Execute(string connectionString, string commands)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
            {
                connection.Open();
                using (NpgsqlCommand command = new NpgsqlCommand(commands, connection))
                    command.ExecuteNonQuery();
            }
        }
    }
}

namespace MSMethodClassLibrary.Tests
{
    /// <summary>
    /// Method files for the tests, in the stand-in's format
    /// </summary>
    static class TestMethods
    {
        /// <summary>
        /// A template of an MRM function (one channel, PIC scan channel 0), a SIR function and a scan function
        /// </summary>
        public const string Template = @"Name Template
Function 2
StartTime 1
EndTime 5
StartMass 10
EndMass 3000
Span 0.2
PICScanChannel 0
Channel 100 50 0.025 0.005 30 20 1
CompoundName Template MRM, first
Function 1
StartTime 0
EndTime 4
Channel 300 0 0.1 0.005 25 0 0
CompoundName Template SIR
Function 0
EndTime 10
";

        /// <summary>
        /// The name is unique in the temp folder. The .exp extension lets SaveMethodFile take the
        /// same path.
        /// </summary>
        public static string Write(string content)
        {
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString("N") + ".exp");
            System.IO.File.WriteAllText(path, content);
            return path;
        }

        public static MSMethod Load(string content)
        {
            MSMethod method = new MSMethod(Instrument(), Instrument());
            // A load failure fails the calling test, with the method's status report as the
            // message.
            Xunit.Assert.True(method.LoadMethodFile(Write(content)), method.StatusReport);
            return method;
        }

        /// <summary>
        /// A triple quadrupole, 5 to 2000 Da, inter-channel delay from 0.003 s, collision energy 1 to 100, cone voltage 2 to 150, in ES+
        /// </summary>
        public static MassSpectrometerClassLibrary.MSInstrument Instrument()
        {
            MassSpectrometerClassLibrary.MSInstrument instrument = new MassSpectrometerClassLibrary.MSInstrument();
            instrument.InstrumentType = MassSpectrometerClassLibrary.MassLynxInstrumentType.TripleQuadrupole;
            instrument.Config.MassValue = new MassSpectrometerClassLibrary.MSDefinitions.LimitProperty(5, 2000);
            instrument.Config.InterChannelDelay = new MassSpectrometerClassLibrary.MSDefinitions.LimitProperty(0.003, 0.1);
            instrument.Config.CollisionEnergy = new MassSpectrometerClassLibrary.MSDefinitions.LimitProperty(1, 100);
            instrument.Config.ConeVoltage = new MassSpectrometerClassLibrary.MSDefinitions.LimitProperty(2, 150);
            // Tests remove QMRM from this set to get an instrument that does not support MRM.
            instrument.FunctionTypes.Add(MassSpectrometerClassLibrary.MSDefinitions.FunctionType.QSIR);
            instrument.FunctionTypes.Add(MassSpectrometerClassLibrary.MSDefinitions.FunctionType.QMRM);
            instrument.IonModes.CurrentIonMode = new MassSpectrometerClassLibrary.IonModeData(
                MassSpectrometerClassLibrary.MSDefinitions.InstrumentIonMode.ES, MassSpectrometerClassLibrary.MSDefinitions.Polarity.Positive);
            return instrument;
        }
    }
}
