using RENNONEX.Core.Animation;
using RENNONEX.Core.Input;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Localization;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;
using System;
using System.Collections.Generic;
#if ANDROID
using Panel = Android.Widget.RelativeLayout;
using Button = Android.Widget.Button;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;
using Xamarin.InAppBilling;
using Xamarin.GooglePlayServices;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Service;
using Android.Net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Design;
using Microsoft.Xna.Framework.GamerServices;
using RENNONEX.Core;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Popup;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.UI;
using SpriteSheetRuntime;
using System.Net.NetworkInformation;
using Android.Content;
using Android.Animation;
using Android.Gms.Ads;
using Microsoft.Xna.Framework.Media;
using RENNONEX.Logic.Data;
using Android.Provider;
using Uri = Android.Net.Uri;
using Point = Microsoft.Xna.Framework.Point;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Frame = SpriteSheetRuntime.Frame;
using Sheet = SpriteSheetRuntime.Sheet;
using ShaderEffect = SpriteSheetRuntime.ShaderEffect;

using Color = Microsoft.Xna.Framework.Color;
#else
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
#endif

namespace Aztec.Core.Objects
{
    internal class LadderButton : Widget
    {
        public LadderButtonType ButtonType;

        public Rectangle Bounds
        {
            get { return new Rectangle((int)Position.X, (int)Position.Y, itemWidth, itemHeight); }
        }

        public override Microsoft.Xna.Framework.Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        public event EventHandler OnClick;

        public bool Enabled = true;

        private Texture2D texture;

        private int itemWidth;
        private int itemHeight;

        private bool down;

        private ButtonStretchAnimation animation = new ButtonStretchAnimation();

        private bool isKeyDown = false;

        private Vector2 position;

        public LadderButton(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            animation.OnClick += new EventHandler(animation_OnClick);
        }

        void animation_OnClick(object sender, EventArgs e)
        {
            DoClick();
        }

        public override void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            if (CanLoadContent)
            {
                texture = content.Load<Texture2D>(MultiLanguageSupport.FormatLocalizedTexture("Core/Textures/ladder", "ladderbuttons"));

                itemWidth = texture.Width / 2;
                itemHeight = texture.Height / 4;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            try
            {
                if (Enabled)
                {
                    spriteBatch.Draw(texture, animation.StretchedRect(Bounds), ShineRect, FadeColor);
                }
            }
            finally
            {
                spriteBatch.End();
            }

            if (down)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);

                try
                {
                    if (Enabled)
                    {
                        spriteBatch.Draw(texture, animation.StretchedRect(Bounds), ShineRect, FadeColor * (animation.StateEnabled ? animation.StatePosition : 1.0f));
                    }
                }
                finally
                {
                    spriteBatch.End();
                }
            }

            spriteBatch.Begin();

            try
            {
                spriteBatch.Draw(texture, animation.StretchedRect(Bounds), ButtonSourceRect(Enabled, down), FadeColor);
            }
            finally
            {
                spriteBatch.End();
            }
        }

        public override void HandleInput(Microsoft.Xna.Framework.Input.Touch.TouchCollection touchState, List<Microsoft.Xna.Framework.Input.Touch.GestureSample> gestures)
        {
            if (Enabled && (texture != null) && !animation.Enabled)
            {
                bool hasTap = false;

                Vector2 tapPosition = new Vector2();

                foreach (TouchLocation tl in touchState)
                {
                    if (tl.State == TouchLocationState.Pressed)
                    {
                        if (this.IntersectWith(tl.Position.Transform()))
                        {
                            down = true;
                            break;
                        }
                        else
                        {
                            down = false;
                            break;
                        }
                    }
                    else if (tl.State == TouchLocationState.Released)
                    {
                        down = false;
                        break;
                    }
                }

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
                    if (!isKeyDown && this.IntersectWith(tapPosition))
                    {
                        animation.Start();
                        down = false;
                        isKeyDown = true;
                    }
                }
                else
                {
                    isKeyDown = false;
                }
            }

            base.HandleInput(touchState, gestures);
        }

        public override void Update(GameTime gameTime)
        {
            animation.Update(gameTime);

            base.Update(gameTime);
        }

        protected void DoClick()
        {
            if (OnClick != null)
            {
                OnClick(this, EventArgs.Empty);
            }
        }

        protected bool IntersectWith(Vector2 position)
        {
            var rect = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);

            return Bounds.Intersects(rect);
        }

        protected Rectangle ButtonSourceRect(bool enabled, bool down)
        {
            var rect = new Rectangle(ButtonType == LadderButtonType.Collect ? itemWidth : 0, 0, itemWidth, itemHeight);

            if (!enabled)
            {
                rect.Offset(0, itemHeight * 2);
            }
            else if (down)
            {
                rect.Offset(0, itemHeight);
            }

            return rect;
        }

        protected Rectangle ShineRect
        {
            get { return new Rectangle(ButtonType == LadderButtonType.Collect ? itemWidth : 0, itemHeight * 3, itemWidth, itemHeight); }
        }

        
    }
}
