/*
 * Plain data holder pairing a clock time with a position and a duration.
 */
using System;

namespace Recorder
{
    public class Marker
    {
        public DateTime time;
        public TimeSpan position;
        public TimeSpan duration;
    }
}
