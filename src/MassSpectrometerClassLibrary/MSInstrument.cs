using System.Collections.Generic;

namespace MassSpectrometerClassLibrary
{
    /// <summary>
    /// Instrument types known to MassLynx (cast to int for the native experiment)
    /// </summary>
    public enum MassLynxInstrumentType
    {
        /// <summary>
        /// These numbers go to the native experiment as ints, so renumbering them changes what the
        /// experiment receives.
        /// </summary>
        Unknown = 0,
        SingleQuadrupole = 1,
        TripleQuadrupole = 2
    }

    /// <summary>
    /// An ion mode and its polarity
    /// </summary>
    public class IonModeData
    {
        public MSDefinitions.InstrumentIonMode IonMode { get; set; }
        public MSDefinitions.Polarity Polarity { get; set; }

        public IonModeData(MSDefinitions.InstrumentIonMode ionMode, MSDefinitions.Polarity polarity)
        {
            IonMode = ionMode;
            Polarity = polarity;
        }
    }

    /// <summary>
    /// The ion modes of an instrument
    /// </summary>
    public class MSIonModes
    {
        /// <summary>
        /// Null until set, so readers must check it.
        /// </summary>
        public IonModeData CurrentIonMode { get; set; }
    }

    /// <summary>
    /// The limits of an instrument's values
    /// </summary>
    public class MSInstrumentConfig
    {
        public MSDefinitions.LimitProperty MassValue { get; set; }
        public MSDefinitions.LimitProperty InterChannelDelay { get; set; }
        public MSDefinitions.LimitProperty CollisionEnergy { get; set; }
        public MSDefinitions.LimitProperty ConeVoltage { get; set; }
    }

    /// <summary>
    /// A mass spectrometer: its type, limits, function types and ion modes
    /// </summary>
    public class MSInstrument
    {
        /// <summary>
        /// Unknown until set, since it is the enum's zero value.
        /// </summary>
        public MassLynxInstrumentType InstrumentType { get; set; }
        /// <summary>
        /// These start out non-null on a new instance. The setters still accept null.
        /// </summary>
        public MSInstrumentConfig Config { get; set; } = new MSInstrumentConfig();
        public List<MSDefinitions.FunctionType> FunctionTypes { get; set; } = new List<MSDefinitions.FunctionType>();
        public MSIonModes IonModes { get; set; } = new MSIonModes();
    }

    /// <summary>
    /// The program's globals
    /// </summary>
    public static class MSGlobals
    {
        /// <summary>
        /// The program's current instrument, set by the program at start
        /// </summary>
        public static MSInstrument CurrentInstrument { get; set; }
    }
}
