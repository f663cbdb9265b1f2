/*
 * Holds a gap tolerance, a color index and a width, all set once by the constructor and read-only
 * afterward.
 */
namespace GarneRex
{
    internal class GeneralSettings
    {
        public double GapTolerance { get; private set; }
        public int PolyColorIndex { get; private set; }
        public double PolyWidth { get; private set; }

        /// <summary>
        /// Stores each argument as given, without range checks.
        /// </summary>
        public GeneralSettings(double gapTolerance, int polyColorIndex, double polyWidth)
        {
            GapTolerance = gapTolerance;
            PolyColorIndex = polyColorIndex;
            PolyWidth = polyWidth;
        }
    }
}
