/*
 * Drives a glitter-rain particle effect that shows only while Enabled is true. Switching Enabled
 * on first seeds the effect through Emitt, then starts it and shows the widget; switching it off
 * hides the widget and stops the effect. Draw and Update pass to the particle object only while
 * enabled. Content loading also passes through, gated by CanLoadContent.
 */
using Aztec.Core.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;

namespace Aztec.Objects
{
    public class FeatureParticles : Widget
    {
        /// <summary>
        /// Created in the constructor with this widget as its parent, so it exists before any
        /// Enabled change, Draw or LoadContent call.
        /// </summary>
        GlitterRainParticleEffects particle;


        bool enabled;

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                // Only a real change of state acts, so setting the same value twice neither
                // re-seeds nor restarts the particles.
                if (enabled != value)
                {
                    enabled = value;
                    if (enabled)
                    {
                        // Flows are added before Start, because AutoEmit is off and the effect
                        // produces nothing by itself.
                        Emitt();
                        particle.Start();
                        Visible = true;
                    }
                    else
                    {
                        Visible = false;
                        particle.Stop();
                    }
                }
            }
        }

        public FeatureParticles(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            // Together with the CanLoadContent check in LoadContent, this decides whether the
            // particle content is loaded here.
            ManualLoading = true;
            particle = new GlitterRainParticleEffects(manager, this);
            // With auto-emission off, Emitt is the only source of particles.
            particle.AutoEmit = false;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (enabled)
            {
                particle.Draw(spriteBatch);
            }
            base.Draw(spriteBatch);
        }

        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                particle.Update(gameTime);
            }
            base.Update(gameTime);
        }

        public void Emitt()
        {

            // Each Enabled switch-on adds 50 orange flows, all built from the same four fixed
            // numbers.
            for (int i = 0; i < 50; i++)
            {
                particle.AddRandomFlow(Color.Orange, 490, 780, 888, 940);
            }
        }

        public override void LoadContent(ContentManager content)
        {
            if (CanLoadContent)
            {
                particle.LoadContent(content);
            }
            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            particle.UnLoadContent();

            base.UnLoadContent();
        }
    }
}
