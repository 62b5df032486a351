using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FluorineFx.Util;

namespace FluorineFx.IO.Mp4
{
    /// <summary>
    /// Reads the AAC audio track of an MP4 file from its sample tables (stsd/esds, stts, stsc, stsz,
    /// stco or co64). ReadAudioFrame hands on the track's AudioSpecificConfig first, then each frame
    /// in order, in the FLV audio-tag layout that AACWriter reads; it returns null at the end.
    /// A stream without a moov box, or without an AAC audio track, throws a FormatException.
    /// </summary>
    public class Mp4Reader
    {
        private const byte AacSoundFormat = 0xAF; // AAC, 44 kHz, 16 bit, stereo: as FLV always marks AAC
        private const byte AacConfig = 0;
        private const byte AacRaw = 1;

        private readonly Stream _stream;
        private readonly BigEndianReader _reader;
        private byte[] _decoderConfig;
        private uint _timeScale;
        private readonly List<long> _offsets = new List<long>();
        private readonly List<int> _sizes = new List<int>();
        private readonly List<int> _timestamps = new List<int>();
        private int _next = -1;

        private class Box
        {
            public string Type;
            public long Body;
            public long End;
        }

        public Mp4Reader(Stream stream)
        {
            _stream = stream;
            _reader = new BigEndianReader(stream);
            Box moov = Find(ReadBoxes(0, stream.Length), "moov");
            if (moov == null)
                throw new FormatException("Not an MP4 file: there is no moov box.");
            foreach (Box trak in ReadBoxes(moov.Body, moov.End))
            {
                if (trak.Type == "trak" && ReadAudioTrack(trak))
                    return;
            }
            throw new FormatException("The MP4 file has no AAC audio track.");
        }

        public ITag ReadAudioFrame()
        {
            if (_next < 0)
            {
                _next = 0;
                return MakeTag(AacConfig, _decoderConfig, 0);
            }
            if (_next >= _offsets.Count)
                return null;
            _stream.Position = _offsets[_next];
            byte[] frame = _reader.ReadExactly(_sizes[_next]);
            int timestamp = _timestamps[_next];
            _next++;
            return MakeTag(AacRaw, frame, timestamp);
        }

        private static ITag MakeTag(byte packetType, byte[] data, int timestamp)
        {
            byte[] body = new byte[data.Length + 2];
            body[0] = AacSoundFormat;
            body[1] = packetType;
            Buffer.BlockCopy(data, 0, body, 2, data.Length);
            return new Tag(body, timestamp);
        }

        private List<Box> ReadBoxes(long start, long end)
        {
            List<Box> boxes = new List<Box>();
            long position = start;
            while (position + 8 <= end)
            {
                _stream.Position = position;
                long size = _reader.ReadUInt32();
                Box box = new Box();
                box.Type = Encoding.UTF8.GetString(_reader.ReadExactly(4), 0, 4);
                box.Body = position + 8;
                if (size == 1)
                {
                    size = (long)_reader.ReadUInt64();
                    box.Body += 8;
                }
                else if (size == 0)
                {
                    size = end - position;
                }
                if (size < box.Body - position || position + size > end)
                    throw new FormatException("Not an MP4 file: a box does not fit its parent.");
                box.End = position + size;
                boxes.Add(box);
                position = box.End;
            }
            return boxes;
        }

        private static Box Find(List<Box> boxes, string type)
        {
            foreach (Box box in boxes)
            {
                if (box.Type == type)
                    return box;
            }
            return null;
        }

        private Box Child(Box parent, string type)
        {
            Box box = parent == null ? null : Find(ReadBoxes(parent.Body, parent.End), type);
            if (box == null)
                throw new FormatException("The MP4 track has no " + type + " box.");
            return box;
        }

        private bool ReadAudioTrack(Box trak)
        {
            Box mdia = Child(trak, "mdia");
            _stream.Position = Child(mdia, "hdlr").Body + 8;
            if (Encoding.UTF8.GetString(_reader.ReadExactly(4), 0, 4) != "soun")
                return false;
            Box stbl = Child(Child(mdia, "minf"), "stbl");
            _decoderConfig = ReadDecoderConfig(Child(stbl, "stsd"));
            if (_decoderConfig == null)
                return false;

            Box mdhd = Child(mdia, "mdhd");
            _stream.Position = mdhd.Body;
            int version = _reader.ReadByte();
            _stream.Position = mdhd.Body + (version == 1 ? 20 : 12);
            _timeScale = _reader.ReadUInt32();

            ReadSampleSizes(Child(stbl, "stsz"));
            ReadSampleOffsets(stbl);
            ReadTimestamps(Child(stbl, "stts"));
            return true;
        }

        /// <summary>
        /// Returns the AudioSpecificConfig of an mp4a sample entry, or null for another codec.
        /// </summary>
        private byte[] ReadDecoderConfig(Box stsd)
        {
            List<Box> entries = ReadBoxes(stsd.Body + 8, stsd.End);
            if (entries.Count == 0 || entries[0].Type != "mp4a")
                return null;
            Box entry = entries[0];
            _stream.Position = entry.Body + 8;
            int soundVersion = _reader.ReadUInt16();
            long children = entry.Body + 28 + (soundVersion == 1 ? 16 : soundVersion == 2 ? 36 : 0);
            Box esds = Find(ReadBoxes(children, entry.End), "esds");
            if (esds == null)
                return null;

            _stream.Position = esds.Body + 4;
            while (_stream.Position < esds.End)
            {
                int tag = _reader.ReadByte();
                int length = ReadDescriptorLength();
                if (tag == 3)
                {
                    // ES_Descriptor: ES_ID, flags, then the optional fields that the flags name.
                    _reader.ReadUInt16();
                    int flags = _reader.ReadByte();
                    if ((flags & 0x80) != 0)
                        _reader.ReadUInt16();
                    if ((flags & 0x40) != 0)
                        _reader.ReadExactly(_reader.ReadByte());
                    if ((flags & 0x20) != 0)
                        _reader.ReadUInt16();
                }
                else if (tag == 4)
                {
                    // DecoderConfigDescriptor: the fixed fields come before DecoderSpecificInfo.
                    _reader.ReadExactly(13);
                }
                else if (tag == 5)
                {
                    return _reader.ReadExactly(length);
                }
                else
                {
                    _reader.ReadExactly(length);
                }
            }
            return null;
        }

        private int ReadDescriptorLength()
        {
            int length = 0;
            for (int i = 0; i < 4; i++)
            {
                int b = _reader.ReadByte();
                length = (length << 7) | (b & 0x7F);
                if ((b & 0x80) == 0)
                    break;
            }
            return length;
        }

        private void ReadSampleSizes(Box stsz)
        {
            _stream.Position = stsz.Body + 4;
            uint sampleSize = _reader.ReadUInt32();
            uint count = _reader.ReadUInt32();
            for (uint i = 0; i < count; i++)
                _sizes.Add((int)(sampleSize != 0 ? sampleSize : _reader.ReadUInt32()));
        }

        private void ReadSampleOffsets(Box stbl)
        {
            Box co64 = Find(ReadBoxes(stbl.Body, stbl.End), "co64");
            Box stco = co64 ?? Child(stbl, "stco");
            _stream.Position = stco.Body + 4;
            long[] chunkOffsets = new long[_reader.ReadUInt32()];
            for (int i = 0; i < chunkOffsets.Length; i++)
                chunkOffsets[i] = co64 != null ? (long)_reader.ReadUInt64() : _reader.ReadUInt32();

            Box stsc = Child(stbl, "stsc");
            _stream.Position = stsc.Body + 4;
            uint[] firstChunks = new uint[_reader.ReadUInt32()];
            uint[] samplesPerChunk = new uint[firstChunks.Length];
            for (int i = 0; i < firstChunks.Length; i++)
            {
                firstChunks[i] = _reader.ReadUInt32();
                samplesPerChunk[i] = _reader.ReadUInt32();
                _reader.ReadUInt32(); // sample description index
            }

            int sample = 0;
            int run = 0;
            for (int chunk = 0; chunk < chunkOffsets.Length && sample < _sizes.Count; chunk++)
            {
                while (run + 1 < firstChunks.Length && firstChunks[run + 1] <= chunk + 1)
                    run++;
                long offset = chunkOffsets[chunk];
                for (uint i = 0; run < firstChunks.Length && i < samplesPerChunk[run] && sample < _sizes.Count; i++)
                {
                    _offsets.Add(offset);
                    offset += _sizes[sample++];
                }
            }
            if (_offsets.Count < _sizes.Count)
                throw new FormatException("The MP4 chunk tables hold fewer samples than stsz.");
        }

        private void ReadTimestamps(Box stts)
        {
            _stream.Position = stts.Body + 4;
            uint entries = _reader.ReadUInt32();
            long time = 0;
            for (uint e = 0; e < entries && _timestamps.Count < _sizes.Count; e++)
            {
                uint count = _reader.ReadUInt32();
                uint delta = _reader.ReadUInt32();
                for (uint i = 0; i < count && _timestamps.Count < _sizes.Count; i++)
                {
                    _timestamps.Add((int)(time * 1000 / _timeScale));
                    time += delta;
                }
            }
            if (_timestamps.Count < _sizes.Count)
                throw new FormatException("The MP4 time table holds fewer samples than stsz.");
        }
    }
}
