/*
 * Reads the transitions of one acquisition mode for a list of analysis or compound IDs, with one
 * row per filled ion slot. The constructor only stores the filter. FillFromDB runs SelectCommand
 * with the parameters from AddParameters, builds each row through ReadRow, and keys it by the
 * query's row number. GetRow and ReAssignCompoundNames see rows only after FillFromDB has run.
 */
using System.Collections.Generic;
using System.Linq;
using Npgsql;

namespace CompoundDatabaseClassLibrary
{
    /// <summary>
    /// One transition (acquisition details) of a compound's quantitation details
    /// </summary>
    public class CompositeBaseDataRow : DataRow
    {
        public int AcquisitionDetails_ID { get; set; }
        public double AcquisitionDetails_ParentMass { get; set; }
        public double AcquisitionDetails_ProductMass { get; set; }
        public double AcquisitionDetails_CE { get; set; }
        public double AcquisitionDetails_CV { get; set; }
        public int QuantitationDetails_ID { get; set; }
        public int QuantitationDetails_MethodID { get; set; }
        public int QuantitationDetails_IonDetailsID { get; set; }
        /// <summary>
        /// Holds 0 where there is no RRT reference, because the query turns a NULL into 0 before
        /// GetInt32 reads it.
        /// </summary>
        public int QuantitationDetails_RRTRefID { get; set; }
        public float QuantitationDetails_RT { get; set; }
        public bool QuantitationDetails_UseRRT { get; set; }
        public float QuantitationDetails_RRT { get; set; }
        public int IonDetailsID_IonModeID { get; set; }
        public string Compound_Name { get; set; }
        public string Compound_Formula { get; set; }
        public string Compound_Mass { get; set; }
        public string Compound_Info { get; set; }
    }

    /// <summary>
    /// The transitions of one acquisition mode of some analyses or some compounds, a row per filled ion slot of the
    /// ion details of each quantitation details, ordered by quantitation ID then ion number, keyed by row number
    /// </summary>
    public class CompositeBaseDataSet : BaseDataSet
    {
        #region Members
        private CompoundDatabase.TransMode transMode;
        /// <summary>
        /// The list is kept by reference and read only when FillFromDB calls AddParameters, so
        /// changes made to it before a fill are used.
        /// </summary>
        private List<int> ids;
        private bool analysisIDs;
        #endregion

        #region Constructor
        /// <param name="ids">analysis IDs when analysisIDs is true, else compound IDs</param>
        public CompositeBaseDataSet(CompoundDatabase.TransMode transMode, List<int> ids, bool analysisIDs)
        {
            this.transMode = transMode;
            this.ids = ids;
            this.analysisIDs = analysisIDs;
        }
        #endregion

        #region BaseDataSet
        protected override string SelectCommand
        {
            get
            {
                // The lateral VALUES list turns the five slots into up to five rows per
                // quantitation details, and the inner join to AcquisitionDetails drops slots whose
                // ID is NULL. Column 0 numbers the rows in the final order and becomes the key:
                // quantitation 7 with slots 1 and 3 filled, then quantitation 9 with slot 2, give
                // keys 1, 2 and 3 for (7,1), (7,3) and (9,2). An empty ids list leaves the set
                // empty.
                return @"SELECT (row_number() OVER (ORDER BY q.ID, s.IonNumber))::integer,
                    a.ID, a.ParentMass, a.ProductMass, a.CE, a.CV,
                    q.ID, q.MethodID, q.IonDetailsID, COALESCE(q.RRTRefID, 0), q.RT, q.UseRRT, q.RRT,
                    i.IonModeID, c.Name, c.Formula, c.Mass, c.Info
                FROM QuantitationDetails q
                JOIN Compound c ON c.ID = q.CompoundID
                JOIN IonDetails i ON i.ID = q.IonDetailsID
                CROSS JOIN LATERAL (VALUES (1, i.AcquisitionDetails1), (2, i.AcquisitionDetails2),
                    (3, i.AcquisitionDetails3), (4, i.AcquisitionDetails4), (5, i.AcquisitionDetails5))
                    AS s (IonNumber, AcquisitionDetailsID)
                JOIN AcquisitionDetails a ON a.ID = s.AcquisitionDetailsID
                WHERE i.TransMode = @transMode
                    AND (CASE WHEN @analysisIDs THEN q.AnalysisID ELSE q.CompoundID END) = ANY (@ids)
                ORDER BY q.ID, s.IonNumber";
            }
        }

        protected override void AddParameters(NpgsqlCommand command)
        {
            // The mode is sent as the enum's name, for example "PosMRM", and only ion details
            // whose TransMode equals that text are kept.
            command.Parameters.AddWithValue("transMode", transMode.ToString());
            command.Parameters.AddWithValue("analysisIDs", analysisIDs);
            // A null ids list throws NullReferenceException here, after FillFromDB has already
            // cleared the rows.
            command.Parameters.AddWithValue("ids", ids.ToArray());
        }

        protected override DataRow ReadRow(NpgsqlDataReader reader)
        {
            // Ordinals 1 to 17 follow the select list in order. Ordinal 0, the row number, is
            // FillFromDB's key and is not kept in the row.
            return new CompositeBaseDataRow
            {
                AcquisitionDetails_ID = reader.GetInt32(1),
                AcquisitionDetails_ParentMass = reader.GetDouble(2),
                AcquisitionDetails_ProductMass = reader.GetDouble(3),
                AcquisitionDetails_CE = reader.GetDouble(4),
                AcquisitionDetails_CV = reader.GetDouble(5),
                QuantitationDetails_ID = reader.GetInt32(6),
                QuantitationDetails_MethodID = reader.GetInt32(7),
                QuantitationDetails_IonDetailsID = reader.GetInt32(8),
                QuantitationDetails_RRTRefID = reader.GetInt32(9),
                QuantitationDetails_RT = reader.GetFloat(10),
                QuantitationDetails_UseRRT = reader.GetBoolean(11),
                QuantitationDetails_RRT = reader.GetFloat(12),
                IonDetailsID_IonModeID = reader.GetInt32(13),
                Compound_Name = reader.GetString(14),
                Compound_Formula = reader.GetString(15),
                Compound_Mass = reader.GetString(16),
                Compound_Info = reader.GetString(17)
            };
        }
        #endregion

        #region Methods
        /// <summary>
        /// A row of quantitation details quantitationID, null if there is none
        /// </summary>
        public DataRow GetRow(int quantitationID)
        {
            // One quantitation details can own up to five rows, so this returns just one of them,
            // or null when none match.
            return Dic.Values.Cast<CompositeBaseDataRow>().FirstOrDefault(row => row.QuantitationDetails_ID == quantitationID);
        }

        /// <summary>
        /// Where a compound is in the set under more than one ion mode, appends the ion mode's name to its rows'
        /// compound name, so that each function's compound stays apart
        /// </summary>
        public void ReAssignCompoundNames(IonModeDataset ionModeDS)
        {
            // ToList builds every name group before any rename, so renames cannot move rows
            // between groups. Rows of one name under ion modes named "ES+" and "ES-" become "name
            // (ES+)" and "name (ES-)", while a name seen under one ion mode is left as it is.
            foreach (IGrouping<string, CompositeBaseDataRow> compound in Dic.Values.Cast<CompositeBaseDataRow>().GroupBy(row => row.Compound_Name).ToList())
            {
                if (compound.Select(row => row.IonDetailsID_IonModeID).Distinct().Count() < 2)
                    continue;
                foreach (CompositeBaseDataRow row in compound)
                {
                    DataRow ionMode;
                    // A row whose ion mode ID is missing from ionModeDS keeps its name.
                    if (ionModeDS.Dic.TryGetValue(row.IonDetailsID_IonModeID, out ionMode))
                        row.Compound_Name += " (" + ((IonModeDataRow)ionMode).Name + ")";
                }
            }
        }
        #endregion
    }
}
