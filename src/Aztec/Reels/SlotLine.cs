/*
 * Spins and lands one reel on the symbols of a game. Spin builds a long VirtualReel strip with the
 * game's symbols at its head and the previous 15-slot window at its tail; Update scrolls from the
 * tail to the head over stopTime and brakes at the end. Land cuts the strip back to 15 slots,
 * plays stop and teaser sounds, and raises OnStop at once or after a walking wild animation. The
 * Slotmachine parent supplies the calculated stop values, the PAR sheet, shaking and the win
 * animations. The row arrays are indexed by row, one less than the reel.Slots index, because reel
 * slot 0 lies above the window.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using RENNONEX.Core.Interfaces;
using RENNONEX.Core.RNG;
using RENNONEX.Core.Widgets;

using Aztec.Logic;
using Aztec.Objects;

namespace Aztec.Reels
{
    /// <summary>
    /// One reel of the slot machine (0..4 the main reels, 5..9 the mini reels): spins its VirtualReel
    /// over the reel strip and stops it on the values of the game, the reels one after another.
    /// At rest the VirtualReel holds 15 slots: slot 0 above the window, the rows from slot 1 on.
    /// </summary>
    public class SlotLine : Widget
    {
        // symbols per millisecond; milliseconds: spin before the first stop, between two stops,
        // braking, and the wait of the mini reels for each random mystery
        const float Speed = 0.025f;
        /// <summary>
        /// All times are in milliseconds; the mystery wait applies to the mini reels only, once per
        /// random mystery of the game.
        /// </summary>
        const double SpinTime = 500, StepTime = 200, BrakeTime = 200, MysteryTime = 1500;
        /// <summary>
        /// Slots the VirtualReel holds at rest, which is also the length of the old window copied
        /// into each new strip.
        /// </summary>
        const int Window = 15;

        int index;
        int rows;
        Slotmachine slotmachine;
        VirtualReel reel;
        TeaserAnimation teaser;
        ScatterReelRunAnimation reelRun;
        MysteryAnimation reveal;
        SlotMatrix values;
        Texture2D blank;
        Texture2D wildFrame;

        /// <summary>
        /// Starts true so a reel that has never spun counts as stopped.
        /// </summary>
        bool stopped = true;
        bool spinning;
        bool delayed;
        bool wildPending;
        double time;
        double stopTime;

        // rows whose symbol gives way to its win animation, and the symbol kept meanwhile
        bool[] animated = new bool[SlotMatrix.Slots];
        /// <summary>
        /// Symbol kept for each animated row while reel.Slots shows Bk there.
        /// </summary>
        int[] saved = new int[SlotMatrix.Slots];
        /// <summary>
        /// True for rows switched off by SwitchLight(slot, false).
        /// </summary>
        bool[] dark = new bool[SlotMatrix.Slots];
        /// <summary>
        /// Rows where StartMystery found a changed symbol; Draw lays the reveal animation over
        /// them.
        /// </summary>
        bool[] revealing = new bool[SlotMatrix.Slots];

        public SymbolMoveAnimations wildmove;
        public bool wildmoving;

        public event EventHandler OnStop;

        public SlotLine(IWidgetManager manager, IWidget parent, int index)
            : base(manager, parent)
        {
            this.index = index;
            // The parent must be the Slotmachine; the cast throws for any other widget.
            this.slotmachine = (Slotmachine)parent;
            // Four rows on the main reels 0..4, twelve on the mini reels.
            this.rows = SlotMatrix.Rows(index);

            teaser = new TeaserAnimation(manager, this, slotmachine);
            reelRun = new ScatterReelRunAnimation(manager, this, slotmachine, index);
            wildmove = new SymbolMoveAnimations(manager, this, slotmachine);
            wildmove.OnSwitch += Wildmove_OnSwitch;
            reveal = new MysteryAnimation("Games/Egypt/Symbols/animation_transform", 6, 15, slotmachine);
            reveal.Type = AnimationType.RunOnce;
            reel = new VirtualReel(Window, slotmachine, teaser, index);
        }

        public bool Stopped
        {
            get { return stopped; }
        }

        // a wild carried from the main reel above is still on its way to this mini reel
        public bool WildTransfering
        {
            get { return wildPending; }
        }

        // mystery symbols are turning into the mystery symbol
        public bool Mystery
        {
            get { return reveal.Enabled; }
        }

        public int SlotX
        {
            get { return (int)Position.X; }
        }

        public int SlotY(int slot)
        {
            // Rows are stacked at the reel's scaled height: with a height of 100, row 3 starts 300
            // below Position.Y.
            return (int)Position.Y + slot * ReelInfo.ScaledHeight(index + 1);
        }

        string RunSound
        {
            get { return "scatterreelrun" + (index + 1); }
        }

        public override void Initialize()
        {
            GenerateSlots();
            base.Initialize();
        }

        public override void LoadContent(ContentManager content)
        {
            blank = content.Load<Texture2D>("Core/Textures/blank");
            reelRun.LoadContent(content);
            wildmove.LoadContent(content);
            reveal.LoadContent(content);
            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            blank = null;
            reelRun.UnLoadContent();
            wildmove.UnLoadContent();
            reveal.ReleaseContent();
            base.UnLoadContent();
        }

        public void LoadFeatureContent(ContentManager content)
        {
            wildFrame = content.Load<Texture2D>("Games/Aztec/Textures/reellight");
        }

        public void UnloadFeatureContent()
        {
            wildFrame = null;
        }

        // start: the place of this reel in the stop order; delayed: the reel runs on for the scatters
        public void Spin(SlotMatrix values, int start, bool delayed)
        {
            // Giving back the saved symbols first puts them into the old window, which becomes the
            // tail of the new strip.
            for (int slot = 0; slot < SlotMatrix.Slots; slot++)
                SetAnimation(slot, false);

            this.values = values;
            this.delayed = delayed;
            // A mini reel waits for a wild when the main reel five to its left is full wild in the
            // calculated game; the WildTransfer call also writes those wilds into that mini reel
            // of StopValuesCalculated.
            wildPending = index >= 5 && slotmachine.StopValuesCalculated.WildTransfer(index - 5);
            // Example: main reel at start 2 stops at 500 + 2 * 200 = 900 ms; a mini reel at start
            // 7 with one random mystery stops at 500 + 1400 + 1500 = 3400 ms.
            stopTime = SpinTime + start * StepTime + (index >= 5 ? values.RandomMysterCount * MysteryTime : 0);

            // the strip runs from the stop of the game (slot 0 .. distance - 1) up to the old window
            int distance = Math.Max(Window, (int)(Speed * (stopTime - BrakeTime / 2)));
            int[] old = reel.Slots;
            reel.Init(distance + Window);
            int[] slots = reel.Slots;

            // Slots 1..rows get the game's symbols; slot 0 and the slots below the rows are the
            // strip symbols around the stop (offset -1 is the symbol above the window).
            for (int i = 0; i < distance; i++)
                slots[i] = (int)(i >= 1 && i <= rows ? values.GetValues(index, i - 1) : values.StripSymbol(index, i - 1));
            // The old window forms the tail, so the spin starts on the symbols already shown.
            Array.Copy(old, 0, slots, distance, Window);

            // At the seam, a lower scatter half at the top of the old window gets its upper half
            // above it, and an upper half left without its lower half becomes Nine.
            if (slots[distance] == (int)SlotSymbol.Scatter2)
                slots[distance - 1] = (int)SlotSymbol.Scatter1;
            else if (slots[distance - 1] == (int)SlotSymbol.Scatter1)
                slots[distance - 1] = (int)SlotSymbol.Nine;

            time = 0;
            spinning = true;
            stopped = false;
        }

        public void Stop()
        {
            // A spinning reel lands at once without sound; a reel still running its walking wild
            // skips to the end of it.
            if (spinning)
                Land(false);
            else if (wildmoving)
            {
                wildmove.Stop();
                EndWildMove();
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (spinning)
            {
                time += gameTime.ElapsedGameTime.TotalMilliseconds;

                // The reel run starts once the reel to the left has stopped, and only once per
                // spin because reelRun.Enabled is set.
                if (delayed && !reelRun.Enabled && slotmachine.SlotLines[index - 1].Stopped)
                {
                    reelRun.Enabled = true;
                    manager.SoundManager.PlayMusic(RunSound, false);
                }

                if (time >= stopTime)
                    Land(true);
                else
                {
                    // constant speed, then braking to the stop
                    double x = time / stopTime, a = 1 - BrakeTime / stopTime, k = 2 / (1 + a);
                    // Example with stopTime 900: a = 0.778, k = 1.125; at x = 0.5, done = 0.5625;
                    // at x = a both branches give 0.875, so the brake joins smoothly and reaches 1
                    // at x = 1.
                    double done = x < a ? k * x : 1 - k * (1 - x) * (1 - x) / (2 * (1 - a));
                    // The position runs from (SlotCount - Window) slot heights, showing the old
                    // window, down to 0, showing the game's symbols.
                    reel.SpinPosition = (int)((1 - done) * (reel.SlotCount - Window) * ReelInfo.Height);
                }
            }

            if (wildmoving && (wildmove.IsFinished || !wildmove.Enabled))
                EndWildMove();

            teaser.Update(gameTime);
            reelRun.Update(gameTime);
            wildmove.Update(gameTime);
            reveal.Update(gameTime);

            base.Update(gameTime);
        }

        void Land(bool sound)
        {
            spinning = false;

            // Keeping the first 15 slots keeps the slot above the window and the game's rows at
            // rest.
            int[] window = new int[Window];
            Array.Copy(reel.Slots, window, Window);
            reel.Init(Window);
            reel.SetSlots(window);

            if (reelRun.Enabled)
            {
                reelRun.Enabled = false;
                manager.SoundManager.StopMusic(RunSound);
            }

            // Reel 0 plays "reelstop", each other reel that name followed by its index.
            if (sound)
                manager.SoundManager.PlaySound(index == 0 ? "reelstop" : "reelstop" + index, false);

            // The first row showing either scatter half starts the teaser; teaser2 plays once more
            // than two scatters are counted on reels 0..index.
            for (int slot = 0; slot < rows; slot++)
            {
                if (Shown(slot) == (int)SlotSymbol.Scatter1 || Shown(slot) == (int)SlotSymbol.Scatter2)
                {
                    teaser.Start();
                    if (sound)
                        manager.SoundManager.PlayMusic(values.ScatterCountToLine(index) > 2 ? "teaser2" : "teaser1", false);
                    break;
                }
            }

            // a walking wild comes in from the reel on the left
            if (!values.WildMoved(index))
                Finish();
            else if (!sound)
                EndWildMove();
            else
            {
                // Only a landing with sound runs the walking wild animation; OnStop waits for
                // EndWildMove, while a forced stop writes the wilds at once.
                wildmoving = true;
                wildmove.StartWildMove(index - 1);
                manager.SoundManager.PlayMusic("wildmove", false);
            }
        }

        void Wildmove_OnSwitch(object sender, EventArgs e)
        {
            // The X of the destination coordinate is used as the row that turns wild.
            SetSlot(((SymbolMoveAnimation)sender).DestCoord.X, SlotSymbol.Wild);
        }

        void EndWildMove()
        {
            wildmoving = false;
            // Wilds go into both the shown reel and the matrix passed to Spin before OnStop is
            // raised.
            for (int slot = 0; slot < rows; slot++)
            {
                SetSlot(slot, SlotSymbol.Wild);
                values.SetValues(index, slot, SlotSymbol.Wild);
            }
            Finish();
        }

        void Finish()
        {
            stopped = true;
            if (OnStop != null)
                OnStop(this, EventArgs.Empty);
        }

        int Shown(int slot)
        {
            // While an animation hides the row, its symbol is read from saved instead of the reel.
            return animated[slot] ? saved[slot] : reel.Slots[slot + 1];
        }

        void SetSlot(int slot, SlotSymbol symbol)
        {
            // Writing into saved while animated means the new symbol appears when the animation is
            // switched off.
            if (animated[slot])
                saved[slot] = (int)symbol;
            else
                reel.Slots[slot + 1] = (int)symbol;
        }

        public void SwitchSymbol(int slot, SlotSymbol symbol)
        {
            SetSlot(slot, symbol);
        }

        // the wild carried from the main reel has arrived
        public void SwitchWild()
        {
            wildPending = false;
            for (int slot = 0; slot < rows; slot++)
                SetSlot(slot, SlotSymbol.Wild);
        }

        // the shown symbols that differ from the evaluated game (mystery symbols) turn into it
        public void StartMystery()
        {
            // Only main reels reveal; each row whose shown symbol differs from the calculated game
            // takes the calculated symbol, also in the matrix passed to Spin.
            SlotMatrix final = slotmachine.StopValuesCalculated;

            for (int slot = 0; slot < rows; slot++)
            {
                revealing[slot] = index < 5 && Shown(slot) != (int)final.GetValues(index, slot);
                if (revealing[slot])
                {
                    reveal.Symbol = final.GetValues(index, slot);
                    SetSlot(slot, reveal.Symbol);
                    values.SetValues(index, slot, reveal.Symbol);
                    reveal.Enabled = true;
                }
            }
        }

        // the symbol of the slot gives way to its win animation (drawn by the reel) or comes back
        public void SetAnimation(int slot, bool value)
        {
            // Returning on an unchanged value keeps saved from being overwritten with Bk.
            if (animated[slot] == value)
                return;

            int[] slots = reel.Slots;
            if (value)
            {
                saved[slot] = slots[slot + 1];
                // Bk keeps the reel from drawing the symbol under its animation.
                slots[slot + 1] = (int)SlotSymbol.Bk;
            }
            else
                slots[slot + 1] = saved[slot];

            animated[slot] = value;
        }

        public void SwitchLight(int slot, bool value)
        {
            dark[slot] = !value;
        }

        public void GenerateSlots()
        {
            SlotSymbol[] strip = slotmachine.PARSheet.Strip(index, slotmachine.Feature);
            // A random stop of the current strip fills slots 0..14 forward from it, wrapping at
            // the strip end.
            int stop = CasinoRNG.GetNumber(0, strip.Length);
            Show(k => strip[(stop + k) % strip.Length]);
        }

        public void Restore(SlotMatrix values)
        {
            // Rebuilds the window from a matrix with the same layout as the head of a spin strip.
            Show(k => k >= 1 && k <= rows ? values.GetValues(index, k - 1) : values.StripSymbol(index, k - 1));
        }

        void Show(Func<int, SlotSymbol> symbol)
        {
            // Animation flags are cleared without giving back saved symbols, since the whole
            // window is rewritten.
            Array.Clear(animated, 0, animated.Length);
            reel.Init(Window);
            for (int k = 0; k < Window; k++)
                reel.Slots[k] = (int)symbol(k);
        }

        Rectangle Bounds()
        {
            Rectangle rect = new Rectangle(SlotX, SlotY(0), ReelInfo.ScaledWidth(index + 1), ReelInfo.ScaledHeight(index + 1) * rows);
            // While the machine shakes, the reel is drawn offset by the current shake.
            if (slotmachine.Shaking)
                rect.Offset((int)slotmachine.ShakingValue.X, (int)slotmachine.ShakingValue.Y);
            return rect;
        }

        // oversize: the second pass, the tall symbols and the animations over the others
        public void Draw(SpriteBatch spriteBatch, bool oversize)
        {
            Rectangle rect = Bounds();
            reel.DrawDirect(spriteBatch, rect, spinning, FadeColor, 0, !spinning, oversize);

            // The second pass adds win and reveal animations only once the reel is at rest.
            if (!oversize || spinning)
                return;

            float scale = ReelInfo.Scale(index + 1);
            for (int slot = 0; slot < rows; slot++)
            {
                Vector2 position = new Vector2(rect.X, rect.Y + slot * ReelInfo.ScaledHeight(index + 1));
                // An animation is drawn only for rows marked animated while the machine's slot
                // animations are enabled.
                SlotAnimation animation = animated[slot] && slotmachine.SlotAnimations.Enabled ? slotmachine.SlotAnimations.getAnimation(index, slot) : null;

                if (animation != null && animation.Enabled)
                    animation.Draw(spriteBatch, position, scale, false);
                if (revealing[slot] && reveal.Enabled)
                    reveal.Draw(spriteBatch, position, scale, false);
            }
        }

        // shades the slots whose light is switched to value (false: the slots switched off)
        public void DrawLight(SpriteBatch spriteBatch, bool value)
        {
            Rectangle rect = Bounds();
            rect.Height = ReelInfo.ScaledHeight(index + 1);

            // Example: after SwitchLight(2, false), DrawLight(false) shades row 2 with 60% black.
            for (int slot = 0; slot < rows; slot++, rect.Y += rect.Height)
                if (dark[slot] != value)
                    spriteBatch.Draw(blank, rect, Color.Black * 0.6f);
        }

        public void DrawScatter(SpriteBatch spriteBatch)
        {
            Rectangle rect = Bounds();
            reel.DrawScatter(spriteBatch, rect);

            // in the free games the slots of a walking wild are framed
            if (wildFrame != null && stopped && values != null && values.WildMoved(index))
                for (int slot = 0; slot < rows; slot++)
                    spriteBatch.Draw(wildFrame, new Vector2(rect.X, rect.Y + slot * ReelInfo.ScaledHeight(index + 1)), null, FadeColor, 0f, Vector2.Zero, ReelInfo.Scale(index + 1), SpriteEffects.None, 0f);
        }

        public void DrawScatterReelRun(SpriteBatch spriteBatch)
        {
            reelRun.Draw(spriteBatch);
        }
    }
}
