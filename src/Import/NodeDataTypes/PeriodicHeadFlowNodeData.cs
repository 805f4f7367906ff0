/*
 * Describes a node whose head or flow varies over a period. LoadNodeSpecificParameter records the
 * behavior, the sinusoidal flag, separate head and flow mean and amplitude values, the period, the
 * phase and a pattern table ID. AssignAnyNeededTableData later resolves that ID to table data.
 * GetPatternCurve then returns the table, cut or extended to end at Period when the pattern is not
 * sinusoidal. Loading has to come before table assignment, and assignment before GetPatternCurve,
 * or the curve comes back empty.
 */
using System;
using System.Collections;
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Idaho.HAMMER.Integration;
using Syrofen.Support.NumericalMethods.Interpolation;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
    public class PeriodicHeadFlowNodeData : HammerNodeData
    {
        #region Public Properties

        public PeriodicHeadFlowBehaviorEnum PeriodicHeadFlowBehavior
        {
            get { return m_PeriodicHeadFlowBehaviorEnum; }
        }

        public bool IsSinusoidal
        {
            get { return m_IsSinusoidal; }
        }


        /// <summary>
        /// The Constant behavior selects the head mean; every other behavior selects the flow mean.
        /// Amplitude follows the same rule.
        /// </summary>
        public float MeanValue
        {
            get { return (PeriodicHeadFlowBehavior == PeriodicHeadFlowBehaviorEnum.Constant ? m_HeadMeanValue : m_FlowMeanValue); }
        }

        public float Amplitude
        {
            get { return (PeriodicHeadFlowBehavior == PeriodicHeadFlowBehaviorEnum.Constant ? m_HeadAmplitude : m_FlowAmplitude); }
        }

        public float Phase
        {
            get { return m_Phase; }
        }

        public float Period
        {
            get { return m_Period; }
        }

        #endregion


        #region Constructors

        public PeriodicHeadFlowNodeData() : base(HammerNodeType.PeriodicHeadFlow) { }

        #endregion


        #region 

        /// <summary>
        /// If the map has no entry for the stored ID, the table field keeps its current value, and
        /// GetPatternCurve returns an empty array while that value is null. The cast requires the
        /// map's values to be HammerTableData.
        /// </summary>
        public override void AssignAnyNeededTableData(IDictionary tableIDToTableDataMap)
        {
            if (tableIDToTableDataMap.Contains(m_PatternTableID))
            {
                m_PatternTableData = (HammerTableData)tableIDToTableDataMap[m_PatternTableID];
            }
        }

        /// <summary>
        /// A sinusoidal pattern returns the table entries as they are. Any other pattern passes
        /// through AdjustPatternCurveBasedOnPeriod so that the curve ends at Period.
        /// </summary>
        public HammerTableEntry[] GetPatternCurve()
        {
            if (m_PatternTableData == null)
            {
                return new HammerTableEntry[0];
            }
            HammerTableEntry[] patternCurve = m_PatternTableData.GetTableEntries();

            if (!IsSinusoidal)
            {
                patternCurve = AdjustPatternCurveBasedOnPeriod(patternCurve);
            }

            return patternCurve;
        }

        #endregion


        #region Protected Methods

        protected override bool LoadNodeSpecificParameter(HammerFileIOReader reader, byte type)
        {
            switch(type)
            {
                case Keywords.USER_DEFINED_CURVE:
                    // A stored 0 means sinusoidal; any other integer means a user-defined curve.
                    m_IsSinusoidal = (reader.ReadInt() == 0);
                    break;

                case Keywords.PATTERN_FLOW_HEAD:
                    // A value not defined in PeriodicHeadFlowBehaviorEnum is ignored, and the
                    // behavior keeps its previous value, which is Flow by default.
                    int patternValue = reader.ReadInt();
                    if (Enum.IsDefined(typeof(PeriodicHeadFlowBehaviorEnum), patternValue))
                    {
                        m_PeriodicHeadFlowBehaviorEnum = (PeriodicHeadFlowBehaviorEnum)patternValue;
                    }
                    break;

                case Keywords.OFFSET_HEAD:
                    m_HeadMeanValue = reader.ReadFloat();
                    break;

                case Keywords.AMPLITUDE_HEAD:
                    m_HeadAmplitude = reader.ReadFloat();
                    break;

                case Keywords.MEAN_VALUE:
                    m_FlowMeanValue = reader.ReadFloat();
                    break;

                case Keywords.AMPLITUDE:
                    m_FlowAmplitude = reader.ReadFloat();
                    break;

                case Keywords.PERIOD:
                    m_Period = reader.ReadFloat();
                    break;

                case Keywords.PHASE:
                    m_Phase = reader.ReadFloat();
                    break;

                // The increment is read and discarded.
                case Keywords.INCREMENT:
                    reader.ReadFloat(); // Increment
                    break;

                case Keywords.PATTERN_TABLE_ID:
                    m_PatternTableID = reader.ReadInt();
                    break;

                default:
                    return false;
            }

            return true;
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Makes the curve end exactly at Period. An empty input is returned unchanged, and so is a
        /// curve whose last X already equals Period.
        /// </summary>
        HammerTableEntry[] AdjustPatternCurveBasedOnPeriod(HammerTableEntry[] patternCurve)
        {
            if (patternCurve.Length == 0)
            {
                return patternCurve;
            }

            // Despite its name, this is the X of the last entry.
            float firstX = patternCurve[patternCurve.Length - 1].X;
            if (firstX < Period)
            {
                // When the last X falls short of the period, a copy one entry longer gets a
                // closing point at Period that carries the first entry's Y. For example, X 0, 5,
                // 10 with Y 1, 2, 3 and Period 12 gains the point (12, 1).
                HammerTableEntry[] newData = new HammerTableEntry[patternCurve.Length + 1];
                Array.Copy(patternCurve, 0, newData, 0, patternCurve.Length);
                newData[newData.Length - 1] = new HammerTableEntry(Period, newData[0].Y);
                patternCurve = newData;
            }
            else if (firstX > Period)
            {
                // When the last X goes past the period, entries are kept in order until the first
                // one at or beyond Period. An entry exactly at Period is kept and ends the scan.
                // An entry past Period is replaced by a point at Period, interpolated between it
                // and the entry before, and everything after it is dropped. For example, (0,1),
                // (10,3), (20,5) with Period 15 becomes (0,1), (10,3) and a point at X 15.
                ArrayList validData = new ArrayList();
                for (int i = 0; i < patternCurve.Length; i++)
                {
                    float x = patternCurve[i].X;
                    if (x < Period)
                    {
                        validData.Add(patternCurve[i]);
                        continue;
                    }
                    else if (x == Period)
                    {
                        validData.Add(patternCurve[i]);
                        break;
                    }
                    else if (x > Period)
                    {
                        // If even the first entry lies past Period there is no earlier point to
                        // interpolate from, so the result is an empty array.
                        if (i <= 0)
                        {
                            break;
                        }

                        double[] xValues = new double[] { patternCurve[i - 1].X, patternCurve[i].X };
                        double[] yValues = new double[] { patternCurve[i - 1].Y, patternCurve[i].Y };
                        double constant = 0.0;
                        double exponent = 0.0;
                        // The interpolated Y at Period is taken from constant; exponent is not
                        // used afterwards.
                        Interpolator.Linear(xValues, yValues, Period, ref constant, ref exponent);
                        validData.Add(new HammerTableEntry(Period, (float)constant));
                        break;
                    }
                }
                patternCurve = (HammerTableEntry[])validData.ToArray(typeof(HammerTableEntry));
            }
            return patternCurve;
        }

        #endregion

        #region Private Member Variables

        bool 	m_IsSinusoidal;
        float   m_HeadMeanValue;
        float   m_HeadAmplitude;

        float   m_FlowMeanValue;
        float   m_FlowAmplitude;
        float   m_Phase;
        float   m_Period;

        int     m_PatternTableID;

        /// <summary>
        /// Stays null until AssignAnyNeededTableData finds the pattern ID in the map.
        /// </summary>
        HammerTableData m_PatternTableData;

        /// <summary>
        /// Flow is the behavior until a defined PATTERN_FLOW_HEAD value is read.
        /// </summary>
        PeriodicHeadFlowBehaviorEnum m_PeriodicHeadFlowBehaviorEnum = PeriodicHeadFlowBehaviorEnum.Flow;

        #endregion
    }
}
