/*
 * Keeps three registries behind one lock, so loading threads and the game thread can share them:
 * short sound effects, music clips (both wrapped in Clip) and MediaPlayer songs. Play, stop and
 * fade calls only change state. UpdateSoundObjects, called each frame, advances the fades,
 * finishes the stop or pause that follows a fade, fires end-of-clip callbacks and re-applies the
 * switches when GameSettings was changed elsewhere. A Clip owns at most one SoundEffectInstance,
 * created on its first play and disposed when the name is removed or replaced. Volume is the level
 * a clip or song returns to; Level is what it currently sounds at.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Logic;

namespace RENNONEX.Core.Sound
{
    /// <summary>
    /// Named sounds and music clips (SoundEffect) and songs (MediaPlayer). A name is the asset's last path
    /// segment unless a new name is given; unknown names are ignored. SoundOn/MusicOn are GameSettings':
    /// sounds off stops sounds and skips new ones, music off mutes music clips and songs (they run on silently).
    /// Loading may run on other threads than playing.
    /// </summary>
    public class SoundManager : ISoundManager
    {
        /// <summary>
        /// A linear ramp. For example, from 1 to 0 over 500 ms, a total of 200 ms of steps yields
        /// 0.6. Done is checked first, so a zero fade time returns the target on the first step
        /// without dividing by zero.
        /// </summary>
        class Fade
        {
            private readonly float from, to;
            private readonly TimeSpan time;
            private TimeSpan elapsed;
            /// <summary>
            /// These tell UpdateSoundObjects what to do once the ramp is done. With both false, the
            /// sound just stays at the target level.
            /// </summary>
            public readonly bool Stop, Pause;

            public Fade(float from, float to, TimeSpan time, bool stop, bool pause)
            {
                this.from = from;
                this.to = to;
                this.time = time;
                Stop = stop;
                Pause = pause;
            }

            public bool Done { get { return elapsed >= time; } }

            public float Step(TimeSpan delta)
            {
                elapsed += delta;
                return Done ? to : MathHelper.Lerp(from, to, (float)(elapsed.TotalMilliseconds / time.TotalMilliseconds));
            }
        }

        /// <summary>
        /// Music clips and sounds share this type. Fade and Callback are only driven for entries of
        /// the music registry.
        /// </summary>
        class Clip
        {
            public SoundEffect Effect;
            public SoundEffectInstance Instance;
            public bool IsMusic;
            public float Volume = 1;
            /// <summary>
            /// Level is kept even while muted, so switching music back on restores it.
            /// </summary>
            public float Level = 1;
            public Fade Fade;
            /// <summary>
            /// Set only by PlayMusicCallback; cleared by a restart or once it has been queued.
            /// </summary>
            public Action<string> Callback;

            /// <summary>
            /// False before the first play and while paused or stopped.
            /// </summary>
            public bool Playing { get { return Instance != null && Instance.State == SoundState.Playing; } }
        }

        /// <summary>
        /// Cross-fade time PlayMusicNew gives the other clips it fades out.
        /// </summary>
        private static readonly TimeSpan MusicNewFadeTime = TimeSpan.FromMilliseconds(500);

        private readonly object sync = new object();
        private readonly Dictionary<string, Clip> sounds = new Dictionary<string, Clip>();
        private readonly Dictionary<string, Clip> music = new Dictionary<string, Clip>();
        private readonly Dictionary<string, Song> songs = new Dictionary<string, Song>();
        /// <summary>
        /// The song last started by PlaySong and not stopped since; null means this manager has no
        /// song.
        /// </summary>
        private string songName;
        private float songVolume = 1, songLevel = 1;
        private Fade songFade;
        /// <summary>
        /// The clip the music-loop methods act on; null means none, which makes them no-ops through
        /// Find.
        /// </summary>
        private string musicLoop;
        /// <summary>
        /// The switch values last applied. UpdateSoundObjects compares them with GameSettings to
        /// catch changes that bypassed the setters, such as loading the saved account.
        /// </summary>
        private bool soundApplied = true, musicApplied = true;

        public event EventHandler<SoundManagerLoadingArgs> OnLoading;

        #region Switches

        public bool SoundOn
        {
            get { return GameSettings.SoundOn; }
            set { GameSettings.SoundOn = value; Apply(); }
        }

        public bool MusicOn
        {
            get { return GameSettings.MusicOn; }
            set { GameSettings.MusicOn = value; Apply(); }
        }

        /// <summary>
        /// True while the user's own media playback has the MediaPlayer: songs are not started then.
        /// </summary>
        public bool UserRequest { get { return !MediaPlayer.GameHasControl; } }

        /// <summary>
        /// Turning sounds off stops every sound instance. Music clips and the song are only
        /// re-levelled, so they keep running at volume 0 and their Level stays for when music comes
        /// back on.
        /// </summary>
        private void Apply()
        {
            lock (sync)
            {
                soundApplied = SoundOn;
                musicApplied = MusicOn;
                foreach (Clip c in sounds.Values)
                    if (!soundApplied && c.Instance != null) c.Instance.Stop();
                foreach (Clip c in music.Values)
                    SetLevel(c, c.Level);
                SetSongLevel(songLevel);
            }
        }

        /// <summary>
        /// Level is stored even when the clip's switch is off, and only the instance is silenced.
        /// The clamp affects only the instance, so a level of 1.3 plays at 1 while Level keeps 1.3.
        /// </summary>
        private void SetLevel(Clip c, float level)
        {
            c.Level = level;
            if (c.Instance != null)
                c.Instance.Volume = MathHelper.Clamp((c.IsMusic ? MusicOn : SoundOn) ? level : 0, 0, 1);
        }

        private void SetSongLevel(float level)
        {
            songLevel = level;
            MediaPlayer.Volume = MusicOn ? level : 0;
        }

        #endregion

        #region Loading

        /// <summary>
        /// Handlers run synchronously on the caller's thread; with no subscriber, nothing happens.
        /// </summary>
        public void RaiseLoading(bool loadDirect)
        {
            if (OnLoading != null)
                OnLoading(this, new SoundManagerLoadingArgs(loadDirect, this));
        }

        /// <summary>
        /// "Sounds/Click" gives "Click". A path without '/' gives the whole string, because
        /// LastIndexOf returns -1.
        /// </summary>
        private static string AssetName(string path)
        {
            return path.Substring(path.LastIndexOf('/') + 1);
        }

        /// <summary>
        /// Replacing a name disposes the old clip's instance first, so it does not keep playing
        /// unreachable. The lock is reentrant, so the nested Remove is fine.
        /// </summary>
        private void Add(Dictionary<string, Clip> list, string name, SoundEffect effect, bool isMusic)
        {
            lock (sync)
            {
                Remove(list, name);
                list[name] = new Clip { Effect = effect, IsMusic = isMusic };
            }
        }

        private void Remove(Dictionary<string, Clip> list, string name)
        {
            lock (sync)
            {
                Clip c;
                if (list.TryGetValue(name, out c) && c.Instance != null)
                    c.Instance.Dispose();
                list.Remove(name);
            }
        }

        public void LoadSound(ContentManager content, string name)
        {
            LoadSoundAs(content, name, AssetName(name));
        }

        public void LoadSoundAs(ContentManager content, string name, string newName)
        {
            // The content load is evaluated before Add takes the lock, so a slow load does not
            // block playback on other threads.
            Add(sounds, newName, content.Load<SoundEffect>(name), false);
        }

        public void LoadMusic(ContentManager content, string name)
        {
            LoadMusic(content, name, AssetName(name));
        }

        public void LoadMusic(ContentManager content, string source, string name)
        {
            Add(music, name, content.Load<SoundEffect>(source), true);
        }

        public void LoadSong(ContentManager content, string name)
        {
            // The song is loaded before locking, for the same reason as the clips.
            Song song = content.Load<Song>(name);
            lock (sync)
                songs[AssetName(name)] = song;
        }

        public void RemoveSound(string name)
        {
            Remove(sounds, name);
        }

        public void RemoveMusic(string name)
        {
            Remove(music, name);
        }

        /// <summary>
        /// Forgets the song; stops it first when it is the one playing (its content may be unloaded next).
        /// </summary>
        public void RemoveSong(string name)
        {
            lock (sync)
            {
                // The player is only stopped when the removed song is the current one; other songs
                // go without touching the MediaPlayer.
                if (songs.Remove(name) && songName == name)
                    StopSong();
            }
        }

        #endregion

        #region Sounds and music clips

        private Clip Find(Dictionary<string, Clip> list, string name)
        {
            Clip c;
            // A null name finds nothing, so calls made while no music loop is set do nothing.
            return name != null && list.TryGetValue(name, out c) ? c : null;
        }

        /// <summary>
        /// The one instance per clip is reused, so restarting a sound cuts off its earlier
        /// playback. Start also drops any fade and pending callback, which then never fires.
        /// </summary>
        private void Start(Clip c, bool loop, float volume)
        {
            if (c.Instance == null)
                c.Instance = c.Effect.CreateInstance();
            c.Instance.Stop();
            c.Instance.IsLooped = loop;
            c.Fade = null;
            c.Callback = null;
            c.Volume = volume;
            SetLevel(c, volume);
            c.Instance.Play();
        }

        public void PlaySound(string name, bool loop)
        {
            PlaySound(name, loop, 1);
        }

        public void PlaySound(string name, bool loop, float volume)
        {
            lock (sync)
            {
                Clip c = Find(sounds, name);
                // While sounds are off, nothing starts and no clip state changes.
                if (c != null && SoundOn)
                    Start(c, loop, volume);
            }
        }

        public void PlaySoundNew(string name)
        {
            PlaySoundNew(name, 1);
        }

        /// <summary>
        /// Fire and forget: the same sound may overlap itself.
        /// </summary>
        public void PlaySoundNew(string name, float volume)
        {
            lock (sync)
            {
                Clip c = Find(sounds, name);
                if (c != null && SoundOn)
                    c.Effect.Play(MathHelper.Clamp(volume, 0, 1), 0, 0);
            }
        }

        public void StopSound(string name)
        {
            lock (sync)
            {
                Clip c = Find(sounds, name);
                if (c != null && c.Instance != null)
                    c.Instance.Stop();
            }
        }

        public void PlayMusic(string name, bool loop)
        {
            PlayMusic(name, loop, 1);
        }

        /// <summary>
        /// Plays the clip from the start; a looped clip that already loops goes on (only its volume changes).
        /// </summary>
        public void PlayMusic(string name, bool loop, float volume)
        {
            lock (sync)
            {
                Clip c = Find(music, name);
                if (c == null)
                    return;
                // Only the looped-onto-looped case keeps playing; it cancels any fade, so a
                // fade-out in progress is taken back. Every other case restarts from the
                // beginning.
                if (loop && c.Playing && c.Instance.IsLooped)
                {
                    c.Fade = null;
                    c.Volume = volume;
                    SetLevel(c, volume);
                }
                else
                    Start(c, loop, volume);
            }
        }

        public void PlayMusicNew(string name)
        {
            lock (sync)
            {
                // Every other playing clip fades out over 500 ms and then stops, while the new one
                // starts once, unlooped, at full volume.
                foreach (KeyValuePair<string, Clip> kv in music)
                    if (kv.Key != name && kv.Value.Playing)
                        FadeOutMusic(true, false, kv.Key, MusicNewFadeTime);
                PlayMusic(name, false);
            }
        }

        /// <summary>
        /// Plays the clip once and calls back with its name when it has ended (or at once for an unknown name).
        /// </summary>
        public void PlayMusicCallback(string name, Action<string> callback)
        {
            lock (sync)
            {
                Clip c = Find(music, name);
                if (c != null)
                {
                    Start(c, false, 1);
                    // Set after Start, because Start clears the callback. UpdateSoundObjects fires
                    // it once the instance is Stopped, which also happens through StopMusic or a
                    // stop after a fade.
                    c.Callback = callback;
                    return;
                }
            }
            // Called outside the lock and on the caller's thread.
            callback(name);
        }

        public void StopMusic(string name)
        {
            lock (sync)
            {
                Clip c = Find(music, name);
                if (c != null && c.Instance != null)
                {
                    // Without clearing the fade, UpdateSoundObjects would keep setting the level
                    // and might stop or pause the clip again later.
                    c.Fade = null;
                    c.Instance.Stop();
                }
            }
        }

        public void PauseMusic(string name)
        {
            lock (sync)
            {
                Clip c = Find(music, name);
                if (c != null && c.Playing)
                    c.Instance.Pause();
            }
        }

        public void ResumeMusic(string name)
        {
            lock (sync)
            {
                Clip c = Find(music, name);
                if (c != null && c.Instance != null && c.Instance.State == SoundState.Paused)
                    c.Instance.Resume();
            }
        }

        /// <summary>
        /// Fades the playing clip to silence, then stops or pauses it (its volume is restored for the next play).
        /// </summary>
        public void FadeOutMusic(bool stop, bool pause, string name, TimeSpan fadeTime)
        {
            lock (sync)
            {
                Clip c = Find(music, name);
                if (c != null && c.Playing)
                    c.Fade = new Fade(c.Level, 0, fadeTime, stop, pause);
            }
        }

        /// <summary>
        /// Sets the clip's volume; a running fade keeps control unless force.
        /// </summary>
        public void AdjustMusicVolume(string name, float volume, bool force)
        {
            lock (sync)
            {
                Clip c = Find(music, name);
                // A running fade keeps control unless force, which also cancels it, including its
                // pending stop or pause.
                if (c == null || (c.Fade != null && !force))
                    return;
                c.Fade = null;
                c.Volume = volume;
                SetLevel(c, volume);
            }
        }

        /// <summary>
        /// The music loop: one looped clip at a time.
        /// </summary>
        public void PlayMusicLoop(string name)
        {
            lock (sync)
            {
                // Switching to another name stops the old loop. The same name falls through to
                // PlayMusic's looped branch and goes on without a restart.
                if (musicLoop != name)
                    StopMusic(musicLoop);
                musicLoop = name;
                PlayMusic(name, true);
            }
        }

        public void PauseMusicLoop()
        {
            PauseMusic(musicLoop);
        }

        public void ResumeMusicLoop()
        {
            ResumeMusic(musicLoop);
        }

        public void StopMusicLoop()
        {
            lock (sync)
            {
                StopMusic(musicLoop);
                musicLoop = null;
            }
        }

        #endregion

        #region Songs

        public void PlaySong(string name, bool loop, float volume)
        {
            PlaySong(name, loop, volume, TimeSpan.Zero);
        }

        public void PlaySong(string name, bool loop, float volume, TimeSpan playPosition)
        {
            lock (sync)
            {
                Song song;
                // While the user's own playback holds the MediaPlayer, or the name is unknown,
                // nothing changes, not even songName.
                if (UserRequest || name == null || !songs.TryGetValue(name, out song))
                    return;
                songName = name;
                songFade = null;
                songVolume = volume;
                SetSongLevel(volume);
                MediaPlayer.IsRepeating = loop;
                // For example, with a 3:00 song, 3:30 becomes 0:30 and exactly 3:00 becomes zero.
                if (song.Duration > TimeSpan.Zero)
                    playPosition = TimeSpan.FromTicks(playPosition.Ticks % song.Duration.Ticks); // the end is the start again
                // Zero passes null, so the song starts from the beginning.
                MediaPlayer.Play(song, playPosition > TimeSpan.Zero ? playPosition : (TimeSpan?)null);
            }
        }

        public void StopSong()
        {
            lock (sync)
            {
                songFade = null;
                // The MediaPlayer is only stopped when this manager started a song.
                if (songName != null)
                    MediaPlayer.Stop();
                songName = null;
            }
        }

        /// <summary>
        /// Stops the song and returns where it was (zero when no song was playing or paused).
        /// </summary>
        public void StopSong(ref TimeSpan playPosition)
        {
            lock (sync)
            {
                // Read before StopSong clears songName.
                playPosition = songName != null && MediaPlayer.State != MediaState.Stopped ? MediaPlayer.PlayPosition : TimeSpan.Zero;
                StopSong();
            }
        }

        public void PauseSong()
        {
            lock (sync)
            {
                if (songName != null && MediaPlayer.State == MediaState.Playing)
                    MediaPlayer.Pause();
            }
        }

        public void ResumeSong()
        {
            lock (sync)
            {
                if (songName != null && MediaPlayer.State == MediaState.Paused)
                    MediaPlayer.Resume();
            }
        }

        /// <summary>
        /// Resumes the paused song from silence up to its volume.
        /// </summary>
        public void ResumeSongFadeIn(TimeSpan fadeTime)
        {
            lock (sync)
            {
                if (songName == null || MediaPlayer.State != MediaState.Paused)
                    return;
                // Silenced before resuming, so the song does not burst in at its old level before
                // the fade starts.
                SetSongLevel(0);
                MediaPlayer.Resume();
                songFade = new Fade(0, songVolume, fadeTime, false, false);
            }
        }

        /// <summary>
        /// Fades the current song (resumed if paused) from its present level up to its volume.
        /// </summary>
        public void FadeInSong(TimeSpan fadeTime)
        {
            lock (sync)
            {
                if (songName == null || MediaPlayer.State == MediaState.Stopped)
                    return;
                if (MediaPlayer.State == MediaState.Paused)
                    MediaPlayer.Resume();
                // Ramps from where the song is now, for example from 0.2 after a partial fade-out
                // up to songVolume 1.
                songFade = new Fade(songLevel, songVolume, fadeTime, false, false);
            }
        }

        /// <summary>
        /// Fades the song to volume, then stops or pauses it.
        /// </summary>
        public void FadeOutSong(bool stop, bool pause, float volume, TimeSpan fadeTime)
        {
            lock (sync)
            {
                if (songName != null && MediaPlayer.State != MediaState.Stopped)
                    songFade = new Fade(songLevel, volume, fadeTime, stop, pause);
            }
        }

        public void AdjustSongVolume(float volume)
        {
            lock (sync)
            {
                songFade = null;
                songVolume = volume;
                SetSongLevel(volume);
            }
        }

        #endregion

        /// <summary>
        /// Runs the fades and the end-of-clip callbacks; applies SoundOn/MusicOn changed in GameSettings.
        /// </summary>
        public void UpdateSoundObjects(GameTime gameTime)
        {
            // Finished callbacks are collected here and invoked after the lock is released, so
            // caller code never runs while holding it.
            List<KeyValuePair<string, Action<string>>> done = null;
            lock (sync)
            {
                if (soundApplied != SoundOn || musicApplied != MusicOn)
                    Apply();
                TimeSpan delta = gameTime.ElapsedGameTime;
                foreach (KeyValuePair<string, Clip> kv in music)
                {
                    Clip c = kv.Value;
                    if (c.Fade != null)
                    {
                        // Stepping before the Done check makes the last frame land exactly on the
                        // target.
                        SetLevel(c, c.Fade.Step(delta));
                        if (c.Fade.Done)
                        {
                            if (c.Fade.Stop)
                                c.Instance.Stop();
                            else if (c.Fade.Pause)
                                c.Instance.Pause();
                            // After a stop or pause, the level returns to Volume, so the next play
                            // or resume is audible. A fade with neither leaves the clip running at
                            // level 0.
                            if (c.Fade.Stop || c.Fade.Pause)
                                SetLevel(c, c.Volume);
                            c.Fade = null;
                        }
                    }
                    // Fires for any stop (natural end, StopMusic or a fade stop) but not for a
                    // pause.
                    if (c.Callback != null && c.Instance.State == SoundState.Stopped)
                    {
                        if (done == null)
                            done = new List<KeyValuePair<string, Action<string>>>();
                        done.Add(new KeyValuePair<string, Action<string>>(kv.Key, c.Callback));
                        c.Callback = null;
                    }
                }
                if (songFade != null)
                {
                    // Kept in a local because StopSong clears songFade.
                    Fade fade = songFade;
                    SetSongLevel(fade.Step(delta));
                    if (fade.Done)
                    {
                        songFade = null;
                        if (fade.Stop)
                            StopSong();
                        else if (fade.Pause)
                            PauseSong();
                    }
                }
            }
            if (done != null)
                foreach (KeyValuePair<string, Action<string>> kv in done)
                    kv.Value(kv.Key);
        }
    }
}
