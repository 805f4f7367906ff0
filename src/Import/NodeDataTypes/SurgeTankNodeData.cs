/*
 * Adds a diameter, a weir coefficient and a check-valve flag to the surge tank base. Its override
 * handles these three keywords and passes every other one to the base, so one call covers both
 * sets.
 */
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
    public class SurgeTankNodeData : SurgeTankBaseNodeData
    {
        #region Constructors

        public SurgeTankNodeData() : base(HammerNodeType.SurgeTank) { }

        #endregion

        #region Public Properties

        public float Diameter
        {
            get { return m_Diameter; }
        }


        public float WeirCoeff
        {
            get { return m_WeirCoeff; }
        }

        public bool HasCheckValve
        {
            get { return m_HasCheckValve; }
        }
        #endregion


        #region NodeDataBase Overrides

        protected override bool LoadNodeSpecificParameter(HammerFileIOReader reader, byte type)
        {
            switch(type)
            {
                case Keywords.SURGE_TANK_DIAMETER:
                    m_Diameter = reader.ReadFloat();
                    break;

                case Keywords.HAS_CHECK_VALVE:
                    // The flag is true only when the stored integer is exactly 1.
                    m_HasCheckValve = (reader.ReadInt() == 1);
                    break;

                case Keywords.WEIR_COEFFICIENT:
                    m_WeirCoeff = reader.ReadFloat();
                    break;

                default:
                    // The base handles the shared tank keywords and returns false for the rest.
                    return base.LoadNodeSpecificParameter(reader, type);
            }

            return true;
        }

        #endregion

        #region Private Member Variables
        
        float	m_Diameter;
        float	m_WeirCoeff;
        bool    m_HasCheckValve;

        #endregion
    }
}
