using Syrofen.Support.Support;
using Syrofen.Domain;

namespace Syrofen.Calculations.Hammer.Domain.Import
{
    /// <summary>
    /// Only plain get/set properties, with no validation or defaults beyond the CLR ones: HammerID
    /// 0, ReportPeriod 0, and Label and Description null.
    /// </summary>
    public class HammerElementDataBase
    {
        /// <summary>
        /// Element ID assigned by HAMMER.
        /// </summary>
        public int HammerID
        {
            get { return m_HammerID; }
            set { m_HammerID = value; }
        }
        private int m_HammerID;

        /// <summary>
        /// Label string for the element.
        /// </summary>
        public string Label
        {
            get { return m_Label; }
            set { m_Label = value; }
        }
        private string m_Label;

        /// <summary>
        /// Description string for the element.
        /// </summary>
        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }
        private string m_Description;

        /// <summary>
        /// Report interval in seconds. Nothing here checks the value, so zero or negative values
        /// pass through unchanged.
        /// </summary>
        public float ReportPeriod
        {
            get { return m_ReportPeriod; }
            set { m_ReportPeriod = value; }
        }
        private float m_ReportPeriod;
    }
}
