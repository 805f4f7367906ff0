/*
 * Holds a valve that discharges to atmosphere: its initial flow, pressure drop, time delay,
 * operation time and whether it starts open. Each is set by one keyword and exposed read-only.
 * Unlisted keywords return false without reading, and unread values stay zero or false.
 */
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
    public class ValveToAtmosphereNodeData : HammerNodeData
    {
        #region Constructors

        public ValveToAtmosphereNodeData() : base(HammerNodeType.ValveToAtmosphere) { }
        #endregion


        #region Public Properties
        
        public float Flow
        {
            get { return m_Flow; }
        }

        public float PressureDrop
        {
            get { return m_PressureDrop; }
        }

        public float TimeDelay
        {
            get { return m_TimeDelay; }
        }

        public float TimeOfOperation
        {
            get { return m_TimeOfOperation; }
        }

        public bool InitiallyOpen
        {
            get { return m_InitiallyOpen; }
        }
        #endregion

        
        #region NodeDataBase Overrides

        /// <summary>
        /// Each of the five keywords consumes one value and returns true; a repeated keyword
        /// overwrites the earlier value.
        /// </summary>
        protected override bool LoadNodeSpecificParameter(HammerFileIOReader reader, byte type)
        {
            switch(type)
            {
                case Keywords.INITIAL_FLOW:
                    m_Flow = reader.ReadFloat();
                    break;

                case Keywords.VLV2ATM_TIME_DELAY:
                    m_TimeDelay = reader.ReadFloat();
                    break;

                case Keywords.VLV_TIME_OPERATION:
                    m_TimeOfOperation = reader.ReadFloat();
                    break;

                case Keywords.PRESSURE_DROP:
                    m_PressureDrop = reader.ReadFloat();
                    break;

                case Keywords.VLV2ATM_OPEN_OR_CLOSED:
                    // This flag is read with ReadBoolean directly, unlike the flags in other node
                    // types that compare an integer with 1.
                    m_InitiallyOpen = reader.ReadBoolean();
                    break;

                default:
                    return false;
            }

            return true;
        }

        #endregion


        #region Private Member Variables
        
        float   m_Flow;
        float   m_PressureDrop;
        float   m_TimeDelay;
        float   m_TimeOfOperation;
        /// <summary>
        /// Stays false until VLV2ATM_OPEN_OR_CLOSED is read, so a valve with no such entry reports
        /// that it does not start open.
        /// </summary>
        bool    m_InitiallyOpen;

        #endregion
    }
}
