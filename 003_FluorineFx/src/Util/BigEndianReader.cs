using System.IO;

namespace FluorineFx.Util
{
    /// <summary>
    /// A BinaryReader for the network (big-endian) byte order of MP4 boxes.
    /// </summary>
    public class BigEndianReader : BinaryReader
    {
        public BigEndianReader(Stream input)
            : base(input)
        {
        }

        public override ushort ReadUInt16()
        {
            byte[] b = ReadExactly(2);
            return (ushort)((b[0] << 8) | b[1]);
        }

        public override uint ReadUInt32()
        {
            byte[] b = ReadExactly(4);
            return ((uint)b[0] << 24) | ((uint)b[1] << 16) | ((uint)b[2] << 8) | b[3];
        }

        public override ulong ReadUInt64()
        {
            ulong high = ReadUInt32();
            return (high << 32) | ReadUInt32();
        }

        public byte[] ReadExactly(int count)
        {
            byte[] b = ReadBytes(count);
            if (b.Length < count)
                throw new EndOfStreamException();
            return b;
        }
    }
}
