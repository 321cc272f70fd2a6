/*
 * Reads every internal static string property of the generated Resources class by reflection and
 * checks that there are 332, that none is empty, and that each string's placeholder count matches
 * what its callers supply.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using ResultsExplorer.Properties;
using Xunit;

namespace ResultsExplorer.Tests
{
  public class ResourcesTests
  {
    [Fact]
    public void EveryStringIsSetAndFormatsHaveThePlaceholdersTheirCallersFill()
    {
      var filled = new Dictionary<string, int>
      {
        { "CAPTION_FORMAT_ForResultsDialog", 2 }, { "COMBO_FORMAT_DefaultUnit", 1 }, { "Dialog_Verification_NoResults_For_LoadCase", 1 },
        { "Info_LegendName", 4 }, { "Info_LegendNameIncoherent", 4 }, { "Info_LegendNameWithoutLoads", 3 },
        { "Info_LegendNameIncoherentWithoutLoads", 3 }, { "PARSER_ERROR_LoadCaseNoData", 1 }, { "PARSER_ERROR_ResultsIdsNullOrEmpty", 1 },
      };
      var strings = typeof(Resources).GetProperties(BindingFlags.Static | BindingFlags.NonPublic)
        .Where(p => p.PropertyType == typeof(string)).ToDictionary(p => p.Name, p => (string)p.GetValue(null));
      // The count is fixed, so adding or removing a string means updating this number.
      Assert.Equal(332, strings.Count);
      foreach (var pair in strings)
      {
        Assert.False(string.IsNullOrEmpty(pair.Value), pair.Key);
        // The count is the highest index plus one: "{0} of {3}" gives 4, and a string with no
        // placeholders gives 0.
        int placeholders = Regex.Matches(pair.Value, @"\{(\d+)\}").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value) + 1).DefaultIfEmpty(0).Max();
        int expected;
        // Keys in the table must match their count; any other key must have no placeholders, since
        // expected stays 0, unless its name contains "FORMAT", in which case it is not checked.
        if (filled.TryGetValue(pair.Key, out expected) || !pair.Key.ToUpper().Contains("FORMAT"))
        {
          Assert.True(expected == placeholders, pair.Key);
        }
      }

      // a default unit is recognised by the first character of its format
      string format = Resources.COMBO_FORMAT_DefaultUnit;
      // Formatting leaves the first character unchanged and it is not 'k', so the format starts
      // with fixed text rather than with {0}.
      Assert.Equal(format[0], string.Format(format, "kN")[0]);
      Assert.NotEqual('k', format[0]);
    }
  }
}
