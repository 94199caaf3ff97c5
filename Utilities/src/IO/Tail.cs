using System;
using System.IO;
using System.Text;
using System.Threading;

namespace Utilities.IO
{
    /// <summary>Written from its callers (068 ActivityController): the text a Tail saw appended.</summary>
    public class TailEventArgs : EventArgs
    {
        public TailEventArgs(string pTail)
        {
            Tail = pTail;
        }

        public string Tail { get; }
    }

    /// <summary>
    /// Written from its callers (068 ActivityController): follows a (log) file like "tail -f". After run,
    /// text appended to the file is raised through the tail event; a file that shrank is read from the start.
    /// </summary>
    public class Tail
    {
        private const int PollMilliseconds = 500;
        private readonly string _strFile;
        private readonly object _lock = new object();
        private long _lngPosition;
        private Timer _objTimer;

        public event TailEventHandler tail;

        public Tail(string pFile)
        {
            _strFile = pFile;
        }

        public void run()
        {
            lock (_lock)
            {
                _lngPosition = File.Exists(_strFile) ? new FileInfo(_strFile).Length : 0;
                _objTimer?.Dispose();
                _objTimer = new Timer(poll, null, PollMilliseconds, PollMilliseconds);
            }
        }

        public void stop()
        {
            lock (_lock)
            {
                _objTimer?.Dispose();
                _objTimer = null;
            }
        }

        private void poll(object pState)
        {
            string text;
            lock (_lock)
            {
                if (_objTimer == null || !File.Exists(_strFile))
                    return;
                using (var stream = new FileStream(_strFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                {
                    if (stream.Length < _lngPosition)
                        _lngPosition = 0;
                    if (stream.Length == _lngPosition)
                        return;
                    stream.Seek(_lngPosition, SeekOrigin.Begin);
                    var bytes = new byte[stream.Length - _lngPosition];
                    int read = stream.Read(bytes, 0, bytes.Length);
                    _lngPosition += read;
                    text = Encoding.UTF8.GetString(bytes, 0, read);
                }
            }
            tail?.Invoke(this, new TailEventArgs(text));
        }
    }

    /// <summary>Written from its callers (068 SyncProblemTask): file name parts of a path.</summary>
    public static class Path
    {
        public static string getFileName(string pPath) => System.IO.Path.GetFileName(pPath);
        public static string getFileNameWithoutExtension(string pPath) => System.IO.Path.GetFileNameWithoutExtension(pPath);
        public static string getExtension(string pPath) => System.IO.Path.GetExtension(pPath);
    }
}
