/*
 * Acquisition function that holds no data and reaches no instrument method: every getter returns
 * 0.0, false, an empty string or zero channels, and every setter either does nothing or returns
 * false. Code working through the AcquisitionFunction base can treat it like any other function.
 * Loops over its channels see none, and writes to it report failure or are dropped.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using MassSpectrometerClassLibrary;

namespace MSMethodClassLibrary
{
    public class UnknownAcqFunction : AcquisitionFunction
    {
        #region constructors
        /// <summary>
        /// Chains to the two-handle constructor with IntPtr.Zero for both, so no method instance or
        /// function handle is attached.
        /// </summary>
        public UnknownAcqFunction()
            : this(IntPtr.Zero, IntPtr.Zero)
        {
        }

        /// <summary>
        /// Both handles pass straight to the base class; none of the overrides here read them.
        /// </summary>
        public UnknownAcqFunction(IntPtr methodExpInstance, IntPtr func)
            : base(methodExpInstance, func)
        {
        }
        #endregion constructors

        #region Methods

        public override double GetSirMass(uint nIndex)
        {
            return 0.0;
        }

        /// <summary>
        /// Returns false so a caller checking the result knows the mass was not stored; a later
        /// GetSirMass still returns 0.0.
        /// </summary>
        public override bool SetSirMass(uint nIndex, double dMass)
        {
            return false;
        }

        public override double GetSirMass2(uint nIndex)
        {
            return 0.0;
        }

        public override bool SetSirMass2(uint nIndex, double dMass)
        {
            return false;
        }

        /// <summary>
        /// The value is discarded; GetChannelDelay returns 0.0 regardless.
        /// </summary>
        public override void SetChannelDelay(uint iChannel, double dVal)
        {
        }

        public override double GetChannelDelay(uint iChannel)
        {
            return 0.0;
        }

        public override void SetChannelDwell(uint iChannel, double dVal)
        {
        }

        public override double GetChannelDwell(uint iChannel)
        {
            return 0.0;
        }

        public override void SetAutoDwellFlag(uint iChannel, bool bFlag)
        {
        }

        public override bool GetAutoDwellFlag(uint iChannel)
        {
            return false;
        }

        public override bool SetCollisionEnergy(uint iChannel, double dVal)
        {
            return false;
        }

        public override double GetCollisionEnergy(uint iChannel)
        {
            return 0.0;
        }

        public override bool SetConeVoltage(uint iChannel, double dVal)
        {
            return false;
        }
 
        public override double  GetConeVoltage(uint iChannel)
        {
            return 0.0;
        }

        public override bool SetCompoundName(uint iChannel, string sCompoundName)
        {
            return false;
        }

        /// <summary>
        /// Returns an empty string rather than null, so callers can use the result directly.
        /// </summary>
        public override string GetCompoundName(uint iChannel)
        {
            return "";
        }

        public override bool SetCompoundFormula(uint iChannel, string sFormula)
        {
            return false;
        }

        public override string GetCompoundFormula(uint iChannel)
        {
            return "";
        }

        public override bool SetCompoundComment(uint iChannel, string sComment)
        {
            return false;
        }

        public override string GetCompoundComment(uint iChannel)
        {
            return "";
        }

        public override void SetSpan(double dVal)
        {
        }

        public override double GetSpan()
        {
            return 0.0;
        }

        /// <summary>
        /// Zero channels, so any loop bounded by this count runs no iterations.
        /// </summary>
        public override uint GetNumChannels()
        {
            return 0;
        }

        /// <summary>
        /// Nothing is stored; GetNumChannels stays 0 after any number of calls.
        /// </summary>
        public override bool AddChannel(double dParentMass, double dDaughterMass, double dDwellTime, double dInterChannelDelay, double dConeVoltage,
                                        double dCollisionEnergy, string sCompoundName, string sCompoundFormula, string sCompoundComment, bool autoDwellFlag)
        {
            return false;
        }

        /// <summary>
        /// There is nothing to clear, because no channels are ever kept.
        /// </summary>
        public override void RemoveAllChannels()
        {
        }

        #endregion methods
    }
}
