/*
 * Loads a pump that shuts after a delay. Its override checks the delay, closing time, diameter,
 * specific speed, reverse-spin, efficiency, inertia, speed and gear-ratio keywords, and hands
 * every other keyword to PumpNodeDataBase. In this way one instance collects both its own settings
 * and the shared nominal flow, head, pipe label and curve ID. It reports the StaticSpeed pump type
 * whatever values were loaded.
 */
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
    public class PumpShutAfterDelayNodeData : PumpNodeDataBase, IHammerAdvancedPumpNodeData, IHammerPumpWithSpecificSpeed
    {
        #region Constructors

        public PumpShutAfterDelayNodeData() : base(HammerNodeType.PumpShutAfterDelay) { }

        #endregion


        #region Public Properties

        public float      TimeDelay
        {
            get { return m_TimeDelay; }
        }

        public float      TimeToClose
        {
            get { return m_TimeToClose; }
        }

        public float      Diameter
        {
            get { return m_Diameter; }
        }

        public int        SpecificSpeed
        {
            get { return m_SpecificSpeed; }
        }

        public bool       AllowReverseSpin
        {
            get { return m_AllowReverseSpin; }
        }

        public float      PercentEfficiency
        {
            get { return m_PercentEfficiency; }
        }

        public float      InertiaOfPump
        {
            get { return m_InertiaOfPump; }
        }

        public float      FullRotationalSpeed
        {
            get { return m_FullRotationalSpeed; }
        }
        
        #endregion

        #region PumpNodeDataBase Overrides

        public override HammerPumpTypeEnum HammerPumpType
        {
            get { return HammerPumpTypeEnum.StaticSpeed; }
        }
        #endregion


        #region NodeDataBase Overrides

        protected override bool LoadNodeSpecificParameter(HammerFileIOReader reader, byte type)
        {
            switch (type)
            {
                case Keywords.PSTD_DELAY:
                    m_TimeDelay = reader.ReadFloat();
                    break;
                case Keywords.PSTD_CLOSED_TIME:
                    m_TimeToClose = reader.ReadFloat();
                    break;
                case Keywords.DIAMETER:
                    m_Diameter = reader.ReadFloat();
                    break;
                case Keywords.PSTD_SEPCIFIC_SPEED:
                    // The raw integer passes through TranslateSpecificSpeed, so a named enum code
                    // is stored as its speed number; for example, the code for Normal_1280 becomes
                    // 1280.
                    m_SpecificSpeed = TranslateSpecificSpeed(reader.ReadInt());
                    break;
                case Keywords.PSTD_REVERSE_ALLOW:
                    // Reverse spin is allowed only for the stored value REVERSE_TURBINE_ALLOW.
                    m_AllowReverseSpin = (reader.ReadInt() == Keywords.REVERSE_TURBINE_ALLOW);
                    break;
                case Keywords.PSTD_POWER_EFFICIENCY:
                    m_PercentEfficiency = reader.ReadFloat();
                    break;
                case Keywords.INERTIA:
                    m_InertiaOfPump = reader.ReadFloat();
                    break;
                case Keywords.PSTD_SPEED:
                    m_FullRotationalSpeed = reader.ReadFloat();
                    break;
                // The gear ratio is read and discarded.
                case Keywords.GEAR_RATIO:
                    reader.ReadFloat();
                    break;
                default:
                    // Keywords not matched here go to the base loader, which returns false for any
                    // keyword it does not know either.
                    return base.LoadNodeSpecificParameter(reader, type);
            }

            return true;
        }

        #endregion


        #region Private Member Variables

        /// <summary>
        /// Fields stay zero or false until their keyword is loaded.
        /// </summary>
        float m_TimeDelay;
        float m_TimeToClose;
        float m_Diameter;
        int   m_SpecificSpeed;
        bool  m_AllowReverseSpin;
        float m_PercentEfficiency;
        float m_InertiaOfPump;
        float m_FullRotationalSpeed;
        
        #endregion
    }
}
