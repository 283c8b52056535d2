namespace MassSpectrometerClassLibrary
{
    /// <summary>
    /// Definitions shared by the instrument and its acquisition functions
    /// </summary>
    public static class MSDefinitions
    {
        #region Constants
        /// <summary>
        /// The most channels an acquisition function holds
        /// </summary>
        public const uint MAX_MAXIMUM_SENSITIVITY_MASSES = 32;
        #endregion

        #region Enumerations
        /// <summary>
        /// Type of an acquisition function (marshalled as int)
        /// </summary>
        public enum FunctionType
        {
            QSIR = 1,
            QMRM = 2,
            MRM = 3,
            FUNC_STD_SIR_SPECTRUM = QSIR,
            FUNC_STD_MRM_SPECTRUM = QMRM,
            FUNC_STD_TARGETED_SPECTRUM = MRM
        }

        /// <summary>
        /// Ionisation mode of the source (marshalled as int)
        /// </summary>
        public enum InstrumentIonMode
        {
            ES = 0,
            APCI = 1,
            APPI = 2
        }

        /// <summary>
        /// Polarity of the source (marshalled as int)
        /// </summary>
        public enum Polarity
        {
            Positive = 0,
            Negative = 1
        }
        #endregion

        #region Class LimitProperty
        /// <summary>
        /// A range of values that the instrument accepts
        /// </summary>
        public class LimitProperty
        {
            public double Min { get; set; }
            public double Max { get; set; }

            public LimitProperty(double min, double max)
            {
                Min = min;
                Max = max;
            }

            /// <summary>
            /// 0 inside [Min, Max], greater than 0 above Max, less than 0 below Min
            /// </summary>
            public int IsWithinRange(double dValue)
            {
                if (dValue > Max)
                    return 1;
                if (dValue < Min)
                    return -1;
                return 0;
            }
        }
        #endregion
    }
}
