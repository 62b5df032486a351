namespace FluorineFx.IO
{
    /// <summary>
    /// A chunk of a media stream in the FLV tag layout, with its time in milliseconds.
    /// </summary>
    public interface ITag
    {
        byte[] Body { get; }
        int BodySize { get; }
        int Timestamp { get; }
    }
}
