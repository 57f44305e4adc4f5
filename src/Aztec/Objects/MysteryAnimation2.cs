/*
 * Runs the mystery feature for one reel. It draws the stacked Mystery1 and Mystery2 pair at the
 * given slot, plays a run-once movie over each half, and after a 1200 ms delay flies a move
 * animation from the Mystery2 cell to every cell marked 1 in the map. Switch and finish events
 * from the move group are passed upward, and the switch event keeps the moving item as its sender.
 * Start and Stop are guarded by the enabled flag, so calling Start again while it runs does
 * nothing.
 */
using System;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using Aztec.Logic;
using Aztec.Reels;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Aztec.Objects
{
    public class MysteryAnimation2 : Widget
    {
        Slotmachine slotmachine;
        SymbolMovieAnimation animation1, animation2;
        bool enabled;
        SymbolMoveAnimations items;


        public event EventHandler OnSwitch;
        public event EventHandler OnFinished;
        int _slot;
        int _reel;
        /// <summary>
        /// True only while enabled, once every move has finished and both movies have stopped. A
        /// freshly started instance reports false until all three conditions hold.
        /// </summary>
        public bool IsFinished { get { return enabled && items.IsFinished && !animation1.Enabled && !animation2.Enabled; } }
        public bool Enabled { get { return enabled; } }

        public MysteryAnimation2(IWidgetManager manager, IWidget parent, Slotmachine slotmachine)
            : base (manager, parent)
        {

            this.slotmachine = slotmachine;
            // The two movies are built here, but their content is loaded only in LoadContent.
            animation1 = new SymbolMovieAnimation("Games/Aztec/Symbols/animation_mystery1", 30, 15, SlotAnimationType.Wild);
            animation1.Type = AnimationType.RunOnce;
            animation2 = new SymbolMovieAnimation("Games/Aztec/Symbols/animation_mystery2", 30, 15, SlotAnimationType.Wild);
            animation2.Type = AnimationType.RunOnce;
            items = new SymbolMoveAnimations(manager, this, slotmachine);
            items.OnSwitch += new EventHandler(Items_OnSwitch);
            items.OnFinished += new EventHandler(Items_OnFinished);
        }

        void Items_OnFinished(object sender, EventArgs e)
        {
            if (OnFinished != null) OnFinished(this, EventArgs.Empty);
        }

        void Items_OnSwitch(object sender, EventArgs e)
        {
            // The original sender is passed on so the parent can cast it to SymbolMoveAnimation
            // and read DestCoord.
            if (OnSwitch != null)
                OnSwitch(sender, e);
        }

        /// <summary>
        /// slot is the Mystery1 row; the moves start from slot + 1, the Mystery2 row below it.
        /// Example: a pair at rows 1 and 2 of reel 3 sends every move from reel 3, slot 2.
        /// </summary>
        public void Start(int reel, int slot, byte[,] map)
        {
            if (!enabled)
            {
                _reel = reel;
                _slot = slot;
                animation1.Enabled = true;
                animation2.Enabled = true;
                // This is the wait before the first move. The group adds a further 30 ms for each
                // later move.
                items.Delay = TimeSpan.FromMilliseconds(1200);
                items.StartMystery(reel, slot + 1, map);
                enabled = true;
                manager.SoundManager.PlayMusicNew("mystery");
            }
        }

        public void Stop()
        {
            if (enabled)
            {
                animation1.Enabled = false;
                animation2.Enabled = false;
                // Stopping the group clears its queued moves, so the next Start builds them afresh
                // from the map.
                items.Stop();
                enabled = false;
            }
        }

        public override void LoadContent(ContentManager content)
        {
            animation1.LoadContent(content);
            animation2.LoadContent(content);
            items.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            animation1.ReleaseContent();
            animation2.ReleaseContent();
            items.UnLoadContent();
        }


        /// <summary>
        /// The movies and the move group advance only while enabled, which keeps them frozen after
        /// Stop.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                animation1.Update(gameTime);
                animation2.Update(gameTime);
                items.Update(gameTime);
            }
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (enabled)
            {
                // The top-left of the Mystery1 cell. The Mystery2 cell and its movie are drawn one
                // scaled symbol height below it.
                Vector2 p = new Vector2(slotmachine.SlotLines[_reel].SlotX, slotmachine.SlotLines[_reel].SlotY(_slot));
                spriteBatch.Begin();
                // try/finally makes sure End still runs if a draw call throws, so the batch is
                // never left open.
                try
                {
                    spriteBatch.Draw(slotmachine.SheetSymbols.Texture, p, slotmachine.SheetSymbols.SourceRectangle((int)SlotSymbol.Mystery1), Color.White, 0, Vector2.Zero, ReelInfo.Scale(_reel), SpriteEffects.None, 0);
                    spriteBatch.Draw(slotmachine.SheetSymbols.Texture, p + new Vector2(0, ReelInfo.ScaledHeight(_reel)), slotmachine.SheetSymbols.SourceRectangle((int)SlotSymbol.Mystery2), Color.White, 0, Vector2.Zero, ReelInfo.Scale(_reel), SpriteEffects.None, 0);
                    if (animation1.Enabled)
                    {
                        animation1.Draw(spriteBatch, p, ReelInfo.Scale(_reel), false);
                    }
                    if (animation2.Enabled)
                    {
                        animation2.Draw(spriteBatch, p + new Vector2(0, ReelInfo.ScaledHeight(_reel)), ReelInfo.Scale(_reel), false);
                    }
                }
                finally
                {
                    spriteBatch.End();
                }
                // Drawn after End because each move animation opens and closes its own batches.
                items.Draw(spriteBatch);
            }
        }

    }



}
