/*
 * Times intervals with the Windows performance counter. The constructor caches the counter
 * frequency, Start and Stop each record a raw count, and Duration divides their difference by that
 * frequency to give seconds. Call Start, then Stop, before reading Duration.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Galnevio.WinFormsHelper.Classes
{
    public class HiPerfTimer
    {
        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(out long lpFrequency);

        private long startTime, stopTime;
        private long freq;

        public HiPerfTimer()
        {
            startTime = 0;
            stopTime = 0;
            freq = 0;
            // A false result means there is no usable counter, so construction fails here instead
            // of leaving freq at 0 for Duration to divide by.
            if (QueryPerformanceFrequency(out freq) == false)
            {
                throw new Win32Exception();
            }
        }

        public long Start()
        {
            QueryPerformanceCounter(out startTime);
            return startTime;
        }

        public long Stop()
        {
            QueryPerformanceCounter(out stopTime);
            return stopTime;
        }


        public double Duration
        {
            get
            {
                // Example: a difference of 2,500,000 counts at 10,000,000 counts per second gives
                // 0.25.
                return (double)(stopTime - startTime) / (double)freq;
            }
        }

        public long Frequency
        {
            get
            {
                QueryPerformanceFrequency(out freq);
                return freq;
            }
        }
    }
}
