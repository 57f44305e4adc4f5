using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using RENNONEX.Core;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;

using Aztec.Logic;
using Aztec.Screens;
using Aztec.Reels;

namespace Aztec.Objects
{
    ///////////////////////////////////////////////////////////
    /// WinAlertGlowAnimation
    ///////////////////////////////////////////////////////////

    /// <summary>
    /// This is the WinAlertGlowAnimation class.
    /// it implements the functionality of the visual glow effect as soon as something has been won
    /// NOTE:    it does not nessasary contain any reward functionality (see DisplayText class for that)
    /// </summary>
    public class WinAlertGlowAnimation : SlotAnimation
    {
        /// <summary>
        /// the underlying sprite sheet with glow effect stages
        /// </summary>
        private Texture2D texture;

        /// <summary>
        /// content name override
        /// </summary>
        private string name;

        /// <summary>
        /// WinAlertGlowAnimation Constructor
        /// </summary>
        /// <param name="name">the content name of the glow texture</param>
        public WinAlertGlowAnimation(string name)
            : base(20, SlotAnimationType.None)
        {
            // This is the content path loaded in LoadContent.
            this.name = name;
            animationFramesPerSecond = 30;
        }

        /// <summary>
        /// LoadContent implementation
        /// </summary>
        public override void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>(name);
            isLoaded = true;
        }

        /// <summary>
        /// UnLoadContent implementation
        /// </summary>
        public override void ReleaseContent()
        {
            texture = null;
            base.ReleaseContent();
        }

        /// <summary>
        /// Draw implemenation
        /// </summary>
        /// <param name="spriteBatch">SpriteBatch object to be used</param>
        public override void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, float scale, bool batch)
        {
            // A negative animationIndex means no frame has been reached yet, so nothing is drawn.
            if (Enabled && animationIndex >= 0)
            {
                // When batch is false the caller has already begun the batch, and End is only
                // called here for a batch this method began.
                if (batch)
                {
                    SpriteBatchExtension.Begin(spriteBatch);
                }

                try
                {
                    // transFrameMap has 20 entries, matching the 20 frames passed to the base, so
                    // animationIndex must stay within 0 to 19. The alpha rises to 1.0 at index 9
                    // and falls back to 0. At 30 frames per second the whole glow lasts about 0.67
                    // s.
                    float alpha = transFrameMap[animationIndex];
                    // The texture is stretched to the reel size given by ReelInfo rather than
                    // drawn at its own size.
                    spriteBatch.Draw(texture, new Rectangle((int)drawPosition.X, (int)drawPosition.Y, ReelInfo.Width, ReelInfo.Height), Color.White * alpha);
                }
                finally
                {
                    if (batch)
                    {
                        spriteBatch.End();
                    }
                }
            }
        }

        /// <summary>
        /// glow opacity for each animation frame
        /// </summary>
        private static float[] transFrameMap = new float[] {
                                                        0.0f,
                                                        0.1f,
                                                        0.2f,
                                                        0.3f,
                                                        0.4f,
                                                        0.5f,
                                                        0.6f,
                                                        0.7f,
                                                        0.9f,
                                                        1.0f,
                                                        0.9f,
                                                        0.8f,
                                                        0.7f,
                                                        0.6f,
                                                        0.5f,
                                                        0.4f,
                                                        0.3f,
                                                        0.2f,
                                                        0.1f,
                                                        0.0f,
                                                    };
    }
}
