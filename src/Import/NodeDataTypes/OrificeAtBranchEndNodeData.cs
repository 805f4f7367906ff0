/*
 * Reads an orifice at a branch end and keeps only the initial flow. The direction, orifice
 * diameter and keyword 23 values are read and discarded, so those keywords still return true. All
 * other keywords return false without reading.
 */
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
    public class OrificeAtBranchEndNodeData : HammerNodeData
    {
        #region Constructor
        
        public OrificeAtBranchEndNodeData() : base(HammerNodeType.OrificeAtBranchEnd) { }

        #endregion


        #region Private Properties

        /// <summary>
        /// The property is private, so the flow read under INITIAL_FLOW can be reached only from
        /// inside this class.
        /// </summary>
        float InitialFlow
        {
            get { return m_InitialFlow; }
        }
        #endregion

        
        #region NodeDataBase Overrides

        protected override bool LoadNodeSpecificParameter(HammerFileIOReader reader, byte type)
        {
            switch(type)
            {
                case Keywords.DIRECTION1:
                    reader.ReadFloat();
                    break;

                case Keywords.INITIAL_FLOW:
                    m_InitialFlow = reader.ReadFloat();
                    break;

                case Keywords.ORIFICE_DIAMETER:
                    reader.ReadFloat(); // Diameter
                    break;

                // This case matches a raw number rather than a named keyword; its float is read
                // and dropped.
                case 23:
                    reader.ReadFloat();
                    break;

                default:
                    return false;
            }

            return true;
        }

        #endregion


        #region Private Member Variables
        
        float m_InitialFlow;

        #endregion

    }
}
