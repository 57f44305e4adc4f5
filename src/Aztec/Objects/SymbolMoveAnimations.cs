/*
 * Groups symbol move animations that run together and reports when all of them have finished.
 * Moves are queued with Add, directly or through StartMystery and StartWildMove, and each is built
 * and prepared at once with the highlight texture loaded in LoadContent. Start then gives the
 * moves staggered delays and starts them all. Finished events are counted, switch events are
 * forwarded with the item as sender, and Update drops disabled items and raises OnFinished
 * whenever the count equals the items left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using Aztec.Reels;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;


namespace Aztec.Objects
{
    public class SymbolMoveAnimations : Widget
    {
        Slotmachine slotmachine;
        List<SymbolMoveAnimation> items = new List<SymbolMoveAnimation>();
        Texture2D texture;
        bool enabled;
        /// <summary>
        /// Number of items that have raised OnFinished since the last Start.
        /// </summary>
        int finished;

        public bool IsFinished
        {
            get
            {
                // finished > 0 stops an empty group from counting as finished.
                return finished == items.Count && finished > 0;
            }
        }
        public bool Enabled { get { return enabled; } }
        public TimeSpan Delay = TimeSpan.Zero;

        public SymbolMoveAnimations(IWidgetManager manager, IWidget parent, Slotmachine slotmachine)
            : base(manager, parent)
        {
            this.slotmachine = slotmachine;
        }

        public event EventHandler OnSwitch;
        public event EventHandler OnFinished;

        public void Start()
        {
            if (items.Count > 0)
            {
                // Each item waits 30 ms longer than the one before. Example: Delay 1200 with three
                // items gives 1200, 1230 and 1260 ms.
                float time = (float)Delay.TotalMilliseconds;
                foreach (var item in items)
                {
                    item.Delay = TimeSpan.FromMilliseconds(time);
                    // The finish handler is attached here, while the switch handler is attached in
                    // Add.
                    item.OnFinished += new EventHandler(Item_OnFinished);
                    item.Start();
                    time += 30;
                }
                // Items only raise events during Update, so resetting the count after starting
                // them loses nothing.
                finished = 0;
                enabled = true;
            }
        }

        void Item_OnFinished(object sender, EventArgs e)
        {
            finished++;
        }

        public void Stop()
        {
            enabled = false;
            items.Clear();
        }

        public void StartMystery(int sourceLine, int sourceSlot, byte[,] map)
        {
            for (int i = map.GetLowerBound(0); i <= map.GetUpperBound(0); i++)
            {
                for (int j = map.GetLowerBound(1); j <= map.GetUpperBound(1); j++)
                {
                    if (map[i,j] == 1)
                    {
                        Add(sourceLine, sourceSlot, i, j, Logic.SlotSymbol.Mystery);
                    }
                }
            }
            Start();
        }

        /// <summary>
        /// Moves slots 0 to 3, or 0 to 11 when sourceLine is above 4, each to the same slot on the
        /// next line.
        /// </summary>
        public void StartWildMove(int sourceLine)
        {
            int max = 4;
            if (sourceLine > 4)
            {
                max = 12;
            }

            for (int i = 0; i < max; i++)
            {
                Add(sourceLine, i, sourceLine + 1, i, Logic.SlotSymbol.Wild);
            }
            Start();
        }

        public void Add(int sourceLine, int sourceSlot, int destLine, int destSlot, Logic.SlotSymbol symbol)
        {
            var item = new SymbolMoveAnimation(manager, this, slotmachine);
            item.Prepare(sourceLine, sourceSlot, destLine, destSlot);
            item.Symbol = symbol;
            // Uses whatever texture LoadContent stored, so LoadContent must run before Add for the
            // highlight to draw.
            item.Texture = texture;
            item.OnSwitch += new EventHandler(Item_OnSwitch);
            items.Add(item);
        }

        void Item_OnSwitch(object sender, EventArgs e)
        {
            if (OnSwitch != null)
                OnSwitch(sender, e);
        }

        public override void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>("Games/Aztec/Symbols/symbolmove");
        }

        public override void UnLoadContent()
        {
            items.Clear();
            finished = 0;
            texture = null;
        }


        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                foreach (var item in items)
                {
                    item.Update(gameTime);
                }
                // Walking backwards keeps RemoveAt from skipping the item that slides into the
                // freed index.
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    if (!items[i].Enabled)
                    {
                        items[i].OnSwitch -= new EventHandler(Item_OnSwitch);
                        items.RemoveAt(i);
                    }
                }
                enabled = items.Count > 0;
                // Compares with the items still in the list, and fires on every Update while this
                // holds and the group is enabled.
                if (finished == items.Count)
                {
                    if (OnFinished != null) OnFinished(this, EventArgs.Empty);
                }
            }
            base.Update(gameTime);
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
    }


}
