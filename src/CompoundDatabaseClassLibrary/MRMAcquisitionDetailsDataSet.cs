/*
 * Loads the parent and product masses of the one acquisition details ID given to the constructor,
 * which AddParameters binds to @id when FillFromDB runs.
 */
using Npgsql;

namespace CompoundDatabaseClassLibrary
{
    /// <summary>
    /// One acquisition details row's masses
    /// </summary>
    public class MRMAcquisitionDetailsDataRow : DataRow
    {
        public double AcquisitionDetails_ParentMass { get; set; }
        public double AcquisitionDetails_ProductMass { get; set; }
    }

    /// <summary>
    /// The acquisition details row of one ID
    /// </summary>
    public class MRMAcquisitionDetailsDataSet : BaseDataSet
    {
        private int acquisitionDetailsID;

        public MRMAcquisitionDetailsDataSet(int acquisitionDetailsID)
        {
            this.acquisitionDetailsID = acquisitionDetailsID;
        }

        protected override string SelectCommand
        {
            // ID is the key column, so after a fill Dic holds the row under acquisitionDetailsID,
            // or nothing if no row has that ID. Rows is then 1 or 0.
            get { return "SELECT ID, ParentMass, ProductMass FROM AcquisitionDetails WHERE ID = @id"; }
        }

        protected override void AddParameters(NpgsqlCommand command)
        {
            command.Parameters.AddWithValue("id", acquisitionDetailsID);
        }

        protected override DataRow ReadRow(NpgsqlDataReader reader)
        {
            return new MRMAcquisitionDetailsDataRow
            {
                AcquisitionDetails_ParentMass = reader.GetDouble(1),
                AcquisitionDetails_ProductMass = reader.GetDouble(2)
            };
        }
    }
}
