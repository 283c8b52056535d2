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
        public static CompoundDatabase Create(string insertCommands)
        {
            string server = Environment.GetEnvironmentVariable("MSMETHOD_TEST_CONNECTION");
            string schema = "test_" + Guid.NewGuid().ToString("N");
            Execute(server, "CREATE SCHEMA " + schema);
            string connectionString = server + ";Search Path=" + schema;
            string schemaFile = Path.Combine(Path.GetDirectoryName(typeof(CompoundDatabase).Assembly.Location), "CompoundDatabase.sql");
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
