/*
 * Tests the tree grid through a real form: Show builds a two-column grid and Add adds each node's
 * row recursively, with a tree cell and either a numeric cell or an empty one. Row finds a visible
 * row by its text, Shown refreshes and lists the visible rows, Check toggles a row's box and Key
 * sends a key straight to a cell. The Node objects hold the checked, expanded and scale state that
 * the grid writes back, so most assertions read the nodes.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ResultsExplorer.GridTree;
using Xunit;

namespace ResultsExplorer.Tests
{
  /// <summary>
  /// Every class in the "WinForms" collection runs one after another under xUnit, never in parallel
  /// with the others.
  /// </summary>
  [Collection("WinForms")]
  public class GridTreeTests
  {
    /// <summary>
    /// Scale stays -1 unless a test sets it, and only a positive scale gives the row a numeric
    /// cell. IsExpanded starts true, so children are shown unless a node is built collapsed.
    /// </summary>
    class Node : IGridTreeNodeObject
    {
      public Node(string text, params Node[] children)
      {
        Text = text;
        Children = children;
        IsExpanded = true;
      }

      public string Text;
      public Node[] Children;
      public double Scale = -1;
      public bool IsChecked { get; set; }
      public bool IsExpanded { get; set; }
    }

    // Rows are added as the explorer window adds them: row under its parent, cells, then the grid.
    static GridTreeView Show(Form form, params Node[] nodes)
    {
      // With adding rows turned off, the grid has no blank new-row entry, so Shown and Row see
      // only the tree's own rows.
      var grid = new GridTreeView { Dock = DockStyle.Fill, AllowUserToAddRows = false };
      grid.Columns.Add(new GridTreeColumn { Name = "Result" });
      grid.Columns.Add(new GridTreeColumn { Name = "Scale" });
      form.Controls.Add(grid);
      form.Show();
      foreach (Node node in nodes)
      {
        Add(grid, grid.Root, node);
      }
      // Runs once all rows are in; the collapsed "Bars" then shows without its child.
      grid.UpdateLayout(false);
      return grid;
    }

    static void Add(GridTreeView grid, GridTreeRow parent, Node node)
    {
      var row = new GridTreeRow(node);
      parent.Children.Add(row);
      // Row looks rows up by this text, so the texts in a test must be unique.
      var cell = new GridTreeNode(row, (GridTreeColumn)grid.Columns[0]) { Value = node.Text };
      if (node.IsChecked)
      {
        cell.Checked = GridTreeNode.ECheckState.Checked;
      }
      row.Cells.Add(cell);
      if (node.Scale > 0)
      {
        // The step depends on the value: 0.01 below 0.1, 0.1 from 0.1, and 1 from 10. Up from 1
        // gives 1.1, up from 10 gives 11, down from 10 gives 9.9, and up from 0.01 gives 0.02.
        var numeric = new GridTreeNumericUpDown(row, (GridTreeColumn)grid.Columns[1]) { Minimum = 0.01, Maximum = 100000, Step = 0.01 };
        numeric.AddStepUpChange(0.1, 0.1);
        numeric.AddStepUpChange(10, 1);
        numeric.SetValue(node.Scale);
        numeric.ViewPercent = true;
        // The sender is the row's Node, so each change is written to Node.Scale, which the numeric
        // test reads.
        numeric.OnValueChanged += (o, n) => ((Node)o).Scale = (double)n.Value;
        row.Cells.Add(numeric);
      }
      else
      {
        // An empty cell still fills the second column, so every row has two cells.
        row.Cells.Add(GridTreeTextBoxCell.Empty());
      }
      grid.Add(row);
      foreach (Node child in node.Children)
      {
        Add(grid, row, child);
      }
    }

    static string Shown(GridTreeView grid)
    {
      grid.Refresh();
      // Refresh comes first so that the visible rows are current before the first cell of each one
      // is read.
      return string.Join(",", grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
    }

    static GridTreeRow Row(GridTreeView grid, string text)
    {
      // First throws when no visible row has the text, for example the child of a collapsed row.
      return grid.Rows.Cast<GridTreeRow>().First(r => (string)r.Cells[0].Value == text);
    }

    static void Check(GridTreeRow row)
    {
      // Each call flips the box; calling it twice on "Fy" unchecks and then checks it again.
      row.SetCheck((GridTreeNode)row.Cells[0], 0, true);
    }

    static void Key(DataGridViewCell cell, Keys key)
    {
      // Calls the cell's protected OnKeyDown(KeyEventArgs, int) by reflection, passing the cell's
      // row index, so the cell handles the key without focus or a real keyboard.
      typeof(DataGridViewCell).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(KeyEventArgs), typeof(int) }, null)
        .Invoke(cell, new object[] { new KeyEventArgs(key), cell.RowIndex });
    }

    [Fact]
    public void TreeShowsItsRowsAndFollowsCheckingAndExpanding()
    {
      var fx = new Node("Fx");
      var fy = new Node("Fy");
      var reactions = new Node("Reactions", fx, fy);
      var bars = new Node("Bars", new Node("Mx")) { IsExpanded = false };
      using (var form = new Form())
      {
        GridTreeView grid = Show(form, reactions, bars);
        // "Mx" is missing because "Bars" was built collapsed.
        Assert.Equal("Reactions,Fx,Fy,Bars", Shown(grid));
        // The count is 5, so it includes the hidden "Mx" that Rows leaves out.
        Assert.Equal(5, grid.AllRowCount);

        // checking a group checks its results; unchecking one leaves the group undefined
        Check(Row(grid, "Reactions"));
        Assert.True(fx.IsChecked && fy.IsChecked && reactions.IsChecked);
        Check(Row(grid, "Fy"));
        Assert.False(fy.IsChecked);
        // With one of two results unchecked the group is neither checked nor unchecked, and its
        // node reports false.
        Assert.Equal(GridTreeNode.ECheckState.Undefined, Row(grid, "Reactions").Checked());
        Assert.False(reactions.IsChecked);
        Check(Row(grid, "Fy"));
        Assert.Equal(GridTreeNode.ECheckState.Checked, Row(grid, "Reactions").Checked());

        // collapsing hides the children, expanding puts them back in place
        Assert.True(Row(grid, "Reactions").Collapse());
        Assert.Equal("Reactions,Bars", Shown(grid));
        Assert.False(reactions.IsExpanded);
        Assert.True(Row(grid, "Bars").Expand());
        Assert.True(Row(grid, "Reactions").Expand());
        Assert.Equal("Reactions,Fx,Fy,Bars,Mx", Shown(grid));
        Assert.True(bars.IsExpanded && reactions.IsExpanded);
        // Expanding a row that is already expanded returns false.
        Assert.False(Row(grid, "Bars").Expand());

        // disposing the grid releases its window and takes it off the form
        grid.Dispose();
        Assert.False(grid.IsHandleCreated);
        Assert.DoesNotContain(grid, form.Controls.Cast<Control>());
      }
    }

    [Fact]
    public void EachCheckBoxColumnOfAGroupFollowsItsResults()
    {
      using (var form = new Form())
      {
        GridTreeView grid = Show(form, new Node("Reactions", new Node("Fx"), new Node("Fy")));
        // a second column of check boxes, checked for both results
        foreach (GridTreeRow row in grid.Rows)
        {
          // Top-level rows start unchecked and their children checked, so the group's second
          // column can follow only from its results.
          row.Cells[1] = new GridTreeNode(row, (GridTreeColumn)grid.Columns[1]) { Checked = row.Parent.IsRoot ? GridTreeNode.ECheckState.Unchecked : GridTreeNode.ECheckState.Checked };
        }
        grid.UpdateLayout(false);
        // Column 0 stays unchecked because neither result is checked there, while column 1 follows
        // its two checked results; each column is worked out on its own.
        Assert.Equal(GridTreeNode.ECheckState.Unchecked, ((GridTreeNode)Row(grid, "Reactions").Cells[0]).Checked);
        Assert.Equal(GridTreeNode.ECheckState.Checked, ((GridTreeNode)Row(grid, "Reactions").Cells[1]).Checked);
      }
    }

    [Fact]
    public void NumericUpDownStepsItsValueAndTheOtherSelectedCells()
    {
      var scale = new Node("Fx") { Scale = 1 };
      var other = new Node("Fy") { Scale = 1 };
      using (var form = new Form())
      {
        GridTreeView grid = Show(form, new Node("Reactions", scale, other));
        // Row "Fx" has a scale of 1, so its second cell is the numeric one.
        var numeric = (GridTreeNumericUpDown)Row(grid, "Fx").Cells[1];

        Key(numeric, Keys.PageUp);
        Assert.Equal(1.1, scale.Scale, 9);
        Key(numeric, Keys.PageDown);
        Assert.Equal(1.0, scale.Scale, 9);

        // from a step change value up takes the larger step, down the smaller one
        numeric.SetValue(10);
        Key(numeric, Keys.PageUp);
        Assert.Equal(11, scale.Scale, 9);
        numeric.SetValue(10);
        Key(numeric, Keys.PageDown);
        Assert.Equal(9.9, scale.Scale, 9);

        // values out of the range are refused
        Assert.False(numeric.SetValue(0));
        numeric.SetValue(0.01);
        Key(numeric, Keys.PageDown);
        // At the minimum, PageDown leaves the value at 0.01 rather than going below it.
        Assert.Equal(0.01, (double)numeric.Value, 9);

        // stepping one of several selected cells steps the others of the column
        grid.ClearSelection();
        numeric.Selected = true;
        Row(grid, "Fy").Cells[1].Selected = true;
        Key(numeric, Keys.PageUp);
        // "Fy" was at 1 and ends at 0.02, the stepped cell's new value, so the other selected cell
        // takes that value rather than making its own step.
        Assert.Equal(0.02, other.Scale, 9);
        // The returned text is unused; the call repaints the grid after the change.
        Shown(grid);
      }
    }

    [Fact]
    public void ProgressCellsKeepTheirProgress()
    {
      using (var form = new Form())
      {
        GridTreeView grid = Show(form, new Node("Reactions", new Node("Fx")));
        GridTreeRow row = Row(grid, "Fx");
        var bar = new GridTreeProgressBar(row, (GridTreeColumn)grid.Columns[1]);
        row.Cells[1] = bar;
        var node = (GridTreeNode)row.Cells[0];
        // In progress mode the tree cell keeps a progress value as well as its text.
        node.ProgressMode = true;

        // Both kinds of cell are driven through the same interface, so the loop checks each one's
        // owning row and sets its progress in the same way.
        IGridTreeProgressCell[] cells = { bar, node };
        foreach (IGridTreeProgressCell cell in cells)
        {
          Assert.Same(row, cell.OwningGridTreeRow());
          cell.SetProgress(40);
        }
        Shown(grid);
        Assert.Equal(40, bar.GetProgress());
        Assert.Equal(40, node.GetProgress());
        node.SetProgress(100);
        Shown(grid);
        Assert.Equal(100, node.GetProgress());
      }
    }
  }
}
