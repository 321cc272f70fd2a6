// Stand-in for part of the Revit API (Autodesk.Revit.DB): document units, format options, unit conversion and unit labels.
// Revit keeps values in internal units: length in feet, mass in kg, time in s, angles in radians; so a force is kept in
// kg*ft/s^2, a moment in kg*ft^2/s^2, a linear force in kg/s^2, a stress in kg/(ft*s^2). A display unit converts through
// its SI value: internal = SI * 0.3048^-(length exponent).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
  internal enum UnitSystem { Metric, Imperial }

  internal static class UnitTable
  {
    private const double Ft = 0.3048, In = 0.0254, Kip = 4448.2216152605, Lbf = 4.4482216152605, Kgf = 9.80665;

    // dimension name -> exponent of length in it (mass and time convert 1:1 between SI and internal units)
    internal static readonly Dictionary<string, int> LengthExponent = new Dictionary<string, int>
    {
      { "L", 1 }, { "A", 2 }, { "V", 3 }, { "F", 1 }, { "FL", 2 }, { "F/L", 0 }, { "F/A", -1 }, { "ang", 0 }, { "cur", 0 }, { "1", 0 }
    };

    internal static readonly Dictionary<UnitType, string> Dimension = new Dictionary<UnitType, string>
    {
      { UnitType.UT_Length, "L" }, { UnitType.UT_Displacement_Deflection, "L" }, { UnitType.UT_Reinforcement_Length, "L" },
      { UnitType.UT_Reinforcement_Spacing, "L" }, { UnitType.UT_Reinforcement_Cover, "L" }, { UnitType.UT_Bar_Diameter, "L" },
      { UnitType.UT_Section_Dimension, "L" }, { UnitType.UT_Crack_Width, "L" }, { UnitType.UT_Reinforcement_Area_per_Unit_Length, "L" },
      { UnitType.UT_Area, "A" }, { UnitType.UT_Reinforcement_Area, "A" }, { UnitType.UT_Section_Area, "A" }, { UnitType.UT_Surface_Area, "A" },
      { UnitType.UT_Volume, "V" }, { UnitType.UT_Reinforcement_Volume, "V" },
      { UnitType.UT_Force, "F" }, { UnitType.UT_LinearMoment, "F" }, { UnitType.UT_Moment, "FL" },
      { UnitType.UT_LinearForce, "F/L" }, { UnitType.UT_Stress, "F/A" }, { UnitType.UT_AreaForce, "F/A" },
      { UnitType.UT_Angle, "ang" }, { UnitType.UT_Rotation, "ang" }, { UnitType.UT_Currency, "cur" }, { UnitType.UT_Number, "1" }
    };

    internal class Info
    {
      public string Dimension;
      public double SI;
      public UnitSymbolType Symbol;
      public double ToInternal => SI * Math.Pow(Ft, -LengthExponent[Dimension]);
    }

    internal static readonly Dictionary<DisplayUnitType, Info> Display = new Dictionary<DisplayUnitType, Info>();
    internal static readonly Dictionary<UnitSymbolType, string> Labels = new Dictionary<UnitSymbolType, string>();

    private static void Add(DisplayUnitType dut, string dim, double si, UnitSymbolType symbol, string label)
    {
      Display[dut] = new Info { Dimension = dim, SI = si, Symbol = symbol };
      if (symbol != UnitSymbolType.UST_NONE)
        Labels[symbol] = label;
    }

    static UnitTable()
    {
      Add(DisplayUnitType.DUT_METERS, "L", 1, UnitSymbolType.UST_M, "m");
      Add(DisplayUnitType.DUT_DECIMETERS, "L", 0.1, UnitSymbolType.UST_DM, "dm");
      Add(DisplayUnitType.DUT_CENTIMETERS, "L", 0.01, UnitSymbolType.UST_CM, "cm");
      Add(DisplayUnitType.DUT_MILLIMETERS, "L", 0.001, UnitSymbolType.UST_MM, "mm");
      Add(DisplayUnitType.DUT_METERS_CENTIMETERS, "L", 1, UnitSymbolType.UST_NONE, "m");
      Add(DisplayUnitType.DUT_DECIMAL_FEET, "L", Ft, UnitSymbolType.UST_FT, "ft");
      Add(DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES, "L", Ft, UnitSymbolType.UST_NONE, "ft");
      Add(DisplayUnitType.DUT_DECIMAL_INCHES, "L", In, UnitSymbolType.UST_INCH_DOUBLE_QUOTE, "\"");
      Add(DisplayUnitType.DUT_FRACTIONAL_INCHES, "L", In, UnitSymbolType.UST_NONE, "in");
      Add(DisplayUnitType.DUT_SQUARE_METERS, "A", 1, UnitSymbolType.UST_M_SUP_2, "m²");
      Add(DisplayUnitType.DUT_SQUARE_CENTIMETERS, "A", 1e-4, UnitSymbolType.UST_CM_SUP_2, "cm²");
      Add(DisplayUnitType.DUT_SQUARE_MILLIMETERS, "A", 1e-6, UnitSymbolType.UST_MM_SUP_2, "mm²");
      Add(DisplayUnitType.DUT_SQUARE_FEET, "A", Ft * Ft, UnitSymbolType.UST_FT_SUP_2, "ft²");
      Add(DisplayUnitType.DUT_SQUARE_INCHES, "A", In * In, UnitSymbolType.UST_IN_SUP_2, "in²");
      Add(DisplayUnitType.DUT_SQUARE_METERS_PER_METER, "L", 1, UnitSymbolType.UST_M_SUP_2_PER_M, "m²/m");
      Add(DisplayUnitType.DUT_SQUARE_CENTIMETERS_PER_METER, "L", 1e-4, UnitSymbolType.UST_CM_SUP_2_PER_M, "cm²/m");
      Add(DisplayUnitType.DUT_SQUARE_MILLIMETERS_PER_METER, "L", 1e-6, UnitSymbolType.UST_MM_SUP_2_PER_M, "mm²/m");
      Add(DisplayUnitType.DUT_SQUARE_FEET_PER_FOOT, "L", Ft, UnitSymbolType.UST_FT_SUP_2_PER_FT, "ft²/ft");
      Add(DisplayUnitType.DUT_SQUARE_INCHES_PER_FOOT, "L", In * In / Ft, UnitSymbolType.UST_IN_SUP_2_PER_FT, "in²/ft");
      Add(DisplayUnitType.DUT_CUBIC_METERS, "V", 1, UnitSymbolType.UST_M_SUP_3, "m³");
      Add(DisplayUnitType.DUT_CUBIC_FEET, "V", Ft * Ft * Ft, UnitSymbolType.UST_FT_SUP_3, "ft³");
      Add(DisplayUnitType.DUT_NEWTONS, "F", 1, UnitSymbolType.UST_N, "N");
      Add(DisplayUnitType.DUT_DECANEWTONS, "F", 10, UnitSymbolType.UST_DA_N, "daN");
      Add(DisplayUnitType.DUT_KILONEWTONS, "F", 1e3, UnitSymbolType.UST_K_N, "kN");
      Add(DisplayUnitType.DUT_MEGANEWTONS, "F", 1e6, UnitSymbolType.UST_M_N, "MN");
      Add(DisplayUnitType.DUT_KIPS, "F", Kip, UnitSymbolType.UST_KIP, "kip");
      Add(DisplayUnitType.DUT_KILOGRAMS_FORCE, "F", Kgf, UnitSymbolType.UST_KGF, "kgf");
      Add(DisplayUnitType.DUT_TONNES_FORCE, "F", 1e3 * Kgf, UnitSymbolType.UST_TF, "Tf");
      Add(DisplayUnitType.DUT_POUNDS_FORCE, "F", Lbf, UnitSymbolType.UST_LB_FORCE, "lb");
      Add(DisplayUnitType.DUT_NEWTON_METERS_PER_METER, "F", 1, UnitSymbolType.UST_N_DASH_M_PER_M, "N-m/m");
      Add(DisplayUnitType.DUT_DECANEWTON_METERS_PER_METER, "F", 10, UnitSymbolType.UST_DA_N_DASH_M_PER_M, "daN-m/m");
      Add(DisplayUnitType.DUT_KILONEWTON_METERS_PER_METER, "F", 1e3, UnitSymbolType.UST_K_N_DASH_M_PER_M, "kN-m/m");
      Add(DisplayUnitType.DUT_MEGANEWTON_METERS_PER_METER, "F", 1e6, UnitSymbolType.UST_M_N_DASH_M_PER_M, "MN-m/m");
      Add(DisplayUnitType.DUT_KIP_FEET_PER_FOOT, "F", Kip, UnitSymbolType.UST_KIP_DASH_FT_PER_FT, "kip-ft/ft");
      Add(DisplayUnitType.DUT_KILOGRAM_FORCE_METERS_PER_METER, "F", Kgf, UnitSymbolType.UST_KGF_DASH_M_PER_M, "kgf-m/m");
      Add(DisplayUnitType.DUT_TONNE_FORCE_METERS_PER_METER, "F", 1e3 * Kgf, UnitSymbolType.UST_TF_DASH_M_PER_M, "Tf-m/m");
      Add(DisplayUnitType.DUT_POUND_FORCE_FEET_PER_FOOT, "F", Lbf, UnitSymbolType.UST_LB_FORCE_DASH_FT_PER_FT, "lb-ft/ft");
      Add(DisplayUnitType.DUT_NEWTON_METERS, "FL", 1, UnitSymbolType.UST_N_DASH_M, "N-m");
      Add(DisplayUnitType.DUT_DECANEWTON_METERS, "FL", 10, UnitSymbolType.UST_DA_N_DASH_M, "daN-m");
      Add(DisplayUnitType.DUT_KILONEWTON_METERS, "FL", 1e3, UnitSymbolType.UST_K_N_DASH_M, "kN-m");
      Add(DisplayUnitType.DUT_MEGANEWTON_METERS, "FL", 1e6, UnitSymbolType.UST_M_N_DASH_M, "MN-m");
      Add(DisplayUnitType.DUT_KIP_FEET, "FL", Kip * Ft, UnitSymbolType.UST_KIP_DASH_FT, "kip-ft");
      Add(DisplayUnitType.DUT_KILOGRAM_FORCE_METERS, "FL", Kgf, UnitSymbolType.UST_KGF_DASH_M, "kgf-m");
      Add(DisplayUnitType.DUT_TONNE_FORCE_METERS, "FL", 1e3 * Kgf, UnitSymbolType.UST_TF_DASH_M, "Tf-m");
      Add(DisplayUnitType.DUT_POUND_FORCE_FEET, "FL", Lbf * Ft, UnitSymbolType.UST_LB_FORCE_DASH_FT, "lb-ft");
      Add(DisplayUnitType.DUT_NEWTONS_PER_METER, "F/L", 1, UnitSymbolType.UST_N_PER_M, "N/m");
      Add(DisplayUnitType.DUT_DECANEWTONS_PER_METER, "F/L", 10, UnitSymbolType.UST_DA_N_PER_M, "daN/m");
      Add(DisplayUnitType.DUT_KILONEWTONS_PER_METER, "F/L", 1e3, UnitSymbolType.UST_K_N_PER_M, "kN/m");
      Add(DisplayUnitType.DUT_MEGANEWTONS_PER_METER, "F/L", 1e6, UnitSymbolType.UST_M_N_PER_M, "MN/m");
      Add(DisplayUnitType.DUT_KIPS_PER_FOOT, "F/L", Kip / Ft, UnitSymbolType.UST_KIP_PER_FT, "kip/ft");
      Add(DisplayUnitType.DUT_KIPS_PER_INCH, "F/L", Kip / In, UnitSymbolType.UST_KIPS_PER_IN, "kip/in");
      Add(DisplayUnitType.DUT_KILOGRAMS_FORCE_PER_METER, "F/L", Kgf, UnitSymbolType.UST_KGF_PER_M, "kgf/m");
      Add(DisplayUnitType.DUT_TONNES_FORCE_PER_METER, "F/L", 1e3 * Kgf, UnitSymbolType.UST_TF_PER_M, "Tf/m");
      Add(DisplayUnitType.DUT_POUNDS_FORCE_PER_FOOT, "F/L", Lbf / Ft, UnitSymbolType.UST_LB_FORCE_PER_FT, "lb/ft");
      Add(DisplayUnitType.DUT_PASCALS, "F/A", 1, UnitSymbolType.UST_PASCAL, "Pa");
      Add(DisplayUnitType.DUT_KILOPASCALS, "F/A", 1e3, UnitSymbolType.UST_KILOPASCAL, "kPa");
      Add(DisplayUnitType.DUT_MEGAPASCALS, "F/A", 1e6, UnitSymbolType.UST_MEGAPASCAL, "MPa");
      Add(DisplayUnitType.DUT_BARS, "F/A", 1e5, UnitSymbolType.UST_BAR, "bar");
      Add(DisplayUnitType.DUT_NEWTONS_PER_SQUARE_METER, "F/A", 1, UnitSymbolType.UST_N_PER_M_SUP_2, "N/m²");
      Add(DisplayUnitType.DUT_DECANEWTONS_PER_SQUARE_METER, "F/A", 10, UnitSymbolType.UST_DA_N_PER_M_SUP_2, "daN/m²");
      Add(DisplayUnitType.DUT_KILONEWTONS_PER_SQUARE_METER, "F/A", 1e3, UnitSymbolType.UST_K_N_PER_M_SUP_2, "kN/m²");
      Add(DisplayUnitType.DUT_MEGANEWTONS_PER_SQUARE_METER, "F/A", 1e6, UnitSymbolType.UST_M_N_PER_M_SUP_2, "MN/m²");
      Add(DisplayUnitType.DUT_KILONEWTONS_PER_SQUARE_CENTIMETER, "F/A", 1e7, UnitSymbolType.UST_KN_PER_CM_SUP_2, "kN/cm²");
      Add(DisplayUnitType.DUT_NEWTONS_PER_SQUARE_MILLIMETER, "F/A", 1e6, UnitSymbolType.UST_N_PER_MM_SUP_2, "N/mm²");
      Add(DisplayUnitType.DUT_KILONEWTONS_PER_SQUARE_MILLIMETER, "F/A", 1e9, UnitSymbolType.UST_KN_PER_MM_SUP_2, "kN/mm²");
      Add(DisplayUnitType.DUT_KIPS_PER_SQUARE_FOOT, "F/A", Kip / (Ft * Ft), UnitSymbolType.UST_KSF, "ksf");
      Add(DisplayUnitType.DUT_KIPS_PER_SQUARE_INCH, "F/A", Kip / (In * In), UnitSymbolType.UST_KSI, "ksi");
      Add(DisplayUnitType.DUT_POUNDS_FORCE_PER_SQUARE_FOOT, "F/A", Lbf / (Ft * Ft), UnitSymbolType.UST_PSF, "psf");
      Add(DisplayUnitType.DUT_POUNDS_FORCE_PER_SQUARE_INCH, "F/A", Lbf / (In * In), UnitSymbolType.UST_PSI, "psi");
      Add(DisplayUnitType.DUT_KILOGRAMS_FORCE_PER_SQUARE_METER, "F/A", Kgf, UnitSymbolType.UST_KGF_PER_M_SUP_2, "kgf/m²");
      Add(DisplayUnitType.DUT_TONNES_FORCE_PER_SQUARE_METER, "F/A", 1e3 * Kgf, UnitSymbolType.UST_TF_PER_M_SUP_2, "Tf/m²");
      Add(DisplayUnitType.DUT_RADIANS, "ang", 1, UnitSymbolType.UST_RAD, "rad");
      Add(DisplayUnitType.DUT_DECIMAL_DEGREES, "ang", Math.PI / 180, UnitSymbolType.UST_NONE, "°");
      Add(DisplayUnitType.DUT_DEGREES_AND_MINUTES, "ang", Math.PI / 180, UnitSymbolType.UST_NONE, "°");
      Add(DisplayUnitType.DUT_GRADS, "ang", Math.PI / 200, UnitSymbolType.UST_GRAD, "grad");
      Add(DisplayUnitType.DUT_CURRENCY, "cur", 1, UnitSymbolType.UST_NONE, "");
      Add(DisplayUnitType.DUT_GENERAL, "1", 1, UnitSymbolType.UST_NONE, "");
      Add(DisplayUnitType.DUT_FIXED, "1", 1, UnitSymbolType.UST_NONE, "");
      Add(DisplayUnitType.DUT_PERCENTAGE, "1", 0.01, UnitSymbolType.UST_PERCENT_SIGN, "%");
    }

    internal static Info Get(DisplayUnitType dut)
    {
      // A display unit without a row in this stub's table throws ArgumentException here, so
      // ConvertToInternalUnits, ConvertFromInternalUnits and Convert all fail for it, while Revit
      // converts the display units it defines.
      if (!Display.TryGetValue(dut, out Info info))
        throw new ArgumentException("The display unit " + dut + " is not supported here.");
      return info;
    }

    internal static bool Compatible(UnitType unitType, DisplayUnitType dut)
      => Dimension.TryGetValue(unitType, out string dim) && Display.TryGetValue(dut, out Info info) && info.Dimension == dim;

    // the display units a new document shows for each unit type
    internal static DisplayUnitType Default(UnitType unitType, UnitSystem system)
    {
      bool metric = system == UnitSystem.Metric;
      switch (unitType)
      {
        case UnitType.UT_Length: return metric ? DisplayUnitType.DUT_MILLIMETERS : DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES;
        case UnitType.UT_Force: return metric ? DisplayUnitType.DUT_KILONEWTONS : DisplayUnitType.DUT_KIPS;
        case UnitType.UT_LinearForce: return metric ? DisplayUnitType.DUT_KILONEWTONS_PER_METER : DisplayUnitType.DUT_KIPS_PER_FOOT;
        case UnitType.UT_Moment: return metric ? DisplayUnitType.DUT_KILONEWTON_METERS : DisplayUnitType.DUT_KIP_FEET;
        case UnitType.UT_LinearMoment: return metric ? DisplayUnitType.DUT_KILONEWTON_METERS_PER_METER : DisplayUnitType.DUT_KIP_FEET_PER_FOOT;
        case UnitType.UT_Stress: return metric ? DisplayUnitType.DUT_MEGAPASCALS : DisplayUnitType.DUT_KIPS_PER_SQUARE_INCH;
        case UnitType.UT_AreaForce: return metric ? DisplayUnitType.DUT_KILONEWTONS_PER_SQUARE_METER : DisplayUnitType.DUT_KIPS_PER_SQUARE_FOOT;
        case UnitType.UT_Rotation:
        case UnitType.UT_Angle: return DisplayUnitType.DUT_DECIMAL_DEGREES;
        case UnitType.UT_Area:
        case UnitType.UT_Surface_Area: return metric ? DisplayUnitType.DUT_SQUARE_METERS : DisplayUnitType.DUT_SQUARE_FEET;
        case UnitType.UT_Reinforcement_Area:
        case UnitType.UT_Section_Area: return metric ? DisplayUnitType.DUT_SQUARE_CENTIMETERS : DisplayUnitType.DUT_SQUARE_INCHES;
        case UnitType.UT_Reinforcement_Area_per_Unit_Length: return metric ? DisplayUnitType.DUT_SQUARE_CENTIMETERS_PER_METER : DisplayUnitType.DUT_SQUARE_INCHES_PER_FOOT;
        case UnitType.UT_Volume:
        case UnitType.UT_Reinforcement_Volume: return metric ? DisplayUnitType.DUT_CUBIC_METERS : DisplayUnitType.DUT_CUBIC_FEET;
        case UnitType.UT_Currency: return DisplayUnitType.DUT_CURRENCY;
        case UnitType.UT_Number: return DisplayUnitType.DUT_GENERAL;
      }
      // the other lengths (displacement, reinforcement lengths, diameters, ...)
      if (Dimension.TryGetValue(unitType, out string dim) && dim == "L")
        return metric ? DisplayUnitType.DUT_MILLIMETERS : DisplayUnitType.DUT_DECIMAL_INCHES;
      return DisplayUnitType.DUT_GENERAL;
    }
  }

  public class FormatOptions
  {
    public FormatOptions(DisplayUnitType displayUnits)
    {
      DisplayUnits = displayUnits;
      UnitSymbol = UnitTable.Display.TryGetValue(displayUnits, out UnitTable.Info info) ? info.Symbol : UnitSymbolType.UST_NONE;
    }

    public DisplayUnitType DisplayUnits { get; set; }
    public UnitSymbolType UnitSymbol { get; set; }
    public double Accuracy { get; set; } = 0.01;

    /// <summary>UST_NONE and the symbol of the current display unit, when it has one.</summary>
    public IList<UnitSymbolType> GetValidUnitSymbols()
    {
      var list = new List<UnitSymbolType> { UnitSymbolType.UST_NONE };
      if (UnitTable.Display.TryGetValue(DisplayUnits, out UnitTable.Info info) && info.Symbol != UnitSymbolType.UST_NONE)
        list.Add(info.Symbol);
      return list;
    }
  }

  /// <summary>The display units of a document, per unit type.</summary>
  public class Units
  {
    private readonly Dictionary<UnitType, FormatOptions> options = new Dictionary<UnitType, FormatOptions>();
    /// <summary>
    /// The constructor is internal in this stub, so add-in code cannot build a Units object from a
    /// UnitSystem as it can in Revit, where both the constructor and UnitSystem are public.
    /// </summary>
    internal Units(UnitSystem unitSystem) { UnitSystem = unitSystem; }

    internal UnitSystem UnitSystem { get; }

    public FormatOptions GetFormatOptions(UnitType unitType)
    {
      if (!options.TryGetValue(unitType, out FormatOptions f))
        options[unitType] = f = new FormatOptions(UnitTable.Default(unitType, UnitSystem));
      return f;
    }

    // host side: a document's display units can be changed
    public void SetFormatOptions(UnitType unitType, FormatOptions options)
    {
      if (!UnitTable.Compatible(unitType, options.DisplayUnits))
        throw new ArgumentException(options.DisplayUnits + " is not a display unit of " + unitType + ".");
      this.options[unitType] = options;
    }
  }

  public static class UnitUtils
  {
    public static double ConvertToInternalUnits(double value, DisplayUnitType displayUnit) => value * UnitTable.Get(displayUnit).ToInternal;
    public static double ConvertFromInternalUnits(double value, DisplayUnitType displayUnit) => value / UnitTable.Get(displayUnit).ToInternal;

    public static double Convert(double value, DisplayUnitType currentDisplayUnit, DisplayUnitType desiredDisplayUnit)
    {
      UnitTable.Info from = UnitTable.Get(currentDisplayUnit), to = UnitTable.Get(desiredDisplayUnit);
      if (from.Dimension != to.Dimension)
        throw new ArgumentException(currentDisplayUnit + " and " + desiredDisplayUnit + " do not measure the same quantity.");
      return value * from.SI / to.SI;
    }

    /// <summary>The name used for the unit in type catalogs: the enum name without its prefix.</summary>
    public static string GetTypeCatalogString(DisplayUnitType displayUnit) => displayUnit.ToString().Substring(4);
    public static string GetTypeCatalogString(UnitType unitType) => unitType.ToString().Substring(3).ToUpperInvariant();
  }

  public static class LabelUtils
  {
    /// <summary>The text of a unit symbol, as shown after a value.</summary>
    public static string GetLabelFor(UnitSymbolType symbol)
      => UnitTable.Labels.TryGetValue(symbol, out string label) ? label : symbol == UnitSymbolType.UST_NONE ? "" : symbol.ToString().Substring(4).ToLowerInvariant();
  }
}
