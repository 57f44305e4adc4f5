/*
 * Shows one of three win captions from a single texture with the captions stacked in rows, chosen
 * by WinType. Start plays a 200 ms intro in which two additive copies shrink from double and
 * triple size onto the caption, followed by a 100 ms scale settle. Update steps _state from 0 to 2
 * and Draw picks the scale from that state. Stop hides the widget and stops both animations.
 */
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
    public class WinTextAnimation : Widget
    {
        #region Fields

        Texture2D texture;

        bool enabled;

        int itemWidth;
        int itemHeight;

        Vector2 position;

        TimeBasedAnimation animation = new TimeBasedAnimation();

        TimeBasedAnimation animation_scale = new TimeBasedAnimation();

        /// <summary>
        /// Converted to int, this selects the texture row, so its values must lie from 0 to 2.
        /// </summary>
        public WinTextType WinType = WinTextType.SuperBigWin;

        public override Vector2 Position
        {
            get { return position; }
            set
            {
                position = value;
            }
        }

        #endregion

        #region Ctor

        public WinTextAnimation(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
        }

        #endregion

        #region Methods

        public void Start()
        {
            animation.Start(TimeSpan.FromMilliseconds(200), 1);
            enabled = true;
            Visible = true;
            _state = 0;
        }

        public void Stop()
        {
            _state = -1;
            Visible = false;
            enabled = false;
            animation.Stop();
            animation_scale.Stop();
        }

        public override void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>("Games/Aztec/Textures/wintext");
            // The texture is split into three rows of equal height: a texture 300 pixels tall
            // gives rows of 100.
            itemHeight = texture.Height / 3;
            itemWidth = texture.Width;
        }

        protected Rectangle SourceRectangle(WinTextType type)
        {
            // Rows are stacked top to bottom; with rows of 100, a type value of 2 starts at Y 200.
            return new Rectangle(0, itemHeight * (int)type, itemWidth, itemHeight);
        }

        public override void UnLoadContent()
        {
            texture = null;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (enabled)
            {
                // Every pass scales about the caption's center and draws at Position plus that
                // center, so the top-left stays at Position for scale 1.
                Vector2 origin = new Vector2(itemWidth / 2, itemHeight / 2);
                SpriteBatchExtension.Begin(spriteBatch);
                try
                {
                    if (animation_scale.Enabled)
                    {
                        if (_state == 1)
                        {
                            // animation_scale runs backwards here, so the scale is 1.0 at Position
                            // 0 and 1.01 at Position 1.
                            spriteBatch.Draw(texture, Position + origin, SourceRectangle(WinType), FadeColor, 0, origin, 1.01f - 0.01f * animation_scale.Position, SpriteEffects.None, 0);

                        }
                        else
                            spriteBatch.Draw(texture, Position + origin, SourceRectangle(WinType), FadeColor, 0, origin, 1f + 0.05f * animation_scale.Position, SpriteEffects.None, 0);
                    }
                    else
                        spriteBatch.Draw(texture, Position + origin, SourceRectangle(WinType), FadeColor, 0, origin, 1f, SpriteEffects.None, 0);
                }
                finally
                {
                    spriteBatch.End();
                }

                if (animation.Enabled)
                {
                    SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.Additive);
                    try
                    {
                        // These two glow copies follow the intro: at Position 0 they are drawn at
                        // 2x and 3x, and at Position 1 both reach 1x, where they lie on the base
                        // caption.
                        spriteBatch.Draw(texture, Position + origin, SourceRectangle(WinType), FadeColor, 0, origin, 2f - 1f * animation.Position, SpriteEffects.None, 0);
                        spriteBatch.Draw(texture, Position + origin, SourceRectangle(WinType), FadeColor, 0, origin, 3f - 2f * animation.Position, SpriteEffects.None, 0);

                    }
                    finally
                    {
                        spriteBatch.End();
                    }
                }
            }
        }

        /// <summary>
        /// 0 intro, 1 scale settle, 2 static; Stop sets it to -1.
        /// </summary>
        int _state;
        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                switch (_state)
                {
                    case 0:
                        {
                            // Only the animation for the current state is advanced, so
                            // animation_scale is stopped during the intro.
                            animation.Update(gameTime);
                            if (animation.Enabled)
                                break;
                            // The settle is started in reverse for 100 ms once the intro has
                            // finished.
                            animation_scale.Start(TimeSpan.FromMilliseconds(100), -1);
                            _state = 1;
                            break;
                        }
                    case 1:
                        {
                            animation_scale.Update(gameTime);
                            if (!animation_scale.Enabled)
                            {
                                // State 2 matches no case, so the caption then stays at scale 1
                                // until Stop.
                                _state = 2;
                            }
                            break;
                        }
                }
            }
            base.Update(gameTime);
        }
        #endregion
    }
}
