using System.IO;

namespace IO
{
    /// <summary>
    /// Data that writes itself to and reads itself back from a binary stream, in the same layout.
    /// </summary>
    public interface ISerializable
    {
        void WriteToStream(BinaryWriter bw);

        void ReadFromStream(BinaryReader br);
    }
}
