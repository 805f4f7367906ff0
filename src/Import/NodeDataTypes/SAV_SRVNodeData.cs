/*
 * Loads the settings of a node whose kind is recorded from SF_TYPE as an SAV_SRVTypeEnum value.
 * Both groups of fields are kept on the one object: the SAV diameter, threshold, timing, discharge
 * coefficient and valve type, and the SRV diameter, threshold and spring constant. Each keyword
 * sets one field, unknown keywords return false without reading, and unread values stay at zero or
 * the enum's default.
 */
using System;
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
    public class SAV_SRVNodeData : HammerNodeData
    {
        #region Constructors

        public SAV_SRVNodeData() : base(HammerNodeType.SAV_SRV) { }

        #endregion

        #region Public Properties
        
        public SAV_SRVTypeEnum SavSrvType
        {
            get { return m_SavSrvType; }
        }

        public float SAVDiameter
        {
            get { return m_SAVDiameter; }
        }

        public float SAVThresholdPressure
        {
            get { return m_SAVThresholdPressure; }
        }
        
        public float SAVTimeToOpenField
        {
            get{ return m_SAVTimeToOpenField; }
        }

        public float SAVTimeHeldOpenField
        {
            get{ return m_SAVTimeHeldOpenField; }
        }

        public float SAVTimeToCloseField
        {
            get{ return m_SAVTimeToCloseField; }
        }

        public float SAVDischargeCoeffField
        {
            get{ return m_SAVDischargeCoeffField; }
        }

        public SAVValveTypeEnum SAVValveType
        {
            get { return m_SAVValveType; }
        }
        
        public float SRVDiameter
        {
            get { return m_SRVDiameter; }
        }

        public float SRVThresholdPressure
        {
            get { return m_SRVThresholdPressure; }
        }

        public float SRVSpringConstant
        {
            get { return m_SRVSpringConstant; }
        }
        #endregion


        #region NodeDataBase Overrides

        protected override bool LoadNodeSpecificParameter(HammerFileIOReader reader, byte type)
        {
            switch(type)
            {   
                case Keywords.SF_TYPE:
                    // An integer not defined in SAV_SRVTypeEnum is ignored, and the previous type
                    // is kept.
                    int savSrvType = reader.ReadInt();
                    if (Enum.IsDefined(typeof(SAV_SRVTypeEnum), savSrvType))
                    {
                        m_SavSrvType = (SAV_SRVTypeEnum)savSrvType;
                    }                    
                    break;

                case Keywords.VALVE_TYPE:
                    // The valve type gets the same check: an undefined code leaves it unchanged.
                    int valveType = reader.ReadInt();
                    if (Enum.IsDefined(typeof(SAVValveTypeEnum), valveType))
                    {
                        m_SAVValveType = (SAVValveTypeEnum)valveType;
                    }
                    break;
                // This case matches a raw number rather than a named keyword; its float is read
                // and discarded.
                case 12:
                    reader.ReadFloat();
                    break;
                // The SRV group: diameter, threshold pressure and spring constant.
                case Keywords.SRV_DIAMETER:
                    m_SRVDiameter = reader.ReadFloat();
                    break;
                case Keywords.SRV_THRESHOLD_PRESSURE:
                    m_SRVThresholdPressure = reader.ReadFloat();
                    break;
                case Keywords.SRV_SPRING_CONSTANT:
                    m_SRVSpringConstant = reader.ReadFloat();
                    break;
                // The SAV group. Its timing keywords are not listed in open, held, close order,
                // but each keyword fills its own field, so the order of the cases does not matter.
                case Keywords.SAV_DIAMETER:
                    m_SAVDiameter = reader.ReadFloat();
                    break;
                case Keywords.SAV_THRESHOLD_PRESSURE:
                    m_SAVThresholdPressure = reader.ReadFloat();
                    break;
                case Keywords.SAV_TIME_HELD_OPEN:
                    m_SAVTimeHeldOpenField = reader.ReadFloat();
                    break;
               case Keywords.SAV_TIME_TO_CLOSE:
                    m_SAVTimeToCloseField = reader.ReadFloat();
                    break;
                case Keywords.SAV_DISCHARGE_COEFF:
                    m_SAVDischargeCoeffField = reader.ReadFloat();
                    break;
                case Keywords.SAV_TIME_TO_OPEN:
                    m_SAVTimeToOpenField = reader.ReadFloat();
                    break;

                default:
                    return false;
            }

            return true;
        }

        #endregion


        /// <summary>
        /// Whatever type is loaded, the fields of the other group keep their defaults unless the
        /// file supplies them too.
        /// </summary>
        private SAV_SRVTypeEnum       m_SavSrvType;
        private float                 m_SAVDiameter;
        private float                 m_SAVThresholdPressure;
        private float                 m_SAVTimeToOpenField;
        private float                 m_SAVTimeHeldOpenField;
        private float                 m_SAVTimeToCloseField;
        private float                 m_SAVDischargeCoeffField;
        private SAVValveTypeEnum      m_SAVValveType;
        private float                 m_SRVDiameter;
        private float                 m_SRVThresholdPressure;
        private float                 m_SRVSpringConstant;

    }

}
