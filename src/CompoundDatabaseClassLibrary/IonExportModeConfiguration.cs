namespace CompoundDatabaseClassLibrary
{
    /// <summary>
    /// A rule saying whether an ion is exported
    /// </summary>
    public class IonExportRule
    {
        public bool Export { get; set; } = true;

        public bool IsRuleValid(float fValue)
        {
            return Export;
        }
    }

    /// <summary>
    /// Which of the five ions (AcquisitionDetails1 … 5) are exported; by default every one
    /// </summary>
    public class IonExportModeConfiguration
    {
        private IonExportRule[] rules = { new IonExportRule(), new IonExportRule(), new IonExportRule(), new IonExportRule(), new IonExportRule() };

        public IonExportRule this[int ionIndex]
        {
            get { return rules[ionIndex]; }
        }
    }
}
