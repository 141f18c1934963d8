// Stand-in for Autodesk Revit's API (before 2021's ForgeTypeId units): display units, a document's unit settings and conversion from and to Revit's internal unit (feet).
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum UnitType { UT_Undefined = -2, UT_Custom = -1, UT_Length = 0, UT_Area, UT_Volume, UT_Angle }

    public enum DisplayUnit { METRIC, IMPERIAL }

    public enum DisplayUnitType
    {
        DUT_UNDEFINED = -2,
        DUT_CUSTOM = -1,
        DUT_METERS = 0,
        DUT_CENTIMETERS = 1,
        DUT_MILLIMETERS = 2,
        DUT_DECIMAL_FEET = 3,
        DUT_FEET_FRACTIONAL_INCHES = 4,
        DUT_FRACTIONAL_INCHES = 5,
        DUT_DECIMAL_INCHES = 6,
    }

    public class FormatOptions
    {
        public FormatOptions(DisplayUnitType displayUnits, double accuracy)
        {
            DisplayUnits = displayUnits;
            Accuracy = accuracy;
        }

        public DisplayUnitType DisplayUnits { get; set; }
        public double Accuracy { get; set; }
    }

    public class Units
    {
        private readonly Dictionary<UnitType, FormatOptions> _formatOptions = new Dictionary<UnitType, FormatOptions>();

        public Units(UnitSystem unitSystem)
        {
            _formatOptions[UnitType.UT_Length] = unitSystem == UnitSystem.Metric
                ? new FormatOptions(DisplayUnitType.DUT_MILLIMETERS, 1.0)
                : new FormatOptions(DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES, 1.0 / 12 / 256);
        }

        /// <summary>
        /// Only UT_Length has options unless SetFormatOptions added others, so any other unit type
        /// throws KeyNotFoundException, whereas Revit's Units hold format options for every unit
        /// type.
        /// </summary>
        public FormatOptions GetFormatOptions(UnitType unitType) { return _formatOptions[unitType]; }
        public void SetFormatOptions(UnitType unitType, FormatOptions options) { _formatOptions[unitType] = options; }
    }

    public enum UnitSystem { Metric, Imperial }

    public static class UnitUtils
    {
        public static double ConvertFromInternalUnits(double value, DisplayUnitType displayUnit) { return value / FeetPer(displayUnit); }
        public static double ConvertToInternalUnits(double value, DisplayUnitType displayUnit) { return value * FeetPer(displayUnit); }
        public static double Convert(double value, DisplayUnitType currentDisplayUnit, DisplayUnitType desiredDisplayUnit)
        {
            return ConvertFromInternalUnits(ConvertToInternalUnits(value, currentDisplayUnit), desiredDisplayUnit);
        }

        private static double FeetPer(DisplayUnitType displayUnit)
        {
            switch (displayUnit)
            {
                case DisplayUnitType.DUT_METERS: return 1 / 0.3048;
                case DisplayUnitType.DUT_CENTIMETERS: return 1 / 30.48;
                case DisplayUnitType.DUT_MILLIMETERS: return 1 / 304.8;
                case DisplayUnitType.DUT_DECIMAL_FEET:
                case DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES: return 1.0;
                case DisplayUnitType.DUT_FRACTIONAL_INCHES:
                case DisplayUnitType.DUT_DECIMAL_INCHES: return 1 / 12.0;
                default: throw new Exceptions.ArgumentException("The display unit is not a length unit.");
            }
        }
    }
}
