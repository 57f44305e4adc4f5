/*
 * A menu button made only of a localized text caption: its size comes from the measured caption,
 * it is hit-tested against touch taps, and it raises OnClick when tapped. Setting Caption or
 * moving the button marks the text layout dirty; the layout is recomputed at once if the font is
 * loaded, otherwise on the next DoUpdate. Drawing renders the caption centred, dimmed when
 * disabled, with an additive second pass while a finger is held on it.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using RENNONEX.Core;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Localization;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.UI2;

namespace RENNONEX.Menu
{
	public class MainMenuButton : Widget2
	{
		#region Properties

		#region Bounds

		/// <summary>
		/// Centred horizontally on Position.X but starting Height/2 below Position.Y; e.g. Position
		/// (400,200) with size 120×40 gives the rectangle (340,220,120,40).
		/// </summary>
		public Rectangle Bounds { get { return new Rectangle((int)Position.X - Width/2, (int)Position.Y + Height/2, Width, Height); } }

		#endregion

		#region Enabled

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
						enabled = value;
					// Dropping isPressed here keeps a disabled button from staying in its pressed
					// look.
					if (!enabled)
					{
							isPressed = false;
					}
				}
			}
		}
        private bool enabled = true;

		#endregion

		#region Down

		public bool Down { get; set; }

		#endregion

		#region Caption


		public string Caption
		{
			get 
			{
                return caption;
            }
            set
            {
                // The incoming value is compared with the stored localized text, and the localized
                // result is what gets stored; layout is only flagged, since the font may not be
                // loaded yet.
                if (caption != value) 
                {
					caption = value.GetLocalizedString();
                    textNeedUpdate = true;
                }
            }
		}
        private string caption = "";


		#endregion

		#region Private

		/// <summary>
		/// isPressed drives the additive pressed overlay; isKeyDown blocks repeated clicks while
		/// consecutive frames keep reporting a tap.
		/// </summary>
		private bool isPressed;
		private bool isKeyDown;

		private SpriteFont font;
		private Vector2 textPosition = Vector2.Zero;
        private bool textNeedUpdate;

		#endregion

        #region Protected

        public String SpriteFontName = "Menu/fontMenu";
        public float TextScale = 1;

		#endregion

		#endregion

		#region Construction

		public MainMenuButton(IWidgetManager manager, IWidget parent) : base(manager, parent)
		{
		}

		#endregion

		#region Methods

		#region Events

		#region OnClick

		public event EventHandler OnClick;

		#endregion

		#endregion

		#region Methods

		protected void DoClick()
		{
			Down = !Down;
			if (OnClick != null)
				OnClick(this, EventArgs.Empty);
		}

		protected bool IntersectWith(Vector2 position)
		{
			// The point becomes a 2×2 square around it, so a touch exactly on the right or bottom
			// edge of Bounds still hits.
			var rect = new Rectangle((int)position.X-1, (int)position.Y-1, 2, 2);
			return Bounds.Intersects(rect);
		}

		protected override void DoLoadContent(ContentManager content)
		{
			font = content.Load<SpriteFont>(SpriteFontName);
		}
		
		public override void UnLoadContent()
		{
			font = null;
			
			base.UnLoadContent();
		}
		
		protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
		{
			if (Enabled)
			{
				bool hasTap = false;
				Vector2 pos = Vector2.Zero;
				// Only the first touch that is Pressed or Released decides isPressed; moved
				// touches are skipped and the loop stops at the first decision.
				foreach (var touchLocation in touchState)
				{
					if (touchLocation.State == TouchLocationState.Pressed)
					{
						if (IntersectWith(touchLocation.Position.Transform()))
						{
							isPressed = true;
							break;
						} else
						{
							isPressed = false;
							break;
						}
					} else if (touchLocation.State == TouchLocationState.Released)
					{
						isPressed = false;
						break;
					}
				}
				// Only the first gesture of the frame is considered, and only if it is a tap; a
				// frame without one re-arms isKeyDown.
				if (gestures.Count > 0)
				{
					if (gestures[0].GestureType == GestureType.Tap)
					{
						hasTap = true;
						pos = gestures[0].Position.Transform();
					}
				}
				if (hasTap)
				{
					if ((!isKeyDown) && (IntersectWith(pos)))
					{
						DoClick();
						isPressed = false;
						isKeyDown = true;
					}
				} else
				{
					isKeyDown = false;
				}
			}
		}
		
		protected override void DoDraw(SpriteBatch spriteBatch, Color color)
		{
            SpriteBatchExtension.Begin(spriteBatch);
			try 
			{
                font.Spacing = -5.0f;

	            if (Caption != "")
	            {
	                // Caption alpha follows the color's alpha, halved when disabled; e.g. A = 255
	                // on a disabled button gives 0.5.
	                var alpha = (color.A / 255.0f);
					if (!Enabled) { alpha *= 0.5f; }
					TextHelper.DrawTextEx(
						spriteBatch, 
						font, 
						Caption, 
						textPosition, 
						TextAlignment.taCenter, 
						TextScale, 
						Color.White * (alpha));
	            }
			} finally
			{
				spriteBatch.End();
			}
            // While pressed, the caption is drawn again with additive blending at 70% white,
            // brightening the text rather than replacing it.
            if (isPressed)
            {
                SpriteBatchExtension.Begin(
					spriteBatch,
					SpriteSortMode.Deferred,
					BlendState.Additive);
				try
				{
					TextHelper.DrawTextEx(
						spriteBatch, 
						font, 
						Caption, 
						textPosition, 
						TextAlignment.taCenter, 
						TextScale, 
						Color.White * 0.7f); 
				} finally
				{
					spriteBatch.End();
				}
			}
		}
		
		protected override void DoUpdate(GameTime gameTime)
		{
			if (textNeedUpdate)
			{
				textNeedUpdate = false;
				UpdateTextPosition();
			}
			base.DoUpdate(gameTime);
		}
		
		protected override void PositionChanged()
		{
			if (Caption != "")
			{
				if (font != null)
				{
					UpdateTextPosition();
				} else
				{
					textNeedUpdate = true;
				}
			}
			base.PositionChanged();
		}

		protected void UpdateTextPosition()
		{
			var size = font.MeasureString(caption);

			textPosition.X = Position.X;
			textPosition.Y = Position.Y + size.Y / 2;

			// Width and Height follow the measured caption, so Bounds and the hit test grow or
			// shrink with the text.
			Height = (int)size.Y;
			Width = (int)size.X;
		}


		#endregion

		#endregion
	}
}
