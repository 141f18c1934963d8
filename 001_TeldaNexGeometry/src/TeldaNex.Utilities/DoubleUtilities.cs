using System;

namespace TeldaNex.Utilities
{
    public class DoubleUtilities
    {
        /// <summary>
        /// Revit's tolerance for equal lengths (feet).
        /// </summary>
        public const double Tolerance = 1.0e-6;

        /// <summary>
        /// Whether the two values are equal within the tolerance.
        /// </summary>
        public static bool IsDoublesEqual(double value1, double value2, double tolerance = Tolerance)
        {
            return Math.Abs(value1 - value2) <= tolerance;
        }
    }
}
