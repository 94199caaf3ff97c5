// Stand-in for librsync.net's Librsync class (package not served): ComputeSignature, ComputeDelta and ApplyDelta
// as DeltaSync calls them. Written from those callers with its own byte layout (not librsync's):
//   signature = magic, block length, strong sum length, old length, then per block: weak sum, strong sum (Blake2b);
//   delta     = delta magic, then commands: 1 = literal (length, bytes), 2 = copy (old offset, length), 0 = end.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Konscious.Security.Cryptography;

namespace librsync.net
{
    /// <summary>
    /// Signatures and deltas made here can only be read back by this same class. ComputeSignature's
    /// output, together with the new content, goes to ComputeDelta. Its delta, together with the
    /// same old content, goes to ApplyDelta. Each method reads its inputs into memory and builds
    /// its whole result before returning. The result comes back as a MemoryStream already set to
    /// position 0, so a caller can pass one method's result straight to the next.
    /// </summary>
    public static class Librsync
    {
        private const int DeltaMagic = 0x72730236;

        /// <summary>Reads the old content to its end and returns its signature, positioned at 0.</summary>
        public static Stream ComputeSignature(Stream inputFile, SignatureJobSettings settings)
        {
            if (settings.MagicNumber != MagicNumber.Blake2Signature)
                throw new NotSupportedException("Unsupported signature kind " + settings.MagicNumber);
            if (settings.BlockLength <= 0 || settings.StrongSumLength <= 0 || settings.StrongSumLength > 64)
                throw new ArgumentException("Invalid signature settings");
            var data = ReadAll(inputFile);
            var output = new MemoryStream();
            var writer = new BinaryWriter(output);
            writer.Write((int)settings.MagicNumber);
            writer.Write(settings.BlockLength);
            writer.Write(settings.StrongSumLength);
            writer.Write((long)data.Length);
            for (int offset = 0; offset < data.Length; offset += settings.BlockLength)
            {
                int length = Math.Min(settings.BlockLength, data.Length - offset);
                writer.Write(WeakSum(data, offset, length));
                writer.Write(StrongSum(data, offset, length, settings.StrongSumLength));
            }
            writer.Flush();
            output.Position = 0;
            return output;
        }

        /// <summary>Returns the commands that rebuild the new content from the old content the signature describes.</summary>
        public static Stream ComputeDelta(Stream signature, Stream newFile)
        {
            var reader = new BinaryReader(signature);
            if (reader.ReadInt32() != (int)MagicNumber.Blake2Signature)
                throw new InvalidDataException("Not a signature");
            int blockLength = reader.ReadInt32(), strongLength = reader.ReadInt32();
            long oldLength = reader.ReadInt64();
            if (blockLength <= 0 || strongLength <= 0 || oldLength < 0)
                throw new InvalidDataException("Corrupt signature header");
            long blockCount = (oldLength + blockLength - 1) / blockLength;
            var blocks = new Dictionary<uint, List<KeyValuePair<long, byte[]>>>();
            for (long i = 0; i < blockCount; i++)
            {
                uint weak = reader.ReadUInt32();
                byte[] strong = reader.ReadBytes(strongLength);
                if (strong.Length != strongLength)
                    throw new EndOfStreamException("Signature is truncated");
                if (!blocks.TryGetValue(weak, out var list))
                    blocks[weak] = list = new List<KeyValuePair<long, byte[]>>();
                list.Add(new KeyValuePair<long, byte[]>(i, strong));
            }

            var data = ReadAll(newFile);
            var delta = new DeltaWriter();
            int lastLength = (int)(oldLength - (blockCount - 1) * blockLength);
            int pos = 0, literalStart = 0;
            uint sum = data.Length >= blockLength ? WeakSum(data, 0, blockLength) : 0;
            while (pos + blockLength <= data.Length)
            {
                long block = Find(blocks, sum, data, pos, blockLength, strongLength, blockCount, lastLength, blockLength);
                if (block >= 0)
                {
                    delta.Literal(data, literalStart, pos - literalStart);
                    delta.Copy(block * blockLength, blockLength);
                    pos += blockLength;
                    literalStart = pos;
                    if (pos + blockLength <= data.Length)
                        sum = WeakSum(data, pos, blockLength);
                    continue;
                }
                if (pos + blockLength < data.Length)
                    sum = Roll(sum, data[pos], data[pos + blockLength], blockLength);
                pos++;
            }
            // The old content's short last block can only match the end of the new content.
            int tail = data.Length - lastLength;
            if (blockCount > 0 && lastLength < blockLength && tail >= literalStart && lastLength > 0
                && Find(blocks, WeakSum(data, tail, lastLength), data, tail, lastLength, strongLength, blockCount, lastLength, blockLength) == blockCount - 1)
            {
                delta.Literal(data, literalStart, tail - literalStart);
                delta.Copy((blockCount - 1) * blockLength, lastLength);
                literalStart = data.Length;
            }
            delta.Literal(data, literalStart, data.Length - literalStart);
            return delta.Finish();
        }

        /// <summary>Rebuilds the new content from the old content (read by offset, so it must seek) and a delta.</summary>
        public static Stream ApplyDelta(Stream inputFile, Stream delta)
        {
            var reader = new BinaryReader(delta);
            if (reader.ReadInt32() != DeltaMagic)
                throw new InvalidDataException("Not a delta");
            var output = new MemoryStream();
            for (byte command = reader.ReadByte(); command != 0; command = reader.ReadByte())
            {
                if (command == 1)
                {
                    int length = reader.ReadInt32();
                    byte[] literal = reader.ReadBytes(length);
                    if (literal.Length != length)
                        throw new EndOfStreamException("Delta is truncated");
                    output.Write(literal, 0, length);
                }
                else if (command == 2)
                {
                    long offset = reader.ReadInt64();
                    int length = reader.ReadInt32();
                    var buffer = new byte[length];
                    inputFile.Position = offset;
                    int read = 0, n;
                    while (read < length && (n = inputFile.Read(buffer, read, length - read)) > 0)
                        read += n;
                    if (read != length)
                        throw new EndOfStreamException("Delta copies past the end of the old content");
                    output.Write(buffer, 0, length);
                }
                else
                    throw new InvalidDataException("Unknown delta command " + command);
            }
            output.Position = 0;
            return output;
        }

        private static long Find(Dictionary<uint, List<KeyValuePair<long, byte[]>>> blocks, uint weak, byte[] data, int offset,
            int length, int strongLength, long blockCount, int lastLength, int blockLength)
        {
            if (!blocks.TryGetValue(weak, out var list))
                return -1;
            byte[] strong = null;
            foreach (var block in list)
            {
                int size = block.Key == blockCount - 1 ? lastLength : blockLength;
                if (size != length)
                    continue;
                strong = strong ?? StrongSum(data, offset, length, strongLength);
                if (strong.SequenceEqual(block.Value))
                    return block.Key;
            }
            return -1;
        }

        // Rolling checksum: a = sum of bytes, b = sum of bytes weighted by their distance to the window end.
        private static uint WeakSum(byte[] data, int offset, int length)
        {
            uint a = 0, b = 0;
            for (int i = 0; i < length; i++)
            {
                a += data[offset + i];
                b += (uint)(length - i) * data[offset + i];
            }
            return (a & 0xffff) | (b << 16);
        }

        private static uint Roll(uint sum, byte outByte, byte inByte, int length)
        {
            uint a = (sum & 0xffff) - outByte + inByte;
            uint b = (sum >> 16) - (uint)length * outByte + a;
            return (a & 0xffff) | (b << 16);
        }

        private static byte[] StrongSum(byte[] data, int offset, int length, int strongLength)
        {
            using (var blake = new HMACBlake2B(strongLength * 8))
                return blake.ComputeHash(data, offset, length);
        }

        private static byte[] ReadAll(Stream stream)
        {
            var memory = new MemoryStream();
            stream.CopyTo(memory);
            return memory.ToArray();
        }

        private class DeltaWriter
        {
            private readonly MemoryStream _output = new MemoryStream();
            private readonly BinaryWriter _writer;
            private long _copyOffset = -1;
            private int _copyLength;

            public DeltaWriter()
            {
                _writer = new BinaryWriter(_output);
                _writer.Write(DeltaMagic);
            }

            public void Literal(byte[] data, int offset, int length)
            {
                if (length == 0)
                    return;
                FlushCopy();
                _writer.Write((byte)1);
                _writer.Write(length);
                _writer.Write(data, offset, length);
            }

            // Copies of consecutive old blocks are merged into one command.
            public void Copy(long offset, int length)
            {
                if (_copyOffset >= 0 && _copyOffset + _copyLength == offset && _copyLength <= int.MaxValue - length)
                {
                    _copyLength += length;
                    return;
                }
                FlushCopy();
                _copyOffset = offset;
                _copyLength = length;
            }

            public Stream Finish()
            {
                FlushCopy();
                _writer.Write((byte)0);
                _writer.Flush();
                _output.Position = 0;
                return _output;
            }

            private void FlushCopy()
            {
                if (_copyOffset < 0)
                    return;
                _writer.Write((byte)2);
                _writer.Write(_copyOffset);
                _writer.Write(_copyLength);
                _copyOffset = -1;
            }
        }
    }
}
