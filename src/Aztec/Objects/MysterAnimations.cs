/*
 * Plays the mystery-symbol feature reel by reel once the reels have stopped. It keeps one
 * MysteryAnimation2 per reel, five in all, and walks them in order with a shared index. StartNext
 * searches from that index for the next reel whose stop values hold at least two mystery cells,
 * and starts that reel's animation with the reel's mystery map. Update moves the index on when the
 * current animation finishes or was never started, starts the next one, and raises OnFinished once
 * the index passes the last reel. Each landing symbol move rewrites both the stop matrix and the
 * reel line to the plain Mystery symbol.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using Aztec.Reels;
using Aztec.Logic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Aztec.Objects
{
    public class MysterAnimations : Widget
    {
        Slotmachine slotmachine;
        List<MysteryAnimation2> items = new List<MysteryAnimation2>();
        /// <summary>
        /// Reel currently being animated, from 0 to 4; StartNext may jump it forward past reels
        /// without mystery cells, and Stop puts it back to 0.
        /// </summary>
        int index;
        bool enabled;
        public bool Enabled { get { return enabled; } }
        public event EventHandler OnFinished;

        public MysterAnimations(IWidgetManager manager, IWidget parent, Slotmachine slotmachine)
            : base(manager, parent)
        {
            this.slotmachine = slotmachine;
            for (int i = 0; i < 5; i++)
            {
                MysteryAnimation2 item = new MysteryAnimation2(manager, this, slotmachine);
                item.OnSwitch += new EventHandler(Animation_OnSwitch);
                item.OnFinished += new EventHandler(Animation_OnFinished);
                items.Add(item);
            }
        }

        void Animation_OnFinished(object sender, EventArgs e)
        {

        }

        public void Start()
        {
            if (!enabled)
            {
                // enabled stays false when no reel qualifies, so Draw and Update then do nothing
                // at all.
                enabled = StartNext();
            }
        }

        protected bool StartNext()
        {
            SlotMatrix m = slotmachine.StopValues;
            // The search begins at the current index, so reels already played are not scanned
            // again.
            for (int i = index; i < 5; i++)
            {
                if (i >= index)
                {
                    int found = 0;
                    int firstFound = -1;
                    for (int j = 0; j < 4; j++)
                    {
                        // Only rows 0 to 3 of the reel are checked, and both halves of the stacked
                        // mystery pair count towards found.
                        if (m.GetValues(i,j) == SlotSymbol.Mystery1 || m.GetValues(i, j) == SlotSymbol.Mystery2)
                        {
                            // firstFound is the row above the Mystery2 cell, where its Mystery1
                            // partner sits; with no Mystery2 on the reel it stays -1. Example:
                            // Mystery1 at row 1 and Mystery2 at row 2 give found 2 and firstFound
                            // 1.
                            if (m.GetValues(i, j) == SlotSymbol.Mystery2) firstFound = j - 1;
                            found++;
                        }

                    }

                    if (found > 1)
                    {
                        index = i;
                        // Hands the animation the reel, the top row of the pair and that reel's
                        // map of target cells.
                        items[i].Start(i, firstFound, m.MysterMap(i));
                        return true;
                    }

                }
            }
            return false;
            
        }

        public void Stop()
        {
            enabled = false;
            index = 0;
            foreach (var item in items)
            {
                item.Stop();
            }
        }

        void Animation_OnSwitch(object sender, EventArgs e)
        {
            SymbolMoveAnimation sma = sender as SymbolMoveAnimation;
            // DestCoord keeps the slot in X and the reel in Y, so Y selects the reel line and X
            // selects the cell on it.
            slotmachine.StopValues.SetValues(sma.DestCoord.Y, sma.DestCoord.X, SlotSymbol.Mystery);
            slotmachine.SlotLines[sma.DestCoord.Y].SwitchSymbol(sma.DestCoord.X, SlotSymbol.Mystery);
        }

        public override void LoadContent(ContentManager content)
        {
            foreach (var item in items)
            {
                item.LoadContent(content);
            }
        }

        public override void UnLoadContent()
        {
            foreach (var item in items)
            {
                item.UnLoadContent();
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (enabled)
            {
                foreach (var item in items)
                {
                    item.Draw(spriteBatch);
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                foreach (var item in items)
                {
                    item.Update(gameTime);
                }
                if (index < items.Count)
                {
                    bool next = false;
                    // A finished reel advances the index and starts the next qualifying reel; a
                    // reel that was never started is skipped without a new search.
                    if (items[index].IsFinished)
                    {
                        next = true;
                        index++;
                    }
                    else if (!items[index].Enabled)
                    {
                        index++;
                    }
                    if (next) StartNext();
                    // Runs on this and every later Update while the feature stays enabled.
                    if (index > items.Count - 1)
                    {
                        if (OnFinished != null) OnFinished(this, EventArgs.Empty);
                    }
                }
            }
            base.Update(gameTime);
        }
    }
}
