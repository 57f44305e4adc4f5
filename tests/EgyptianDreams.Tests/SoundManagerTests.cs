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
        readonly string dir = Path.Combine(Path.GetTempPath(), "sndtest" + Guid.NewGuid().ToString("N"));
        readonly ContentManager content;
        readonly SoundManager sm = new SoundManager();

        public SoundManagerTests()
        {
            GameSettings.SoundOn = GameSettings.MusicOn = true;
            Directory.CreateDirectory(Path.Combine(dir, "Snd"));
            WriteSound("Snd/long", 3000);
            WriteSound("Snd/short", 100);
            content = new ContentManager(new GameServiceContainer(), dir);
        }

        public void Dispose()
        {
            sm.StopSong();
            content.Unload();
            Directory.Delete(dir, true);
            GameSettings.SoundOn = GameSettings.MusicOn = true;
        }

        // SoundEffect XNB: 16-bit mono 44.1 kHz tone (shared/platform.md).
        void WriteSound(string name, int ms)
        {
            int samples = 44100 * ms / 1000;
            using (var w = new BinaryWriter(File.Create(Path.Combine(dir, name + ".xnb"))))
            {
                w.Write("XNBd"u8.ToArray()); w.Write((byte)5); w.Write((byte)0); w.Write(0);
                w.Write7BitEncodedInt(1); w.Write("Microsoft.Xna.Framework.Content.SoundEffectReader"); w.Write(0);
                w.Write7BitEncodedInt(0); w.Write7BitEncodedInt(1);
                w.Write(18); w.Write((short)1); w.Write((short)1); w.Write(44100); w.Write(88200); w.Write((short)2); w.Write((short)16); w.Write((short)0);
                w.Write(samples * 2);
                for (int i = 0; i < samples; i++) w.Write((short)(Math.Sin(i * 0.06) * 8000));
                w.Write(0); w.Write(samples); w.Write(ms);
                w.Seek(6, SeekOrigin.Begin); w.Write((int)w.BaseStream.Length);
            }
        }

        static GameTime Frame(int ms) => new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(ms));

        // The manager's instance for a name ("sounds" or "music"), null when the name has none.
        SoundEffectInstance Inst(string list, string name)
        {
            var dict = (System.Collections.IDictionary)typeof(SoundManager).GetField(list, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sm);
            object clip = dict[name];
            return clip == null ? null : (SoundEffectInstance)clip.GetType().GetField("Instance").GetValue(clip);
        }

        SoundState State(string list, string name) => Inst(list, name)?.State ?? SoundState.Stopped;

        [Fact]
        public void NamesAreTheLastPathSegmentOrTheNewName_UnknownNamesDoNothing()
        {
            sm.LoadMusic(content, "Snd/long");
            sm.LoadMusic(content, "Snd/long", "run1");
            sm.LoadSound(content, "Snd/long");
            sm.LoadSoundAs(content, "Snd/long", "stop1");
            sm.PlayMusic("long", false);
            sm.PlayMusic("run1", true, 0.5f);
            sm.PlaySound("long", false);
            sm.PlaySound("stop1", false);
            Assert.All(new[] { State("music", "long"), State("music", "run1"), State("sounds", "long"), State("sounds", "stop1") }, s => Assert.Equal(SoundState.Playing, s));
            Assert.Equal(0.5f, Inst("music", "run1").Volume);

            string called = null;
            sm.PlayMusicCallback("intro", n => called = n);
            Assert.Equal("intro", called);
            foreach (Action a in new Action[] {
                () => sm.PlayMusic("intro", false), () => sm.PlayMusic("Snd/long", true), () => sm.PlaySound("intro", false), () => sm.PlaySoundNew("intro"),
                () => sm.StopSound("intro"), () => sm.StopMusic("intro"), () => sm.PauseMusic("intro"), () => sm.ResumeMusic("intro"),
                () => sm.FadeOutMusic(true, false, "intro", TimeSpan.Zero), () => sm.AdjustMusicVolume("intro", 1, true), () => sm.PlayMusicNew("intro"),
                () => sm.PlayMusicLoop("intro"), sm.PauseMusicLoop, sm.ResumeMusicLoop, sm.StopMusicLoop,
                () => sm.PlaySong("intro", false, 1), () => sm.RemoveSong("intro"), () => sm.RemoveMusic("intro"), () => sm.RemoveSound("intro") })
                a();
            sm.UpdateSoundObjects(Frame(16));

            sm.RemoveMusic("run1");
            sm.PlayMusic("run1", false);
            Assert.Null(Inst("music", "run1"));
        }

        [Fact]
        public void SoundOffStopsAndSkipsSounds_MusicOffMutesMusicAndSongs()
        {
            sm.LoadSound(content, "Snd/long");
            sm.LoadMusic(content, "Snd/long");
            sm.LoadMusic(content, "Snd/short");

            sm.PlaySound("long", true);
            sm.SoundOn = false;
            Assert.False(GameSettings.SoundOn);
            Assert.Equal(SoundState.Stopped, State("sounds", "long"));
            sm.PlaySound("long", false);
            Assert.Equal(SoundState.Stopped, State("sounds", "long"));
            sm.SoundOn = true;
            Assert.Equal(SoundState.Stopped, State("sounds", "long"));

            sm.PlayMusic("long", true, 0.8f);
            sm.PlayMusic("short", false);
            sm.MusicOn = false;
            Assert.Equal((SoundState.Playing, 0f), (State("music", "long"), Inst("music", "long").Volume));
            Thread.Sleep(400);
            sm.MusicOn = true;
            Assert.Equal(0.8f, Inst("music", "long").Volume);
            Assert.Equal(SoundState.Stopped, State("music", "short"));

            // settings loaded by the account take effect at the next frame
            GameSettings.MusicOn = false;
            sm.UpdateSoundObjects(Frame(16));
            Assert.Equal(0f, Inst("music", "long").Volume);
        }

        [Fact]
        public void FadesReachTheirEnd_ThenStopOrPause_PlayMusicNewFadesOutTheOthers()
        {
            sm.LoadMusic(content, "Snd/long");
            sm.LoadMusic(content, "Snd/long", "other");

            sm.PlayMusic("long", true);
            sm.FadeOutMusic(true, false, "long", TimeSpan.FromMilliseconds(200));
            sm.UpdateSoundObjects(Frame(100));
            Assert.Equal((SoundState.Playing, 0.5f), (State("music", "long"), Inst("music", "long").Volume));
            sm.UpdateSoundObjects(Frame(100));
            Assert.Equal((SoundState.Stopped, 1f), (State("music", "long"), Inst("music", "long").Volume));

            sm.PlayMusic("long", true);
            sm.FadeOutMusic(false, true, "long", TimeSpan.FromMilliseconds(100));
            sm.UpdateSoundObjects(Frame(100));
            Assert.Equal(SoundState.Paused, State("music", "long"));
            sm.ResumeMusic("long");
            Assert.Equal((SoundState.Playing, 1f), (State("music", "long"), Inst("music", "long").Volume));

            sm.PlayMusicNew("other");
            Assert.Equal(SoundState.Playing, State("music", "other"));
            for (int i = 0; i < 5; i++) sm.UpdateSoundObjects(Frame(100));
            Assert.Equal((SoundState.Stopped, SoundState.Playing), (State("music", "long"), State("music", "other")));
        }

        [Fact]
        public void LoopsGoOn_OneShotsEndAndCallBack_TheMusicLoopIsOneClip()
        {
            sm.LoadMusic(content, "Snd/short");
            sm.LoadMusic(content, "Snd/short", "once");
            sm.LoadMusic(content, "Snd/long");
            var called = new List<string>();

            sm.PlayMusic("short", true);
            sm.PlayMusicCallback("once", called.Add);
            sm.UpdateSoundObjects(Frame(16));
            Assert.Empty(called);
            Thread.Sleep(400);
            sm.UpdateSoundObjects(Frame(16));
            Assert.Equal(new[] { "once" }, called);
            Assert.Equal(SoundState.Playing, State("music", "short"));
            sm.StopMusic("short");
            Assert.Equal(SoundState.Stopped, State("music", "short"));

            sm.PlayMusicLoop("short");
            sm.PlayMusicLoop("long");
            Assert.Equal((SoundState.Stopped, SoundState.Playing, true), (State("music", "short"), State("music", "long"), Inst("music", "long").IsLooped));
            sm.PauseMusicLoop();
            Assert.Equal(SoundState.Paused, State("music", "long"));
            sm.ResumeMusicLoop();
            sm.StopMusicLoop();
            Assert.Equal(SoundState.Stopped, State("music", "long"));
        }

        [Fact]
        public void SongsLoopFadeAndPause_StopSongReturnsThePosition_RemoveSongStopsIt()
        {
            var c = new ContentManager(new GameServiceContainer(), Path.Combine(AppContext.BaseDirectory, "Content"));
            sm.LoadSong(c, "Games/Aztec/Sounds/intro");
            sm.PlaySong("intro", true, 0.4f);
            Assert.Equal((MediaState.Playing, 0.4f, true), (MediaPlayer.State, MediaPlayer.Volume, MediaPlayer.IsRepeating));
            sm.MusicOn = false;
            Assert.Equal(0f, MediaPlayer.Volume);
            sm.MusicOn = true;
            Assert.Equal(0.4f, MediaPlayer.Volume);

            Thread.Sleep(300);
            TimeSpan pos = TimeSpan.Zero;
            sm.StopSong(ref pos);
            Assert.Equal(MediaState.Stopped, MediaPlayer.State);
            Assert.InRange(pos.TotalMilliseconds, 150, 1000);
            sm.StopSong(ref pos);
            Assert.Equal(TimeSpan.Zero, pos);

            sm.PlaySong("intro", true, 0.4f, TimeSpan.FromMilliseconds(600));
            Assert.True(MediaPlayer.PlayPosition >= TimeSpan.FromMilliseconds(600), MediaPlayer.PlayPosition.ToString());
            sm.FadeOutSong(false, true, 0.2f, TimeSpan.FromMilliseconds(300));
            sm.UpdateSoundObjects(Frame(150));
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            Assert.Equal(0.3f, MediaPlayer.Volume, 3);
            sm.UpdateSoundObjects(Frame(150));
            Assert.Equal((MediaState.Paused, 0.2f), (MediaPlayer.State, MediaPlayer.Volume));
            sm.FadeInSong(TimeSpan.FromMilliseconds(300));
            sm.UpdateSoundObjects(Frame(300));
            Assert.Equal((MediaState.Playing, 0.4f), (MediaPlayer.State, MediaPlayer.Volume));
            sm.FadeOutSong(true, false, 0, TimeSpan.FromMilliseconds(200));
            sm.UpdateSoundObjects(Frame(200));
            Assert.Equal(MediaState.Stopped, MediaPlayer.State);

            sm.PlaySong("intro", false, 1);
            sm.RemoveSong("intro");
            sm.PlaySong("intro", false, 1);
            Assert.Equal(MediaState.Stopped, MediaPlayer.State);
        }
    }
}
