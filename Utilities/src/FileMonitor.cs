/*
 * Polls one file's last-write time once a second on a thread-pool timer and raises FileModified
 * with the new UTC timestamp whenever it differs from the last one seen. The constructor records
 * the starting timestamp, so only changes made after construction fire the event. Start and Stop
 * create and dispose the timer.
 */
using System;
using System.IO;
using System.Threading;
using Utilities;

namespace Utilities
{
    public class FileMonitor
    {
        private readonly string _filePath;
        private DateTime _lastModified;
        private System.Threading.Timer _timer;

        public FileMonitor(string filePath)
        {
            _filePath = filePath;
            // Initialize the last modified timestamp
            _lastModified = File.GetLastWriteTimeUtc(_filePath);
        }

        public void Start()
        {
            // Start a timer that checks the file every second
            _timer = new System.Threading.Timer(CheckFileModification, null, 0, 1000);
        }

        public void Stop()
        {
            _timer?.Dispose();
        }

        private void CheckFileModification(object state)
        {
            var lastWrite = File.GetLastWriteTimeUtc(_filePath);
            // Any difference counts, so a timestamp moving backwards also raises the event.
            // Handlers run on a thread-pool thread.
            if (lastWrite != _lastModified)
            {
                _lastModified = lastWrite;
                OnFileModified(_lastModified);
            }
        }

        // Event to notify when the file has been modified
        public event EventHandler<DateTime> FileModified;

        private void OnFileModified(DateTime lastChanged)
        {
            FileModified?.Invoke(this, lastChanged);
        }
    }
}
