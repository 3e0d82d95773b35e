// Stand-in for the Revit 2020 API (RevitAPI.dll), not Autodesk's code: unit conversion. Revit's
// internal length unit is the foot.
using System;

namespace Autodesk.Revit.DB
{
    public enum DisplayUnitType
    {
        DUT_METERS = 0,
        DUT_CENTIMETERS = 1,
        DUT_MILLIMETERS = 2,
        DUT_DECIMAL_FEET = 3,
        DUT_DECIMAL_INCHES = 6,
        DUT_GENERAL
    }

    public enum UnitType
    {
        UT_Length,
        UT_Number
    }

    public static class UnitUtils
    {
        public static double ConvertToInternalUnits(double value, DisplayUnitType displayUnit) => value / UnitsPerFoot(displayUnit);

        public static double ConvertFromInternalUnits(double value, DisplayUnitType displayUnit) => value * UnitsPerFoot(displayUnit);

        private static double UnitsPerFoot(DisplayUnitType displayUnit)
        {
            switch (displayUnit)
            {
                case DisplayUnitType.DUT_METERS: return 0.3048;
                case DisplayUnitType.DUT_CENTIMETERS: return 30.48;
                case DisplayUnitType.DUT_MILLIMETERS: return 304.8;
                case DisplayUnitType.DUT_DECIMAL_FEET: return 1;
                case DisplayUnitType.DUT_DECIMAL_INCHES: return 12;
                case DisplayUnitType.DUT_GENERAL: return 1;
                default: throw new ArgumentException("Unsupported display unit.", nameof(displayUnit));
            }
        }
    }
}
