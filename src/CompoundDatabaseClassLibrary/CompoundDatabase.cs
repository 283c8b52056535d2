using Npgsql;

namespace CompoundDatabaseClassLibrary
{
    /// <summary>
    /// The compound database (PostgreSQL; its schema is CompoundDatabase.sql)
    /// </summary>
    public class CompoundDatabase
    {
        #region Enumerations
        /// <summary>
        /// Acquisition mode of a compound's ion details
        /// </summary>
        public enum TransMode
        {
            PosMRM,
            NegativeMRM,
            NegativeSIR,
            PosSIR
        }
        #endregion

        #region Properties
        public string ConnectionString { get; private set; }
        #endregion

        #region Constructor
        public CompoundDatabase(string connectionString)
        {
            ConnectionString = connectionString;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Opens a connection to the database
        /// </summary>
        public NpgsqlConnection OpenConnection()
        {
            NpgsqlConnection connection = new NpgsqlConnection(ConnectionString);
            connection.Open();
            return connection;
        }

        public static bool IsMRM(TransMode transMode)
        {
            return transMode == TransMode.PosMRM || transMode == TransMode.NegativeMRM;
        }

        public static bool IsSIR(TransMode transMode)
        {
            return transMode == TransMode.PosSIR || transMode == TransMode.NegativeSIR;
        }

        /// <summary>
        /// The acquisition mode's text for messages: "MRM" or "SIR"
        /// </summary>
        public static string GetAcquisitionMode(TransMode transMode)
        {
            return IsMRM(transMode) ? "MRM" : "SIR";
        }
        #endregion
    }
}
