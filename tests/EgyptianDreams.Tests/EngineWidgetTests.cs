using System;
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

            t.StartTimer("abort_wait");
            t.Update(Frame(300));
            Assert.Equal((false, false), (t.CheckTimer("abort_wait"), t.CheckTimerState("abort_wait")));
            Assert.Equal(TimeSpan.FromMilliseconds(100), t.TimerTimeLeft("abort_wait"));
            t.Update(Frame(150));
            t.Update(Frame(1000));
            Assert.Equal((true, true), (t.CheckTimer("abort_wait"), t.CheckTimerState("abort_wait")));

            t.ResetTimerState("abort_wait");
            Assert.False(t.CheckTimerState("abort_wait"));
            t.SetTimerState("abort_wait");
            Assert.True(t.CheckTimerState("abort_wait"));

            // a new start clears the state and takes the given time; a stop ends it without the state
            t.StartTimer("abort_wait", TimeSpan.FromSeconds(4));
            t.Update(Frame(3000));
            Assert.Equal((false, false), (t.CheckTimer("abort_wait"), t.CheckTimerState("abort_wait")));
            t.StopTimer("abort_wait");
            t.Update(Frame(2000));
            Assert.Equal((true, false), (t.CheckTimer("abort_wait"), t.CheckTimerState("abort_wait")));
        }
    }

    public class WidgetTransitionTests
    {
        static GameTime Frame(int ms) => new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(ms));

        class V1 : Widget
        {
            public int AfterIn, AfterOut;
            public V1() : base(null, null) { }
            public float Position01 => transitionPosition;
            protected override void DoAfterInTransition() { AfterIn++; }
            protected override void DoAfterOutTransition() { AfterOut++; }
        }

        class Slide : Widget2Transition { public int Inits; protected override void DoInitTransition() { Inits++; } }

        class V2 : Widget2
        {
            public int AfterOut;
            public V2() : base(null, null) { }
            public Widget2Transition Running => Transition;
            public void In(Widget2Transition t) { ExecuteInTransition(t); }
            public void Out(Widget2Transition t) { ExecuteOutTransition(t); }
            protected override void DoAfterOutTransition() { AfterOut++; }
        }

        [Fact]
        public void WidgetFadeInShowsAndFadeOutEndsInvisibleWithAfterOutTransition()
        {
            var w = new V1 { Visible = false };
            int events = 0;
            w.AfterOutTransition += (s, e) => events++;

            w.FadeInTransition(TimeSpan.FromMilliseconds(100));
            Assert.Equal((true, true, 0f), (w.Visible, w.InTransition, w.Position01));
            w.Update(Frame(50));
            Assert.Equal(new Color(127, 127, 127, 127), w.Color);
            w.Update(Frame(60));
            Assert.Equal((false, WidgetState.Active, 1, 1f), (w.InTransition, w.State, w.AfterIn, w.Position01));

            w.FadeOutTransition(TimeSpan.FromMilliseconds(100));
            w.Update(Frame(60));
            Assert.Equal((true, WidgetState.TransitionOff, 0), (w.Visible, w.State, events));
            w.Update(Frame(60));
            Assert.Equal((false, WidgetState.Hidden, 0f, 1, 1), (w.Visible, w.State, w.Position01, w.AfterOut, events));

            // zero time ends at once; showing again outside a transition is fully opaque
            w.FadeInTransition(TimeSpan.Zero);
            Assert.Equal((true, false, Color.White), (w.Visible, w.InTransition, w.Color));
            w.FadeOutTransition(TimeSpan.Zero);
            w.FadeOutTransition(TimeSpan.Zero); // already hidden: no second AfterOutTransition
            Assert.Equal((false, 2), (w.Visible, events));
            w.Visible = true;
            Assert.Equal(Color.White, w.Color);
        }

        [Fact]
        public void Widget2TransitionRunsZeroToOneInAndOneToZeroOut_ThenIsClearedAndOutHides()
        {
            var w = new V2();
            var t = new Slide { TransitionTime = TimeSpan.FromMilliseconds(100) };

            w.In(t);
            Assert.Equal((1, 0f, true), (t.Inits, t.TransitionPosition, w.InTransition));
            w.Update(Frame(50));
            Assert.Equal(0.5f, t.TransitionPosition);
            w.Update(Frame(60));
            Assert.Equal((1f, null, false, true), (t.TransitionPosition, w.Running, w.InTransition, w.Visible));
            Assert.Equal(Color.White, w.Color);

            w.Out(t);
            Assert.Equal(1f, t.TransitionPosition);
            w.Update(Frame(25));
            Assert.Equal((0.75f, 0), (t.TransitionPosition, w.AfterOut));
            w.Update(Frame(100));
            Assert.Equal((0f, null, false, 1), (t.TransitionPosition, w.Running, w.Visible, w.AfterOut));
        }
    }
}
