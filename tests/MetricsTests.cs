/*
 * Checks the forecasting metrics against one fixed burndown series: five recorded values followed
 * by two empty entries. Trend calls GetTrend repeatedly on a single Forecasting instance with
 * unchanged arguments. The expected arrays show each call returning the next day's value. Equal
 * compares these nullable series position by position.
 */
using System;
using Fendetra.TeamSystem.Scrum.Metrics;
using Xunit;

namespace Fendetra.TeamSystem.Tests
{
    public class MetricsTests
    {
        const string Burndown = "40,35,30,28,20,,";

        /// <summary>
        /// Each call fills one array slot, so days sets the series length; a new Forecasting makes
        /// the series start from its first day.
        /// </summary>
        static double?[] Trend(string model, string adjustment, int days)
        {
            var forecasting = new Forecasting();
            var values = new double?[days];
            for (int i = 0; i < days; i++)
            {
                values[i] = forecasting.GetTrend(null, model, adjustment, Burndown);
            }
            return values;
        }

        static void Equal(double?[] expected, double?[] actual)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
            {
                Assert.Equal(expected[i].HasValue, actual[i].HasValue);
                // Nulls must line up exactly; present values match to six decimal places, so
                // fractions such as 200/6 compare equal.
                if (expected[i].HasValue) Assert.Equal(expected[i].Value, actual[i].Value, 6);
            }
        }

        [Fact]
        public void LinearRegressionFitsTheLineAndShiftsItThroughTheLastPointWithAdjustment()
        {
            // Least squares over days 0 to 4 gives a slope of -47/10 = -4.7 and 40 at day 0; with
            // adjustment the line is moved by 20 - 21.2 = -1.2, so it passes through the last
            // recorded point.
            Equal(new double?[] { 40, 35.3, 30.6, 25.9, 21.2, 16.5 }, Trend("1", "No", 6));
            Equal(new double?[] { 38.8, 34.1, 29.4, 24.7, 20, 15.3 }, Trend("1", "Yes", 6));
            Assert.Equal("Linear Regression Model", ModelType("1"));
        }

        static string ModelType(string model)
        {
            var forecasting = new Forecasting();
            forecasting.GetTrend(null, model, "No", Burndown);
            return forecasting.GetModelType();
        }

        [Fact]
        public void MovingAveragesStartAfterAFullWindowAndExtendLinearlyPastTheData()
        {
            // Model 2 values are three-point means, e.g. (40+35+30)/3 = 35; model 4 weights the
            // points 1, 2, 3 over 6, e.g. (40+70+90)/6; the first two days lack a full window and
            // stay null.
            Equal(new double?[] { null, null, 35, 31, 26, 21, 16 }, Trend("2", "No", 7));
            Equal(new double?[] { null, null, 200 / 6.0, 179 / 6.0, 146 / 6.0, 113 / 6.0, 80 / 6.0 }, Trend("4", "No", 7));
            Equal(new double?[] { null, null, 35, 31.5, 25.75, 20, 14.25 }, Trend("6", "No", 7));
            // The unadjusted model 2 series is shifted by 20 - 26 = -6 so that it meets the last
            // recorded value.
            Equal(new double?[] { null, null, 29, 25, 20, 15, 10 }, Trend("2", "Yes", 7));
            Assert.Equal("5-day Weighted Moving Average Model", ModelType("5"));
        }

        [Fact]
        public void ProductTrendStartsOneDayAhead()
        {
            var forecasting = new Forecasting();
            // The first call already returns the day-1 regression value 35.3 rather than the day-0
            // value 40.
            Assert.Equal(35.3, forecasting.GetProductBurndownTrend(null, Burndown).Value, 6);
            Assert.Equal(30.6, forecasting.GetProductBurndownTrend(null, Burndown).Value, 6);
        }

        [Fact]
        public void CapacityFallsByTheDailyRateCountingWeekendsOnlyWhenAsked()
        {
            DateTime start = new DateTime(2026, 12, 7), end = new DateTime(2026, 12, 20);
            var workdays = new Forecasting();
            // The span holds ten weekdays and fourteen days: 100 spread over ten weekdays is 10 a
            // day, and so is 140 over fourteen days, so the next call without a value returns 90
            // in both cases.
            Assert.Equal(100, workdays.GetCapacity(100, true, false, 100, start, end));
            Assert.Equal(90, workdays.GetCapacity(null, true, false, 100, start, end));
            Assert.Null(workdays.GetCapacity(null, false, false, 100, start, end));
            var everyDay = new Forecasting();
            everyDay.GetCapacity(100, true, true, 140, start, end);
            Assert.Equal(90, everyDay.GetCapacity(null, true, true, 140, start, end));
        }

        [Fact]
        public void UnknownModelTypeIsRefused()
        {
            var error = Assert.Throws<Exception>(() => new Forecasting().GetTrend(null, "9", "No", Burndown));
            Assert.Equal("Unknown model type=9", error.Message);
        }
    }
}
