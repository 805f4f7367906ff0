/*
 * Holds the gas-vessel settings read from an import file. LoadNodeSpecificParameter receives one
 * keyword byte per call, reads the matching value from the reader into a field, and the read-only
 * properties then expose those fields. Keywords not in its list return false without touching the
 * reader. A value never present in the file stays at the field default of zero or false, so
 * callers cannot tell a missing entry from a stored zero.
 */
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
    public class GasVesselNodeData : HammerNodeData
    {
        #region Constructors

        public GasVesselNodeData() : base(HammerNodeType.GasVessel) { }


        #endregion


        #region Public Properties

        public float InitialVolumeOfGas
        {
            get { return m_InitialVolumeOfGas; }
        }
        public float InletDiameter
        {
            get { return m_InletDiameter; }
        }

        public float RatioOfLosses
        {
            get { return m_RatioOfLosses; }
        }

        public float MinorLossCoefficient
        {
            get { return m_MinorLossCoefficient; }
        }


        public float GasLawExponent
        {
            get { return m_GasLawExponent; }
        }

        public float TankVolume
        {
            get { return m_TankVolume; }
        }


        public float GasPresetPressure
        {
            get { return m_GasPresetPressure; }
        }

        public bool HasBladder
        {
            get { return m_HasBladder; }
        }

        #endregion


        #region NodeDataBase Overrides

        /// <summary>
        /// Each recognized keyword consumes exactly one value and returns true. Every value is a
        /// float except the bladder flag, which is an integer. A keyword that appears twice
        /// overwrites the earlier value.
        /// </summary>
        protected override bool LoadNodeSpecificParameter(HammerFileIOReader reader, byte type)
        {
            switch(type)
            {
                case Keywords.AIR_INITIAL_VOLUME:
                    m_InitialVolumeOfGas = reader.ReadFloat();
                    break;
                case Keywords.INLET_DAIMETER:
                    m_InletDiameter = reader.ReadFloat();
                    break;
                case Keywords.LOSSES_RATIO:
                    m_RatioOfLosses  = reader.ReadFloat();
                    break;
                case Keywords.MINOR_LOSS_COEF:
                    m_MinorLossCoefficient = reader.ReadFloat();
                    break;
                case Keywords.GAS_LAW_EXPONENT:
                    m_GasLawExponent = reader.ReadFloat();
                    break;
                    
                case Keywords.HAS_BLADDER:
                    // The flag is true only when the stored integer is exactly 1; 0, 2 or -1 all
                    // give false.
                    m_HasBladder = (reader.ReadInt() == 1);
                    break;
                case Keywords.TANK_VOLUME:
                    m_TankVolume = reader.ReadFloat();
                    break;
                case Keywords.GAS_PRESET_PRESSURE:
                    m_GasPresetPressure = reader.ReadFloat();
                    break;

                // Unlisted keywords return false before any read, leaving the reader where it was.
                default:
                    return false;
            }

            return true;
        }

        #endregion


        #region Private Member Variables

        /// <summary>
        /// All fields start at zero or false and keep that until their keyword is loaded.
        /// </summary>
        float   m_InitialVolumeOfGas;
        float   m_InletDiameter;
        float   m_RatioOfLosses;
        float   m_MinorLossCoefficient;
        float   m_GasLawExponent;
        float   m_TankVolume;
        float   m_GasPresetPressure;
        bool    m_HasBladder;


        #endregion
    }
}
