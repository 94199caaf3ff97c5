using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;

namespace DeltaSync.DornevioFile
{
    /// <summary>
    /// This class handles a path in the user's PC and contains some file manipulation methods to help DeltaSync with
    /// the process of migrating the client's files.
    /// </summary>
    public class BraberiaFile
    {
        /// <summary>
        /// The IFileSystem instance to use on the file at _path.
        /// </summary>
        private readonly IFileSystem _FileSystem;

        /// <summary>
        /// The path of the file this instance is handling.
        /// </summary>
        private readonly string _path = string.Empty;

        /// <summary>
        /// Gets the length of the file at _path.
        /// </summary>
        public long Lenght
        {
            get
            {
                // -1 means there is no file: either the path did not exist when this was built, or
                // the length lookup failed.
                if (string.IsNullOrEmpty(_path))
                    return -1;

                try
                {
                    return this._FileSystem.FileInfo.FromFileName(_path).Length;
                }
                catch
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// List of lines to append to the file at Save call.
        /// </summary>
        private readonly List<string> _LinesToAppend = new List<string>();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="path">The path of the file this instance will be handling.</param>
        public BraberiaFile(string path)
        {
            _FileSystem = new FileSystem();

            // The path is kept only if the file exists at construction time. Otherwise it stays
            // empty, and every later read or write on it throws.
            if (_FileSystem.File.Exists(path))
                _path = path;
        }

        /// <summary>
        /// Constructor for replaceable IFileSystem (used for testing).
        /// </summary>
        /// <param name="path">The path of the file this instance will be handling.</param>
        /// <param name="fileSystem">The IFileSystem implementation to use.</param>
        public BraberiaFile(string path, IFileSystem fileSystem)
        {
            _FileSystem = fileSystem;

            if (_FileSystem.File.Exists(path))
                _path = path;
        }

        #region GetContent

        /// <summary>
        /// Gets the path of the file this instance is managing.
        /// Returns an empty string if the file does not exist.
        /// </summary>
        /// <returns>The string representation of the path.</returns>
        public string GetPath()
        {
            return _path;
        }

        /// <summary>
        /// Gets a string representation of the file at _path.
        /// </summary>
        /// <returns>The entire string content.</returns>
        public string GetText()
        {
            return _FileSystem.File.ReadAllText(this._path);
        }

        /// <summary>
        /// Gets the bytes of the content of the file.
        /// </summary>
        /// <returns>The entire byte[] content.</returns>
        public byte[] GetBytes()
        {
            return _FileSystem.File.ReadAllBytes(this._path);
        }

        /// <summary>
        /// Gets a list of strings of the file at _path. Every time an '\n' is reached, the next character starts a new string item in the list.
        /// </summary>
        /// <returns>The entire content as a List<string>. Each item on the list represents a line.</returns>
        public List<string> GetLines()
        {
            return _FileSystem.File.ReadAllLines(this._path).ToList();
        }

        /// <summary>
        /// Gets the Stream of the file at _path.
        /// </summary>
        /// <returns>The Stream opened at _path.</returns>
        public Stream GetStream()
        {
            return _FileSystem.File.OpenRead(this._path);
        }
        #endregion

        #region Save
        /// <summary>
        /// Does not perform any actions on the file at _path unless the Flush method is called. Useful when actions must be
        /// done before applying them to the file.
        /// </summary>
        /// <param name="text">The text to append.</param>
        public void Append(string text)
        {
            // Text is only queued here, with no newline added. It is written on the next Flush.
            _LinesToAppend.Add(text);
        }

        /// <summary>
        /// Does not perform any actions on the file at _path unless the Flush method is called. Useful when actions mut be
        /// done before applying them to the file.
        /// </summary>
        /// <param name="line">The line to append.</param>
        public void Appendline(string line)
        {
            _LinesToAppend.Add(line + Environment.NewLine);
        }

        /// <summary>
        /// Appends a text to the end of the file at _path, after the current content.
        /// </summary>
        /// <param name="text">The text to append.</param>
        public void AppendAndApply(string text)
        {
            using (StreamWriter sw = this._FileSystem.File.AppendText(this._path))
            {
                sw.Write(text);
            }
        }

        /// <summary>
        /// Appends a text to the end of the file at _path. It adds it to the current content, and creates a new line with the
        /// added content.
        /// </summary>
        /// <param name="line">The text to append.</param>
        public void AppendAndApplyLine(string line)
        {
            using (StreamWriter sw = this._FileSystem.File.AppendText(this._path))
            {
                sw.WriteLine(line);
            }
        }

        /// <summary>
        /// Appends the lines from _LinesToAppend to the end of the file at _path.
        /// </summary>
        public void Flush()
        {
            using (StreamWriter sw = this._FileSystem.File.AppendText(this._path))
            {
                // The queued pieces are joined in the order they were added, then the queue is
                // cleared. If the write throws, the queue is kept for the next Flush.
                sw.Write(this._LinesToAppend.Aggregate(string.Empty, (current, next) => current + next));

                _LinesToAppend.Clear();
            }
        }

        /// <summary>
        /// Saves the passed text to _path, overwriting anything that might have been stored previously.
        /// </summary>
        /// <param name="text">The string to save.</param>
        /// <returns>True if the operation succeeded, false otherwise.</returns>
        public bool Save(string text)
        {
            try
            {
                this._FileSystem.File.WriteAllText(this._path, text);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Saves the passed Stream to _path, overwriting anything that might have been stored previously.
        /// </summary>
        /// <param name="stream">The Stream to save.</param>
        /// <returns>True if the operation succeeded, false otherwise.</returns>
        public bool Save(Stream stream)
        {
            try
            {
                // The stream is written out as ASCII text, so bytes above 127 become '?'. Use
                // Save(byte[]) for binary content.
                var text = StreamConverter.ToString(stream);
                this._FileSystem.File.WriteAllText(this._path, text);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Saves the passed byte[] to _path, overwriting anything that might have been stored previously.
        /// </summary>
        /// <param name="bytes">The byte[] to save.</param>
        /// <returns>True if the operation succeeded, false otherwise.</returns>
        public bool Save(byte[] bytes)
        {
            try
            {
                this._FileSystem.File.WriteAllBytes(this._path, bytes);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
    }
}
