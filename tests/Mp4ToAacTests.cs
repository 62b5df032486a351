using System;
using System.Collections.Generic;
using System.IO;
using Examples;
using FluorineFx.IO;
using FluorineFx.IO.Mp4;
using Xunit;

namespace Tests
{
    public class Mp4ToAacTests
    {
        // data/tone.mp4: one second of 440 Hz tone, AAC-LC 16 kHz mono, after a 16x16 video track.
        static Stream Data(string name)
        {
            return File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name));
        }

        [Fact]
        public void ConvertsTheAudioTrackToAdtsFrames()
        {
            MemoryStream aac = new MemoryStream();
            using (Stream mp4 = Data("tone.mp4"))
                Assert.Equal(1 + 17, AacConverter.Convert(mp4, aac));

            byte[] b = aac.ToArray();
            int frames = 0;
            for (int pos = 0; pos < b.Length; frames++)
            {
                Assert.Equal(0xFF, b[pos]);
                Assert.Equal(0xF1, b[pos + 1]);               // sync, MPEG-4, no CRC
                Assert.Equal(1, b[pos + 2] >> 6);             // profile: AAC LC
                Assert.Equal(8, (b[pos + 2] >> 2) & 0xF);     // 16000 Hz
                Assert.Equal(1, ((b[pos + 2] & 1) << 2) | (b[pos + 3] >> 6)); // mono
                pos += ((b[pos + 3] & 3) << 11) | (b[pos + 4] << 3) | (b[pos + 5] >> 5);
                Assert.True(pos <= b.Length);
            }
            Assert.Equal(17, frames);
            // 1024 samples a frame: the MP4 audio lasts 1 s, plus the priming frame and the last frame's padding.
            Assert.InRange(frames * 1024 / 16000.0, 1.0, 1.0 + 2 * 1024 / 16000.0);
        }

        [Fact]
        public void ReaderHandsOnTheConfigFirstThenFramesWithMillisecondTimes()
        {
            using (Stream mp4 = Data("tone.mp4"))
            {
                Mp4Reader reader = new Mp4Reader(mp4);
                ITag config = reader.ReadAudioFrame();
                // AAC packet type 0, then the AudioSpecificConfig: AAC LC, 16 kHz, mono.
                Assert.Equal(new byte[] { 0xAF, 0, 0x14, 0x08 }, new ArraySegment<byte>(config.Body, 0, 4));
                List<int> times = new List<int>();
                ITag tag;
                while ((tag = reader.ReadAudioFrame()) != null)
                {
                    Assert.Equal(1, tag.Body[1]);
                    times.Add(tag.Timestamp);
                }
                Assert.Equal(17, times.Count);
                Assert.Equal(0, times[0]);
                Assert.Equal(64, times[1]);
                Assert.Equal(1024, times[16]);
                Assert.Null(reader.ReadAudioFrame());
            }
        }

        [Fact]
        public void InputWithoutAnAacTrackThrows()
        {
            Assert.Throws<FormatException>(() => new Mp4Reader(new MemoryStream(new byte[] { 0, 0, 0, 200, 1, 2, 3, 4, 5 })));
            using (Stream video = Data("video-only.mp4"))
                Assert.Throws<FormatException>(() => new Mp4Reader(video));
        }

        [Fact]
        public void WriterNeedsAnAdtsConfigBeforeFrames()
        {
            AACWriter writer = new AACWriter(new MemoryStream());
            Assert.Throws<InvalidOperationException>(() => writer.WriteChunk(new byte[] { 0xAF, 1, 9 }, 3, 0, 0));
            // HE-AAC (object type 5) has no ADTS profile.
            Assert.Throws<NotSupportedException>(() => writer.WriteChunk(new byte[] { 0xAF, 0, 0x2B, 0x92 }, 4, 0, 0));
        }
    }
}
