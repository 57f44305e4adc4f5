/*
 * Drives a TimerController and a widget's fade transitions by hand with GameTime frames, without a
 * running game. The timer test checks two queries. CheckTimer is true whenever the timer is not
 * running. CheckTimerState becomes true only after a started timer runs out, and stays true until
 * a reset or a restart. The fade test follows a BackgroundLight through fade-in, fade-out and the
 * zero-time cases, and counts the AfterOutTransition events.
 */
using System;
using Aztec.Objects;
using Microsoft.Xna.Framework;
using RENNONEX.Core.Timer;
using RENNONEX.Core.Widgets;
using Xunit;

namespace EgyptianDreams.Tests
{
    public class TimerControllerTests
    {
        static GameTime Frame(int ms) => new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(ms));

        [Fact]
        public void CheckTimerIsTrueUnlessRunning_CheckTimerStateOnlyAfterAnElapsedStart()
        {
            var t = new TimerController();
            t.AddTimer("abort_wait", TimeSpan.FromMilliseconds(400));
            // polled without a start (WinLines "abort_wait", GameScreen "AutoStart"): passes
            Assert.Equal((true, false), (t.CheckTimer("abort_wait"), t.CheckTimerState("abort_wait")));

            // 300 of 400 ms have passed, so the timer is still running: both queries are false and
            // 100 ms are left.
            t.StartTimer("abort_wait");
            t.Update(Frame(300));
            Assert.Equal((false, false), (t.CheckTimer("abort_wait"), t.CheckTimerState("abort_wait")));
            Assert.Equal(TimeSpan.FromMilliseconds(100), t.TimerTimeLeft("abort_wait"));
            // The 150 ms frame reaches the end; the 1000 ms frame comes after the timer has
            // already run out, and the state stays set.
            t.Update(Frame(150));
            t.Update(Frame(1000));
            Assert.Equal((true, true), (t.CheckTimer("abort_wait"), t.CheckTimerState("abort_wait")));

            // Reset and Set change only the state flag.
            t.ResetTimerState("abort_wait");
            Assert.False(t.CheckTimerState("abort_wait"));
            t.SetTimerState("abort_wait");
            Assert.True(t.CheckTimerState("abort_wait"));

            // a new start clears the state and takes the given time; a stop ends it without the state
            t.StartTimer("abort_wait", TimeSpan.FromSeconds(4));
            // 3000 of 4000 ms: the restart has cleared the state set above.
            t.Update(Frame(3000));
            Assert.Equal((false, false), (t.CheckTimer("abort_wait"), t.CheckTimerState("abort_wait")));
            t.StopTimer("abort_wait");
            // This frame would have passed the 4 s end had the timer still been running, yet the
            // state stays false.
            t.Update(Frame(2000));
            Assert.Equal((true, false), (t.CheckTimer("abort_wait"), t.CheckTimerState("abort_wait")));
        }
    }

    public class WidgetTransitionTests
    {
        static GameTime Frame(int ms) => new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(ms));

        [Fact]
        public void WidgetFadeInShowsAndFadeOutEndsInvisibleWithAfterOutTransition()
        {
            var w = new BackgroundLight(null, null) { Visible = false };   // the game screen's light behind the paytable and the ladder
            int events = 0;
            w.AfterOutTransition += (s, e) => events++;

            // Fading in makes the widget visible at once and starts it transparent.
            w.FadeInTransition(TimeSpan.FromMilliseconds(100));
            Assert.Equal((true, true, Color.Transparent), (w.Visible, w.InTransition, w.Color));
            w.Update(Frame(50));
            // Halfway through 100 ms the color is white times 0.5 in every channel, alpha
            // included: 255 gives 127.
            Assert.Equal(new Color(127, 127, 127, 127), w.Color);
            w.Update(Frame(60));
            // 110 ms ends the fade: the widget is Active and fully White.
            Assert.Equal((false, WidgetState.Active, Color.White), (w.InTransition, w.State, w.Color));

            w.FadeOutTransition(TimeSpan.FromMilliseconds(100));
            // 60 of 100 ms into the fade-out: the widget is still visible and no event has been
            // raised yet.
            w.Update(Frame(60));
            Assert.Equal((true, WidgetState.TransitionOff, 0), (w.Visible, w.State, events));
            // At the end the widget hides, turns Transparent and raises AfterOutTransition once.
            w.Update(Frame(60));
            Assert.Equal((false, WidgetState.Hidden, Color.Transparent, 1), (w.Visible, w.State, w.Color, events));

            // zero time ends at once; showing again outside a transition is fully opaque
            w.FadeInTransition(TimeSpan.Zero);
            Assert.Equal((true, false, Color.White), (w.Visible, w.InTransition, w.Color));
            w.FadeOutTransition(TimeSpan.Zero);
            w.FadeOutTransition(TimeSpan.Zero); // already hidden: no second AfterOutTransition
            Assert.Equal((false, 2), (w.Visible, events));
            w.Visible = true;
            Assert.Equal(Color.White, w.Color);
        }
    }
}
