using MassSpectrometerClassLibrary;
using Npgsql;

namespace CompoundDatabaseClassLibrary
{
    /// <summary>
    /// An ion mode of the database
    /// </summary>
    public class IonModeDataRow : DataRow
    {
        public string Name { get; set; }
        public IonModeData IonModeData { get; set; }
    }

    /// <summary>
    /// All ion modes, keyed by ID
    /// </summary>
    public class IonModeDataset : BaseDataSet
    {
        protected override string SelectCommand
        {
            get { return "SELECT ID, Name, IonMode, Polarity FROM IonMode"; }
        }

        protected override DataRow ReadRow(NpgsqlDataReader reader)
        {
            return new IonModeDataRow
            {
                Name = reader.GetString(1),
                IonModeData = new IonModeData((MSDefinitions.InstrumentIonMode)reader.GetInt32(2), (MSDefinitions.Polarity)reader.GetInt32(3))
            };
        }
    }

    /// <summary>
    /// Looks up ion modes
    /// </summary>
    public class IonModeHelper
    {
        private IonModeDataset ionModeDS;

        public IonModeHelper(IonModeDataset ionModeDS)
        {
            this.ionModeDS = ionModeDS;
        }

        /// <summary>
        /// The ion mode and polarity of ion mode ionModeID, null if there is none
        /// </summary>
        public IonModeData GetIonModeData(int ionModeID)
        {
            DataRow row;
            if (ionModeDS.Dic.TryGetValue(ionModeID, out row))
                return ((IonModeDataRow)row).IonModeData;
            return null;
        }
    }
}
