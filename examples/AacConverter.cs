using System.IO;
using FluorineFx.IO;
using FluorineFx.IO.Mp4;

namespace Examples
{
    /// <summary>
    /// The loop of the recorder's Recording.ProcessRecording, on plain streams.
    /// </summary>
    public static class AacConverter
    {
        /// <summary>
        /// Returns the number of tags handed on: the decoder config and the frames.
        /// </summary>
        public static int Convert(Stream soundstream, Stream aacStream)
        {
            int tags = 0;
            Mp4Reader mp4 = new Mp4Reader(soundstream);
            AACWriter writer = new AACWriter(aacStream);
            ITag tag = null;
            while ((tag = mp4.ReadAudioFrame()) != null)
            {
                writer.WriteChunk(tag.Body, tag.BodySize, 0, (uint)tag.Timestamp);
                tags++;
            }
            aacStream.Flush();
            return tags;
        }
    }
}
