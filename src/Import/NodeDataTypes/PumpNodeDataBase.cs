/*
 * Shared loading and curve logic for pump nodes. LoadNodeSpecificParameter handles the nominal
 * flow and head, the pipe label and the pump curve table ID; derived pumps check their own
 * keywords first and fall back to it. AssignAnyNeededTableData resolves the curve ID to table
 * data. After that, GetPumpCurve scales the table by the nominal flow and head. Derived types
 * supply HammerPumpType, and TranslateSpecificSpeed turns a stored specific-speed code into its
 * number.
 */
using System.Collections;
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
    public abstract class PumpNodeDataBase : HammerNodeData, IHammerDirectedNodeData
    {
        #region Constructors

        public PumpNodeDataBase(HammerNodeType nodeType) : base(nodeType) { }

        #endregion

        #region Public Methods

        /// <summary>
        /// If the ID is not in the map, the table stays as it was, and GetPumpCurve returns an
        /// empty array while that is null.
        /// </summary>
        public override void AssignAnyNeededTableData(IDictionary tableIDToTableDataMap)
        {
            if (tableIDToTableDataMap.Contains(m_PumpCurveHammerID))
            {
                m_PumpCurveTableData = (HammerTableData)tableIDToTableDataMap[m_PumpCurveHammerID];
            }
        }

        /// <summary>
        /// Each X in the table is multiplied by the nominal flow and each Y by the nominal head.
        /// For example, an entry (0.5, 1.2) with nominal flow 200 and head 50 becomes (100, 60). An
        /// unassigned table gives an empty array.
        /// </summary>
        public HammerTableEntry[] GetPumpCurve()
        {
            if (m_PumpCurveTableData == null)
            {
                return new HammerTableEntry[0];
            }
            HammerTableEntry[] pumpCurve = m_PumpCurveTableData.GetTableEntries();

            for (int i = 0; i < pumpCurve.Length; i++)
            {
                pumpCurve[i].X = m_NominalFlow * pumpCurve[i].X;
                pumpCurve[i].Y = m_NominalHead * pumpCurve[i].Y;
            }
            return pumpCurve;
        }

        #endregion


        #region Public Properties
        
		public abstract HammerPumpTypeEnum HammerPumpType { get; }
        
        public PumpStatusEnum PumpInitialStatus
        {
            get
            {
                // Any state other than Keywords.OFF counts as On.
                return (m_State != Keywords.OFF ? PumpStatusEnum.On : PumpStatusEnum.Off);
            }
         }

        public double InitialFlow
        {
            get { return m_NominalFlow; }
        }

        public double InitialHead
        {
            get { return m_NominalHead; }
        }

        public string UpstreamPipeLabel
        {
            get { return m_UpstreamPipe; }
            // The setter lets code outside the loader replace the label read from
            // PMP_OUTPUT_PIPE_LABEL.
            set { m_UpstreamPipe = value; }
        }


        #endregion


        #region NodeDataBase Overrides

        protected override bool LoadNodeSpecificParameter(HammerFileIOReader reader, byte type)
        {
            switch(type)
            {
                case Keywords.NOMINAL_FLOW:
                    float flowValue = reader.ReadFloat();
                    // A NaN flow is skipped, so the nominal flow keeps its previous value, which
                    // is zero if none was read. The nominal head below is stored without this
                    // check.
                    if (!float.IsNaN(flowValue))
                    {
                        m_NominalFlow = flowValue;
                    }
                    break;

                case Keywords.NOMINAL_HEAD:
                    m_NominalHead = reader.ReadFloat();
                    break;

                case Keywords.PMP_OUTPUT_PIPE_LABEL:
                    m_UpstreamPipe = reader.ReadString();
                    break;

                case Keywords.PUMP_CURVE_ID:
                    m_PumpCurveHammerID = reader.ReadInt();
                    break;

                // Unlisted keywords return false without reading, which tells derived loaders that
                // nobody handled the keyword.
                default:
                    return false;
            }

            return true;
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Maps the three named SpecificSpeedEnum members to 1280, 4850 and 7500. Any other integer
        /// is returned unchanged.
        /// </summary>
        protected int TranslateSpecificSpeed(int specificSpeed)
        {
            switch ((SpecificSpeedEnum)specificSpeed)
            {
                case SpecificSpeedEnum.Normal_1280:
                    return 1280;
                case SpecificSpeedEnum.HighSpeed_4850:
                    return 4850;
                case SpecificSpeedEnum.Turbine_7500:
                    return 7500;
                default:
                    return specificSpeed;
            }
        }
        #endregion

        #region Private Member Variables

        /// <summary>
        /// These are protected so that derived pump types can read the loaded values directly.
        /// </summary>
        protected int   m_PumpCurveHammerID;
        protected string m_UpstreamPipe;
        protected float m_NominalFlow;
        protected float m_NominalHead;

        #endregion


        #region Private Member Variables

        HammerTableData m_PumpCurveTableData;

        #endregion
    }
}
