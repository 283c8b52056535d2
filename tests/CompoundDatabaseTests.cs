/*
 * Checks the compound-database data sets against a small seeded database. It covers
 * CompositeBaseDataSet's selection by acquisition mode and by analysis or compound IDs, the
 * contents of its rows, GetRow and ReAssignCompoundNames. It also covers the IonModeHelper and
 * IonDetailsDataSet lookups. Each case builds a database from the same Data script through
 * TestDatabase.Create and fills its sets with FillFromDB before asserting.
 */
using System.Collections.Generic;
using System.Linq;
using CompoundDatabaseClassLibrary;
using MassSpectrometerClassLibrary;
using Xunit;

namespace MSMethodClassLibrary.Tests
{
    public class CompoundDatabaseTests
    {
        // Alpha is under ES+ (PosMRM, ions 1 and 3, slot 2 empty) in analysis 1 and under APCI+ (PosMRM) in analysis 2;
        // Beta is NegativeMRM in analysis 1; Gamma is PosSIR in analysis 1 and PosMRM in analysis 2.
        const string Data = @"
            INSERT INTO IonMode VALUES (1, 'ES+', 0, 0), (2, 'ES-', 0, 1), (3, 'APCI+', 1, 0);
            INSERT INTO Compound VALUES (1, 'Alpha', 'C6H6', '78.05', 'benzene'), (2, 'Beta', '', '', ''), (3, 'Gamma', '', '', '');
            INSERT INTO AcquisitionDetails VALUES (11, 100.5, 50.25, 20, 30), (12, 100.5, 60, 25, 35), (13, 200, 80, 15, 20),
                (14, 300, 0, 0, 40), (15, 400, 90, 10, 25), (16, 110, 55, 18, 22);
            INSERT INTO IonDetails VALUES (21, 1, 'PosMRM', 11, NULL, 12, NULL, NULL), (22, 2, 'NegativeMRM', 13, NULL, NULL, NULL, NULL),
                (23, 1, 'PosSIR', 14, NULL, NULL, NULL, NULL), (24, 1, 'PosMRM', 15, NULL, NULL, NULL, NULL),
                (25, 3, 'PosMRM', 16, NULL, NULL, NULL, NULL);
            INSERT INTO QuantitationDetails VALUES (31, 1, 7, 1, 21, 2.5, false, 0, NULL), (32, 1, 0, 2, 22, 3, false, 0, NULL),
                (33, 1, 0, 3, 23, 4, false, 0, NULL), (34, 2, 0, 3, 24, 5, false, 0, NULL), (35, 2, 0, 1, 25, 6, true, 1.5, 34);";

        /// <summary>
        /// Builds the composite set for one acquisition mode; analysisIDs decides whether ids are
        /// analysis IDs (true) or compound IDs (false), as the constructor's third argument.
        /// </summary>
        static CompositeBaseDataSet Fill(CompoundDatabase.TransMode mode, bool analysisIDs, params int[] ids)
        {
            CompositeBaseDataSet dataSet = new CompositeBaseDataSet(mode, ids.ToList(), analysisIDs);
            dataSet.FillFromDB(TestDatabase.Create(Data));
            return dataSet;
        }

        /// <summary>
        /// Lists the rows in the dictionary's enumeration order, which the order-sensitive sequence
        /// asserts below depend on.
        /// </summary>
        static List<CompositeBaseDataRow> RowsOf(CompositeBaseDataSet dataSet)
        {
            return dataSet.Dic.Values.Cast<CompositeBaseDataRow>().ToList();
        }

        [Fact]
        public void CompositeDataSetHasOneRowPerFilledIonOfTheModeAndAnalysis()
        {
            CompositeBaseDataSet dataSet = Fill(CompoundDatabase.TransMode.PosMRM, true, 1);

            // In analysis 1 under PosMRM only quantitation 31 qualifies (32 is NegativeMRM, 33 is
            // PosSIR). Its ion details 21 fill slots 1 and 3, so two rows result, keyed 1 and 2
            // rather than by any database ID, while the NULL slot 2 gives no row.
            Assert.Equal(new[] { 1, 2 }, dataSet.Dic.Keys);
            Assert.Equal(new[] { 11, 12 }, RowsOf(dataSet).Select(row => row.AcquisitionDetails_ID));
            CompositeBaseDataRow row2 = (CompositeBaseDataRow)dataSet.Dic[2];
            // Row 2 comes from acquisition details 12 (100.5, 60, 25, 35) joined with quantitation
            // 31, ion details 21 and compound Alpha; the NULL RRT reference reads back as 0 and
            // the RT as the float 2.5.
            Assert.Equal(new object[] { 100.5, 60.0, 25.0, 35.0, 31, 7, 21, 0, 2.5f, false, 1, "Alpha", "C6H6", "78.05", "benzene" },
                new object[] { row2.AcquisitionDetails_ParentMass, row2.AcquisitionDetails_ProductMass, row2.AcquisitionDetails_CE,
                    row2.AcquisitionDetails_CV, row2.QuantitationDetails_ID, row2.QuantitationDetails_MethodID,
                    row2.QuantitationDetails_IonDetailsID, row2.QuantitationDetails_RRTRefID, row2.QuantitationDetails_RT,
                    row2.QuantitationDetails_UseRRT, row2.IonDetailsID_IonModeID, row2.Compound_Name, row2.Compound_Formula,
                    row2.Compound_Mass, row2.Compound_Info });
        }

        [Fact]
        public void CompositeDataSetSelectsByAnalysisIDsOrByCompoundIDs()
        {
            // Compound 3 under PosMRM matches only quantitation 34, since its quantitation 33 is
            // PosSIR; analysis 2 holds 34 and 35; no quantitation has analysis 3, so that set has
            // zero rows.
            Assert.Equal(new[] { 34 }, RowsOf(Fill(CompoundDatabase.TransMode.PosMRM, false, 3)).Select(row => row.QuantitationDetails_ID));
            Assert.Equal(new[] { 34, 35 }, RowsOf(Fill(CompoundDatabase.TransMode.PosMRM, true, 2)).Select(row => row.QuantitationDetails_ID));
            Assert.Equal(0, Fill(CompoundDatabase.TransMode.PosMRM, true, 3).Rows);
        }

        [Fact]
        public void GetRowFindsAQuantitationOfTheSetOrNull()
        {
            // GetRow takes a quantitation ID, not a dictionary key.
            CompositeBaseDataSet dataSet = Fill(CompoundDatabase.TransMode.PosMRM, true, 2);

            Assert.Equal(5f, ((CompositeBaseDataRow)dataSet.GetRow(34)).QuantitationDetails_RT);
            Assert.Equal(1.5f, ((CompositeBaseDataRow)dataSet.GetRow(35)).QuantitationDetails_RRT);
            // Quantitation 31 exists in the database but belongs to analysis 1, outside this set,
            // so GetRow gives null.
            Assert.Null(dataSet.GetRow(31));
        }

        [Fact]
        public void ReAssignCompoundNamesAppendsTheIonModeOnlyToACompoundUnderTwoIonModes()
        {
            CompoundDatabase db = TestDatabase.Create(Data);
            IonModeDataset ionModeDS = new IonModeDataset();
            ionModeDS.FillFromDB(db);
            CompositeBaseDataSet dataSet = new CompositeBaseDataSet(CompoundDatabase.TransMode.PosMRM, new List<int> { 1, 2 }, true);
            dataSet.FillFromDB(db);

            dataSet.ReAssignCompoundNames(ionModeDS);

            // Alpha appears under ion modes 1 and 3, so each Alpha row gets its ion mode's name in
            // parentheses, and its ES+ name shows twice because ion details 21 has two ions. Gamma
            // appears only under ion mode 1 and keeps its name.
            Assert.Equal(new[] { "Alpha (ES+)", "Alpha (ES+)", "Gamma", "Alpha (APCI+)" }, RowsOf(dataSet).Select(row => row.Compound_Name));
        }

        [Fact]
        public void IonModeAndIonDetailsLookupsAfterFillFromDB()
        {
            CompoundDatabase db = TestDatabase.Create(Data);
            IonModeDataset ionModeDS = new IonModeDataset();
            ionModeDS.FillFromDB(db);
            IonDetailsDataSet ionDetailsDS = new IonDetailsDataSet();
            ionDetailsDS.FillFromDB(db);
            IonModeHelper helper = new IonModeHelper(ionModeDS);

            // Ion mode 3 stores 1 in its IonMode column, cast to InstrumentIonMode.APCI; ion mode
            // 2 stores polarity 1, cast to Negative.
            Assert.Equal(MSDefinitions.InstrumentIonMode.APCI, helper.GetIonModeData(3).IonMode);
            Assert.Equal(MSDefinitions.Polarity.Negative, helper.GetIonModeData(2).Polarity);
            // An ID that is not in the set gives null rather than throwing.
            Assert.Null(helper.GetIonModeData(9));
            IonDetailsDataRow ionDetails = ionDetailsDS[21];
            // NULL acquisition detail slots read back as 0.
            Assert.Equal(new[] { 11, 0, 12, 0, 0 }, new[] { ionDetails.AcquisitionDetails1, ionDetails.AcquisitionDetails2,
                ionDetails.AcquisitionDetails3, ionDetails.AcquisitionDetails4, ionDetails.AcquisitionDetails5 });
        }
    }
}
