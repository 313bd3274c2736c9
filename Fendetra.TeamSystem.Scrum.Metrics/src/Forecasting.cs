/*
 * Produces daily chart values. The first trend call builds a forecasting model from a
 * comma-separated burndown string, and each later call returns the model's next point. GetCapacity
 * draws a line that falls by a fixed amount per day. State persists between calls, so calls must
 * run in day order.
 */
using System;

namespace Fendetra.TeamSystem.Scrum.Metrics
{
    public class Forecasting
    {
        /// <summary>
        /// Built once by whichever trend method runs first; later calls ignore their model and
        /// burndown arguments.
        /// </summary>
        private Model model;
        private double dailyCapacity;
        private double lastData;

        public string GetModelType()
        {
            return this.model.GetModelType();
        }

        public double? GetTrend(object val, object modelObj, object adjustment, object concat)
        {
            if (model == null)
            {
                this.model = Model.Create(modelObj as string);

                if ((string)adjustment == "Yes")
                {
                    this.model.UseAdjustment();
                }
                this.model.FillFromConcatenatedBurndown((string)concat);
            }

            return this.model.GetTrend();
        }

        /// <summary>
        /// A shown row with a value restarts the line at that value and recomputes the step. A
        /// shown row without a value steps down by the daily amount. Rows that are not shown return
        /// null, even when they carry a value.
        /// </summary>
        public double? GetCapacity(int? val, bool show, bool includeWeekends, double capacity, DateTime sprintStart, DateTime sprintEnd)
        {
            if (val.HasValue)
            {
                if (show)
                {
                    lastData = val.Value;
                    dailyCapacity = this.CalculateDailyCapacity(includeWeekends, capacity, sprintStart, sprintEnd);
                    return lastData;
                }
            }
            if (show)
            {
                lastData -= dailyCapacity;
                return lastData;
            }

            return null;
        }

        /// <summary>
        /// Counts days inclusively and skips Saturdays and Sundays unless weekends are included:
        /// Monday to Friday with capacity 50 gives 5 days and 10 per day.
        /// </summary>
        private double CalculateDailyCapacity(bool includeWeekends, double capacity, DateTime sprintStart, DateTime sprintEnd)
        {
            int sprintDays = 0;
            for (; sprintStart <= sprintEnd; sprintStart = sprintStart.AddDays(1))
            {
                bool isWeekend = sprintStart.DayOfWeek == DayOfWeek.Saturday || sprintStart.DayOfWeek == DayOfWeek.Sunday;
                sprintDays += (isWeekend && !includeWeekends) ? 0 : 1;
            }

            return capacity / sprintDays;
            
        }

        public double? GetProductBurndownTrend(object val, object concat)
        {
            if (this.model == null)
            {
                this.model = new ProductLinearRegression();
                this.model.FillFromConcatenatedBurndown((string)concat);
            }

            return this.model.GetTrend();
        }
    }

}
