/*
 * Holds a rating curve. Loading stores only the curve's table ID, AssignAnyNeededTableData
 * resolves that ID through the supplied map, and GetRatingCurve returns the table entries shifted
 * by the node elevation and made non-negative. GetRatingCurve returns an empty array until a
 * matching table has been assigned.
 */
using System;
using System.Collections;
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
    public class RatingCurveNodeData : HammerNodeData
    {
        #region Public Methods
        
        /// <summary>
        /// An ID missing from the map leaves the table field unchanged.
        /// </summary>
        public override void AssignAnyNeededTableData(IDictionary tableIDToTableDataMap)
        {
            if (tableIDToTableDataMap.Contains(m_RatingCurveTableID))
            {
                m_RatingCurveTableData = (HammerTableData)tableIDToTableDataMap[m_RatingCurveTableID];
            }
        }

        /// <summary>
        /// Each X is made relative to the node's Elevation and each Y is made non-negative. With
        /// Elevation 100, an entry (105, -2) becomes (5, 2).
        /// </summary>
        public HammerTableEntry[] GetRatingCurve()
        {
            if (m_RatingCurveTableData == null)
            {
                return new HammerTableEntry[0];
            }
            HammerTableEntry[] ratingCurve = m_RatingCurveTableData.GetTableEntries();

            for (int i = 0; i < ratingCurve.Length; i++)
            {
                ratingCurve[i].X = ratingCurve[i].X - Elevation;
                ratingCurve[i].Y = Math.Abs(ratingCurve[i].Y);
            }
            return ratingCurve;
        }

        #endregion
        

        #region Constructors

        public RatingCurveNodeData() : base(HammerNodeType.RatingCurve) { }

        #endregion

        #region NodeDataBase Overrides

        protected override bool LoadNodeSpecificParameter(HammerFileIOReader reader, byte type)
        {
            // RATING_CURVE_ID is the only keyword accepted; all others return false without
            // reading.
            if (type == Keywords.RATING_CURVE_ID)
            {
                m_RatingCurveTableID = reader.ReadInt();
            }
            else
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Private Member Variables
        
        int m_RatingCurveTableID;

        HammerTableData m_RatingCurveTableData;
        #endregion
    }
}
