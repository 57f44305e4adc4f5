/*
 * Implements a tappable image button whose texture is a vertical strip of frames: one frame is
 * drawn normally, another while pressed or toggled down, and a centered caption is drawn on top.
 * Input handling tracks the first pressed or released touch to show the pressed frame, and fires
 * OnClick on a tap gesture that lands on the button, using a latch so one tap gives one click.
 * Size and frame rectangles are derived from the texture when content loads, so the button has no
 * usable bounds before that.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;

namespace RENNONEX.Menu
{
    public class MenuButton:Widget2
    {
        private bool enabled = true;
        bool isPressed;
        bool isKeyDown;

        Rectangle[] srcRects = new Rectangle[2];
        Texture2D texture;
        SpriteFont font;

        public Rectangle Bounds
        {
            get
            {
                return new Rectangle((int)Position.X, (int)Position.Y, Width, Height);
            }
        }

        /// <summary>
        /// Turning the button off clears the pressed look so a disabled button never stays drawn as
        /// held.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;

                    if (!enabled)
                    {
                        isPressed = false;
                    }
                }
            }
        }

        public string Caption = "";

        public int TextureCount = 2;
        /// <summary>
        /// Frame index (in button heights) where this button's two frames start within the strip.
        /// </summary>
        public int TextureVOffset;

        /// <summary>
        /// With AllowDown, each click toggles Down, and the second frame stays shown while Down is
        /// set.
        /// </summary>
        public bool AllowDown { get; set; }
        public bool Down { get; set; }
        

        private string textureName;

        public MenuButton(IWidgetManager manager, IWidget parent, string textureName)
            : base(manager, parent)
        {
            this.textureName = textureName;
        }
        #region Public
        public event EventHandler OnClick;
        #endregion

        protected void DoClick()
        {
            if (AllowDown)
            {
                Down = !Down;
            }
            if (OnClick != null) OnClick(this, EventArgs.Empty);
        }

        protected bool IntersectWith(Vector2 position)
        {
            // A 2x2 box around the point is tested against the bounds, so a touch on the edge
            // still counts.
            Rectangle rect = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);
            return Bounds.Intersects(rect);
        }

        /// <summary>
        /// Builds the two frame rectangles one button height apart: for a 240-pixel-high texture
        /// with TextureCount 2, Height is 120, and offset 0 gives frames at y 0 and y 120.
        /// </summary>
        protected void InitRects()
        {
            int y = TextureVOffset * Height;
            for (int i = srcRects.GetLowerBound(0); i <= srcRects.GetUpperBound(0); i++)
            {
                srcRects[i] = new Rectangle(0, y, Width, Height);
                y += Height;
            }
        }

        protected Rectangle SrcRect
        {
            get
            {
                if (enabled)
                {
                    if (isPressed) return srcRects[1];
                    if (AllowDown && Down) return srcRects[1];
                    return srcRects[0];
                }
                else
                {
                    return srcRects[0];
                }
            }
        }

        /// <summary>
        /// Width and frame height come from the loaded texture, so InitRects must run after they
        /// are set.
        /// </summary>
        protected override void DoLoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            texture = content.Load<Texture2D>(textureName);
            font = content.Load<SpriteFont>("Menu/fontMenu");
            Width = texture.Width;
            Height = texture.Height / TextureCount;
            InitRects();
        }

        public override void UnLoadContent()
        {
            if (texture != null && !texture.IsDisposed) texture.Dispose();
            texture = null;
            font = null;
            base.UnLoadContent();
        }

        protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            if (Enabled)
            {
                if (texture != null)
                {
                    bool hasTap = false;
           
                    Vector2 tapPosition = Vector2.Zero;
                    // Only the first touch that is pressed or released decides the pressed look;
                    // later touches are ignored because of the breaks.
                    foreach (TouchLocation loc in touchState)
                    {
                        if (loc.State == TouchLocationState.Pressed)
                        {
                            if (IntersectWith(loc.Position.Transform()))
                            {
                                isPressed = true; break;
                            }
                            else
                            {
                                isPressed = false; break;
                            }
                        }
                        else if (loc.State == TouchLocationState.Released)
                        {
                            isPressed = false; break;
                        }
                    }

                    // Only the first gesture of the frame is checked for a tap.
                    if (gestures.Count > 0)
                    {
                        if (gestures[0].GestureType == GestureType.Tap)
                        {
                            hasTap = true;
                            tapPosition = gestures[0].Position.Transform();
                        }
                    }

                    if (hasTap)
                    {
                        // isKeyDown blocks a second click while tap gestures keep arriving on
                        // consecutive frames; the click also clears the pressed look.
                        if (!isKeyDown && IntersectWith(tapPosition))
                        {
                            DoClick();
                            isPressed = false;
                            isKeyDown = true;
                        }

                    }
                    else
                    {
                        // A frame with no tap rearms the latch for the next click.
                        isKeyDown = false;
                    }
                }
            }
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            font.Spacing = 2;
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                spriteBatch.Draw(texture, Position, SrcRect, Enabled ? color : color * 0.5f, 0, Vector2.Zero, Scale, SpriteEffects.None, 0);
                if (Caption != "")
                {
                    DrawCaption(spriteBatch, color);
                }
            }
            finally
            {
                spriteBatch.End();
            }
        }

        protected void DrawCaption(SpriteBatch batch, Color color)
        {
            float opacity = 1.0f;
            if (!Enabled) opacity = 0.5f;
            float alpha = (color.A / 255f) * opacity;

            // The caption is centered on the button's scaled width, one pixel to the right, and 11
            // scaled pixels below its top.
            Vector2 position = new Vector2(Position.X + Width * Scale / 2 + 1, Position.Y + 11 * Scale);
            DrawText(batch, Caption, position, Color.White * alpha);
        }

        protected void DrawText(SpriteBatch batch, string text, Vector2 position, Color color)
        {
            RENNONEX.Core.UI2.TextHelper.DrawTextEx(batch, font, text, position, Core.UI2.TextAlignment.taCenter, Scale, color);
        }
    }
}
