/*
 * Drives three custom WinForms controls inside a shown form and checks what they keep and display.
 * SeparatorComboBox is checked for selection indices that skip separators, item shortening with a
 * full-text tooltip, and clearing. VerificationTablePanel is checked for the state and text of
 * each step, copying its data to a second panel, and ignoring an out-of-range step. ResizableLabel
 * is checked for growing in height as its text wraps.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ResultsExplorer.Controls;
using Xunit;
using static ResultsExplorer.Controls.VerificationTablePanel;

namespace ResultsExplorer.Tests
{
  /// <summary>
  /// Tests in one xUnit collection never run in parallel, so the windows of these tests and the
  /// explorer tests never overlap.
  /// </summary>
  [Collection("WinForms")]
  public class ControlsTests
  {
    [Fact]
    public void SeparatorComboBoxKeepsItemsAndSeparators()
    {
      using (var form = new Form())
      {
        var combo = new SeparatorComboBox { DropDownWidth = 150, ToolTipInfo = new ToolTip() };
        form.Controls.Add(combo);
        // Showing the form creates the control handles before items are added and measured.
        form.Show();
        // At 100 characters this name is far wider than the 150-pixel drop-down, so it is
        // shortened.
        string longName = new string('w', 100);
        combo.AddItem("Analysis 1");
        combo.AddSeparator();
        combo.AddItem("Analysis 2");
        combo.AddItem(longName);
        Assert.Equal(4, combo.Items.Count);
        Assert.StartsWith(SeparatorComboBox.SeparatorString, (string)combo.Items[1]);

        // indices skip the separator
        combo.SelectedIndex = 1;
        // Read through the base ComboBox and through the combo itself, the selection must agree.
        Assert.Equal("Analysis 2", ((ComboBox)combo).SelectedItem);
        Assert.Equal("Analysis 2", combo.SelectedItem);
        Assert.Equal(1, combo.SelectedIndex);

        // a long item is shortened; its tooltip keeps the whole text
        string shown = (string)combo.Items[3];
        Assert.True(shown.Length < longName.Length && shown.EndsWith(SeparatorComboBox.ShortenerString));
        // The formatter receives the separator-free index and the full text; index 2 is the long
        // name.
        combo.FormattedToolTipText = (index, text) => index + ": " + text;
        combo.SelectedIndex = 2;
        Assert.Equal("2: " + longName, combo.ToolTipInfo.GetToolTip(combo));

        // and past a second separator
        combo.AddSeparator();
        combo.AddItem("Analysis 3");
        combo.SelectedIndex = 3;
        Assert.Equal("Analysis 3", combo.SelectedItem);
        Assert.Equal(3, combo.SelectedIndex);

        // After Clear the first item added again is index 0, with no separator offset left.
        combo.Clear();
        Assert.Null(combo.SelectedItem);
        combo.AddItem("Model");
        combo.SelectedIndex = 0;
        Assert.Equal("Model", ((ComboBox)combo).SelectedItem);
      }
    }

    [Fact]
    public void VerificationTablePanelSetsStatesPerStep()
    {
      using (var form = new Form())
      {
        var panel = new VerificationTablePanel { Dock = DockStyle.Fill };
        form.Controls.Add(panel);
        form.Show();
        // Each of the four step names becomes one row: column 0 holds the text and column 1 a
        // picture.
        panel.Initialize(new List<string> { "Status", "Models", "Consistency", "Data" });
        panel.SetState(0, VerificationState.Verified);
        panel.SetState(1, VerificationState.InProgress);
        // Sets step 2 to Info with this text and hides every step after it, here step 3.
        panel.SetBreakInfoAndHide(2, "No results");

        VerificationData data = panel.GetData();
        Assert.Equal("Verified,InProgress,Info,Hidden", string.Join(",", data.State));
        Assert.Equal("No results", data.Text[2]);
        Assert.Equal("No results", panel.GetControlFromPosition(0, 2).Text);
        // A verified step shows an image; the Info step in row 2 shows none.
        Assert.NotNull(((PictureBox)panel.GetControlFromPosition(1, 0)).Image);
        Assert.Null(((PictureBox)panel.GetControlFromPosition(1, 2)).Image);
        Assert.False(panel.GetControlFromPosition(0, 3).Visible);

        // a saved state is shown again on another panel; a step past the end is ignored
        var other = new VerificationTablePanel();
        form.Controls.Add(other);
        other.SetData(data);
        // Only steps 0 to 3 exist, so step 7 changes nothing and the copied states still match.
        other.SetState(7, VerificationState.Failed);
        Assert.Equal(string.Join(",", data.State), string.Join(",", other.GetData().State));
        Assert.Equal("No results", other.GetControlFromPosition(0, 2).Text);
      }
    }

    [Fact]
    public void ResizableLabelGrowsWithItsText()
    {
      using (var form = new Form())
      {
        var label = new ResizableLabel { Width = 60, Text = "Load case" };
        form.Controls.Add(label);
        form.Show();
        // At 60 pixels wide, the long text needs more than two lines of the short one's height.
        int oneLine = label.Height;
        label.Text = "Load case with a long name that wraps over lines";
        Assert.True(label.Height > 2 * oneLine);
      }
    }
  }
}
