using System;

namespace RENNONEX.Core.Interfaces
{
    /// <summary>
    /// Args of ISoundManager.OnLoading, raised by the widget manager's loading thread (the game loads its sounds when LoadDirect is false).
    /// </summary>
    public class SoundManagerLoadingArgs : EventArgs
    {
        /// <summary>
        /// Created by the loading thread and passed to every OnLoading handler.
        /// </summary>
        public SoundManagerLoadingArgs(bool loadDirect, ISoundManager soundManager)
        {
            LoadDirect = loadDirect;
            SoundManager = soundManager;
        }

        /// <summary>
        /// When false, the handler loads the game's own sounds through SoundManager.
        /// </summary>
        public bool LoadDirect { get; private set; }
        public ISoundManager SoundManager { get; private set; }
    }
}
