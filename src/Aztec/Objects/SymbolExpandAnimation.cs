/*
 * Animates a mystery-symbol expansion on one reel column. SymbolExpandAnimationItem moves a single
 * symbol position up or down over time; SymbolExpandAnimator owns a list of items, runs them
 * together and reports when all have ended. The widget fills the animator with twelve items on
 * Start and draws each one as the Mystery symbol, under a matrix that moves from the line's own
 * scale and position toward those of another slot line. OnFinished is raised once the animator has
 * no running item left.
 */
using Aztec.Core;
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
using System.Collections.Generic;

namespace Aztec.Objects
{
    /// <summary>
    /// One symbol's vertical slide: TransformedPosition starts at Position and moves DistanceY up
    /// or down as the animation advances.
    /// </summary>
    public class SymbolExpandAnimationItem
    {
        bool enabled;
        TimeBasedAnimation animation = new TimeBasedAnimation();
        Vector2 transformedPosition;
        public Vector2 TransformedPosition
        {
            get { return transformedPosition; }
        }
        public Vector2 Position;
        public float DistanceY;
        public bool MoveUp;
        public bool NoMove;


        public bool Enabled
        {
            get { return enabled; }
        }

        public void Start(TimeSpan time)
        {
            if (!enabled)
            {
                // The drawn position starts at Position, so a NoMove item stays exactly where it
                // was added.
                transformedPosition = Position;
                if (!NoMove)
                    animation.Start(time, 1);
                enabled = true;
            }
        }

        public void Stop()
        {
            enabled = false;
            animation.Stop();
        }

        public void Update(GameTime gameTime)
        {
            if (enabled)
            {
                if (animation.Enabled)
                {
                    animation.Update(gameTime);
                    // The offset is recomputed from Position on every frame rather than added up:
                    // with DistanceY 300 and Position 0.5, the item sits 150 pixels from its
                    // start.
                    transformedPosition = Position;
                    if (MoveUp)
                    {
                        transformedPosition.Y -= DistanceY * animation.Position;
                    }
                    else
                    {
                        transformedPosition.Y += DistanceY * animation.Position;
                    }
                }
                // The item ends when its animation ends; a NoMove item never started one, so it
                // follows animation.Enabled at its first Update.
                enabled = animation.Enabled;
            }
        }
    }

    /// <summary>
    /// Runs a group of items together; items can only be added while the group is not running.
    /// </summary>
    public class SymbolExpandAnimator
    {
        List<SymbolExpandAnimationItem> items = new List<SymbolExpandAnimationItem>();
        bool enabled;

        public Vector2 Position;

        public void Start(TimeSpan time)
        {
            enabled = true;

            foreach (SymbolExpandAnimationItem item in items)
            {
                item.Start(time);
            }
        }

        public void Stop()
        {
            enabled = false;
            foreach (SymbolExpandAnimationItem item in items)
            {
                item.Stop();
            }
            // Stop is what empties the list; items added before a Start stay in it when the run
            // ends on its own.
            items.Clear();
        }

        public void Add(Vector2 startPosition, float distanceY, bool moveUp, bool noMove)
        {
            // Calls made while running are ignored, so items must be added before Start.
            if (!enabled)
            {

                SymbolExpandAnimationItem item = new SymbolExpandAnimationItem();
                item.Position = startPosition;
                item.DistanceY = distanceY;
                item.MoveUp = moveUp;
                item.NoMove = noMove;
                items.Add(item);
            }
        }

        public void Update(GameTime gameTime)
        {
            if (enabled)
            {
                int endCount = 0;
                foreach (SymbolExpandAnimationItem item in items)
                {
                    item.Update(gameTime);
                    if (!item.Enabled)
                        endCount++;
                }
                // The group stays enabled while at least one item is still moving; with an empty
                // list it turns off at the first Update.
                enabled = endCount < items.Count;
            }
        }

        public List<SymbolExpandAnimationItem> Items
        {
            get { return items; }
        }

        public bool Enabled
        {
            get { return enabled; }
        }
    }

    public class SymbolExpandAnimation : Widget
    {
        SymbolExpandAnimator animator = new SymbolExpandAnimator();
        TimeBasedAnimation ani_scale = new TimeBasedAnimation();

        bool enabled;
        Slotmachine slotmachine;
        int line;
        Vector2 position;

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

        public SymbolExpandAnimation(IWidgetManager manager, IWidget parent, Slotmachine slotmachine, int line)
            : base(manager, parent)
        {
            this.slotmachine = slotmachine;
            this.line = line;
        }

        public bool Enabled
        {
            get { return enabled; }
        }

        public event EventHandler OnFinished;

        public void Start(TimeSpan time)
        {
            if (!enabled)
            {
                // The start point is the column's X and the Y of its first cell, so every item is
                // placed relative to the top of the reel.
                Position = new Vector2(slotmachine.SlotLines[line].SlotX, slotmachine.SlotLines[line].SlotY(0));
                enabled = true;
                // Items are added before animator.Start because Add is ignored once the animator
                // is running.
                InitItems();
                animator.Start(time);
                ani_scale.Start(time, 1);
            }
        }

        public void Stop()
        {
            enabled = false;
            animator.Stop();
        }

        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                animator.Update(gameTime);
                ani_scale.Update(gameTime);
                enabled = animator.Enabled;
                if (!enabled)
                {
                    if (OnFinished != null)
                        OnFinished(this, EventArgs.Empty);
                }
            }
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (enabled)
            {
                // Linear blend between two ReelInfo scales: at ani_scale.Position 0 it is
                // Scale(1), at 1 it is Scale(6).
                float scale = ReelInfo.Scale(1) - (ReelInfo.Scale(1) - ReelInfo.Scale(6)) * ani_scale.Position;

                // The target offset is the gap from this line to the line five places further on,
                // so SlotLines needs an entry at line + 5.
                Vector2 mpos = slotmachine.SlotLines[line + 5].Position - slotmachine.SlotLines[line].Position;
                mpos.X += ReelInfo.ScaledWidth(6) * (line + 1) - 6;
                if (line > 2)
                    mpos.X -= 7;
                else if (line > 1)
                    mpos.X -= 4;
                else if (line > 0)
                    mpos.X -= 2;
                mpos.Y += 4.55f * ReelInfo.ScaledWidth(6);
                // Multiplying by the animation progress makes the translation grow from nothing to
                // the full offset together with the scale.
                mpos *= ani_scale.Position;

                Matrix matrix = Matrix.CreateScale(scale) * Matrix.CreateTranslation(mpos.X, mpos.Y, 0);
                spriteBatch.Begin(matrix);
                try
                {
                    foreach (SymbolExpandAnimationItem item in animator.Items)
                    {
                        // Every item, moving or static, is drawn as the Mystery symbol at its
                        // current transformed position.
                        spriteBatch.Draw(slotmachine.SheetSymbols.Texture, item.TransformedPosition, slotmachine.SheetSymbols.SourceRectangle((int)SlotSymbol.Mystery), Color);
                    }
                }
                finally
                {
                    spriteBatch.End();
                }
                base.Draw(spriteBatch);
            }
        }

        /// <summary>
        /// Builds twelve items: four that move up from the top cell by 4, 3, 2 and 1 reel heights,
        /// four that move down from the fourth cell by the same distances, and four static ones,
        /// one on each of the four cells.
        /// </summary>
        protected void InitItems()
        {
            Vector2 startPosition = Position ;

            animator.Add(startPosition, ReelInfo.Height * 4, true, false);
            animator.Add(startPosition, ReelInfo.Height * 3, true, false);
            animator.Add(startPosition, ReelInfo.Height * 2, true, false);
            animator.Add(startPosition, ReelInfo.Height, true, false);

            startPosition = Position + new Vector2(0, 3 * ReelInfo.Height);

            animator.Add(startPosition, ReelInfo.Height * 4, false, false);
            animator.Add(startPosition, ReelInfo.Height * 3, false, false);
            animator.Add(startPosition, ReelInfo.Height * 2, false, false);
            animator.Add(startPosition, ReelInfo.Height, false, false);

            startPosition = Position;
            animator.Add(startPosition, 0, false, true);
            startPosition = startPosition + new Vector2(0, ReelInfo.Height);
            animator.Add(startPosition, 0, false, true);
            startPosition = startPosition + new Vector2(0, ReelInfo.Height);
            animator.Add(startPosition, 0, false, true);
            startPosition = startPosition + new Vector2(0, ReelInfo.Height);
            animator.Add(startPosition, 0, false, true);
        }
    }
}
