/*
 * Stores a reservoir's water level from the WATER_LEVEL keyword; every other keyword returns false
 * without reading.
 */
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
    public class ReservoirNodeData : HammerNodeData
    {   
        #region Constructors

        public ReservoirNodeData() : base(HammerNodeType.Reservoir) { }

        /// <summary>
        /// Lets a caller create the same loader under a different node type.
        /// </summary>
        public ReservoirNodeData(HammerNodeType nodeType) : base(nodeType) { }

        #endregion

        public float WaterLevel
        {
            get { return m_WaterLevel; }
        }

        #region NodeDataBase Overrides

        protected override bool LoadNodeSpecificParameter(HammerFileIOReader reader, byte type)
        {
            if(type == Keywords.WATER_LEVEL)
            {                
                m_WaterLevel = reader.ReadFloat();
            }
            else
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Private Member Variables

        /// <summary>
        /// NaN rather than zero marks a water level that was never read, so it can be told apart
        /// from a real level of 0.
        /// </summary>
        float m_WaterLevel = float.NaN;

        #endregion
    }
}
