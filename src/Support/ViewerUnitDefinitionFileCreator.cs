/*
 * Writes the current unit index for fourteen unit categories to UnitDefinitions.txt, in the same
 * folder as a given .hof file. CreateUnitDefinitionFile opens the file, hands the writer to
 * WriteUnitDefinitions and closes it afterwards. WriteUnitDefinitions asks a HammerUnitManager,
 * built from the presentation manager, for each category's current index and writes one index per
 * line.
 */
using System;
using System.IO;
using Syrofen.Calculations.Hammer.Domain;
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Calculations.Hammer.Domain.Support;
using Syrofen.Framework.Manager;
using Syrofen.Support.Library;


namespace Syrofen.Calculations.Hammer.Domain.Support
{
    internal class ViewerUnitDefinitionFileCreator
    {
        
        internal ViewerUnitDefinitionFileCreator()
        {
        }

        internal void CreateUnitDefinitionFile(string hofFilename, NumericPresentationManager npm)
        {
            string directory = Path.GetDirectoryName(hofFilename);
            // The output always sits beside hofFilename, so a .hof file in some folder yields
            // UnitDefinitions.txt in that same folder.
            string unitDefinitionFilename = Path.Combine(directory, "UnitDefinitions.txt");

            StreamWriter writer = null;
            try
            {
                // append is false, so an earlier file of that name is overwritten rather than
                // extended.
                writer = new StreamWriter(unitDefinitionFilename, false);
                WriteUnitDefinitions(writer, npm);
            }
            catch (Exception exc)
            {
                // Failures while opening or writing are only traced, not rethrown, so the caller
                // gets no signal and the file may be left partly written.
                TraceLibrary.WriteLine(HmTraceLevel.Error, this, "CreateUnitDefinitionFile", exc);
            }
            finally
            {
                // writer is still null if the StreamWriter constructor threw, and then there is
                // nothing to close.
                if (writer != null)
                {
                    writer.Close();
                }
            }
        
        }

        private void WriteUnitDefinitions(StreamWriter writer, NumericPresentationManager npm)
        {
            HammerUnitManager unitManager = new HammerUnitManager(npm);
            // No category names are written, so only its line position identifies each category;
            // reordering or inserting a line changes the meaning of every later line for whatever
            // reads the file.
            writer.WriteLine(unitManager.GetCurrentHammerUnitIndex(HammerUnitCategory.DesignPositiveFlow));
            writer.WriteLine(unitManager.GetCurrentHammerUnitIndex(HammerUnitCategory.DistanceLarge));
            writer.WriteLine(unitManager.GetCurrentHammerUnitIndex(HammerUnitCategory.PressureDifference));
            writer.WriteLine(unitManager.GetCurrentHammerUnitIndex(HammerUnitCategory.Volume));
            writer.WriteLine(unitManager.GetCurrentHammerUnitIndex(HammerUnitCategory.Velocity));
            writer.WriteLine(unitManager.GetCurrentHammerUnitIndex(HammerUnitCategory.DesignPositivePressure));
            writer.WriteLine(unitManager.GetCurrentHammerUnitIndex(HammerUnitCategory.TimeLargeDisplay));
            writer.WriteLine(unitManager.GetCurrentHammerUnitIndex(HammerUnitCategory.MomentOfInertia));
            writer.WriteLine(unitManager.GetCurrentHammerUnitIndex(HammerUnitCategory.RotationalSpeed));
            writer.WriteLine(unitManager.GetCurrentHammerUnitIndex(HammerUnitCategory.DesignNominalFlow));
            writer.WriteLine(unitManager.GetCurrentHammerUnitIndex(HammerUnitCategory.DesignNominalPressure));
            writer.WriteLine(unitManager.GetCurrentHammerUnitIndex(HammerUnitCategory.DesignNominalPower));
            writer.WriteLine(unitManager.GetCurrentHammerUnitIndex(HammerUnitCategory.DesignTorque));
            writer.WriteLine(unitManager.GetCurrentHammerUnitIndex(HammerUnitCategory.ConstantRate));
        }

    }



}
