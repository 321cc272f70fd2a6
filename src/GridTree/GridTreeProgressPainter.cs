/*
 * Paints a cell as a progress bar and works out where a cell's text should start. Paint fills a
 * rectangle whose width follows percentage and whose color comes from GetColor. GetColor either
 * blends from white toward SingleColor, when UseSingleColor is set, or picks one of four fixed
 * colors by quarter. The blend coefficients are static state shared by every caller and are
 * recomputed whenever SingleColor is assigned. GetTextPosition uses only the cell bounds, font and
 * alignment, not the painting state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ResultsExplorer.GridTree
{
    /// <summary>
    /// this class takes care of checkbox in a progress-bar style way
    /// </summary>
    public static class GridTreeProgressPainter
    {
        private static Color MyEndColor = Color.PowderBlue;
        private const double MyStartPercent = 0.25;
        /// <summary>
        /// Per-channel slope of the blend: 0.75 times the distance from white to the end color,
        /// truncated toward zero. Reading SingleColor here works because MyEndColor is declared and
        /// initialized above it.
        /// </summary>
        private static int[] MyStartColorCoeff = new int[3] { (int)(0.75 * (SingleColor.R - 255)), (int)(0.75 * (SingleColor.G - 255)), (int)(0.75 * (SingleColor.B - 255)) };

        /// <summary>
        /// Off by default, so GetColor uses the four-band colors until a caller switches it on.
        /// </summary>
        public static bool UseSingleColor
        {
            get;
            set;
        }

        public static Color SingleColor
        {
            get
            {
                return MyEndColor;
            }
            set
            {
                MyEndColor = value;
                // Keeps the blend coefficients in step with the new end color; assigning
                // MyEndColor directly would leave the old coefficients in place.
                SetStartColor();
            }
        }

        /// <summary>
        /// calculate the first color based upon the last one
        /// </summary>
        private static void SetStartColor()
        {
            // inverse operation of getcolor
            var end = SingleColor;
            MyStartColorCoeff = new int[3] { (int)(0.75 * (end.R - 255)), (int)(0.75 * (end.G - 255)), (int)(0.75 * (end.B - 255)) };
        }

        private static Color GetColor(float percentage)
        {
            // Each channel is 255 plus its coefficient times percentage, so 0 gives white and 1
            // gives 25% white and 75% end color. Example with an end red of 100: the coefficient
            // is (int)(-116.25) = -116, so 0.5 gives 197 and 1 gives 139. A channel outside 0 to
            // 255 makes Color.FromArgb throw.
            if (UseSingleColor)
            {
                // use this simple interpolation which works moderately well, if the bases are white (255) and the max value is MyEndColor
                return Color.FromArgb((int)(MyStartColorCoeff[0] * percentage + 255), (int)(MyStartColorCoeff[1] * percentage + 255), (int)(MyStartColorCoeff[2] * percentage + 255));
            }
            else
            {
                // Each band's upper bound has a 0.01 margin, so exactly 0.25 still gets LightPink,
                // 0.26 gets Yellow, and anything from 0.76 up gets LightGreen.
                if (percentage < 1.0 / 4.0 + 0.01)
                {
                    return Color.LightPink;
                }
                if (percentage < 2.0 / 4.0 + 0.01)
                {
                    return Color.Yellow;
                }
                if (percentage < 3.0 / 4.0 + 0.01) 
                {
                    return Color.GreenYellow;
                }
                return Color.LightGreen;
            }
        }

        /// <summary>
        /// The fill starts 2 px inside the cell and its height is the cell height minus 5. Its
        /// width is percentage times cell width minus 5, rounded by Convert.ToInt32: a 100 px cell
        /// at 0.5 gives 45 px.
        /// </summary>
        internal static void Paint(System.Drawing.Graphics graphics, float percentage, Rectangle cellBounds)
        {
            // background (progress)
            using (Brush brush = new SolidBrush(GetColor(percentage)))
            {
                graphics.FillRectangle(brush, cellBounds.X + 2, cellBounds.Y + 2, Convert.ToInt32(percentage * cellBounds.Width - 5), cellBounds.Height - 5);
            }
        }

        internal static void GetTextPosition(string textToDraw, Rectangle cellBounds, DataGridViewCellStyle cellStyle, out float posX, out float posY)
        {
            // default the position to the left/top of the cell, easier to start there.
            posX = cellBounds.X;
            posY = cellBounds.Y;
            // Both sizes are measured with the cell font so that right, center and bottom
            // alignment can subtract them from the far edge.
            float width = TextRenderer.MeasureText(textToDraw, cellStyle.Font).Width;       // we need to know how far to the left and top the text should be for right and bottom alignment
            float height = TextRenderer.MeasureText(textToDraw, cellStyle.Font).Height;
            // Alignments not listed, such as NotSet, keep the top-left default. Width / 2 on the
            // bounds is integer division: with X 10, width 101 and text 40 wide, centering gives
            // 10 + 50 - 20 = 40.
            switch (cellStyle.Alignment)
            {
                case DataGridViewContentAlignment.BottomCenter:
                {
                    posX = cellBounds.X + cellBounds.Width / 2 - width / 2;
                    posY = cellBounds.Y + cellBounds.Height - height;
                    break;
                }
                case DataGridViewContentAlignment.BottomLeft:
                {
                    posX = cellBounds.X;
                    posY = cellBounds.Y + cellBounds.Height - height;
                    break;
                }
                case DataGridViewContentAlignment.BottomRight:
                {
                    posX = cellBounds.X + cellBounds.Width - width;
                    posY = cellBounds.Y + cellBounds.Height - height;
                    break;
                }
                case DataGridViewContentAlignment.MiddleCenter:
                {
                    posX = cellBounds.X + cellBounds.Width / 2 - width / 2;
                    posY = cellBounds.Y + cellBounds.Height / 2 - height / 2;
                    break;
                }
                case DataGridViewContentAlignment.MiddleLeft:
                {
                    posX = cellBounds.X;
                    posY = cellBounds.Y + cellBounds.Height / 2 - height / 2;
                    break;
                }
                case DataGridViewContentAlignment.MiddleRight:
                {
                    posX = cellBounds.X + cellBounds.Width - width;
                    posY = cellBounds.Y + cellBounds.Height / 2 - height / 2;
                    break;
                }
                case DataGridViewContentAlignment.TopCenter:
                {
                    posX = cellBounds.X + cellBounds.Width / 2 - width / 2;
                    posY = cellBounds.Y;
                    break;
                }
                case DataGridViewContentAlignment.TopLeft:
                {
                    posX = cellBounds.X;
                    posY = cellBounds.Y;
                    break;
                }
                case DataGridViewContentAlignment.TopRight:
                {
                    posX = cellBounds.X + cellBounds.Width - width;
                    posY = cellBounds.Y;
                    break;
                }
            }
        }
    }
}
