using System;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Calculates a moving average over the most recent datapoints of a series, where each datapoint is weighed equally.
    /// </summary>
    /// <remarks>
    /// For example, the moving average of the 2nd datapoint is 60.0 when given the series 50.0, 70.0.
    /// The moving average of the 4th datapoint – when given the series 80.0, 50.0, 40.0, 70.0 – is 60.0, not 64 (= (50.0 * 1 + 80.0 * 2 + 40.0 * 3 + 70.0 * 4) / 10.0).
    /// </remarks>
    /// <seealso href="http://www.investopedia.com/terms/w/weightedaverage.asp">Weighted Averages</seealso>
    /// <seealso href="http://en.wikipedia.org/wiki/Moving_average">Moving Averages</seealso>
    /// <seealso href="http://en.wikipedia.org/wiki/Weighted_mean">Weighted Means</seealso>
    public class MovingAverage
    {
        private double[] recentValues;
        // Number of values in the 'recentValues' array that currently have data.
        private int count;
        // Index in the 'recentValues' array of where to add the next value.
        private int nextIndex;
        // The moving average of items stored in 'recentValues'.
        // This value is calculated each time a new value is added.
        private double calculatedValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="MovingAverage"/> class, with the specified number of values to average.
        /// </summary>
        /// <param name="numberOfValues">The number of recent values to average.</param>
        public MovingAverage(int numberOfValues)
        {
            // The window size is the array length. Zero makes AddValue throw
            // IndexOutOfRangeException, and a negative value throws when the array is created.
            recentValues = new double[numberOfValues];
            count = 0;
            nextIndex = 0;
            calculatedValue = 0.0;
        }

        #region Properties

        /// <summary>
        /// Gets the moving average based on recent values.
        /// </summary>
        public double CalculatedValue
        {
            get
            {
                // Reading the value before the first AddValue throws.
                if (count == 0)
                    throw new InvalidOperationException("You must add at least one value to calculate a weighted moving average.");
                return calculatedValue;
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Adds the newest value from the datasource and recalculates the moving average.
        /// </summary>
        /// <param name="newValue">The newest value from the datasource.</param>
        public void AddValue(double newValue)
        {
            // Store the value.
            recentValues[nextIndex] = newValue;
            // count grows until the window is full and then stays at the window size. From then on
            // the oldest value is overwritten.
            if (count < recentValues.Length)
                ++count;

            // Average over all stored values.
            double weightedSum = 0.0;
            for (int i = 0; i < count; i++)
            {
                // This walks back from the newest slot. For example, with a window of 3 after
                // adding 50, 70, 40, 80, the array holds [80, 70, 40] and the average is 190 / 3 =
                // 63.3.
                weightedSum += recentValues[(nextIndex + recentValues.Length - i) % recentValues.Length];
            }

            ++nextIndex;
            if (nextIndex == recentValues.Length)
                nextIndex = 0;

            // count is at least 1 here, so this never divides by zero.
            calculatedValue = weightedSum / count;
        }

        #endregion
    }
}
