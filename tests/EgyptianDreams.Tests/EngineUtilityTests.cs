/*
 * Tests engine helpers that need no running game. TimeBasedAnimation is driven with hand-made
 * GameTime frames, the CasinoRNG helpers are checked for their bounds, and MultiLanguageSupport
 * for its language fallback. The localization test changes a process-wide language, so it is in
 * the "Account" collection and puts English back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Localization;
using RENNONEX.Core.RNG;
using Xunit;

namespace EgyptianDreams.Tests
{
    public class AnimationTimerTests
    {
        /// <summary>
        /// Total game time stays zero; only the elapsed part varies, which is all these updates are
        /// given.
        /// </summary>
        static GameTime Frame(int ms) => new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(ms));

        [Fact]
        public void TimeBasedAnimationRunsUpOrDownAndHoldsItsEnd_StopResets()
        {
            var a = new TimeBasedAnimation();
            // Upward over 100 ms: after 50 ms the Position is 0.5.
            a.Start(TimeSpan.FromMilliseconds(100), 1);
            a.Update(Frame(50));
            Assert.Equal((true, 0.5f), (a.Enabled, a.Position));
            // 50 + 60 = 110 ms passes the end, so the Position holds at 1, the animation disables
            // itself and its Direction stays 1.
            a.Update(Frame(60));
            Assert.Equal((false, 1f, 1), (a.Enabled, a.Position, a.Direction));

            // Direction -1 starts at 1 and runs down: 25 of 100 ms is a quarter, so the Position
            // is 0.75.
            a.Start(TimeSpan.FromMilliseconds(100), -1);
            Assert.Equal((true, 1f), (a.Enabled, a.Position));
            a.Update(Frame(25));
            Assert.Equal(0.75f, a.Position);
            a.Update(Frame(100));
            Assert.Equal((false, 0f, -1), (a.Enabled, a.Position, a.Direction));

            a.Start(TimeSpan.FromMilliseconds(100), 1);
            a.Update(Frame(50));
            // Stopping halfway up disables the animation and sets the Position back to 0.
            a.Stop();
            Assert.Equal((false, 0f), (a.Enabled, a.Position));
        }

        [Fact]
        public void CasinoRngBounds_GetNumberExcludesMax_RangesIncludeBoth()
        {
            var n = new HashSet<int>();
            var r = new HashSet<int>();
            // 300 draws from such small ranges make every possible value all but certain to
            // appear, so the sets show the exact bounds.
            for (int i = 0; i < 300; i++)
            {
                // GetNumber excludes its upper bound: (1, 3) yields only 1 and 2, whereas
                // GetNumberRange(-1, 1) yields -1, 0 and 1.
                n.Add(CasinoRNG.GetNumber(1, 3));
                r.Add(CasinoRNG.GetNumberRange(-1, 1));
                // For bounds 40 and 70 the float variant is expected to return a fraction between
                // 0.40 and 0.70.
                Assert.InRange(CasinoRNG.GetNumberRangeF(40, 70), 0.40, 0.70);
            }
            Assert.Equal(new[] { 1, 2 }, n.OrderBy(x => x));
            Assert.Equal(new[] { -1, 0, 1 }, r.OrderBy(x => x));
        }
    }

    // MultiLanguageSupport is process-wide (the game fills it too).
    [Collection("Account")]
    public class LocalizationTests
    {
        [Fact]
        public void CurrentLanguageFallsBackToEnglish_ThenToTheKey()
        {
            MultiLanguageSupport.AddLocalizedString("en", "t_hello", "Hello");
            MultiLanguageSupport.AddLocalizedString("en", "t_lines", "A\nB\nC");
            try
            {
                // While "zz" has no strings CurrentLanguage reports "en", but the setting is kept:
                // once a "zz" string is added, it reports "zz".
                MultiLanguageSupport.CurrentLanguage = "zz";
                Assert.Equal("en", MultiLanguageSupport.CurrentLanguage);
                // Localized textures are looked up in one folder per language: base/language/name.
                Assert.Equal("Core/Textures/en/btn", MultiLanguageSupport.FormatLocalizedTexture("Core/Textures", "btn"));

                MultiLanguageSupport.AddLocalizedString("zz", "t_hello", "Zallo");
                Assert.Equal("zz", MultiLanguageSupport.CurrentLanguage);
                Assert.Equal("Zallo", "t_hello".GetLocalizedString());
                // A string with line breaks splits into one entry per line.
                Assert.Equal(new[] { "A", "B", "C" }, MultiLanguageSupport.GetLocalizedStringList("t_lines"));
                // A key with no entry comes back as the key itself.
                Assert.Equal("t_missing", MultiLanguageSupport.GetLocalizedString("t_missing"));
            }
            finally
            {
                // Sets the process-wide language back to English for the tests that follow.
                MultiLanguageSupport.CurrentLanguage = "en";
            }
        }
    }
}
