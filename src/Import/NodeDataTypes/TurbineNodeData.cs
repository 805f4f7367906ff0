/*
 * Loads a turbine node and its three curves. LoadNodeSpecificParameter stores the scalar settings,
 * the rated flow and head, the upstream pipe label, the operating case and three table IDs.
 * AssignAnyNeededTableData then looks up each ID on its own, and the three getters return the
 * matching table entries, scaled where needed. A curve whose table was not found comes back as an
 * empty array, so loading has to precede assignment and assignment has to precede the getters.
 */
using System.Collections;
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
    public class TurbineNodeData : HammerNodeData, IHammerDirectedNodeData
    {
        #region Constructors

        public TurbineNodeData() : base( HammerNodeType.Turbine ) {}

        #endregion


        #region Public Members

        /// <summary>
        /// Each lookup is independent, so a missing turbine curve does not stop the operating rule
        /// or torque table from being assigned. An ID not in the map leaves its table field
        /// unchanged.
        /// </summary>
        public override void AssignAnyNeededTableData(IDictionary tableIDToTableDataMap)
        {
            if (tableIDToTableDataMap.Contains(m_TurbineCurveID))
            {
                m_TurbineCurveTableData = (HammerTableData)tableIDToTableDataMap[m_TurbineCurveID];
            }
            if (tableIDToTableDataMap.Contains(m_OperatingRuleID))
            {
                m_OperatingRuleTableData = (HammerTableData)tableIDToTableDataMap[m_OperatingRuleID];
            }
            if (tableIDToTableDataMap.Contains(m_TorqueCurveID))
            {
                m_TorqueCurveTableData = (HammerTableData)tableIDToTableDataMap[m_TorqueCurveID];
            }
        }

        /// <summary>
        /// X values are scaled by the rated flow and Y values by the rated head. For example, (0.8,
        /// 1.1) with rated flow 50 and head 20 becomes (40, 22).
        /// </summary>
        public HammerTableEntry[] GetTurbineCurve()
        {
            if (m_TurbineCurveTableData == null)
            {
                return new HammerTableEntry[0];
            }
            HammerTableEntry[] turbineCurve = m_TurbineCurveTableData.GetTableEntries();
            for (int i = 0; i < turbineCurve.Length; i++)
            {
                turbineCurve[i].X = m_RatedFlow * turbineCurve[i].X;
                turbineCurve[i].Y = m_RatedHead * turbineCurve[i].Y;
            }
            return turbineCurve;
        }

        /// <summary>
        /// Only Y changes, divided by 100, so an entry (10, 75) becomes (10, 0.75). X is left as
        /// stored.
        /// </summary>
        public HammerTableEntry[] GetOperatingRuleCurve()
        {
            if (m_OperatingRuleTableData == null)
            {
                return new HammerTableEntry[0];
            }
            HammerTableEntry[] operatingRule = m_OperatingRuleTableData.GetTableEntries();
            for (int i = 0; i < operatingRule.Length; i++)
            {
                operatingRule[i].Y = operatingRule[i].Y / 100.0f;
            }
            return operatingRule;
        }

        /// <summary>
        /// The torque table is returned without any scaling.
        /// </summary>
        public HammerTableEntry[] GetElectricalTorqueCurve()
        {
            if (m_TorqueCurveTableData == null)
            {
                return new HammerTableEntry[0];
            }
            return m_TorqueCurveTableData.GetTableEntries();
        }
        #endregion


        #region Public Properties

        public float TimeDelay
        {
            get { return m_TimeDelay; }
        }

        public float TimeOfOperation
        {
            get { return m_TimeOfOperation; }
        }

        public float Diameter
        {
            get { return m_Diameter; }
        }

        public int SpecificSpeed
        {
            get { return m_SpecificSpeed; }
        }

        public float PercentEfficiency
        {
            get{ return m_PercentEfficiency; }
        }

        public float MomentOfInertia
        {
            get { return m_MomentOfInertia; }
        }
        public float RotationalSpeed
        {
            get { return m_RotationalSpeed; }
        }
        
        /// <summary>
        /// Stored as a float and widened to double on read, as is RatedHead.
        /// </summary>
        public double RatedFlow
        {
            get { return m_RatedFlow; }
        }

        public double RatedHead
        {
            get { return m_RatedHead; }
        }

        public string UpstreamPipeLabel
        {
            get { return m_UpstreamPipe; }
        }

        public TurbineOperatingCaseEnum OperatingCase
        {
            get { return m_OperatingCase; }
        }
        #endregion


        #region NodeDataBase Overrides

        protected override bool LoadNodeSpecificParameter(HammerFileIOReader reader, byte type)
        {
            switch (type)
            {
                // The curve type is read as a float and discarded.
                case Keywords.TBN_TYPE_OF_CURVE:
                    reader.ReadFloat();
                    break;
                case Keywords.TBN_TIME_DELAY:
                    m_TimeDelay = reader.ReadFloat();
                    break;
                case Keywords.TBN_CLOSED_OPEN_TIME:
                    m_TimeOfOperation = reader.ReadFloat();
                    break;
                case Keywords.DIAMETER:
                    m_Diameter = reader.ReadFloat();
                    break;
                case Keywords.TBN_SPECIFIC_SPEED:
                    // Stored as the raw integer from the file.
                    m_SpecificSpeed = reader.ReadInt();
                    break;
                case Keywords.TBN_POWER_EFFICIENCY:
                    m_PercentEfficiency = reader.ReadFloat();
                    break;
                case Keywords.TBN_MOMENT_OF_INERTIA:
                    m_MomentOfInertia = reader.ReadFloat();
                    break;
                case Keywords.TBN_ROTATIONAL_SPEED:
                    m_RotationalSpeed = reader.ReadFloat();
                    break;
                case Keywords.RATED_HEAD:
                    m_RatedHead = reader.ReadFloat();
                    break;
                case Keywords.RATED_FLOW:
                    m_RatedFlow = reader.ReadFloat();
                    break;
                case Keywords.OPERATING_RULE_ID:
                    m_OperatingRuleID = reader.ReadInt();
                    break;
                case Keywords.TORQUE_CURVE_ID:
                    m_TorqueCurveID = reader.ReadInt();
                    break;
                // The gear ratio is read as an integer and discarded.
                case Keywords.TBN_GEAR_RATIO:
                    reader.ReadInt();
                    break;
                case Keywords.TBN_CURVE_ID:
                    m_TurbineCurveID = reader.ReadInt();
                    break;
                case Keywords.TBN_INPUT_PIPE_LABEL:
                    m_UpstreamPipe = reader.ReadString();
                    break;
                case Keywords.TBN_OPERATING_CASE:
                    // An undefined operating-case integer is ignored, and the previous value is
                    // kept.
                    int operatingCase = reader.ReadInt();
                    if (System.Enum.IsDefined(typeof(TurbineOperatingCaseEnum), operatingCase))
                    {
                        m_OperatingCase = (TurbineOperatingCaseEnum)operatingCase;
                    }
                    break;
                // Unlisted keywords return false without reading.
                default:
                    return false;
            }

            return true;
        }

        #endregion


        #region Private Member Variables

        float												m_TimeDelay;
        float												m_TimeOfOperation;
        float												m_Diameter;
        int													m_SpecificSpeed;
        float 												m_PercentEfficiency;
        float												m_MomentOfInertia;
        float												m_RotationalSpeed;
        string												m_UpstreamPipe;
        float                                               m_RatedFlow;
        float                                               m_RatedHead;
        TurbineOperatingCaseEnum                            m_OperatingCase;

        /// <summary>
        /// Each ID pairs with the table field below it, which AssignAnyNeededTableData fills from
        /// that ID.
        /// </summary>
        int                                                 m_TurbineCurveID;
        HammerTableData                                     m_TurbineCurveTableData;
        
        int                                                 m_OperatingRuleID;
        HammerTableData                                     m_OperatingRuleTableData;

        int                                                 m_TorqueCurveID;
        HammerTableData                                     m_TorqueCurveTableData;

        #endregion
    }
}
