/*
 * Plays real audio through SoundManager and checks the results. Its inputs are a 3-second sound
 * that the constructor writes into a temporary content folder and short assets from the built game
 * Content folder. The private "sounds" and "music" dictionaries are read by reflection to reach
 * each clip's SoundEffectInstance and inspect its state and volume. Fades and callbacks are
 * advanced by calling UpdateSoundObjects with made-up frame times, and songs are checked on the
 * MediaPlayer. Dispose stops any song, unloads both content managers, deletes the folder and turns
 * both switches back on, because several tests turn them off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using RENNONEX.Core.Logic;
using RENNONEX.Core.Sound;
using Xunit;

namespace EgyptianDreams.Tests
{
    // Needs ALSOFT_DRIVERS=null (tools/test.sh). GameSettings and the MediaPlayer are process-wide: same collection as the account tests.
    [Collection("Account")]
    public class SoundManagerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own temporary folder.
        /// </summary>
        readonly string dir = Directory.CreateTempSubdirectory().FullName;
        /// <summary>
        /// content is assigned in the constructor after long.xnb exists; game reads assets from the
        /// build output's Content folder.
        /// </summary>
        readonly ContentManager content, game = new ContentManager(new GameServiceContainer(), Path.Combine(AppContext.BaseDirectory, "Content"));
        readonly SoundManager sm = new SoundManager();

        public SoundManagerTests()
        {
            // Each test starts with sound and music enabled.
            GameSettings.SoundOn = GameSettings.MusicOn = true;
            // a 3 s SoundEffect (16-bit mono 44.1 kHz silence); the game's placeholder sounds last 0.1 s
            using (var w = new BinaryWriter(File.Create(Directory.CreateDirectory(Path.Combine(dir, "Snd")).FullName + "/long.xnb")))
            {
                w.Write("XNBd\u0005\0"u8.ToArray()); w.Write(264705); w.Write((byte)1); w.Write("Microsoft.Xna.Framework.Content.SoundEffectReader");
                w.Write(0); w.Write((short)0x100); w.Write(18); w.Write(0x10001); w.Write(44100); w.Write(88200); w.Write(0x100002);
                // The zero-filled data block is the silence: 3 s × 44100 samples × 2 bytes =
                // 264600 bytes.
                w.Write((short)0); w.Write(264600); w.Write(new byte[264600]); w.Write(0); w.Write(132300); w.Write(3000);
            }
            // Created only after the file is written, so "Snd/long" resolves under this folder.
            content = new ContentManager(new GameServiceContainer(), dir);
        }

        public void Dispose()
        {
            // Stopped explicitly because the MediaPlayer outlives the test instance.
            sm.StopSong();
            content.Unload();
            game.Unload();
            Directory.Delete(dir, true);
            GameSettings.SoundOn = GameSettings.MusicOn = true;
        }

        /// <summary>
        /// Only the elapsed time is set; the manager's fades advance by it.
        /// </summary>
        static GameTime Frame(int ms) => new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(ms));

        // the manager's instance for a name ("sounds" or "music")
        SoundEffectInstance Inst(string list, string name)
        {
            // list names a private dictionary keyed by clip name; the clip object exposes its
            // instance through a public field named Instance.
            object clip = ((System.Collections.IDictionary)typeof(SoundManager).GetField(list, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sm))[name];
            // Returns null for a name never loaded, which State reports as Stopped.
            return (SoundEffectInstance)clip?.GetType().GetField("Instance").GetValue(clip);
        }

        SoundState State(string list, string name) => Inst(list, name)?.State ?? SoundState.Stopped;
        SoundState Music(string name) => State("music", name);
        static TimeSpan Ms(int ms) => TimeSpan.FromMilliseconds(ms);

        [Fact]
        public void NamesAreTheLastPathSegmentOrTheNewName_AnUnknownMusicCallsBackAtOnce()
        {
            sm.LoadMusic(content, "Snd/long");
            // Without a third argument a clip is registered under the last path segment, "long";
            // with one, it is registered under that name.
            sm.LoadMusic(content, "Snd/long", "run1");
            sm.LoadSound(content, "Snd/long");
            sm.LoadSoundAs(content, "Snd/long", "stop1");
            sm.PlayMusic("long", false);
            sm.PlayMusic("run1", true, 0.5f);
            sm.PlaySound("long", false);
            sm.PlaySound("stop1", false);
            Assert.All(new[] { Music("long"), Music("run1"), State("sounds", "long"), State("sounds", "stop1") }, s => Assert.Equal(SoundState.Playing, s));
            // The volume argument to PlayMusic is applied to the instance.
            Assert.Equal(0.5f, Inst("music", "run1").Volume);

            string called = null;
            // "intro" was never loaded here, so the callback runs at once with that name.
            sm.PlayMusicCallback("intro", n => called = n);
            Assert.Equal("intro", called);
        }

        [Fact]
        public void SoundOffStopsAndSkipsSounds_MusicOffMutesMusic()
        {
            sm.LoadSound(content, "Snd/long");
            sm.LoadMusic(content, "Snd/long");
            // A short asset that finishes during the 400 ms sleep below.
            sm.LoadMusic(game, "Core/Sounds/cash");

            sm.PlaySound("long", true);
            // Turning sound off updates GameSettings.SoundOn and stops the running loop.
            sm.SoundOn = false;
            Assert.Equal((false, SoundState.Stopped), (GameSettings.SoundOn, State("sounds", "long")));
            // A sound requested while off is skipped, so it is still stopped after sound is turned
            // back on.
            sm.PlaySound("long", false);
            sm.SoundOn = true;
            Assert.Equal(SoundState.Stopped, State("sounds", "long"));

            sm.PlayMusic("long", true, 0.8f);
            sm.PlayMusic("cash", false);
            sm.MusicOn = false;
            // Turning music off mutes rather than stops: the loop keeps playing at volume 0.
            Assert.Equal((SoundState.Playing, 0f), (Music("long"), Inst("music", "long").Volume));
            Thread.Sleep(400);
            sm.MusicOn = true;
            // Turning music back on restores the 0.8 requested at play time; the short one-shot
            // ended by itself meanwhile.
            Assert.Equal((0.8f, SoundState.Stopped), (Inst("music", "long").Volume, Music("cash")));

            GameSettings.MusicOn = false; // as the account loads it: applied at the next frame
            // The manager picks up the changed setting on its next update.
            sm.UpdateSoundObjects(Frame(16));
            Assert.Equal(0f, Inst("music", "long").Volume);
        }

        [Fact]
        public void FadesReachTheirEndThenStopOrPause_PlayMusicNewFadesOutTheOthers()
        {
            sm.LoadMusic(content, "Snd/long");
            sm.LoadMusic(content, "Snd/long", "other");

            sm.PlayMusic("long", true);
            // The two flags choose stop or pause at the end. Halfway through 200 ms the volume is
            // 0.5; at the end the clip stops and the volume resets to 1.
            sm.FadeOutMusic(true, false, "long", Ms(200));
            sm.UpdateSoundObjects(Frame(100));
            Assert.Equal((SoundState.Playing, 0.5f), (Music("long"), Inst("music", "long").Volume));
            sm.UpdateSoundObjects(Frame(100));
            Assert.Equal((SoundState.Stopped, 1f), (Music("long"), Inst("music", "long").Volume));

            sm.PlayMusic("long", true);
            sm.FadeOutMusic(false, true, "long", Ms(100));
            sm.UpdateSoundObjects(Frame(100));
            Assert.Equal(SoundState.Paused, Music("long"));
            sm.ResumeMusic("long");
            // Resuming after a paused fade restores full volume.
            Assert.Equal((SoundState.Playing, 1f), (Music("long"), Inst("music", "long").Volume));

            sm.PlayMusicNew("other");
            // Five 100 ms frames complete the fade-out of the other clips started by PlayMusicNew.
            for (int i = 0; i < 5; i++) sm.UpdateSoundObjects(Frame(100));
            Assert.Equal((SoundState.Stopped, SoundState.Playing), (Music("long"), Music("other")));
        }

        [Fact]
        public void LoopsGoOn_OneShotsEndAndCallBack_TheMusicLoopIsOneClip()
        {
            sm.LoadMusic(game, "Core/Sounds/cash");
            sm.LoadMusic(game, "Core/Sounds/cash", "once");
            sm.LoadMusic(content, "Snd/long");
            var called = new List<string>();

            sm.PlayMusic("cash", true);
            sm.PlayMusicCallback("once", called.Add);
            // The one-shot has not ended yet, so no callback has fired.
            sm.UpdateSoundObjects(Frame(16));
            Assert.Empty(called);
            Thread.Sleep(400);
            sm.UpdateSoundObjects(Frame(16));
            // After the one-shot ends, the next update calls back once, while the looping clip
            // keeps playing.
            Assert.Equal((1, SoundState.Playing), (called.Count, Music("cash")));
            sm.StopMusic("cash");
            Assert.Equal(SoundState.Stopped, Music("cash"));

            sm.PlayMusicLoop("cash");
            sm.PlayMusicLoop("long");
            // Only one music loop runs: starting "long" stops "cash", and the loop clip is set to
            // repeat.
            Assert.Equal((SoundState.Stopped, SoundState.Playing, true), (Music("cash"), Music("long"), Inst("music", "long").IsLooped));
            // Stops the current loop without taking a name.
            sm.StopMusicLoop();
            Assert.Equal(SoundState.Stopped, Music("long"));
        }

        [Fact]
        public void SongsLoopFadeAndPause_StopSongReturnsThePosition_RemoveSongStopsIt()
        {
            sm.LoadSong(game, "Games/Aztec/Sounds/intro");
            // The arguments set repeat and volume on the MediaPlayer.
            sm.PlaySong("intro", true, 0.4f);
            Assert.Equal((MediaState.Playing, 0.4f, true), (MediaPlayer.State, MediaPlayer.Volume, MediaPlayer.IsRepeating));
            sm.MusicOn = false;
            Assert.Equal(0f, MediaPlayer.Volume);
            sm.MusicOn = true;

            Thread.Sleep(300);
            TimeSpan pos = TimeSpan.Zero;
            // Writes the position reached, 1 to 1000 ms after about 300 ms of play.
            sm.StopSong(ref pos);
            Assert.Equal(MediaState.Stopped, MediaPlayer.State);
            Assert.InRange(pos.TotalMilliseconds, 1, 1000);
            // A second stop with nothing playing reports zero.
            sm.StopSong(ref pos);
            Assert.Equal(TimeSpan.Zero, pos);

            sm.PlaySong("intro", true, 0.4f, Ms(600));
            Assert.True(MediaPlayer.PlayPosition >= Ms(600));
            // The fade is linear from 0.4 to the 0.2 target over 300 ms: after 150 ms 0.3, and at
            // the end paused at 0.2.
            sm.FadeOutSong(false, true, 0.2f, Ms(300));
            sm.UpdateSoundObjects(Frame(150));
            Assert.Equal((MediaState.Playing, 0.3f), (MediaPlayer.State, MathF.Round(MediaPlayer.Volume, 3)));
            sm.UpdateSoundObjects(Frame(150));
            Assert.Equal((MediaState.Paused, 0.2f), (MediaPlayer.State, MediaPlayer.Volume));
            // Fades back in to the 0.4 given to PlaySong and resumes playback.
            sm.FadeInSong(Ms(300));
            sm.UpdateSoundObjects(Frame(300));
            Assert.Equal((MediaState.Playing, 0.4f), (MediaPlayer.State, MediaPlayer.Volume));
            sm.FadeOutSong(true, false, 0, Ms(200));
            sm.UpdateSoundObjects(Frame(200));
            Assert.Equal(MediaState.Stopped, MediaPlayer.State);

            sm.PlaySong("intro", false, 1);
            // Removing a song that is playing stops it.
            sm.RemoveSong("intro");
            Assert.Equal(MediaState.Stopped, MediaPlayer.State);
        }
    }
}
