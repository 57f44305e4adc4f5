using System;

namespace Aztec.Objects
{
    /// <summary>
    /// Event data for a dialog box: which kind it is and whether it may close.
    /// </summary>
    public class DialogBoxEventArgs : EventArgs
    {
        /// <summary>
        /// Sets or Gets the DialogBoxType
        /// </summary>
        public DialogBoxType DialogType { get; set; }

        /// <summary>
        /// Sets or Gets the CanClose parameter
        /// </summary>
        /// <see cref="CanClose"/>
        public bool CanClose { get; set; }
    }
}
