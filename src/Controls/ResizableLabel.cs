using System;
using System.Drawing;
using System.Windows.Forms;

// Reference: https://stackoverflow.com/questions/8218735/disabled-label-in-a-table-with-auto-wrap-buggy-not-repainting-correctly

namespace ResultsExplorer.Controls
{
    /// <summary>
    /// Label whose height follows its wrapped text. Layout sets the width; the height is computed
    /// from the text.
    /// </summary>
    public class ResizableLabel : Label
    {
        public ResizableLabel()
        {
            // With AutoSize on, the label would size itself to its text, and the width used for
            // wrapping would not stay fixed.
            AutoSize = false;
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }

        private bool isResizing;

        private void ResizeLabel()
        {
            // prevent re-entering this method infinitely... something that might happen since this method would be called on a size change, and is also resizing the control
            if (isResizing)
                return;

            try
            {
                isResizing = true;

                // The height limit is int.MaxValue so only the width limits the measurement, and
                // WordBreak wraps at that width.
                var size = new Size(Width, int.MaxValue);
                size = TextRenderer.MeasureText(Text, Font, size, TextFormatFlags.WordBreak);
                // Setting Height raises OnSizeChanged, which calls back into this method. The
                // isResizing flag stops that nested call.
                Height = size.Height;
            }
            catch { }// Dont worry if fails to set the Size.
            finally
            {
                // regardless of how the method stops executing, we want to reset this value
                isResizing = false;
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            ResizeLabel();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            ResizeLabel();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            ResizeLabel();
        }
    }
}
