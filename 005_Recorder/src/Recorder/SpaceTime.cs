using System;

namespace Recorder
{
    /// <summary>
    /// The size (bytes) and the length of a recording, or of several added up, with their display
    /// forms for the recordings list and the stats line.
    /// </summary>
    public class SpaceTime
    {
        public long Space { get; set; }

        public TimeSpan Time { get; set; }

        public string FormattedTime
        {
            get { return GetFormattedDuration(Time); }
        }

        public string FormattedSpace
        {
            get { return GetFormattedFileSize(Space); }
        }

        /// <summary>
        /// m:ss under an hour, else h:mm:ss with the hours counted past a day.
        /// </summary>
        public static string GetFormattedDuration(TimeSpan duration)
        {
            int hours = (int)duration.TotalHours;
            if (hours > 0)
                return string.Format("{0}:{1:D2}:{2:D2}", hours, duration.Minutes, duration.Seconds);
            return string.Format("{0}:{1:D2}", duration.Minutes, duration.Seconds);
        }

        /// <summary>
        /// Bytes under 1 KB, else KB, MB or GB (of 1024) with one decimal.
        /// </summary>
        public static string GetFormattedFileSize(long bytes)
        {
            if (bytes < 1024)
                return string.Format("{0} B", bytes);
            string[] units = { "KB", "MB", "GB" };
            double size = bytes / 1024.0;
            int unit = 0;
            while (size >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return string.Format("{0:0.0} {1}", size, units[unit]);
        }
    }
}
