/*
 * A second slot game bar button drawn from the localized gamebar2 sprite sheet, where each visual
 * state is its own consecutive sheet entry rather than a slice of one strip. Button must be set
 * before content loads: it selects the first entry, how many entries InitRects copies, mirroring,
 * the caption entry and the drawing branch. Some kinds hit-test a rectangle 50 pixels narrower
 * than their art, and the bet buttons draw their frame only while pressed. Input, clicking,
 * blinking through the shared manager.BlinkState and fading work as in UISlotGameBarButton.
 */
#region Using Statements

using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using SpriteSheetRuntime;

using RENNONEX.Core;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Localization;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;

#endregion

namespace RENNONEX.UI
{
    public class UISlotGameBarButton2 : Widget2
    {
        #region Properties

        #region Bounds

        public Rectangle Bounds
        {
            get
            {
                return new Rectangle(
					(int)Position.X, 
					(int)Position.Y, 
					Width, 
					Height);
            }
        }

        #endregion

		#region Button

		public SlotGameBarButton2 Button;

		#endregion

        #region Enabled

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
                        Blink = false;
                    }
                }
            }
        }
        private bool enabled = true;

        #endregion

        #region AllowDown

        private bool allowDown;
        public bool AllowDown { get { return allowDown; } set { allowDown = value; } }

        #endregion

        #region Down

        private bool down;
        public bool Down { get { return down; } set { down = value; } }

        #endregion

		#region Highlighted

		private bool highlighted;
		public bool Highlighted { get { return highlighted; } set { highlighted = value; } }

		#endregion

		#region Blink

		private bool blink;
		public bool Blink
		{
			get { return blink; }
			set
			{
				// As in the first bar button, this also writes the shared manager.BlinkState, so
				// switching one button's blink off switches it off for all readers.
				if ((blink != value) ||
					((value) &&
					(manager.BlinkState.Enabled != value)))
				{
					blink = value;
					manager.BlinkState.Enabled = blink;
				}
			}
		}

		#endregion

		private bool isPressed;
        private bool isKeyDown;

		private SpriteSheet sheet;

		private SpriteEffects spriteEffects;
		
		/// <summary>
		/// Up to four consecutive sheet entries starting at sheetIndex; slots InitRects does not
		/// reach keep their all-zero default.
		/// </summary>
		private Rectangle[] srcRects = new Rectangle[4];
        private int sheetIndex = -1;
		
		#endregion

		#region Construction

		public UISlotGameBarButton2(IWidgetManager manager, IWidget parent) : base(manager, parent)
		{
		}

		#endregion
		
		#region Event handling
		
		#region OnClick
		
		public event EventHandler OnClick;
		
		#endregion
		
		#endregion
		
		#region Methods
		
		#region Methods
		
		public void SimulateClick()
		{
			if (Visible && Enabled)
			{
				DoClick();
			}
		}
		
		protected void DoClick()
		{
			// Down flips before OnClick runs, so handlers see the new value.
			Down = !Down;
			
			if (OnClick != null)
				OnClick(this, EventArgs.Empty);
		}
		
		protected bool IntersectWith(Vector2 position)
		{
			var rect = new Rectangle((int)position.X-1, (int)position.Y-1, 2, 2);

			var bounds = Bounds;
			// Bet buttons keep their full bounds. Autostart, Gamble and Stop lose 50 pixels on the
			// right; Collect, Start and StartSkip lose 50 on the left, e.g. bounds
			// (100,400,200,80) become (150,400,150,80).
			if ((Button != SlotGameBarButton2.BetDec) &&
				(Button != SlotGameBarButton2.BetInc))
			{
				switch (Button)
				{
					case SlotGameBarButton2.Autostart:
					case SlotGameBarButton2.Gamble:
					case SlotGameBarButton2.Stop :
						bounds.Width -= 50;
						break;
					case SlotGameBarButton2.Collect:
					case SlotGameBarButton2.Start :
					case SlotGameBarButton2.StartSkip :
						bounds.Width -= 50;
						bounds.Offset(new Point(50, 0));
						break;
					default:
						break;
				}
			}
			return bounds.Intersects(rect);
		}
		
		protected void InitRects()
		{
            // Copies entries sheetIndex, sheetIndex+1 and so on; bet buttons stop after one entry,
            // Paytable, ReturnToGame and NextPage after two, and the rest fill all four.
            for (int i = srcRects.GetLowerBound(0); i <= srcRects.GetUpperBound(0); i++)
			{
                srcRects[i] = sheet.SourceRectangle(sheetIndex + i);
				if ((((Button == SlotGameBarButton2.Paytable) ||
					(Button == SlotGameBarButton2.ReturnToGame) ||
					(Button == SlotGameBarButton2.NextPage)) && (i == 1)) ||
					(Button == SlotGameBarButton2.BetInc) ||
					(Button == SlotGameBarButton2.BetDec))
				{
					break;
				}
            }
        }
		
		protected Rectangle SrcRect
		{
			get
			{
				// Bet buttons always use entry 0 and only show it while pressed, as DoDraw
				// decides.
				switch (Button)
				{
					case (SlotGameBarButton2.BetInc) :
					case (SlotGameBarButton2.BetDec) :
						return srcRects[0];
					case (SlotGameBarButton2.Paytable) :
					case (SlotGameBarButton2.ReturnToGame) :
					case (SlotGameBarButton2.NextPage) :
						// These kinds have two frames: 1 when pressed or down with AllowDown,
						// otherwise 0, and 0 also when disabled.
						return
							enabled ? 
								((isPressed) || 
								((Down && AllowDown)) ? 
									srcRects[1] : 
									srcRects[0]) :
									srcRects[0];
					default:
						// Pressed uses frame 2, down with AllowDown or highlighted uses frame 1,
						// and idle or disabled use frame 0.
						return
							enabled ?
								isPressed ?
									srcRects[2] : (
										(AllowDown && Down) ?
											srcRects[1] : (
												Highlighted ?
													srcRects[1] :
													srcRects[0])) :
								srcRects[0];
				}
			}
		}
		
		protected Rectangle SrcRectCaption
		{
			get 
			{
                // Each captioned kind maps to a named sheet entry; kinds without a caption return
                // Rectangle.Empty, which DoDraw skips.
                switch (Button)
                {
                    case (SlotGameBarButton2.Autostart) :
                        return sheet.SourceRectangle((int)SlotGameBarSheetType.bcAutoStart);
                    case (SlotGameBarButton2.Stop ) :
                        return sheet.SourceRectangle((int)SlotGameBarSheetType.bcAutoStartOff);
                    case (SlotGameBarButton2.Gamble) :
                        return sheet.SourceRectangle((int)SlotGameBarSheetType.bcGamble);
                    case (SlotGameBarButton2.Start) :
                        return sheet.SourceRectangle((int)SlotGameBarSheetType.bcStart);
                    case (SlotGameBarButton2.Collect) :
                        return sheet.SourceRectangle((int)SlotGameBarSheetType.bcTakeWin);
                    case (SlotGameBarButton2.StartSkip) :
                        return sheet.SourceRectangle((int)SlotGameBarSheetType.bcStartSkip);
                    default:
                        return Rectangle.Empty;
                }
			}
		}
		
		protected Color FadeColor(Color color)
		{
			// Same fade rule as in UISlotGameBarButton: transition position first, otherwise the
			// parent's alpha during an in-transition.
			if (Transition != null)
			{
				return color * Transition.TransitionPosition;
			} else if ((InTransition) && (Parent != null))
			{
				return color * (((float)Parent.Color.A) / 255);
			} else
			{
				return color;
			}
		}
		
		#endregion		
		
		#region virtual
		
		#region LoadContent
		
		protected override void DoLoadContent(ContentManager content)
		{
		    sheet = content.Load<SpriteSheet>(
				MultiLanguageSupport.FormatLocalizedTexture("Gamebar", "gamebar2"));

            switch (Button)
            {
                case (SlotGameBarButton2.BetInc) :
                case (SlotGameBarButton2.BetDec) :
                    sheetIndex = (int)SlotGameBarSheetType.BetWidgetHot;
                    break;
                case (SlotGameBarButton2.Paytable) :
                    sheetIndex = (int)SlotGameBarSheetType.ButtonInfo; 
                    break;
				case (SlotGameBarButton2.ReturnToGame) :
					sheetIndex = (int)SlotGameBarSheetType.ButtonReturnToGame;
					break;
				case (SlotGameBarButton2.NextPage) :
					sheetIndex = (int)SlotGameBarSheetType.ButtonNextPage;
					break;
                default:
                    sheetIndex = (int)SlotGameBarSheetType.Button;
                    break;
            }
            // The first entry sets the size, and unlike the first bar button it is not divided,
            // since each entry holds one frame.
            Width = sheet.SourceRectangle(sheetIndex).Width;
            Height = sheet.SourceRectangle(sheetIndex).Height;

            InitRects();
			
			// These kinds draw their art mirrored horizontally; the others keep no flip.
			switch (Button)
			{
				case (SlotGameBarButton2.Start) :
				case (SlotGameBarButton2.Collect) :
				case (SlotGameBarButton2.BetDec) :
				case (SlotGameBarButton2.StartSkip) :
					spriteEffects = SpriteEffects.FlipHorizontally;
                    break;
			}
		}
		
		#endregion
		
		#region Unload
		
		public override void UnLoadContent()
		{
			sheet = null;

			base.UnLoadContent();
		}
		
		#endregion
		
		#region HandleInput
		
		protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
		{
            if (Enabled)
            {
                bool hasTap = false;
                Vector2 pos = Vector2.Zero;
                // The first Pressed or Released touch sets isPressed against the narrowed hit
                // area; only the first gesture can click, and isKeyDown waits for a frame without
                // a tap before allowing another.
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
                    } else
                    if (touchLocation.State == TouchLocationState.Released)
                    {
      	                isPressed = false;
						break;
	                }
                }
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
                    if ((!isKeyDown) && IntersectWith(pos))
                    {
                        // A click also clears Highlighted and Blink, turning off the shared blink
                        // state.
                        DoClick();
                        isPressed = false;
                        isKeyDown = true;
						Highlighted = false;
						Blink = false;
                    }
                } else
				{
                    isKeyDown = false;
                }
            }
        }
		
		#endregion
		
		#region Draw Callback
		
		protected override void DoDraw(SpriteBatch spriteBatch, Color color)
		{
			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				// Unlike the first bar button, blinking stops while the finger is down, so the
				// pressed frame shows instead; entries are drawn at Position at their sheet size.
				if ((Enabled) && (Blink) && (manager.BlinkState.Enabled) && (!isPressed))
				{
					spriteBatch.Draw(
						sheet.Texture, 
						Position, 
						srcRects[0], 
						color,
						0, 
						Vector2.Zero, 
						1f, 
						spriteEffects, 
						0f);
					spriteBatch.Draw(
						sheet.Texture, 
						Position, 
						srcRects[1], 
						color * manager.BlinkState.StatePosition,
						0, 
						Vector2.Zero, 
						1f, 
						spriteEffects, 
						0f);
				} else
				{
                    switch (Button)
                    {
                        case (SlotGameBarButton2.BetInc) :
                        case (SlotGameBarButton2.BetDec) :
                            // Bet buttons draw nothing unless pressed, and their caption is empty
                            // too, so no art is drawn for them at rest.
                            if (isPressed)
                            {
                                spriteBatch.Draw(
							        sheet.Texture,
							        Position,
							        SrcRect,
							        color,
							        0,
							        Vector2.Zero,
							        1f,
							        spriteEffects,
							        0f);
                            }
							break;
						case (SlotGameBarButton2.Paytable) :
						case (SlotGameBarButton2.ReturnToGame) :
						case (SlotGameBarButton2.NextPage) :
							// These kinds dim to 80% when disabled; the default branch keeps full
							// color and relies on frame 0 for the disabled look.
							spriteBatch.Draw(
								sheet.Texture,
								Position,
								SrcRect,
								Enabled ? color : color * 0.8f,
								0,
								Vector2.Zero,
								1f,
								spriteEffects,
								0f);
							break;
						default :
							spriteBatch.Draw(
						        sheet.Texture,
						        Position,
						        SrcRect,
								color,
						        0,
						        Vector2.Zero,
						        1f,
						        spriteEffects,
						        0f);
							break;
                    }
                    
				}
                var caption = SrcRectCaption;
                // The caption drops to about 23% strength when disabled.
                if (!caption.IsEmpty)
                {
                    spriteBatch.Draw(
                        sheet.Texture, 
                        Position,
                        caption,
                        Enabled ? color : color * 0.234f);
                }
			} finally
			{
				spriteBatch.End();
			}
		}
		
		#endregion
		
		#endregion
		
		#endregion
    }
}
