/*
 * Reads manhole settings one keyword at a time and keeps initial flow, diameter, ground elevation
 * and initial water level, which the read-only properties expose. Several more keywords are
 * accepted, but their values are read and thrown away, so those keywords still return true.
 * Unlisted keywords return false without reading.
 */
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Idaho.HAMMER.Integration;
using Syrofen.Support.NumericalMethods.Interpolation;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
    public class ManholeNodeData : HammerNodeData
    {
        #region Public Properties

        public float InitialFlow
        {
            get { return m_InitialFlow; }
        }

        public float Diameter
        {
            get { return m_Diameter; }
        }

        public float GroundElevation
        {
            get { return m_GroundElevation; }
        }

        public float InitialWaterLevel
        {
            get { return m_InitialWaterLevel; }
        }

        #endregion


        #region Constructors

        public ManholeNodeData() : base(HammerNodeType.Manhole) { }

        #endregion


        #region Protected Methods

        protected override bool LoadNodeSpecificParameter(HammerFileIOReader reader, byte type)
        {
            switch(type)
            {
                case Keywords.INITIAL_FLOW:
                    m_InitialFlow = reader.ReadFloat();
                    break;

                case Keywords.MAN_DIAMETER:
                    m_Diameter = reader.ReadFloat();
                    break;

                // The division, air-volume and water area or volume keywords are accepted only so
                // the call returns true; each value is read as a float and discarded.
                case Keywords.NUMBER_OF_DIVISIONS:
                    reader.ReadFloat();
                    break;
                case Keywords.INITIAL_AIR_VOLUME:
                    reader.ReadFloat();
                    break;
                case Keywords.OPTION_OF_DIVISIONS:
                    reader.ReadFloat();
                    break;
                case Keywords.INITIAL_WATER_AREA:
                    reader.ReadFloat();
                    break;
                case Keywords.INITIAL_WATER_VOLUME:
                    reader.ReadFloat();
                    break;

                // This ignored value is read with ReadInt rather than ReadFloat, so the read
                // method must match how this keyword's value is stored.
                case Keywords.NUMBER_OF_AIR_COMPONENTS:
                    reader.ReadInt();
                    break;

                case Keywords.GROUND_ELEVATION:
                    m_GroundElevation = reader.ReadFloat();
                    break;

                case Keywords.INITIAL_WATER_LEVEL:
                    m_InitialWaterLevel = reader.ReadFloat();
                    break;

                // Unknown keywords return false before any read.
                default:
                    return false;
            }

            return true;
        }

        #endregion



        #region Private Member Variables

        float   m_InitialFlow;
        float   m_Diameter;
        float   m_GroundElevation;
        /// <summary>
        /// Fields stay zero until their keyword is read.
        /// </summary>
        float   m_InitialWaterLevel;

        #endregion
    }
}
