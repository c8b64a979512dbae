/*
 * Writes an object into a CacheStream and reads it back from a stream.
 */
using System;
using System.IO;

namespace FenlaTra.Net
{
    public interface INetSerializable
    {
        void Serialize(CacheStream stream);
        void Deserialize(Stream stream);
    }
}
