namespace FluorineFx.IO
{
    public class Tag : ITag
    {
        private readonly byte[] _body;
        private readonly int _timestamp;

        public Tag(byte[] body, int timestamp)
        {
            _body = body;
            _timestamp = timestamp;
        }

        public byte[] Body
        {
            get { return _body; }
        }

        public int BodySize
        {
            get { return _body.Length; }
        }

        public int Timestamp
        {
            get { return _timestamp; }
        }
    }
}
