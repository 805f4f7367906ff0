namespace Syrofen.Calculations.Hammer.Domain.Import
{
    /// <summary>
    /// Represents a Pump or VSP as defnied by the SS in Hammer.
    /// </summary>
    public interface IHammerPumpWithSpecificSpeed
    {
        /// <summary>
        /// Gets specific speed.
        /// </summary>
        int SpecificSpeed
        {
            get;
        }
    }
}
