using System;

namespace Galnevio.WinFormsHelper.Classes
{
    public class Utils
    {
        /// <summary>
        /// Date of the first argument with the time of day of the second.
        /// </summary>
        public static DateTime? ConcatDateTime(DateTime date, DateTime time)
        {
            return DateTimeManger.SetDateTimeParts(date, time);
        }
    }
}
