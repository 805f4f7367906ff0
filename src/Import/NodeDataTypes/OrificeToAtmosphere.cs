/*
 * Holds an orifice that discharges to atmosphere. The pressure drop, initial flow and initial gas
 * volume are each filled by one float keyword and exposed read-only. The gas volume is read under
 * the same AIR_INITIAL_VOLUME keyword that the gas vessel uses. Unlisted keywords return false
 * without reading, and values never loaded stay zero.
 */
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
    public class OrificeToAtmosphere : HammerNodeData
    {
        #region Constructors

        public OrificeToAtmosphere() : base(HammerNodeType.OrificeToAtmosphere) { }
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

        public float InitialVolumeOfGas
        {
            get { return m_InitialVolumeOfGas; }
        }

        #endregion
        
        #region NodeDataBase Overrides

        /// <summary>
        /// Returns true for any of the three keywords. A repeated keyword overwrites the earlier
        /// value.
        /// </summary>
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

                case Keywords.AIR_INITIAL_VOLUME:
                    m_InitialVolumeOfGas = reader.ReadFloat();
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
        float   m_InitialVolumeOfGas;

        #endregion
    }
}
