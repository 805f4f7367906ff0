/*
 * Base loader for surge tank nodes. It reads the initial water elevation, orifice diameter,
 * top-of-tank elevation, ratio of losses and headloss coefficient, each as one float under its own
 * keyword. Derived types handle their own keywords and fall back to this override, which returns
 * false for anything else without reading. The fields are protected and ElevationOfTopOfTank is
 * virtual, so derived types can read the values directly or report a different top elevation.
 */
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
    public class SurgeTankBaseNodeData : HammerNodeData
    {
        #region Constructors

        /// <summary>
        /// Takes the node type so each derived surge tank is created under its own type.
        /// </summary>
        public SurgeTankBaseNodeData(HammerNodeType nodeType) : base(nodeType) { }
        #endregion


        #region Public Properties
        
        public float InitialWaterElevation
        {
            get { return m_InitialWaterElevation; }
        }

        public virtual float ElevationOfTopOfTank
        {
            get { return m_ElevationOfTopOfTank; }
        }

        public float OrificeDiameter
        {
            get { return m_OrificeDiameter; }
        }
        
        public float RatioOfLosses
        {
            get { return m_RatioOfLosses; }
        }

        public float HeadlossCoefficient
        {
            get { return m_HeadlossCoefficient; }
        }
        #endregion


        #region NodeDataBase Overrides

        protected override bool LoadNodeSpecificParameter(HammerFileIOReader reader, byte type)
        {
            switch(type)
            {
                case Keywords.INITIAL_WATER_ELEVATION:
                    m_InitialWaterElevation = reader.ReadFloat();
                    break;

                // ORIFICE_DIAMETER here fills the tank's orifice diameter; the branch-end orifice
                // reads the same keyword and discards it.
                case Keywords.ORIFICE_DIAMETER:
                    m_OrificeDiameter = reader.ReadFloat();
                    break;
                                    
                case Keywords.SRG_ELEV_TOP_TANK:
                    m_ElevationOfTopOfTank = reader.ReadFloat();
                    break;

                case Keywords.LOSSES_RATIO:
                    m_RatioOfLosses = reader.ReadFloat();
                    break;

                case Keywords.HEADLOSS_COEF:                    
                    m_HeadlossCoefficient = reader.ReadFloat();
                    break;

                // Returning false here is what tells a derived loader that no level handled the
                // keyword.
                default:
                    return false;
            }

            return true;
        }

        #endregion

        #region Protected Member Variables

        protected float    m_InitialWaterElevation;
        protected float     m_ElevationOfTopOfTank;
        protected float         m_OrificeDiameter;
        protected float          m_RatioOfLosses;
        protected float       m_HeadlossCoefficient;

        #endregion
    }
}
