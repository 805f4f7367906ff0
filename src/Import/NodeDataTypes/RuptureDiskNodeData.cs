/*
 * Holds a rupture disk's initial flow, pressure drop and threshold pressure. Each is read as one
 * float under its own keyword and exposed read-only. Other keywords return false and consume
 * nothing, and unread values stay zero.
 */
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
    public class RuptureDiskNodeData : HammerNodeData
    {
        #region Constructors

        public RuptureDiskNodeData() : base(HammerNodeType.RuptureDisk) { }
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

        public float ThresholdPressure
        {
            get { return m_ThresholdPressure; }
        }
        #endregion

        
        #region NodeDataBase Overrides

        protected override bool LoadNodeSpecificParameter(HammerFileIOReader reader, byte type)
        {
            switch(type)
            {
                case Keywords.PRESSURE_DROP:
                    m_PressureDrop = reader.ReadFloat();
                    break;

                case Keywords.INITIAL_FLOW:
                    m_Flow = reader.ReadFloat();
                    break;

                // The threshold pressure is the only keyword here that the orifice node types do
                // not also read.
                case Keywords.RDK_THRESHOLD_PRESSURE:
                    m_ThresholdPressure = reader.ReadFloat();
                    break;

                default:
                    return false;
            }

            return true;
        }

        #endregion


        /// <summary>
        /// A repeated keyword overwrites the stored value.
        /// </summary>
        private float m_Flow;
        private float m_PressureDrop;
        private float m_ThresholdPressure;
    }
}
