/*
 * Flies one highlight from a start cell to a destination cell and then shows a symbol there.
 * Prepare fixes the coordinates, positions and scales. Start then waits out Delay and runs a
 * time-based state machine: a 150 ms eased move with rising opacity, a 100 ms pulse up to 1.5
 * times the destination scale and back, the OnSwitch event, an 80 ms hold, and a 200 ms fade.
 * After that OnFinished is raised and the state rests at 5. Draw shows the symbol from state 4 on
 * and always adds the highlight texture with additive blending.
 */
using System;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Aztec.Reels;
using Aztec.Logic;

namespace Aztec.Objects
{
    public class SymbolMoveAnimation : Widget
    {
        Slotmachine slotmachine;
        Vector2 start;
        Vector2 dest;
        Vector2 drawPosition;
        float _scale = 1f;
        /// <summary>
        /// Like destCoord, this holds the slot in X and the reel in Y, the reverse of the parameter
        /// order.
        /// </summary>
        Point startCoord;
        Point destCoord;
        /// <summary>
        /// Stays -1 until Prepare runs; the switch in Update has no case for -1, so nothing moves
        /// before that.
        /// </summary>
        int _state = -1;
        float _startScale; 
        float _destScale;
        /// <summary>
        /// Opacity multiplier for the highlight, kept between 0 and 1 by the animation position.
        /// </summary>
        float _fade = 0f;
        RENNONEX.Core.Animation.TimeBasedAnimation animation = new RENNONEX.Core.Animation.TimeBasedAnimation();
        RENNONEX.Core.Timer.SimpleTimer waitTimer = new RENNONEX.Core.Timer.SimpleTimer();
        bool enabled;
        /// <summary>
        /// Set by the owning group; Draw reads its size, so it has to be assigned before the first
        /// Draw.
        /// </summary>
        public Texture2D Texture;
        public TimeSpan Delay = TimeSpan.Zero;
        public SlotSymbol Symbol = SlotSymbol.Wild;
        
        public bool Enabled { get { return enabled; } }
        public Point StartCoord {get {return startCoord;}}
        public Point DestCoord { get { return destCoord; } }
        public SymbolMoveAnimation(IWidgetManager manager, IWidget parent, Slotmachine slotmachine)
            : base(manager, parent)
        {
            this.slotmachine = slotmachine;
        }

        /// <summary>
        /// Resets every value the state machine uses, so an item can be reused for a new pair of
        /// cells.
        /// </summary>
        public void Prepare(int startReel, int startSlot, int destReel, int destSlot)
        {
            startCoord = new Point(startSlot, startReel);
            destCoord = new Point(destSlot, destReel);
            _startScale = ReelInfo.Scale(startReel + 1);
            _destScale = ReelInfo.Scale(destReel + 1);
            start = new Vector2(slotmachine.SlotLines[startReel].SlotX, slotmachine.SlotLines[startReel].SlotY(startSlot));
            dest = new Vector2(slotmachine.SlotLines[destReel].SlotX, slotmachine.SlotLines[destReel].SlotY(destSlot));
            // Starting from the start values makes the first frame appear on the source cell.
            drawPosition = start;
            _scale = ReelInfo.Scale(startReel + 1);
            _fade = 0f;
            _state = 0;
        }

        public event EventHandler OnSwitch;
        public event EventHandler OnFinished;

        public void Start(int startReel, int startSlot, int destReel, int destSlot)
        {
            if (!enabled)
            {
                // Prepare runs before the delay starts, so positions come from the reel layout at
                // call time.
                Prepare(startReel, startSlot, destReel, destSlot);
                if (Delay != TimeSpan.Zero)
                {
                    waitTimer.Start(Delay);
                }
                animation.Start(TimeSpan.FromMilliseconds(150), 1);
                enabled = true;
            }
        }

        /// <summary>
        /// Reuses the values from the last Prepare; without one _state stays -1 and the item never
        /// moves.
        /// </summary>
        public void Start()
        {
            if (!enabled)
            {
                if (Delay != TimeSpan.Zero)
                {
                    waitTimer.Start(Delay);
                }
                animation.Start(TimeSpan.FromMilliseconds(150), 1);
                enabled = true;
            }
        }

        /// <summary>
        /// Only clears the flag. The owning group removes disabled items on its next Update.
        /// </summary>
        public void Stop()
        {
            enabled = false;
        }

        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                waitTimer.Update(gameTime);
                // Returns before animation.Update, so the move phase is not advanced while the
                // delay runs.
                if (waitTimer.Enabled) return;

                animation.Update(gameTime);
                switch (_state)
                {
                    case 0:
                        if (!animation.Enabled)
                        {
                            // Snaps to the exact destination values, since the last eased frame
                            // may stop short of them.
                            drawPosition = dest;
                            _fade = 1f;
                            _scale = _destScale;
                            _state = 1;
                            animation.Start(TimeSpan.FromMilliseconds(100), 1);
                        }
                        else
                        {
                            // SmoothStep eases in and out. Example: x from 100 to 300 at Position
                            // 0.5 gives 200.
                            drawPosition = new Vector2(MathHelper.SmoothStep(start.X, dest.X, animation.Position),
                            MathHelper.SmoothStep(start.Y, dest.Y, animation.Position));
                            _scale = MathHelper.SmoothStep(_startScale, _destScale, animation.Position);
                            _fade = animation.Position;
                        }
                        break;
                    case 1:
                        if (!animation.Enabled)
                        {
                            _state = 2;
                            // Peak of the pulse. Example: a destination scale of 0.8 peaks at 1.2.
                            _scale = _destScale + _destScale * 0.5f;
                            animation.Start(TimeSpan.FromMilliseconds(100), -1);
                        }
                        else
                        {
                            // Grows from the destination scale towards the peak as Position rises.
                            _scale = _destScale + _destScale * 0.5f * animation.Position;
                        }
                        break;
                    case 2:
                        if (!animation.Enabled)
                        {
                            // At the end of the pulse the scale is back at the destination value,
                            // where state 3 holds it.
                            _state = 3;
                            _scale = _destScale;
                            // The board switch happens here, after the pulse and before the hold
                            // and fade.
                            animation.Start(TimeSpan.FromMilliseconds(80), -1);
                            //Hier gehen wir ins letzte Feld
                            if (OnSwitch != null) OnSwitch(this, EventArgs.Empty);
                        }
                        else
                        {
                            _scale = _destScale + _destScale * 0.5f * animation.Position;
                        }
                        break;
                    case 3:
                        if (!animation.Enabled)
                        {
                            // The fade phase runs with the animation's -1 direction; _fade follows
                            // Position until it ends.
                            animation.Start(TimeSpan.FromMilliseconds(200), -1);
                            _state = 4;
                        }
                        break;
                    case 4:
                        if (!animation.Enabled)
                        {
                            _fade = 0f;
                            // State 5 has no case, so the item stays enabled and drawn at zero
                            // opacity until it is stopped.
                            _state = 5;
                            if (OnFinished != null)
                                OnFinished(this, EventArgs.Empty);
                        }
                        else
                        {
                            _fade = animation.Position;
                        }
                        break;
                }
            }
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (enabled)
            {
                // The symbol appears from the fade phase on, so it shows beneath the fading
                // highlight.
                if (_state >= 4)
                {
                    spriteBatch.Begin();
                    try
                    {
                        spriteBatch.Draw(slotmachine.SheetSymbols.Texture, drawPosition,
                            slotmachine.sheetSymbols.SourceRectangle((int)Symbol),
                            Color.White, 0, Vector2.Zero, _destScale, SpriteEffects.None, 0);
                    }
                    finally
                    {
                        spriteBatch.End();
                    }
                }
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                try
                {
                    // Integer division; for a 100 by 60 texture the centre is (50, 30).
                    var hlCenter = new Vector2(Texture.Width / 2,Texture.Height / 2);
                    // The origin sits at the texture centre, so _scale grows the highlight around
                    // its middle. Example: a 100 by 60 texture at destination scale 0.8 puts the
                    // centre at drawPosition + (40, 24) - (11, 7) = drawPosition + (29, 17).
                    spriteBatch.Draw(Texture, drawPosition-new Vector2(11f,7f) + hlCenter * _destScale, null, Color.White * _fade, 0, hlCenter, _scale, SpriteEffects.None, 0);
                }
                finally
                {
                    spriteBatch.End();
                }
                
            }
        }
    }
}
