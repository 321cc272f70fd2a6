using System;

namespace RevitAddins
{
  /// <summary>
  /// Versioning numbers
  /// </summary>
  class Properties
  {
    /// <summary>
    /// Major, Minor and Patch feed both Version and AssemblyVersion, so changing one changes both.
    /// </summary>
    public const string Major = "2020";
    public const string Minor = "0";
    public const string Patch = "0";
    /// <summary>
    /// Used only in Version, giving 2020.0.0.2; AssemblyVersion always ends in .0, giving
    /// 2020.0.0.0.
    /// </summary>
    public const string Compilation = "2";

    /// <summary>
    /// Версия
    /// </summary>
    public const string Version = Major + "." + Minor + "." + Patch + "." + Compilation;
    /// <summary>
    /// Версия сборки
    /// </summary>
    public const string AssemblyVersion = Major + "." + Minor + "." + Patch + ".0";

    /// <summary>
    /// Название организации
    /// </summary>
    public const string Company = "Example Company";
    /// <summary>
    /// Авторские права
    /// </summary>
    public const string Copyright = "Â© 2018 Example Company. All rights reserved.";
    /// <summary>
    /// Торговая марка
    /// </summary>
    public const string Trademark = "Example Company";
  }
}
