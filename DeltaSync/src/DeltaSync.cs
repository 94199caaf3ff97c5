/*
 * Wraps librsync.net in a three-step rsync flow. A signature is computed from the old content, and
 * a delta is computed from that signature plus the new content. Applying the delta to the old
 * content then rebuilds the new content as a stream. Each step has overloads for a Stream, a
 * BraberiaFile, a path on disk or on an IFileSystem, an ASCII string and a byte array. The
 * overloads without settings share one set of defaults, and most overloads rewrap failures as a
 * plain Exception carrying only the original message.
 */
using DeltaSync.DornevioFile;
using System;
using System.IO;
using System.IO.Abstractions;
using System.Text;

namespace DeltaSync
{
    public static class DeltaSync
    {
        #region ComputeSignature

        public static BraberiaFileSignature ComputeSignature(Stream stream)
        {
            // Blake2 strong sums of 32 bytes per 2048-byte block: a 10,000-byte input gives five
            // block entries, four full blocks and a final one of 1,808 bytes. The same literal
            // defaults are repeated in every overload without settings, so changing them means
            // changing each copy.
            var settings = new librsync.net.SignatureJobSettings
            { MagicNumber = librsync.net.MagicNumber.Blake2Signature, BlockLength = 2048, StrongSumLength = 32 };

            return ComputeSignature(stream, settings);
        }
        public static BraberiaFileSignature ComputeSignature(Stream stream, librsync.net.SignatureJobSettings settings)
        {
            try
            {
                // The caller keeps ownership of the stream, which is read by librsync but not
                // disposed here; the result is drained into a byte array by the
                // BraberiaFileSignature constructor.
                return new BraberiaFileSignature(librsync.net.Librsync.ComputeSignature(stream, settings));
            }
            catch (Exception ex)
            {
                // Callers only ever see a plain Exception with the original message text, so
                // catching FileNotFoundException or IOException by type is not possible above this
                // layer.
                throw new Exception(ex.Message);
            }
        }

        public static BraberiaFileSignature ComputeSignature(BraberiaFile file)
        {
            var settings = new librsync.net.SignatureJobSettings
            { MagicNumber = librsync.net.MagicNumber.Blake2Signature, BlockLength = 2048, StrongSumLength = 32 };

            return ComputeSignature(file, settings);
        }
        public static BraberiaFileSignature ComputeSignature(BraberiaFile file, librsync.net.SignatureJobSettings settings)
        {
            Stream fileStream = null;

            try
            {
                // A BraberiaFile whose path did not exist when it was built holds an empty path, so
                // opening it throws, and that error is rethrown below as a plain Exception.
                fileStream = file.GetStream();
                // The whole signature is copied into bytes by the constructor before the finally
                // block disposes the file stream, so the returned object keeps no tie to the file.
                return new BraberiaFileSignature(librsync.net.Librsync.ComputeSignature(fileStream, settings));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                if (fileStream != null)
                    fileStream.Dispose();
            }
        }

        public static BraberiaFileSignature ComputeSignatureFromPath(string filePath)
        {
            var settings = new librsync.net.SignatureJobSettings
            { MagicNumber = librsync.net.MagicNumber.Blake2Signature, BlockLength = 2048, StrongSumLength = 32 };
            return ComputeSignatureFromPath(filePath, settings);
        }
        public static BraberiaFileSignature ComputeSignatureFromPath(string filePath, librsync.net.SignatureJobSettings settings)
        {
            FileStream fileStream = null;

            try
            {
                // FileMode.Open throws for a missing path, and that error reaches the caller as a
                // plain Exception with the same message.
                fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                // Failures inside ComputeSignature are already rewrapped there; the catch below
                // wraps them a second time, and the message text survives both layers unchanged.
                return ComputeSignature(fileStream, settings);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                if (fileStream != null)
                    fileStream.Dispose();
            }
        }
        public static BraberiaFileSignature ComputeSignatureFromPath(string filePath, IFileSystem fileSystem)
        {
            var settings = new librsync.net.SignatureJobSettings
            { MagicNumber = librsync.net.MagicNumber.Blake2Signature, BlockLength = 2048, StrongSumLength = 32 };
            return ComputeSignatureFromPath(filePath, fileSystem, settings);
        }
        public static BraberiaFileSignature ComputeSignatureFromPath(string filePath, IFileSystem fileSystem, librsync.net.SignatureJobSettings settings)
        {
            Stream fileStream = null;

            try
            {
                // Opening through the supplied IFileSystem lets an in-memory file system stand in
                // for the disk; the stream is still disposed in finally.
                fileStream = fileSystem.File.OpenRead(filePath);
                return ComputeSignature(fileStream, settings);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                if (fileStream != null)
                    fileStream.Dispose();
            }
        }

        public static BraberiaFileSignature ComputeSignatureFromString(string text)
        {
            var settings = new librsync.net.SignatureJobSettings
            { MagicNumber = librsync.net.MagicNumber.Blake2Signature, BlockLength = 2048, StrongSumLength = 32 };

            return ComputeSignatureFromString(text, settings);
        }
        public static BraberiaFileSignature ComputeSignatureFromString(string text, librsync.net.SignatureJobSettings settings)
        {
            MemoryStream memoryStream = null;

            try
            {
                // Encoding.ASCII turns every non-ASCII character into '?', so "café" and "cafè"
                // give the same bytes and the same signature. The string delta and apply overloads
                // use the same encoding, which keeps the three steps consistent.
                memoryStream = new MemoryStream(Encoding.ASCII.GetBytes(text));
                return ComputeSignature(memoryStream, settings);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                if (memoryStream != null)
                    memoryStream.Dispose();
            }
        }

        public static BraberiaFileSignature ComputeSignatureFromBytes(byte[] bytes)
        {
            var settings = new librsync.net.SignatureJobSettings
            { MagicNumber = librsync.net.MagicNumber.Blake2Signature, BlockLength = 2048, StrongSumLength = 32 };

            return ComputeSignatureFromBytes(bytes, settings);
        }
        public static BraberiaFileSignature ComputeSignatureFromBytes(byte[] bytes, librsync.net.SignatureJobSettings settings)
        {
            MemoryStream memoryStream = null;

            try
            {
                // The array is wrapped by the MemoryStream rather than copied, so it must not be
                // changed while the signature is being computed.
                memoryStream = new MemoryStream(bytes);
                return ComputeSignature(memoryStream, settings);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                if (memoryStream != null)
                    memoryStream.Dispose();
            }
        }

        #endregion

        #region ComputeDelta

        public static BraberiaFileDelta ComputeDelta(BraberiaFileSignature signature, Stream newStream)
        {
            // No settings are needed because block length and hash type are read from the header
            // inside signature.Signature. Unlike most overloads, exceptions here keep their
            // original type, and newStream is left open for the caller.
            return new BraberiaFileDelta(librsync.net.Librsync.ComputeDelta(new MemoryStream(signature.Signature), newStream));
        }
        public static BraberiaFileDelta ComputeDelta(BraberiaFileSignature signature, BraberiaFile newFile)
        {
            // The stream opened here from newFile is disposed once the delta has been built.
            using (var fileStream = newFile.GetStream())
            {
                // There is no catch here, so errors from opening or reading newFile keep their
                // original type.
                return new BraberiaFileDelta(librsync.net.Librsync.ComputeDelta(new MemoryStream(signature.Signature), fileStream));
            }
        }

        public static BraberiaFileDelta ComputeDeltaFromPath(BraberiaFileSignature signature, string newFilePath)
        {
            // This stream is built outside the try, so a null signature fails before the catch and
            // is not rewrapped.
            var signatureMemoryStream = new MemoryStream(signature.Signature);
            FileStream fileStream = null;

            try
            {
                fileStream = new FileStream(newFilePath, FileMode.Open, FileAccess.Read);
                // The delta is read fully into bytes by the BraberiaFileDelta constructor before
                // finally disposes the file stream.
                return new BraberiaFileDelta(librsync.net.Librsync.ComputeDelta(signatureMemoryStream, fileStream));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                if (fileStream != null)
                    fileStream.Dispose();
            }
        }
        public static BraberiaFileDelta ComputeDeltaFromPath(BraberiaFileSignature signature, string newFilePath, IFileSystem fileSystem)
        {
            var signatureMemoryStream = new MemoryStream(signature.Signature);
            Stream fileStream = null;

            try
            {
                fileStream = fileSystem.File.OpenRead(newFilePath);
                // The same flow as the disk overload, but the new file is opened through the
                // supplied IFileSystem.
                return new BraberiaFileDelta(librsync.net.Librsync.ComputeDelta(signatureMemoryStream, fileStream));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                if (fileStream != null)
                    fileStream.Dispose();
            }
        }

        public static BraberiaFileDelta ComputeDeltaFromString(BraberiaFileSignature signature, string newText)
        {
            var signatureMemoryStream = new MemoryStream(signature.Signature);
            MemoryStream textMemoryStream = null;

            try
            {
                // This must use the same encoding as ComputeSignatureFromString; otherwise the
                // bytes compared against the signature differ from the ones it was built from.
                textMemoryStream = new MemoryStream(Encoding.ASCII.GetBytes(newText));
                return new BraberiaFileDelta(librsync.net.Librsync.ComputeDelta(signatureMemoryStream, textMemoryStream));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                if (textMemoryStream != null)
                    textMemoryStream.Dispose();
            }
        }

        public static BraberiaFileDelta ComputeDeltaFromBytes(BraberiaFileSignature signature, byte[] newBytes)
        {
            var signatureMemoryStream = new MemoryStream(signature.Signature);
            MemoryStream bytesMemoryStream = null;

            try
            {
                bytesMemoryStream = new MemoryStream(newBytes);
                // When newBytes matches the bytes the signature came from, the delta holds mostly
                // references to existing blocks rather than literal data, so it stays small.
                return new BraberiaFileDelta(librsync.net.Librsync.ComputeDelta(signatureMemoryStream, bytesMemoryStream));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                if (bytesMemoryStream != null)
                    bytesMemoryStream.Dispose();
            }
        }

        #endregion

        #region GetChangesFrom

        public static Stream GetChangesFrom(Stream originalStream, BraberiaFileDelta delta)
        {
            // The delta's copy commands point at offsets in the content the signature was computed
            // from, so originalStream must hold exactly that content. Neither stream is disposed
            // here, and the result of ApplyDelta is returned unread.
            var deltaMemoryStream = new MemoryStream(delta.Delta);

            return librsync.net.Librsync.ApplyDelta(originalStream, deltaMemoryStream);
        }
        public static Stream GetChangesFrom(BraberiaFile originalFile, BraberiaFileDelta delta)
        {
            var deltaMemoryStream = new MemoryStream(delta.Delta);

            try
            {
                // The stream from GetStream is handed to ApplyDelta and not closed by this method.
                return librsync.net.Librsync.ApplyDelta(originalFile.GetStream(), deltaMemoryStream);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public static Stream GetChangesFromPath(string originalFilePath, BraberiaFileDelta delta)
        {
            var deltaMemoryStream = new MemoryStream(delta.Delta);
            try
            {
                // The FileStream opened here is passed straight to ApplyDelta and is not disposed
                // by this method.
                return librsync.net.Librsync.ApplyDelta(new FileStream(originalFilePath, FileMode.Open, FileAccess.Read), deltaMemoryStream);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        public static Stream GetChangesFromPath(string originalFilePath, BraberiaFileDelta delta, IFileSystem fileSystem)
        {
            var deltaMemoryStream = new MemoryStream(delta.Delta);
            try
            {
                return librsync.net.Librsync.ApplyDelta(fileSystem.File.OpenRead(originalFilePath), deltaMemoryStream);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public static Stream GetChangesFromString(string originalText, BraberiaFileDelta delta)
        {
            var deltaMemoryStream = new MemoryStream(delta.Delta);

            try
            {
                // The original text is encoded as ASCII, matching the string signature and delta
                // overloads.
                return librsync.net.Librsync.ApplyDelta(new MemoryStream(Encoding.ASCII.GetBytes(originalText)), deltaMemoryStream);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public static Stream GetChangesFromBytes(byte[] originalBytes, BraberiaFileDelta delta)
        {
            var deltaMemoryStream = new MemoryStream(delta.Delta);

            try
            {
                // The original bytes are wrapped without copying, so they must stay unchanged
                // while the returned stream is used.
                return librsync.net.Librsync.ApplyDelta(new MemoryStream(originalBytes), deltaMemoryStream);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        #endregion
    }
}
