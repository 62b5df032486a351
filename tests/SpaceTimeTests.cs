using System;
using System.Globalization;
using System.Threading;
using Recorder;
using Xunit;

namespace Tests
{
    public class SpaceTimeTests
    {
        [Fact]
        public void DurationsShowMinutesAndSecondsThenHours()
        {
            Assert.Equal("0:07", SpaceTime.GetFormattedDuration(TimeSpan.FromSeconds(7)));
            Assert.Equal("59:59", SpaceTime.GetFormattedDuration(new TimeSpan(0, 59, 59)));
            Assert.Equal("26:03:04", SpaceTime.GetFormattedDuration(new TimeSpan(1, 2, 3, 4)));
        }

        [Fact]
        public void SizesStepUpByThousandTwentyFour()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Assert.Equal("1023 B", SpaceTime.GetFormattedFileSize(1023));
            Assert.Equal("1.5 KB", SpaceTime.GetFormattedFileSize(1536));
            Assert.Equal("2.0 MB", SpaceTime.GetFormattedFileSize(2L * 1024 * 1024));
            Assert.Equal("3072.0 GB", SpaceTime.GetFormattedFileSize(3L << 40));
        }
    }
}
