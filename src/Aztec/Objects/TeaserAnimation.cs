/*
 * Plays a teaser effect over a reel symbol: the Teaser overlay fades in for 150 ms and then fades
 * out for 400 ms, after which the widget disables itself and raises OnFinished. A second state
 * machine (_scalestate) runs beside it, growing a scale boost for 175 ms, holding it for 100 ms
 * and shrinking it for 175 ms. The Draw overloads read the current fade and scale values, so a
 * caller can draw the teaser at any position or source rectangle. Start always restarts both
 * sequences from the beginning.
 */
using Aztec.Logic;
using Aztec.Reels;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;
using System;

namespace Aztec.Objects
{
    public class TeaserAnimation : Widget
    {
        RENNONEX.Core.Animation.TimeBasedAnimation fade = new RENNONEX.Core.Animation.TimeBasedAnimation();

        RENNONEX.Core.Animation.TimeBasedAnimation scale = new RENNONEX.Core.Animation.TimeBasedAnimation();

        RENNONEX.Core.Timer.SimpleTimer wait = new RENNONEX.Core.Timer.SimpleTimer();

        Slotmachine slotmachine;

        bool enabled;

        /// <summary>
        /// Fade sequence: -1 idle, 0 fading in, 1 fading out.
        /// </summary>
        int _state = -1;
        /// <summary>
        /// Scale sequence: -1 idle, 0 growing, 1 holding, 2 shrinking.
        /// </summary>
        int _scalestate = -1;

        Vector2 position;

        public override Vector2 Position
        {
            get { return position; }
            set
            {
                position = value;
            }
        }

        public bool Enabled
        {
            get { return enabled; }
        }

        public event EventHandler OnFinished;

        public TeaserAnimation(IWidgetManager manager, IWidget parent, Slotmachine slotmachine)
            : base(manager, parent)
        {
            this.slotmachine = slotmachine;
        }

        public void Start()
        {
            fade.Start(TimeSpan.FromMilliseconds(150), 1);
            scale.Start(TimeSpan.FromMilliseconds(175), 1);
            _state = 0;
            _scalestate = 0;
            enabled = true;
            Visible = true;
        }

        public override void LoadContent(ContentManager content)
        {
        }

        public override void UnLoadContent()
        {
            base.UnLoadContent();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (enabled)
            {
                // This overload, like the other Draw overloads, does not call Begin, so the caller
                // must have a sprite batch open.
                spriteBatch.Draw(slotmachine.SheetSymbols.Texture, position, slotmachine.SheetSymbols.SourceRectangle((int)SlotSymbol.Teaser), Color * fade.Position);
            }
        }

        public  void Draw(SpriteBatch spriteBatch,Vector2 dp,Rectangle sourceRect)
        {
            if (enabled)
            {
                spriteBatch.Draw(slotmachine.SheetSymbols.Texture, dp, sourceRect, Color * fade.Position);
            }
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 dp, Rectangle sourceRect,float scale)
        {
            if (enabled)
            {
                spriteBatch.Draw(slotmachine.SheetSymbols.Texture, dp, sourceRect, Color * fade.Position,0,Vector2.Zero,scale, SpriteEffects.None,0);
            }
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 dp, float scale)
        {
            if (enabled)
            {
                // The boost is proportional to the caller's scale: with scale 1 and the animation
                // at Position 1, the symbols are drawn at 1.2.
                float scaleBoost = 0.2f * scale *this.scale.Position;

                // Both symbols are scaled about their own centers; adding origin * scale to dp
                // keeps the top-left at dp for the unboosted size, so the boost grows evenly on
                // every side.
                Vector2 origin = new Vector2(slotmachine.SheetSymbols.SourceRectangle((int)SlotSymbol.Wild).Width / 2, slotmachine.SheetSymbols.SourceRectangle((int)SlotSymbol.Wild).Height / 2);
                // The Wild symbol is drawn at full color underneath, and only the Teaser layer on
                // top fades.
                spriteBatch.Draw(slotmachine.SheetSymbols.Texture, dp +origin * scale, slotmachine.SheetSymbols.SourceRectangle((int)SlotSymbol.Wild), Color, 0, origin, scale + scaleBoost, SpriteEffects.None, 0);
                origin = new Vector2(slotmachine.SheetSymbols.SourceRectangle((int)SlotSymbol.Teaser).Width / 2, slotmachine.SheetSymbols.SourceRectangle((int)SlotSymbol.Teaser).Height / 2);
                spriteBatch.Draw(slotmachine.SheetSymbols.Texture, dp + origin*scale, slotmachine.SheetSymbols.SourceRectangle((int)SlotSymbol.Teaser), Color * fade.Position , 0, origin, scale + scaleBoost, SpriteEffects.None, 0);
            }
        }


        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                fade.Update(gameTime);
                scale.Update(gameTime);
                wait.Update(gameTime);
                switch (_state)
                {
                    case 0: // warte auf Animation 1
                        {
                            if (!fade.Enabled)
                            {
                                _state = 1;
                                // The fade-out runs backwards over 400 ms, longer than the 150 ms
                                // fade-in.
                                fade.Start(TimeSpan.FromMilliseconds(400), -1);
                            }
                            break;
                        }
                    case 1: // warte auf Animation 2
                        {
                            if (!fade.Enabled)
                            {
                                // The widget ends only when the fade has finished; after the 550
                                // ms fade sequence, the 450 ms scale sequence has already ended.
                                Visible = false;
                                _state = -1;
                                enabled = false;
                                if(OnFinished != null)
                                    OnFinished(this, EventArgs.Empty);
                            }
                            break;
                        }
                }
                switch (_scalestate)
                {
                    case 0:
                        {
                            if (scale.Enabled)
                                break;
                            _scalestate = 1;
                            // The boost is held at full size for 100 ms before it shrinks.
                            wait.Start(TimeSpan.FromMilliseconds(100));
                            break;
                        }
                    case 1:
                        {
                            if (wait.Enabled)
                                break;
                            _scalestate = 2;
                            scale.Start(TimeSpan.FromMilliseconds(175),-1);
                            break;
                        }
                }

            }
            base.Update(gameTime);
        }
    }
}
