/*
 * Measures the distance between two DateTime values in a chosen unit, and merges the date of one
 * value with the time of another. Both helpers are static and independent: the enum only picks the
 * unit for DateDiff, and the constructor holds no state.
 */
using System;
using System.Windows.Forms;

namespace Galnevio.WinFormsHelper.Classes
{
    public class DateTimeManger
    {
        public enum DateInterval
        {
            Second = 0,
            Minute = 1,
            Hour = 2,
            Day = 3,
            Week = 4,
            Month = 5,
            Quarter = 6,
            Year = 7,
            Milisecond = 8,
        }

        public DateTimeManger()
        {
        }

        /// <summary>
        /// Subtracts raw ticks, so Kind and time zone are ignored, and an EndDate before StartDate
        /// gives a negative count. Calendar units are fixed blocks of days, truncated toward zero:
        /// a 45-day span gives Week 6, Month 1, Quarter 0 and Year 0. Smaller units truncate their
        /// total, so 90 minutes gives Hour 1.
        /// </summary>
        public static long DateDiff(DateInterval Interval, DateTime StartDate, DateTime EndDate)
        {
            long lngDateDiffValue = 0;
            TimeSpan TS = new TimeSpan(EndDate.Ticks - StartDate.Ticks);
            switch (Interval)
            {
                case DateInterval.Day:
                    lngDateDiffValue = TS.Days;
                    break;
                case DateInterval.Hour:
                    lngDateDiffValue = (long)TS.TotalHours;
                    break;
                case DateInterval.Minute:
                    lngDateDiffValue = (long)TS.TotalMinutes;
                    break;
                case DateInterval.Month:
                    lngDateDiffValue = TS.Days / 30;
                    break;
                case DateInterval.Quarter:
                    lngDateDiffValue = (TS.Days / 30) / 3;
                    break;
                case DateInterval.Second:
                    lngDateDiffValue = (long)TS.TotalSeconds;
                    break;
                case DateInterval.Week:
                    lngDateDiffValue = TS.Days / 7;
                    break;
                case DateInterval.Year:
                    lngDateDiffValue = TS.Days / 365;
                    break;
                case DateInterval.Milisecond:
                    lngDateDiffValue = (long)TS.TotalMilliseconds;
                    break;
            }
            return (lngDateDiffValue);
        } // DateDiff Function

        /// <summary>
        /// The result has Kind Unspecified, and any ticks of TimeFrom below one millisecond are
        /// dropped.
        /// </summary>
        public static DateTime SetDateTimeParts(DateTime DateFrom, DateTime TimeFrom)
        {
            return new DateTime(DateFrom.Year, DateFrom.Month, DateFrom.Day, TimeFrom.Hour, TimeFrom.Minute, TimeFrom.Second, TimeFrom.Millisecond);
        }

    }
}
