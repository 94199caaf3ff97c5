using System;
using System.IO;

namespace DeltaSync.DornevioFile
{
    /// <summary>
    /// Contains a delta.
    /// </summary>
    public class BraberiaFileDelta
    {
        /// <summary>
        /// The delta stored here.
        /// </summary>
        public byte[] Delta { get { return _delta; } }
        /// <summary>
        /// Never null after the parameterless constructor, so Size and Append work on an empty
        /// delta.
        /// </summary>
        private byte[] _delta = new byte[0];

        /// <summary>
        /// The size of the delta.
        /// </summary>
        public long Size { get { return this.Delta.Length; } }

        /// <summary>
        /// Constructor used when the delta is to be built up with Append.
        /// </summary>
        public BraberiaFileDelta()
        {
        }

        /// <summary>
        /// Constructor used when the entire delta is to be be read from the stream.
        /// </summary>
        /// <param name="delta">The byte[] containing the entire delta.</param>
        public BraberiaFileDelta(byte[] delta)
        {
            // The array is stored as given, not copied. A null array here makes Size throw.
            this._delta = delta;
        }

        /// <summary>
        /// Constructor used when the entire delta is to be be read from the stream.
        /// </summary>
        /// <param name="delta">The Stream containing the entire delta.</param>
        public BraberiaFileDelta(Stream delta)
        {
            this._delta = StreamConverter.ToBytes(delta);
        }

        /// <summary>
        /// Appends an array of bytes to the end of BraberiaFileDelta.Delta.
        /// </summary>
        /// <param name="part">The byte[] that will be added to the end.</param>
        public void Append(byte[] part)
        {
            // Each Append allocates a new array and copies everything across. Adding n pieces this
            // way costs time that grows with the square of n.
            var newDelta = new byte[this._delta.Length + part.Length];
            Array.Copy(_delta, 0, newDelta, 0, _delta.Length);
            Array.Copy(part, 0, newDelta, this._delta.Length, part.Length);
            this._delta = newDelta;
        }

        /// <summary>
        /// Appends a Stream after converting it to bytes. This is added to the end of BraberiaFileDelta.Delta.
        /// </summary>
        /// <param name="part">The Stream that will be added to the end.</param>
        public void Append(Stream part)
        {
            var bytes = StreamConverter.ToBytes(part);
            this.Append(bytes);
        }
    }
}
