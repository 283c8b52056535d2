/*
 * Loads the five acquisition details slots of every ion details row into the base class's
 * dictionary, keyed by ion details ID. It gives typed lookup by that ID once FillFromDB has run.
 */
using Npgsql;

namespace CompoundDatabaseClassLibrary
{
    /// <summary>
    /// The acquisition details IDs of a compound's five ions, 0 where a slot is empty
    /// </summary>
    public class IonDetailsDataRow : DataRow
    {
        public int AcquisitionDetails1 { get; set; }
        public int AcquisitionDetails2 { get; set; }
        public int AcquisitionDetails3 { get; set; }
        public int AcquisitionDetails4 { get; set; }
        public int AcquisitionDetails5 { get; set; }
    }

    /// <summary>
    /// All ion details, keyed by ID
    /// </summary>
    public class IonDetailsDataSet : BaseDataSet
    {
        public IonDetailsDataRow this[int ionDetailsID]
        {
            // An ID that was not loaded throws KeyNotFoundException rather than returning null.
            get { return Dic[ionDetailsID] as IonDetailsDataRow; }
        }

        protected override string SelectCommand
        {
            get
            {
                // COALESCE turns an empty slot into 0 so that GetInt32 in ReadRow does not fail on
                // NULL, and callers read 0 as no acquisition details.
                return @"SELECT ID, COALESCE(AcquisitionDetails1, 0), COALESCE(AcquisitionDetails2, 0),
                    COALESCE(AcquisitionDetails3, 0), COALESCE(AcquisitionDetails4, 0), COALESCE(AcquisitionDetails5, 0)
                FROM IonDetails";
            }
        }

        protected override DataRow ReadRow(NpgsqlDataReader reader)
        {
            return new IonDetailsDataRow
            {
                AcquisitionDetails1 = reader.GetInt32(1),
                AcquisitionDetails2 = reader.GetInt32(2),
                AcquisitionDetails3 = reader.GetInt32(3),
                AcquisitionDetails4 = reader.GetInt32(4),
                AcquisitionDetails5 = reader.GetInt32(5)
            };
        }
    }
}
