/*
 * Plays a short multiplier pop: the texture fades in while it swells and shrinks back, holds for a
 * second and then fades out. Start arms two TimeBasedAnimation objects and a SimpleTimer, and
 * Update steps a small state machine (_state) that chains them. Draw scales the texture about its
 * center and multiplies the alpha by the fade animation. Start does nothing while already enabled;
 * Stop hides the widget, clears the flag and stops both animations.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Timer;
using RENNONEX.Core.Widgets;
using System;

namespace Aztec.Objects
{
    public class FreeGamesMultiplicator : Widget
    {
        Texture2D texture;

        bool enabled;

        TimeBasedAnimation animation_fade = new TimeBasedAnimation();

        TimeBasedAnimation animation_scale = new TimeBasedAnimation();

        /// <summary>
        /// -1 before the first Start; Update steps through 0, 1 and 2 and then stays at 3, where no
        /// case applies.
        /// </summary>
        int _state = -1;

        float scale = 1f;

        SimpleTimer timer = new SimpleTimer();

        Vector2 position;

        public override Vector2 Position
        {
            get { return position; }
            set
            {
                position = value;
            }
        }

        public FreeGamesMultiplicator(IWidgetManager manager,IWidget parent)
            : base(manager, parent)
        {

        }

        public void Start()
        {
            if (!enabled)
            {
                // scale is reset so a restart does not begin from the size the last run left
                // behind.
                scale = 1;
                // The fade-in takes 200 ms, while the first scale phase takes 400 ms.
                animation_fade.Start(TimeSpan.FromMilliseconds(200), 1);
                animation_scale.Start(TimeSpan.FromMilliseconds(400), 1);
                _state = 0;
                Visible = true;
                enabled = true;
            }
        }

        public void Stop()
        {
            Visible = false;
            enabled = false;
            animation_fade.Stop();
            animation_scale.Stop();
        }

        public override void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>("Games/Aztec/Textures/Feature/multiplikator");
        }

        public override void UnLoadContent()
        {
            texture = null;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (enabled)
            {
                SpriteBatchExtension.Begin(spriteBatch);
                try
                {
                    // The origin is the texture center, and the position is shifted by that same
                    // amount, so the top-left corner stays at Position at scale 1 and the image
                    // grows and shrinks around its middle.
                    Vector2 drawOrigin = new Vector2(texture.Width / 2, texture.Height / 2);
                    spriteBatch.Draw(texture, Position + drawOrigin, null, FadeColor * animation_fade.Position, 0f, drawOrigin, scale, SpriteEffects.None, 0f);
                }
                finally
                {
                    spriteBatch.End();
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                animation_fade.Update(gameTime);
                animation_scale.Update(gameTime);
                timer.Update(gameTime);
                switch (_state)
                {
                    case 0: // Warte auf Animation 1 (scale hoch)
                        {
                            // Scale rises with the animation: Position 0 gives 1.0, Position 1
                            // gives 1.08.
                            scale = 1 + 0.08f * animation_scale.Position;
                            if (animation_scale.Enabled)
                                break;
                            // A second 200 ms forward run drives the shrink phase below.
                            animation_scale.Start(TimeSpan.FromMilliseconds(200), 1);
                            _state = 1;
                            break;
                        }
                    case 1: // Warte auf Animation 2 (scale runter)
                        {
                            // This mirrors the phase above: Position 0 gives 1.08 and Position 1
                            // gives 1.0.
                            scale = 1.08f - 0.08f * animation_scale.Position;
                            if (animation_scale.Enabled)
                                break;
                            // The texture is held at full size for 1000 ms before the fade-out
                            // begins.
                            timer.Start(TimeSpan.FromMilliseconds(1000));
                            _state = 2;
                            break;
                        }
                    case 2: // warte auf Timer
                        {
                            if (timer.Enabled)
                                break;
                            // Direction -1 runs the fade backwards, so FadeColor *
                            // animation_fade.Position drops the texture out of view over 300 ms.
                            animation_fade.Start(TimeSpan.FromMilliseconds(300), -1);
                            _state = 3;
                            break;
                        }
                }
            }
            base.Update(gameTime);
        }
    }
}
