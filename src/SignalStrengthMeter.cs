using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.ComponentModel;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Displays the strength of a signal as a series of bars of increasing height.
    /// </summary>
    /// <remarks>
    /// This control is similar to the signal strength meter on a mobile phone.
    /// </remarks>
    [Description("Signal Stength Meter")]
    [ToolboxBitmap(typeof(TextBox))]
    public class SignalStrengthMeter : Control
    {
        #region Private Fields

        /// <summary>
        /// Value, the thresholds and Minimum/Maximum are kept so that Minimum &lt;= LowThreshold
        /// &lt;= HighThreshold &lt;= Maximum, and Minimum &lt;= Value &lt;= Maximum.
        /// </summary>
        private int signalStrength;
        private int minimumValue;

        private int lowThreshold = 60;
        private int highThreshold = 70;

        private int barCount = 10;
        private int barSpacing = 2;

        private int maximumValue = 100;
        /// <summary>
        /// Bar heights are stored as double so that repeated rescaling in hiddenScalingBox_Resize
        /// does not add up rounding error. The public properties round them on read.
        /// </summary>
        private double minimumBarHeight = 1;
        private double maximumBarHeight = 10;
        private Color barBorderColor;

        private Color barColorLow;
        private Color barColorNormal;
        private Color barColorHigh;

        private TextBox hiddenScalingBox;
        private int oldScalingBoxHeight;

        private VisualStyleRenderer renderer;

        #endregion

        #region Initialization

        public SignalStrengthMeter()
        {
            // The invisible TextBox is a reference for scaling. It goes through the same Scale
            // call as a TextBox would, and its Resize event then sets this control's height and
            // bar heights.
            hiddenScalingBox = new TextBox();
            hiddenScalingBox.Size = Size;
            hiddenScalingBox.Visible = false;
            hiddenScalingBox.Resize += new EventHandler(hiddenScalingBox_Resize);
            Controls.Add(hiddenScalingBox);
            // This is the baseline for the next resize ratio. It must be updated after each
            // rescale, or the ratio would be applied against a stale height.
            oldScalingBoxHeight = hiddenScalingBox.Height;

            renderer = null;
            // The constructor throws when visual styles are off or the element is not defined. A
            // null renderer makes OnPaint draw a plain border instead.
            try
            {
                renderer = new VisualStyleRenderer(VisualStyleElement.TextBox.TextEdit.ReadOnly);
            }
            catch (Exception)
            {
            }

            // Every property setter calls Refresh, so double buffering avoids flicker during
            // repeated changes.
            DoubleBuffered = true;
            barBorderColor = Color.Transparent;

            barColorLow = Color.Red;
            barColorNormal = Color.Yellow;
            barColorHigh = Color.LawnGreen;
        }

        #endregion

        /// <summary>
        /// Bar heights scale by the same ratio as the box. For example, if the box grows from 20 to
        /// 25 px the ratio is 1.25, so the maximum bar height goes from 10 to 12.5 and the minimum
        /// from 1 to 1.25.
        /// </summary>
        private void hiddenScalingBox_Resize(object sender, EventArgs e)
        {
            if (hiddenScalingBox.Height != Height)
            {
                Height = hiddenScalingBox.Height;

                maximumBarHeight *= (double)hiddenScalingBox.Height / (double)oldScalingBoxHeight;
                minimumBarHeight *= (double)hiddenScalingBox.Height / (double)oldScalingBoxHeight;

                oldScalingBoxHeight = hiddenScalingBox.Height;
            }
        }

        /// <summary>
        /// The width is copied to the box first so the box scales from the meter's current width.
        /// The meter then adopts the box's scaled width, and its height follows through the box's
        /// Resize event.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            hiddenScalingBox.Width = Width;

            hiddenScalingBox.Scale(factor);
            base.ScaleControl(factor, specified);

            if (hiddenScalingBox.Width != Width)
            {
                Width = hiddenScalingBox.Width;
            }
        }

        #region Public Properties

        // Margin is hidden so that changing it repaints the control.
        public new Padding Margin
        {
            get { return base.Margin; }
            set { base.Margin = value; Invalidate(); }
        }

        /// <summary>
        /// Color of bars when the signal strength is below the low threshold.
        /// </summary>
        [Description("Color of signal bars when LowThreshold > Value"), Category("SignalStrengthMeter")]
        public Color BarColorLow
        {
            get { return barColorLow; }
            set
            {
                barColorLow = value;
                Refresh();
            }
        }

        /// <summary>
        /// Color of bars when the signal strength is within thresholds.
        /// </summary>
        [Description("Color of signal bars when LowThreshold <= Value <= HighThreshold"), Category("SignalStrengthMeter")]
        public Color BarColorNormal
        {
            get { return barColorNormal; }
            set
            {
                barColorNormal = value;
                Refresh();
            }
        }

        /// <summary>
        /// Color of bars when the signal strength is above the high threshold.
        /// </summary>
        [Description("Color of signal bars when HighThreshold < Value"), Category("SignalStrengthMeter")]
        public Color BarColorHigh
        {
            get { return barColorHigh; }
            set
            {
                barColorHigh = value;
                Refresh();
            }
        }

        /// <summary>
        /// Signal strength, within the range specified by the <see cref="Minimum"/> and <see cref="Maximum"/> properties.
        /// </summary>
        [Description("Signal strength, within the range specified by the Minimum and Maximum properties."), Category("SignalStrengthMeter")]
        public int Value
        {
            get { return signalStrength; }
            set
            {
                // Out-of-range values throw here rather than being clamped. Only Minimum and
                // Maximum clamp the other values.
                if (value < minimumValue)
                    throw new ArgumentException("'" + value + "' is not a valid value for 'Value'.\n'Value' must be between 'Minimum' and 'Maximum'.");

                if (value > maximumValue)
                    throw new ArgumentException("'" + value + "' is not a valid value for 'Value'.\n'Value' must be between 'Minimum' and 'Maximum'.");

                signalStrength = value;
                Refresh();
            }
        }

        /// <summary>
        /// Minimum signal strength.
        /// </summary>
        [Description("Minimum signal strength displayed by this control."), Category("SignalStrengthMeter")]
        [RefreshProperties(RefreshProperties.All)]
        public int Minimum
        {
            get { return minimumValue; }
            set
            {
                // Setting Minimum never throws. Instead it raises Maximum, Value and both
                // thresholds to at least the new Minimum. For example, Minimum = 80 with Value 0
                // and thresholds 60/70 moves all three to 80. RefreshProperties.All makes the
                // designer re-read those changed values.
                minimumValue = value;

                if (minimumValue > maximumValue)
                    maximumValue = minimumValue;

                if (minimumValue > signalStrength)
                    signalStrength = minimumValue;

                if (lowThreshold < minimumValue)
                    lowThreshold = minimumValue;

                if (highThreshold < minimumValue)
                    highThreshold = minimumValue;

                Refresh();
            }
        }

        /// <summary>
        /// Maximum signal strength.
        /// </summary>
        [Description("Maximum signal strength displayed by this control."), Category("SignalStrengthMeter")]
        [RefreshProperties(RefreshProperties.All)]
        public int Maximum
        {
            get { return maximumValue; }
            set
            {
                // This is the mirror of Minimum: Value, Minimum and both thresholds are lowered to
                // at most the new Maximum.
                maximumValue = value;

                if (maximumValue < signalStrength)
                    signalStrength = maximumValue;

                if (maximumValue < minimumValue)
                    minimumValue = maximumValue;

                if (lowThreshold > maximumValue)
                    lowThreshold = maximumValue;

                if (highThreshold > maximumValue)
                    highThreshold = maximumValue;

                Refresh();
            }
        }

        /// <summary>
        /// Threshold signal strength that indicates a low signal.
        /// </summary>
        [Description("Threshold to indicate that the signal stength is low."), Category("SignalStrengthMeter")]
        [RefreshProperties(RefreshProperties.All)]
        public int LowThreshold
        {
            get { return lowThreshold; }
            set
            {
                if (value < minimumValue)
                    throw new ArgumentException("'" + value + "' is not a valid value for 'LowThresholdValue'.\n'LowThresholdValue' must be between 'Minimum' and 'Maximum'.");

                if (value > maximumValue)
                    throw new ArgumentException("'" + value + "' is not a valid value for 'LowThresholdValue'.\n'LowThresholdValue' must be between 'Minimum' and 'Maximum'.");

                lowThreshold = value;

                // Raising HighThreshold keeps LowThreshold <= HighThreshold.
                if (lowThreshold > highThreshold)
                    highThreshold = lowThreshold;

                Refresh();
            }
        }

        /// <summary>
        /// Threshold signal strength that indicates a high signal.
        /// </summary>
        [Description("Threshold to indicate that the singal strength is high."), Category("SignalStrengthMeter")]
        [RefreshProperties(RefreshProperties.All)]
        public int HighThreshold
        {
            get { return highThreshold; }
            set
            {
                if (value < minimumValue)
                    throw new ArgumentException("'" + value + "' is not a valid value for 'HighThresholdValue'.\n'HighThresholdValue' must be between 'Minimum' and 'Maximum'.");

                if (value > maximumValue)
                    throw new ArgumentException("'" + value + "' is not a valid value for 'HighThresholdValue'.\n'HighThresholdValue' must be between 'Minimum' and 'Maximum'.");

                highThreshold = value;

                // Lowering LowThreshold keeps LowThreshold <= HighThreshold.
                if (highThreshold < lowThreshold)
                    lowThreshold = highThreshold;

                Refresh();
            }
        }

        /// <summary>
        /// The total number of signal bars.
        /// </summary>
        [Description("Total number of bars to show when the signal stength is at the highest level."), Category("SignalStrengthMeter")]
        public int BarCount
        {
            get { return barCount; }
            set
            {
                // OnPaint divides the width by barCount, so zero is rejected.
                if (value <= 0)
                    throw new ArgumentException("'BarCount' must be greater than 0.");
                barCount = value;
                Refresh();
            }
        }

        /// <summary>
        /// The number of pixels between each signal bar.
        /// </summary>
        [Description("Number of pixels in between each bar."), Category("SignalStrengthMeter")]
        public int BarSpacing
        {
            get { return barSpacing; }
            set
            {
                if (value < 0)
                    throw new ArgumentException("'BarSpacing' cannot be negative.");
                barSpacing = value;
                Refresh();
            }
        }

        /// <summary>
        /// The height of the minimum (first) signal bar.
        /// </summary>
        [Description("Height of the first (minimum) status bar in pixels."), Category("SignalStrengthMeter")]
        public int MinimumBarHeight
        {
            get { return (int)Math.Round(minimumBarHeight); }
            set
            {
                if (value <= 0)
                    throw new ArgumentException("'MinimumBarHeight' must be greater than 0.");

                // This compares against the unrounded field. Raising the maximum keeps minimum <=
                // maximum.
                if (value > maximumBarHeight)
                    maximumBarHeight = value;

                minimumBarHeight = value;
                Refresh();
            }
        }

        /// <summary>
        /// The height of the maximum (last) signal bar.
        /// </summary>
        [Description("Height of the last (maximum) status bar in pixels."), Category("ColorStatusMeter")]
        public int MaximumBarHeight
        {
            get { return (int)Math.Round(maximumBarHeight); }
            set
            {
                if (value <= 0)
                    throw new ArgumentException("'MaximumBarHeight' must be greater than 0.");

                if (value < minimumBarHeight)
                    minimumBarHeight = value;

                maximumBarHeight = value;
                Refresh();
            }
        }

        /// <summary>
        /// Color of the border of each signal bar.
        /// </summary>
        [Description("Color of the border of each status bar."), Category("ColorStatusMeter")]
        public Color BarBorderColor
        {
            get { return barBorderColor; }
            set
            {
                barBorderColor = value;
                Refresh();
            }
        }

        #endregion

        #region Drawing and Painting Methods

        protected override void OnPaint(PaintEventArgs e)
        {
            // Draw the background the same as a ReadOnly TextBox with a similar theme.

            if (renderer != null)
            {
                // We don't draw over the content rectangle since it breaks the look of the bars.
                // This approach is similar to the one used in TextBoxRenderer.
                Region clip = e.Graphics.Clip;
                e.Graphics.ExcludeClip(renderer.GetBackgroundContentRectangle(e.Graphics, ClientRectangle));
                renderer.DrawBackground(e.Graphics, ClientRectangle);
                e.Graphics.Clip = clip;
            }
            else
            {
                // Fallback drawing method when a suitable TextBox state cannot be found
                e.Graphics.DrawRectangle(SystemPens.ActiveBorder,
                    ClientRectangle.X, ClientRectangle.Y,
                    ClientRectangle.Width - SystemInformation.BorderSize.Width,
                    ClientRectangle.Height - SystemInformation.BorderSize.Height);
            }

            // Determine color
            Color barColor;
            // Both threshold bounds count as normal. When LowThreshold == HighThreshold, only that
            // exact value gets the normal color.
            if (signalStrength < lowThreshold)
                barColor = barColorLow;
            else if (signalStrength > highThreshold)
                barColor = barColorHigh;
            else
                barColor = barColorNormal;

            // Determine gradient color
            Color gradientColor = ControlPaint.Dark(barColor);

            // Determine stength of the signal
            int signalBars = 0;
            // When Minimum == Maximum this is skipped to avoid dividing by zero, and no bars are
            // filled. For example, with range 0..100 and 10 bars, a strength of 65 gives (650 +
            // 50) / 100 = 7 bars, and 64 gives 6.
            if (maximumValue != minimumValue)
            {
                // Same as signalBars = (int)(barCount * (double)(signalStrength - minimum) / (maximum - minimum) + 0.5);
                // except that this avoids floating-point calculations and rounds instead of truncating the result.
                signalBars = ((signalStrength - minimumValue) * barCount + (maximumValue - minimumValue) / 2)
                    / (maximumValue - minimumValue);
            }

            #region Draw Bars
            if (barCount > 0)
            {
                // For example, Width 100, 10 bars, spacing 2 and no margin give (100 - 18) / 10 =
                // 8 px per bar, leaving 100 - (18 + 80) = 2 px over.
                int barWidth = (Width - (barCount - 1) * barSpacing - Margin.Horizontal) / barCount;
                // Ensure bars have a minimum width.
                if (barWidth <= 0)
                    barWidth = 1;

                // Margin = 2, _barSpacing = 1, _barCount = 3;
                // 0x000x000x00
                int widthLeftover = Width - ((barCount - 1) * barSpacing + barWidth * barCount + Margin.Horizontal);
                // This goes negative when barWidth was forced up to 1 and the bars no longer fit.
                if (widthLeftover < 0)
                    widthLeftover = 0;

                int barBorderWidth;
                Pen barBorderPen;
                if (barBorderColor != Color.Transparent)
                {
                    // A 1 px border is subtracted from the rectangle size because DrawRectangle
                    // draws one pixel beyond the given width and height.
                    barBorderWidth = 1;
                    barBorderPen = new Pen(barBorderColor, barBorderWidth);
                }
                else
                {
                    barBorderWidth = 0;
                    barBorderPen = null;
                }

                for (int barIndex = 0; barIndex < barCount; barIndex++)
                {
                    // Determine bar height dynamically.
                    int barHeight;
                    // Heights grow linearly with the index. With the defaults (min 1, max 10, 10
                    // bars), bar 0 is 9 / 9 = 1 and bar 9 is 90 / 9 = 10.
                    // Convert.ToInt16 rounds to the nearest value and throws
                    // OverflowException above Int16 range.
                    if (barCount > 1)
                        barHeight = Convert.ToInt16((minimumBarHeight * (barCount - 1) + (maximumBarHeight - minimumBarHeight) * barIndex) / (barCount - 1));
                    else
                        barHeight = (int)(maximumBarHeight + minimumBarHeight) / 2;

                    // Each bar is kept at least 1 px tall and no taller than the client height
                    // inside the vertical margin.
                    if (barHeight <= 0)
                        barHeight = 1;

                    if (barHeight > Height - Margin.Vertical)
                        barHeight = Height - Margin.Vertical;

                    // Make sure leftover pixels are evenly distributed.
                    int fixedBarWidth = barWidth;
                    // The extra pixel goes only to bars near the right end, where barCount -
                    // barIndex is less than the leftover.
                    if (barCount - barIndex < widthLeftover)
                        ++fixedBarWidth;

                    // Grab the left-over pixels to the right instead of the left.
                    int fixedBarIndex = widthLeftover - (barCount - (barIndex - 1));
                    if (fixedBarIndex < 0)
                        fixedBarIndex = 0;

                    // Draw the bar border.
                    Rectangle outerRectangle = new Rectangle(
                        barIndex * (barWidth + barSpacing) + Margin.Left + fixedBarIndex,
                        Height - barHeight - Margin.Bottom,
                        fixedBarWidth - barBorderWidth,
                        barHeight - barBorderWidth
                    );

                    if (barBorderWidth > 0)
                    {
                        // Only draw if the bar is partially inside the drawing rectangle (as opposed to completely outside).
                        if (outerRectangle.Width >= 0 && outerRectangle.Left < Width - Margin.Right)
                            e.Graphics.DrawRectangle(barBorderPen, outerRectangle);
                    }

                    // Fill only the bars that represent the signal strength.
                    if (barIndex < signalBars && fixedBarWidth > barBorderWidth)
                    {
                        // Fill rectangle for the rest of the bar.
                        Rectangle fillRectangleA = new Rectangle(
                            outerRectangle.Left + barBorderWidth,
                            outerRectangle.Top + barBorderWidth,
                            fixedBarWidth / 2 - barBorderWidth,
                            barHeight - barBorderWidth * 2
                        );

                        // The bar is split into a left half (floor of width / 2) and a right half
                        // (ceiling). For example, a 7 px bar splits into 3 and 4. The left half
                        // shades dark to color and the right half color to dark.
                        Rectangle fillRectangleB = new Rectangle(
                            fillRectangleA.Right,
                            fillRectangleA.Top,
                            (fixedBarWidth + 1) / 2 - barBorderWidth,
                            fillRectangleA.Height
                        );

                        using (LinearGradientBrush gradientBrushA = new LinearGradientBrush(
                            new Point(fillRectangleA.Left - 1, 0),
                            new Point(fillRectangleA.Right, 0),
                            gradientColor,
                            barColor))
                        using (LinearGradientBrush gradientBrushB = new LinearGradientBrush(
                            new Point(fillRectangleB.Left - 1, 0),
                            new Point(fillRectangleB.Right, 0),
                            barColor,
                            gradientColor))
                        {
                            // Fill.
                            e.Graphics.FillRectangle(gradientBrushA, fillRectangleA);
                            e.Graphics.FillRectangle(gradientBrushB, fillRectangleB);
                        }
                    }
                }

                // The pen is created once per paint and disposed after all bars are drawn.
                if (barBorderPen != null)
                {
                    barBorderPen.Dispose();
                    barBorderPen = null;
                }
            }
            #endregion

            // The Paint event is raised after the bars are drawn, so handlers draw on top of them.
            base.OnPaint(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                hiddenScalingBox.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Examples of hiding unused properties

        /// <summary>
        /// The Text property is not used by this control and has no value.
        /// </summary>
        [
        Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never)
        ]
        public override string Text
        {
            get { return base.Text; }
            // The value is still stored and repaints, even though it is hidden from the designer.
            set { base.Text = value; Refresh(); }
        }
        #endregion
    }
}
