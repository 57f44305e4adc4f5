/*
 * Highlights one slot line with a frame texture that pulses while Enabled is true. Each Draw draws
 * the frame once with alpha blending and again additively, weighted by a 100 ms animation. Update
 * reverses that animation every time it runs out, so the glow keeps swinging back and forth. The
 * line's screen position comes from the slot machine at draw time, so the highlight follows the
 * line.
 */
using Aztec.Logic;
using Aztec.Reels;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;
using System;

namespace Aztec.Objects
{
    public class ScatterReelRunAnimation : Widget
    {
        Texture2D texture;
      Texture2D textureColossal;
        bool enabled;
        /// <summary>
        /// Indexes slotmachine.SlotLines; values above 4 switch to the colossal texture and its
        /// smaller offset.
        /// </summary>
        int lineIndex;

        Slotmachine slotmachine;

        TimeBasedAnimation animation = new TimeBasedAnimation();

        /// <summary>
        /// The length of one half of the pulse, used for the first run and for every reversed run.
        /// </summary>
        TimeSpan interval = TimeSpan.FromMilliseconds(100);

        Vector2 position = Vector2.Zero;

        public override Vector2 Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                if (enabled != value)
                {
                    // Turning on starts the pulse forward and fades the widget in over 100 ms;
                    // turning off only hides it and leaves the animation where it stopped.
                    enabled = value;
                    if (enabled)
                    {
                        animation.Start(interval, 1);
                        FadeInTransition(TimeSpan.FromMilliseconds(100));
                    }
                    else
                    {
                        Visible = false;
                    }
                }
            }
        }

        public ScatterReelRunAnimation(IWidgetManager manager, IWidget parent, Slotmachine slotmachine, int lineIndex)
            : base(manager, parent)
        {
            this.lineIndex = lineIndex;
            this.slotmachine = slotmachine;
        }

        public override void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>("Games/Aztec/Textures/scatterreelrun");
            textureColossal = content.Load<Texture2D>("Games/Aztec/Textures/scatterreelrun_colossal");
        }

        public override void UnLoadContent()
        {
            texture = null;
            textureColossal = null;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (enabled)
            {
                Vector2 drawPosition = slotmachine.SlotLines[lineIndex].Position;
                Vector2 posOffset;
                Texture2D tex;
                // Each texture has its own offset: 12 pixels up and left for a normal line, 6 for
                // a colossal one, so the frame sits around the line.
                if (lineIndex > 4)
                {
                    tex = textureColossal;
                    posOffset = new Vector2(6f, 6f);
                }
                else
                {
                    tex = texture;
                    posOffset = new Vector2(12f, 12f);
                }
                // This is the base layer, drawn with normal alpha blending.
                SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.AlphaBlend);

                try
                {
                    spriteBatch.Draw(tex, drawPosition - posOffset, FadeColor);
                }
                finally
                {
                    spriteBatch.End();
                }
                // The second pass adds light on top, with strength following the pulse: Position 0
                // adds nothing, Position 1 adds a full copy.
                SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.Additive);

                try
                {
                    spriteBatch.Draw(tex, drawPosition - posOffset, FadeColor * animation.Position);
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
                if (animation.Enabled)
                {
                    animation.Update(gameTime);
                    // When a run ends it is restarted with the direction flipped (1 to -1 and
                    // back), which makes the pulse loop for as long as enabled stays true.
                    if (!animation.Enabled)
                    {
                        animation.Start(interval, animation.Direction * -1);
                    }
                }
            }

            base.Update(gameTime);
        }
    }
}
