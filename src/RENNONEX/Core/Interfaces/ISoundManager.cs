using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace RENNONEX.Core.Interfaces
{
    /// <summary>
    /// Description for ISoundManager.
    /// </summary>
    public interface ISoundManager
    {
        /// <summary>
        /// Gets or sets a value indicating whether [sound on].
        /// </summary>
        /// <value><c>true</c> if [sound on]; otherwise, <c>false</c>.</value>
        bool SoundOn { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [music on].
        /// </summary>
        /// <value><c>true</c> if [music on]; otherwise, <c>false</c>.</value>
        bool MusicOn { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [user request].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [user request]; otherwise, <c>false</c>.
        /// </value>
        bool UserRequest { get; }
        /// <summary>
        /// Loads the sound.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <param name="name">The name.</param>
        void LoadSound(ContentManager content, string name);
        /// <summary>
        /// Loads the asset name and registers it under newName.
        /// </summary>
        void LoadSoundAs(ContentManager content, string name, string newName);

        /// <summary>
        /// Loads the music.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <param name="name">The name.</param>
        void LoadMusic(ContentManager content, string name);
        /// <summary>
        /// Loads the music.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <param name="source">Name of the source.</param>
        /// <param name="name">The name.</param>
        void LoadMusic(ContentManager content, string source, string name);
        /// <summary>
        /// Loads the song.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <param name="name">The name.</param>
        void LoadSong(ContentManager content, string name);
        /// <summary>
        /// Remove members take the name the entry was registered under, which is newName for
        /// LoadSoundAs.
        /// </summary>
        void RemoveSound(string name);
        void RemoveMusic(string name);
        void RemoveSong(string name);
        /// <summary>
        /// Plays the sound.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="loop">if set to <c>true</c> [loop].</param>
        void PlaySound(string name, bool loop);
        
        /// <summary>
        /// Plays the sound so that sound volume level setting applied
        /// </summary>
        /// <param name="name">The name.</param>
        void PlaySoundNew(string name);
        /// <summary>
        /// Plays the sound so that sound volume level setting applied
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="volume">The volume. 0 = min, 1 = max</param>
        void PlaySoundNew(string name, float volume);
        /// <summary>
        /// Plays the sound.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="loop">if set to <c>true</c> [loop].</param>
        /// <param name="volume">The volume. 0 = min, 1 = max</param>
        void PlaySound(string name, bool loop, float volume);
        /// <summary>
        /// Stops a sound started by PlaySound or PlaySoundNew, such as one playing in a loop.
        /// </summary>
        void StopSound(string name);
        /// <summary>
        /// Plays the music.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="loop">if set to <c>true</c> [loop].</param>
        void PlayMusic(string name, bool loop);
        /// <summary>
        /// Plays the music.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="loop">if set to <c>true</c> [loop].</param>
        /// <param name="volume">The volume.</param>
        void PlayMusic(string name, bool loop, float volume);
        /// <summary>
        /// Plays the song.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="loop">if set to <c>true</c> [loop].</param>
        /// <param name="volume">The volume.</param>
        void PlaySong(string name, bool loop, float volume);
        /// <summary>
        /// Plays the song.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="loop">if set to <c>true</c> [loop].</param>
        /// <param name="volume">The volume.</param>
        void PlaySong(string name, bool loop, float volume, TimeSpan playPosition);

        /// <summary>
        /// Plays the music loop.
        /// </summary>
        /// <param name="name">The sound cue name.</param>
        void PlayMusicLoop(string name);
        /// <summary>
        /// Pause, resume and stop act on the loop started by PlayMusicLoop, so they take no name.
        /// </summary>
        void PauseMusicLoop();
        void ResumeMusicLoop();
        void StopMusicLoop();
        /// <summary>
        /// Stops the song.
        /// </summary>
        void StopSong();
        /// <summary>
        /// The position reached is written to playPosition, so it can be passed back to PlaySong to
        /// continue from there.
        /// </summary>
        void StopSong(ref TimeSpan playPosition);
        /// <summary>
        /// Adjusts the music volume.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="volume">The volume. 0 = min, 1 = max</param>
        void AdjustMusicVolume(string name, float volume,bool force);
        /// <summary>
        /// Song volume uses the same scale as the other volumes: 0 = min, 1 = max.
        /// </summary>
        void AdjustSongVolume(float volume);
        /// <summary>
        /// Plays the music new. Fades out previous music
        /// </summary>
        /// <param name="name">The name.</param>
        void PlayMusicNew(string name);
        void PlayMusicCallback(string name, Action<string> callback);
        /// <summary>
        /// Stop, pause and resume address one music by the name it was loaded under.
        /// </summary>
        void StopMusic(string name);
        void PauseMusic(string name);
        void ResumeMusic(string name);
        /// <summary>
        /// Pauses the media or loaded sound (without fadeout)
        /// </summary>
        void PauseSong();
        /// <summary>
        /// Resumes the song paused by PauseSong. ResumeSongFadeIn raises its volume over fadeTime
        /// instead.
        /// </summary>
        void ResumeSong();
        void ResumeSongFadeIn(TimeSpan fadeTime);
        void FadeInSong(TimeSpan fadeTime);
        /// <summary>
        /// Fades out over fadeTime, then stops or pauses as the flags say.
        /// </summary>
        void FadeOutSong(bool stop, bool pause,float volume, TimeSpan fadeTime);
        void FadeOutMusic(bool stop, bool pause, string name, TimeSpan fadeTime);
        /// <summary>
        /// Updates the sound objects.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        void UpdateSoundObjects(GameTime gameTime);

        /// <summary>
        /// Raised on the widget manager's loading thread, so handlers run there and not on the game
        /// thread. When LoadDirect is false, they load the game's sounds through the args.
        /// </summary>
        event EventHandler<SoundManagerLoadingArgs> OnLoading;
    }
}
