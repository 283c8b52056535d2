/*
 * Computes a compound's retention time by following chains of relative-retention-time references
 * between rows of a shared dataset. The one-argument overload starts with an empty visited-ID list
 * and a zero accumulator. The recursive overload then walks from the given row to its reference
 * row, multiplying each relative factor into the accumulator. It stops at a row with an absolute
 * time, which is multiplied in last. The visited list ends the walk when a quantitation ID
 * repeats.
 */
using System;
using System.Collections.Generic;
using CompoundDatabaseClassLibrary;

namespace MSMethodClassLibrary
{
    public class RetentionTimeManager
    {
        #region Data Memebers

        /// <summary>
        /// Dataset searched by reference ID; when it is null every lookup is skipped and the
        /// accumulated result stays 0.
        /// </summary>
        private CompositeBaseDataSet compositeDataSet;

        #endregion

        #region Construction and Initialization
        public RetentionTimeManager(CompositeBaseDataSet compDataSet)
        {
            compositeDataSet = compDataSet;
        }
        #endregion

        #region Data Calculation

        /// <summary>
        /// Returns the accumulator, not the recursive overload's return value. For example, row A
        /// with relative factor 1.2 pointing to row B with absolute time 5.0 gives 1.2, then 1.2 ×
        /// 5.0 = 6.0. If nothing is accumulated (null input, or a first reference that is not
        /// found) the result is 0, not -1.
        /// </summary>
        public float GetRetentionTime(CompositeBaseDataRow compRow)
        {
            List<int> quantitationDetail_IDS = new List<int>();
            float fAccumulativeRetentionTime = 0f;

            GetRetentionTime(compRow, ref quantitationDetail_IDS, ref fAccumulativeRetentionTime);
            return fAccumulativeRetentionTime;
        }

        public float GetRetentionTime(CompositeBaseDataRow compRow, ref List<int> quantitationDetail_IDS, ref float fAccumulativeRetentionTime)
        {
            if ((compositeDataSet != null) && (compRow != null))
            {
                if (compRow.QuantitationDetails_UseRRT == true)
                {
                    int quantitationID = compRow.QuantitationDetails_ID;
                    // A repeated ID means the references loop back; the walk stops here and the
                    // accumulator keeps only the factors gathered so far.
                    if (quantitationDetail_IDS.Contains(quantitationID))
                    {
                        return -1f; //this should not trigger error
                    }
                    quantitationDetail_IDS.Add(quantitationID);

                    //search linked compound from CompositeDataSet
                    int referenceId = compRow.QuantitationDetails_RRTRefID;
                    CompositeBaseDataRow refCompRow = compositeDataSet.GetRow(referenceId) as CompositeBaseDataRow;
                    if (refCompRow != null)
                    {
                        //Process Accumulative Retention Time
                        if (fAccumulativeRetentionTime == 0f)
                        {
                            fAccumulativeRetentionTime = compRow.QuantitationDetails_RRT;
                        }
                        else
                        {
                            fAccumulativeRetentionTime = fAccumulativeRetentionTime * compRow.QuantitationDetails_RRT;
                        }
                    
                        GetRetentionTime(refCompRow, ref quantitationDetail_IDS, ref fAccumulativeRetentionTime);
                        // The one-argument overload ignores this value; it is the reference row's
                        // own factor, not the accumulated total.
                        return refCompRow.QuantitationDetails_RRT;
                    }
                    return -1f;
                }
                else
                {
                    fAccumulativeRetentionTime = (fAccumulativeRetentionTime == 0f) ? compRow.QuantitationDetails_RT : fAccumulativeRetentionTime * compRow.QuantitationDetails_RT;
                    return compRow.QuantitationDetails_RT;
                }
            }
            return -1f;
        }
        #endregion
    }
}
