/*
 * Holds an orifice placed between two pipes: its pressure drop, initial flow and the label of the
 * upstream pipe, each set by one keyword. Because the class implements IHammerDirectedNodeData it
 * exposes UpstreamPipeLabel, which stays null until ORI2P_INPUT_PIPE_LABEL has been read. Other
 * keywords return false without reading.
 */
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
    public class OrificeBetween2Pipes : HammerNodeData, IHammerDirectedNodeData
    {
        #region Constructors

        public OrificeBetween2Pipes() : base(HammerNodeType.OrificeBetween2Pipes) { }
        #endregion


        #region Public Properties
        
        public float Flow
        {
            get { return m_Flow; }
        }

        public float PressureDrop
        {
            get { return m_PressureDrop; }
        }

        public string UpstreamPipeLabel
        {
            get { return m_UpstreamPipe; }
        }
        #endregion

        
        #region NodeDataBase Overrides

        /// <summary>
        /// Each of the three keywords consumes one value and returns true; a repeated keyword
        /// overwrites the earlier value.
        /// </summary>
        protected override bool LoadNodeSpecificParameter(HammerFileIOReader reader, byte type)
        {   
            switch(type)
            {
                case Keywords.PRESSURE_DROP:
                    m_PressureDrop = reader.ReadFloat();
                    break;

                case Keywords.INITIAL_FLOW:
                    m_Flow = reader.ReadFloat();
                    break;

                // The label is the only value here that is read as a string; it backs
                // UpstreamPipeLabel.
                case Keywords.ORI2P_INPUT_PIPE_LABEL:
                    m_UpstreamPipe = reader.ReadString();
                    break;

                default:
                    return false;
            }

            return true;
        }

        #endregion


        #region Private Member Variables
        
        float   m_Flow;
        float   m_PressureDrop;
        string  m_UpstreamPipe;

        #endregion
    }
}
