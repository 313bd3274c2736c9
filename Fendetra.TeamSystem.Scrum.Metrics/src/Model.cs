/*
 * Trend models that fit a burndown series and replay it one day per GetTrend call. Create picks a
 * model from a numeric code. FillFromConcatenatedBurndown parses the data, lets the subclass fit
 * it through CalculateTrend, then rewinds count to zero so GetTrend walks from day 0. With
 * adjustment enabled, each model shifts its whole output by the gap between its fitted value and
 * the actual value on the last day with data, so the trend passes through that point.
 */
using System;

namespace Fendetra.TeamSystem.Scrum.Metrics
{
    class Model
    {
        public void UseAdjustment()
        {
            adjustTrend = true;
        }

        public virtual double? GetTrend()
        {
            return null;
        }

        protected double adjustment = 0;
        protected double?[] data = new double?[100];
        /// <summary>
        /// Holds the number of parsed values after SplitBurndowns, then serves as the index of the
        /// next point GetTrend returns.
        /// </summary>
        protected int count = 0;
        protected bool adjustTrend = false;

        public virtual string GetModelType()
        {
            return "Unknown";
        }

        public static Model Create(string modelType)
        {
            switch (modelType)
            {
                case "1":
                    return new LinearRegression();
                case "2":
                    return new MovingAverage(3);
                case "3":
                    return new MovingAverage(5);
                case "4":
                    return new WeightedMovingAverage(3);
                case "5":
                    return new WeightedMovingAverage(5);
                case "6":
                    return new ExponentialMovingAverage(3);
                case "7":
                    return new ExponentialMovingAverage(5);
                default:
                    throw new Exception("Unknown model type=" + modelType);
            }
        }

        /// <summary>
        /// UseAdjustment must be called before this, since CalculateTrend reads the flag.
        /// </summary>
        public void FillFromConcatenatedBurndown(string concat)
        {
            SplitBurndowns(concat);
            CalculateTrend();
            count = 0;
        }

        public virtual void CalculateTrend()
        {
        }

        /// <summary>
        /// Empty entries are skipped but still size the array, so trailing blanks become null
        /// future days: "10,8,," gives data {10, 8, null, null} and count 2.
        /// </summary>
        protected void SplitBurndowns(string concat)
        {
            string[] days = concat.Split(',');
            data = new double?[days.Length];
            foreach (string day in days)
            {
                if (day.Length > 0)
                {
                    data[count++] = double.Parse(day);
                }
            }
        }
    }

    class LinearRegression : Model
    {
        protected double yintercept = 0;
        protected double slope = 0;

        public override double? GetTrend()
        {
            // Post-increment: the first call after filling returns the fitted value at day 0.
            return yintercept + slope * (count++) - adjustment;
        }

        public override string GetModelType()
        {
            return "Linear Regression Model";
        }

        public override void CalculateTrend()
        {
            int index = count - 1;
            CalculateRegression();
            adjustment = (this.adjustTrend) ? this.yintercept + this.slope * index - (double)data[index] : 0;
        }

        /// <summary>
        /// Least squares on x = 0..count-1. For 10, 8, 5 this gives x mean 1, y mean 7.667,
        /// variance 2/3, covariance -5/3, slope -2.5 and intercept 10.167. The fitted value for day
        /// 2 is then 5.167, so the adjustment is 0.167.
        /// </summary>
        protected void CalculateRegression()
        {
            double xMean = ((double)count - 1) / 2;
            double yMean = MeanOfY();
            double varX = VarianceOfX(xMean);
            double cov = Covariance(xMean, yMean);
            slope = cov / varX;
            yintercept = yMean - slope * xMean;
        }

        private double MeanOfY()
        {
            double total = 0;
            for (int i = 0; i < count; i++)
            {
                total += (double)data[i];
            }

            return total / count;
        }

        private double VarianceOfX(double xmean)
        {
            double total = 0;
            for (int i = 0; i < count; i++)
            {
                double val = i - xmean;
                total += val * val;
            }

            return total / count;
        }

        private double Covariance(double xmean, double ymean)
        {
            double total = 0;
            for (int i = 0; i < count; i++)
            {
                double xval = i - xmean;
                double yval = (double)data[i] - ymean;
                total += xval * yval;
            }

            return total / count;
        }
    }

    class ProductLinearRegression : LinearRegression
    {
        public override double? GetTrend()
        {
            // Pre-increment and no adjustment: the first value returned is the fitted value at day
            // 1, not day 0.
            return yintercept + slope * (++count);
        }
    }

    class MovingAverage : Model
    {
        protected double?[] mTrend = new double?[100];
        protected int period = 5;

        public MovingAverage(int period)
        {
            this.period = period;
        }

        public override string GetModelType()
        {
            return period + "-day Moving Average Model";
        }

        public override double? GetTrend()
        {
            // The first period-1 days have no full window and return null, but count still
            // advances.
            double? trend = (count + 1 < period) ? (double?)null : CalculateTrendPoint() - this.adjustment;
            count++;

            return trend;
        }

        protected double?[] trend
        {
            get
            {
                // Resizes to match the data, discarding earlier trend values.
                if (mTrend.Length != data.Length)
                {
                    mTrend = new double?[data.Length];
                }
                return mTrend;
            }
        }

        public override void CalculateTrend()
        {
            int index = count - 1;
            for (int i = 0; i < count; i++)
            {
                // Only days with actual data are averaged here; later days are extrapolated lazily
                // by CalculateTrendPoint.
                trend[i] = (i + 1 < period) ? (double?)null : CalculateAverage(i);
            }
            adjustment = this.adjustTrend ? (double)trend[index] - (double)data[index] : 0;
        }

        private double? CalculateTrendPoint()
        {
            // A day without data continues the straight line through the two previous trend
            // values, so 7 then 6 gives 5. The stored result feeds the next extrapolation, so days
            // must be requested in order.
            if (data[count] == null)
            {
                trend[count] = 2 * trend[count - 1] - trend[count - 2];
            }
            return trend[count];
        }

        protected virtual double? CalculateAverage(int index)
        {
            double total = 0;
            for (int i = 0; i < period; i++)
            {
                total += (double)data[index - i];
            }
            return total / period;
        }
    }

    class WeightedMovingAverage : MovingAverage
    {
        public WeightedMovingAverage(int period) : base(period)
        {}

        public override string GetModelType()
        {
            return period + "-day Weighted Moving Average Model";
        }

        /// <summary>
        /// Weights the newest day by period, down to the oldest by 1. For period 3 the divisor is
        /// 6, so 10, 8, 5 gives (5*3 + 8*2 + 10*1)/6 = 6.83.
        /// </summary>
        protected override double? CalculateAverage(int index)
        {
            double divisor = Divisor(period);
            double total = 0;

            for (int i = 0; i < period; i++)
            {
                total += (double)data[index - i] * (period - i) / divisor;
            }

            return total;
        }

        /// <summary>
        /// Sum of 1..period by recursion, so 5 gives 15.
        /// </summary>
        private int Divisor(int period)
        {
            if (period == 1)
            {
                return 1;
            }
            else
            {
                return period + this.Divisor(period - 1);
            }
        }
    }

    class ExponentialMovingAverage : MovingAverage
    {
        public ExponentialMovingAverage(int period) : base(period)
        { }

        public override string GetModelType()
        {
            return period + "-day Exponential Moving Average Model";
        }

        protected override double? CalculateAverage(int index)
        {
            // 2/(period+1): 0.5 for period 3 and 1/3 for period 5.
            double smoothingConstant = 2.0f / (period + 1.0f);
            // The first full window is seeded with the simple average, and each later day blends
            // its value with the previous day's trend.
            if ((index + 1) != period)
            {
                return (data[index] * smoothingConstant) + (trend[index - 1] * (1d - smoothingConstant));
            }
            else
            {
                return base.CalculateAverage(index);
            }
        }
    }
}
