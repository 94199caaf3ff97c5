using System;
using System.IO;

namespace DeltaSync.DornevioFile
{
    /// <summary>
    /// Contains a signature.
    /// </summary>
    public class BraberiaFileSignature
    {
        /// <summary>
        /// The signature of the file.
        /// </summary>
        public byte[] Signature { get { return _signature; } }

        /// <summary>
        /// Starts empty, so a signature built up through Append begins at zero bytes.
        /// </summary>
        private byte[] _signature = new byte[0];

        /// <summary>
        /// The size of the signature file.
        /// </summary>
        public long Size { get { return this._signature.Length; } }

        /// <summary>
        /// Constructor used when the signature is to be built up with Append.
        /// </summary>
        public BraberiaFileSignature()
        {
        }

        /// <summary>
        /// Constructor used when the entire signature is to be read from the stream.
        /// </summary>
        /// <param name="signature">The signature byte[].</param>
        public BraberiaFileSignature(byte[] signature)
        {
            // The array is stored without copying. Changes the caller makes to it later show up in
            // this signature.
            this._signature = signature;
        }

        /// <summary>
        /// Constructor used when the entire signature is to be read from the Stream.
        /// </summary>
        /// <param name="signature">The signature Stream.</param>
        public BraberiaFileSignature(Stream signature)
        {
            this._signature = StreamConverter.ToBytes(signature);
        }

        /// <summary>
        /// Appends an array of bytes to the end of BraberiaFileSignature.Signature.
        /// </summary>
        /// <param name="part">The byte[] that will be added to the end.</param>
        public void Append(byte[] part)
        {
            // Each Append creates a new array and copies both the existing bytes and the new part
            // into it.
            var newSignature = new byte[this._signature.Length + part.Length];
            Array.Copy(_signature, 0, newSignature, 0, _signature.Length);
            Array.Copy(part, 0, newSignature, this._signature.Length, part.Length);
            this._signature = newSignature;
        }

        /// <summary>
        /// Appends a Stream after converting it to bytes. This is added to the end of BraberiaFileSignature.Signature.
        /// </summary>
        /// <param name="part">The stream that will be added to the end.</param>
        public void Append(Stream part)
        {
            var bytes = StreamConverter.ToBytes(part);
            Append(bytes);
        }

    }
}
