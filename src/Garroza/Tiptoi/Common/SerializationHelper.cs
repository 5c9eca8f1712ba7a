/*
 * Each write fills a fresh buffer of exactly the value's size and writes all of it. An int
 * therefore always takes 4 bytes and a long 8, so 1 as an int is written as 01 00 00 00. Reads
 * must follow the same order and types as the writes.
 */
using System.Buffers.Binary;
using System.IO;

namespace Garroza.Tiptoi.Common
{
    /// <summary>
    /// Reads and writes ints and longs as little-endian bytes; reading past the end throws
    /// EndOfStreamException.
    /// </summary>
    public static class SerializationHelper
    {
        public static void WriteIntToStream(Stream stream, int value)
        {
            var bytes = new byte[sizeof(int)];
            BinaryPrimitives.WriteInt32LittleEndian(bytes, value);
            stream.Write(bytes, 0, bytes.Length);
        }

        public static void WriteLongToStream(Stream stream, long value)
        {
            var bytes = new byte[sizeof(long)];
            BinaryPrimitives.WriteInt64LittleEndian(bytes, value);
            stream.Write(bytes, 0, bytes.Length);
        }

        public static int ReadIntFromStream(Stream stream)
        {
            return BinaryPrimitives.ReadInt32LittleEndian(ReadBytes(stream, sizeof(int)));
        }

        public static long ReadLongFromStream(Stream stream)
        {
            return BinaryPrimitives.ReadInt64LittleEndian(ReadBytes(stream, sizeof(long)));
        }

        /// <summary>
        /// ReadExactly waits for all count bytes instead of accepting a short read, as plain
        /// Stream.Read may.
        /// </summary>
        private static byte[] ReadBytes(Stream stream, int count)
        {
            var bytes = new byte[count];
            stream.ReadExactly(bytes, 0, count);
            return bytes;
        }
    }
}
