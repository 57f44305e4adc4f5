/*
 * Keeps timers keyed by name and advances every running one from a single Update per frame. Each
 * timer has two flags. Running is cleared by Update once the elapsed time reaches the duration.
 * State is set at that same moment and stays set until a restart or ResetTimerState. Every command
 * or query on an unknown name creates a default timer through Get, so a name works without
 * AddTimer.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using RENNONEX.Core.Interfaces;

namespace RENNONEX.Core.Timer
{
    /// <summary>
    /// Named timers, advanced by the widget manager's Update.
    /// CheckTimer: the timer is not running (never started, stopped or elapsed).
    /// CheckTimerState: the timer elapsed since its last start (or SetTimerState), until ResetTimerState or the next start.
    /// </summary>
    public class TimerController : ITimerController
    {
        private class NamedTimer
        {
            public TimeSpan Duration;
            public TimeSpan Elapsed;
            public bool Running;
            public bool State;
        }

        private readonly Dictionary<string, NamedTimer> timers = new Dictionary<string, NamedTimer>();

        private NamedTimer Get(string name)
        {
            NamedTimer timer;
            if (!timers.TryGetValue(name, out timer))
                timers[name] = timer = new NamedTimer();
            return timer;
        }

        public void AddTimer(string name, TimeSpan duration)
        {
            // Replaces any existing timer of that name, which drops its running state and its
            // State flag.
            timers[name] = new NamedTimer { Duration = duration };
        }

        public void RemoveTimer(string name)
        {
            timers.Remove(name);
        }

        public void StartTimer(string name)
        {
            NamedTimer timer = Get(name);
            timer.Elapsed = TimeSpan.Zero;
            timer.Running = true;
            // State is cleared so that CheckTimerState reports only the end of this run, not of an
            // earlier one.
            timer.State = false;
        }

        public void StartTimer(string name, TimeSpan time)
        {
            Get(name).Duration = time;
            StartTimer(name);
        }

        public void StopTimer(string name)
        {
            Get(name).Running = false;
        }

        public bool CheckTimer(string name)
        {
            return !Get(name).Running;
        }

        public bool CheckTimerState(string name)
        {
            return Get(name).State;
        }

        public void ResetTimerState(string name)
        {
            Get(name).State = false;
        }

        public void SetTimerState(string name)
        {
            Get(name).State = true;
        }

        public TimeSpan TimerTimeLeft(string name)
        {
            NamedTimer timer = Get(name);
            // Example: a 3 s timer with 1.2 s elapsed has 1.8 s left; a stopped or elapsed timer
            // reports zero.
            return timer.Running ? timer.Duration - timer.Elapsed : TimeSpan.Zero;
        }

        public void Update(GameTime gameTime)
        {
            foreach (NamedTimer timer in timers.Values)
            {
                if (!timer.Running)
                    continue;
                timer.Elapsed += gameTime.ElapsedGameTime;
                // Example: a 1 s timer with 16 ms frames ends on the 63rd update (62 frames make
                // 992 ms, 63 make 1008 ms), and that update clears Running and sets State
                // together.
                if (timer.Elapsed >= timer.Duration)
                {
                    timer.Running = false;
                    timer.State = true;
                }
            }
        }
    }
}
