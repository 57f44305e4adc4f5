using System;

namespace RENNONEX.Core.Interfaces
{
    /// <summary>
    /// Args of ISoundManager.OnLoading: LoadDirect is true for loading outside the loading thread.
    /// </summary>
    public class SoundManagerLoadingArgs : EventArgs
    {
        public SoundManagerLoadingArgs(bool loadDirect, ISoundManager soundManager)
        {
            LoadDirect = loadDirect;
            SoundManager = soundManager;
        }

        public bool LoadDirect { get; private set; }
        public ISoundManager SoundManager { get; private set; }
    }
}
