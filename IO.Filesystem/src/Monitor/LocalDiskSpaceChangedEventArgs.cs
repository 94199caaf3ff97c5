namespace IO.filesystem.Monitor
{
    using System;
    using System.Collections.Generic;

    public class LocalDiskSpaceChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the affected location.
        /// </summary>
        /// <value>
        /// The affected location.
        /// </value>
        public List<string> AffectedLocations
        {
            get;set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [threshold reached].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [threshold reached]; otherwise, <c>false</c>.
        /// </value>
        public bool ThresholdReached
        {
            get; set;
        }

        /// <summary>
        /// Gets the physical root.
        /// </summary>
        /// <value>
        /// The physical root.
        /// </value>
        public string DiskRoot
        {
            get; set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalDiskSpaceChangedEventArgs"/> class.
        /// </summary>
        /// <param name="affectedLocation">The affected location.</param>
        /// <param name="thresholdReached">if set to <c>true</c> [threshold reached].</param>
        /// <param name="diskRoot">The physical root.</param>
        public LocalDiskSpaceChangedEventArgs(List<string> affectedLocation, bool thresholdReached, string diskRoot)
        {
            AffectedLocations = affectedLocation;
            ThresholdReached = thresholdReached;
            DiskRoot = diskRoot;
        }
    }
}
