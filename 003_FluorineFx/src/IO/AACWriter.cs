using System;
using System.IO;

namespace FluorineFx.IO
{
    /// <summary>
    /// Writes AAC audio chunks in the FLV audio-tag layout (a sound-format byte, then the AAC packet
    /// type: 0 for the AudioSpecificConfig, 1 for a raw frame) as a raw ADTS stream. The config has
    /// to come first; each frame after it gets a 7-byte ADTS header without CRC.
    /// </summary>
    public class AACWriter
    {
        private const int AdtsHeaderSize = 7;
        private readonly Stream _stream;
        private bool _configured;
        private int _profile;
        private int _frequencyIndex;
        private int _channels;

        public AACWriter(Stream stream)
        {
            _stream = stream;
        }

        /// <summary>
        /// Writes the size bytes of chunk that start at offset. ADTS frames carry no timestamp, so a
        /// player times them by their count and timeStamp is not written.
        /// </summary>
        public void WriteChunk(byte[] chunk, int size, int offset, uint timeStamp)
        {
            if (size < 2)
                throw new FormatException("An AAC chunk needs the sound-format and packet-type bytes.");
            if (chunk[offset + 1] == 0)
            {
                ReadConfig(chunk, offset + 2, size - 2);
                return;
            }
            if (!_configured)
                throw new InvalidOperationException("An AAC frame came before the decoder config.");

            int length = size - 2 + AdtsHeaderSize;
            if (length > 0x1FFF)
                throw new FormatException("The AAC frame is too long for an ADTS header.");
            byte[] header = new byte[AdtsHeaderSize];
            header[0] = 0xFF;
            header[1] = 0xF1; // sync word end, MPEG-4, layer 0, no CRC
            header[2] = (byte)((_profile << 6) | (_frequencyIndex << 2) | (_channels >> 2));
            header[3] = (byte)(((_channels & 3) << 6) | (length >> 11));
            header[4] = (byte)(length >> 3);
            header[5] = (byte)(((length & 7) << 5) | 0x1F); // buffer fullness 0x7FF: variable rate
            header[6] = 0xFC; // one raw data block
            _stream.Write(header, 0, AdtsHeaderSize);
            _stream.Write(chunk, offset + 2, size - 2);
        }

        private void ReadConfig(byte[] config, int offset, int size)
        {
            if (size < 2)
                throw new FormatException("The AudioSpecificConfig is too short.");
            int objectType = config[offset] >> 3;
            int frequencyIndex = ((config[offset] & 7) << 1) | (config[offset + 1] >> 7);
            // ADTS holds the object types 1 to 4 (profile = type - 1) and the indexed frequencies.
            if (objectType < 1 || objectType > 4 || frequencyIndex > 12)
                throw new NotSupportedException("ADTS cannot carry this AAC configuration.");
            _profile = objectType - 1;
            _frequencyIndex = frequencyIndex;
            _channels = (config[offset + 1] >> 3) & 0xF;
            _configured = true;
        }
    }
}
