using System.Collections.Generic;
using Npgsql;

namespace CompoundDatabaseClassLibrary
{
    /// <summary>
    /// Base of the rows of the data sets
    /// </summary>
    public abstract class DataRow
    {
    }

    /// <summary>
    /// Base of the data sets: rows read from the compound database, keyed by the first column of the select command
    /// </summary>
    public abstract class BaseDataSet
    {
        #region Properties
        public Dictionary<int, DataRow> Dic { get; } = new Dictionary<int, DataRow>();

        /// <summary>
        /// Number of rows
        /// </summary>
        public int Rows
        {
            get { return Dic.Count; }
        }

        protected abstract string SelectCommand { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Replaces the rows with those that the select command reads
        /// </summary>
        public void FillFromDB(CompoundDatabase db)
        {
            Dic.Clear();
            using (NpgsqlConnection connection = db.OpenConnection())
            using (NpgsqlCommand command = new NpgsqlCommand(SelectCommand, connection))
            {
                AddParameters(command);
                using (NpgsqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Dic.Add(reader.GetInt32(0), ReadRow(reader));
                    }
                }
            }
        }

        protected virtual void AddParameters(NpgsqlCommand command)
        {
        }

        protected abstract DataRow ReadRow(NpgsqlDataReader reader);
        #endregion
    }
}
