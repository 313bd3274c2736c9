/*
 * Prints, for one burndown string, the values of four forecasting models, three product burndown
 * values and the capacity for each day of a twelve-day range, one line each, with Format lining up
 * the columns.
 */
using System;
using Fendetra.TeamSystem.Scrum.Metrics;

namespace MetricsExample
{
    /// <summary>
    /// Calls the forecasting functions as a report does: once per day of the sprint, with the
    /// burndown so far (empty entries for the days still to come).
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            string burndown = args.Length > 0 ? args[0] : "40,35,30,28,20,,,";
            // Empty entries count: the default splits into 8 parts, so each model line gets 8
            // values.
            int days = burndown.Split(',').Length;
            foreach (string model in new[] { "1", "2", "4", "6" })
            {
                var forecasting = new Forecasting();
                string line = "";
                for (int day = 0; day < days; day++)
                {
                    // The arguments are the same on every pass, so the values can differ only
                    // through what the instance keeps between calls.
                    line += Format(forecasting.GetTrend(null, model, "No", burndown));
                }
                Console.WriteLine("{0,-40}{1}", forecasting.GetModelType(), line);
            }

            var product = new Forecasting();
            string productLine = "";
            for (int day = 0; day < 3; day++)
            {
                productLine += Format(product.GetProductBurndownTrend(null, burndown));
            }
            Console.WriteLine("{0,-40}{1}", "Product burndown trend (next days)", productLine);

            var capacity = new Forecasting();
            DateTime start = new DateTime(2026, 12, 7), end = new DateTime(2026, 12, 18);
            // Only the first call passes the 100 hours; the loop adds one call with null for each
            // later day, 11 more, giving 12 values.
            string capacityLine = Format(capacity.GetCapacity(100, true, false, 100, start, end));
            for (DateTime day = start.AddDays(1); day <= end; day = day.AddDays(1))
            {
                capacityLine += Format(capacity.GetCapacity(null, true, false, 100, start, end));
            }
            Console.WriteLine("{0,-40}{1}", "Capacity 100h, 2026-12-07..18, no weekends", capacityLine);
        }

        static string Format(double? value)
        {
            return value.HasValue ? value.Value.ToString("0.##").PadLeft(7) : "      -";
        }
    }
}
