/*
 * Adds a shimmering shine with particles to the feature win display. Start enables the widget and
 * its particles, fades it in over 400 ms, and starts a 5 s sideways sweep and a 2 s wait before
 * the first particle burst. Update reverses the sweep each time it ends and emits a burst every 3
 * s after that. Draw renders the texture three times in one additive batch, two sliding copies and
 * a dimmer fixed one, with the particles in the same batch. LoadContent loads textures and
 * particle content only when CanLoadContent is true.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using RENNONEX.Core;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Animation;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Particles;
using RENNONEX.Core.Animation.EasingFunctions;
using RENNONEX.Core.Timer;

namespace Aztec.Objects
{
    ///////////////////////////////////////////////////////////
    /// WinShineAnimation
    ///////////////////////////////////////////////////////////

    /// <summary>
    /// This is the WinShineAnimation class.
    /// it implements the functionality of adding some chrome to the feature win display
    /// </summary>
    public class WinShineAnimation : Widget
    {

        /// <summary>
        /// underyling texture
        /// </summary>
        private Texture2D texture;
        private Texture2D textureBlank;

        private Vector2 position;
        /// <summary>
        /// Position is kept in this widget's own field, and Draw places all three copies relative
        /// to it.
        /// </summary>
        public override Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// enable flag
        /// </summary>
        private bool enabled = false;

        private TimeBasedAnimation animation_move = new TimeBasedAnimation();
        private TimeBasedAnimation animation_fade = new TimeBasedAnimation();

        private Vector2 move_factor =
            new Vector2(38, 0);

        private Vector2 move = Vector2.Zero;


        private SimpleTimer timerEmitter = new SimpleTimer();

        private FeatureParticles particles;

        ///////////////////////////////////////////////////////////////////////
        public WinShineAnimation(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            // Particle content is loaded by LoadContent through ManualLoadContent rather than on
            // its own.
            ManualLoading = true;

            particles = new FeatureParticles(manager, this);
        }

        public override void LoadContent(ContentManager content)
        {
            if (CanLoadContent)
            {
                texture = content.Load<Texture2D>("Games/Aztec/Textures/winshine");
                textureBlank = content.Load<Texture2D>("Core/Textures/blank");

                particles.ManualLoadContent(content);
            }
        }

        public override void UnLoadContent()
        {
            texture = null;
            textureBlank = null;

            particles.UnLoadContent();

            base.UnLoadContent();
        }

        public void Start()
        {
            enabled = true;
            particles.Enabled = true;

            // Direction 1 first, so the sliding copies start spread apart and move toward the
            // center.
            animation_move.Start(TimeSpan.FromSeconds(5), 1);

            FadeInTransition(TimeSpan.FromMilliseconds(400));

            timerEmitter.Start(TimeSpan.FromSeconds(2));
        }

        /// <summary>
        /// Stops the sweep and hides the widget. Update and Draw do nothing until Start runs again.
        /// </summary>
        public void Stop()
        {
            enabled = false;
            particles.Enabled = false;
                                              
            FadeInTransition(TimeSpan.Zero);

            animation_move.Stop();

            Visible = false;
        }

        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                particles.Update(gameTime);

                animation_fade.Update(gameTime);

                animation_move.Update(gameTime);

                // When a 5 s pass ends, the next one runs in the opposite direction, so the copies
                // keep swinging: 1, -1, 1 and so on.
                if (!animation_move.Enabled)
                    animation_move.Start(TimeSpan.FromSeconds(5), animation_move.Direction * -1);
                

                timerEmitter.Update(gameTime);

                // The first burst comes 2 s after Start; each later burst re-arms the timer for 3
                // s.
                if (!timerEmitter.Enabled)
                {
                    timerEmitter.Start(TimeSpan.FromSeconds(3));

                    particles.Emitt();
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!enabled)
                return;
                      
            SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.Additive, null, null, null);
            try
            {
                
                // The left copy sits at x -38 when animation_move.Position is 0 and reaches the
                // center at 1. The right copy mirrors it from +38, so the two meet at Position 1.
                spriteBatch.Draw(texture, Position - new Vector2(38, 0)
                    + animation_move.Position * move_factor, FadeColor);

                spriteBatch.Draw(texture, Position + new Vector2(38, 0) 
                    - animation_move.Position * move_factor, FadeColor);

                // The fixed center copy at 70% strength keeps a steady glow under the moving
                // copies.
                spriteBatch.Draw(texture, Position, FadeColor * .7f);
                
                particles.Draw(spriteBatch);

            }
            finally
            {
                spriteBatch.End();
            }
        }
    }

}
