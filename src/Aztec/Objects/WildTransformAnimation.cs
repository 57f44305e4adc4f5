/*
 * Plays a run-once transform movie on the marked slots of one slotline, one slot at a time. Start
 * keeps the caller's bool map and arms a 200 ms delay. When the delay runs out, Update picks the
 * first marked slot, clears its flag and enables the movie. Each time the movie ends, OnTransform
 * is raised and a 120 ms pause begins, after which the next marked slot is picked. When no marked
 * slot is left, a sound plays, the widget disables itself and OnFinished is raised.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using RENNONEX.Core;
using RENNONEX.Core.Timer;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Animation;

using Aztec.Reels;
using Aztec.Logic;

namespace Aztec.Objects
{
    ///////////////////////////////////////////////////////////
    /// WildTransformAnimation
    ///////////////////////////////////////////////////////////

    /// <summary>
    /// This is the WildTransformAnimation class.
    /// it plays the wild transform animation on each marked slot of a slotline, one after another
    /// </summary>
    public class WildTransformAnimation : Widget
    {
        private SymbolMovieAnimation animation;
        private Vector2 drawPosition = Vector2.Zero;
        private SimpleTimer timer = new SimpleTimer();
        private SimpleTimer timerDelay = new SimpleTimer();
        private SlotLine slotline;
        private bool[] map;
        private bool enabled;
        public bool Enabled { get { return enabled; } }

        public event EventHandler OnFinished;
        public event EventHandler OnTransform;

        /// <summary>
        /// Widget Constructor
        /// </summary>
        /// <param name="manager">a reference to the underlying WidgetManager</param>
        /// <param name="parent">a reference to the parent widget</param>
        public WildTransformAnimation(IWidgetManager manager, IWidget parent, SlotLine slotline) : base(manager, parent)
        {
            this.slotline = slotline;
            // RunOnce lets the movie switch itself off after one pass, and Update relies on
            // animation.Enabled turning false to move on to the next slot.
            animation = new SymbolMovieAnimation("Games/Egypt/Symbols/animation_transform", 6, 15, SlotAnimationType.None);
            animation.Type = AnimationType.RunOnce;
            animation.OnFinished += animation_OnFinished;
        }

        /// <summary>
        /// The array is stored by reference and its flags are cleared as slots are played, so the
        /// caller's own array ends up all false. Only indexes 0 to 2 are read, so it needs at least
        /// three entries.
        /// </summary>
        public void Start(bool[] map)
        {
            this.map = map;
            timerDelay.Start(TimeSpan.FromMilliseconds(200));
        }

        /// <summary>
        /// Raised once per played slot after its movie ends; the 120 ms timer started here holds
        /// back the next slot until it expires.
        /// </summary>
        void animation_OnFinished(object sender, EventArgs e)
        {
            if (OnTransform != null)
            {
                OnTransform(this, EventArgs.Empty);
            }

            timer.Start(TimeSpan.FromMilliseconds(120));
        }

        public override void LoadContent(ContentManager content)
        {
            animation.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            animation.ReleaseContent();
        }

        public override void Update(GameTime gameTime)
        {
            // On the frame the start delay expires, the first marked slot is selected and the
            // widget becomes enabled.
            if (timerDelay.Enabled)
            {
                timerDelay.Update(gameTime);

                if (!timerDelay.Enabled)
                {
                    UpdateDrawPosition();
                    enabled = true;
                    Visible = true;
                }
            }

            if(enabled)
            {
                timer.Update(gameTime);

                animation.Update(gameTime);

                // Between slots, wait for the pause to end, then select the next marked slot; if
                // none remains, finish and notify listeners.
                if (!animation.Enabled)
                {
                    if (timer.Enabled)
                        return;

                    if(!UpdateDrawPosition())
                    {
                        manager.SoundManager.PlaySound("respin", false);
                        enabled = false;

                        if (OnFinished != null)
                        {
                            OnFinished(this, EventArgs.Empty);
                        }
                    }
                }
            }
                         
            base.Update(gameTime);
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            if(enabled && animation.Enabled)
            {
                animation.Draw(spriteBatch, drawPosition, FadeColor, false);
            }
        }


        /// <summary>
        /// Scans indexes 0 to 2 and takes the first still-marked slot, clearing it and enabling the
        /// movie. For example, {false, true, true} yields slot 1, then slot 2, then false.
        /// </summary>
        protected bool UpdateDrawPosition()
        {
            for(int i = 0; i < 3; i++)
            {
                if(map[i] == true)
                {
                    drawPosition = new Vector2(slotline.SlotX, slotline.SlotY(i));
                    map[i] = false;

                    animation.Enabled = true;
                    manager.SoundManager.PlayMusicNew("wildexpand");
                    return true;
                }
            }

            return false;
        }
    }
}
