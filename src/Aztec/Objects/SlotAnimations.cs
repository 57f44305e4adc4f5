using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using RENNONEX.Core;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;

using Aztec.Reels;
using Aztec.Logic;

namespace Aztec.Objects
{
    ///////////////////////////////////////////////////////////
    /// SlotAnimations
    ///////////////////////////////////////////////////////////

    /// <summary>
    /// This is the SlotAnimations class.
    /// it implements the functionality of visualizing the player's win
    /// </summary>
    public class SlotAnimations : Widget
    {
        /// <summary>
        /// underyling animation player object
        /// </summary>
        private AnimationPlayer aniPlayer;

        /// <summary>
        /// slotines
        /// </summary>
        private List<SlotLine> slotLines;

        /// <summary>
        /// slotmachine parent (widget specific)
        /// </summary>
        private Slotmachine slotmachine;

        /// <summary>
        /// Slotmachine parent (safe)
        /// </summary>
        protected Slotmachine Slotmachine
        {
            // The cast throws if the parent is not a Slotmachine. The methods below use the
            // slotmachine field instead.
            get { return (Slotmachine)Parent; }
        }

        /// <summary>
        /// enable flag, allow all animations to be drawn
        /// </summary>
        private bool enabled;

        /// <summary>
        /// enable flag, allow all animations to be drawn
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;

                // Enabling recomputes the draw positions from where the slot lines are at that
                // moment.
                if (value)
                {
                    InitDrawPositions();
                }
            }
        }

        /// <summary>
        /// animation map holding the current animation for each slot
        /// </summary>
        private SlotAnimation[,] animations = new SlotAnimation[10, 14];

        /// <summary>
        /// overlay animation map holding the current overlay animation for each slot
        /// </summary>
        private SlotAnimation[,] animationsOverlay = new SlotAnimation[10, 14];

        /// <summary>
        /// draw position map holding the current draw position for all animations (usually sync with symbols)
        /// </summary>
        private Vector2[,] drawPositions = new Vector2[10, 14];

        /// <summary>
        /// SlotAnimations Constructor
        /// </summary>
        /// <param name="manager">a reference to the underlying WidgetManager</param>
        /// <param name="parent">a reference to the parent widget</param>
        public SlotAnimations(IWidgetManager manager, IWidget parent, AnimationPlayer aniPlayer, List<SlotLine> slotLines, Slotmachine slotmachine)
            : base(manager, parent)
        {
            this.aniPlayer = aniPlayer;
            this.slotLines = slotLines;
            this.slotmachine = slotmachine;

            InitDrawPositions();
        }

        /// <summary>
        /// fetch the current animation for a specific slot
        /// </summary>
        /// <param name="line">the slotline</param>
        /// <param name="slot">the slot</param>
        /// <returns>the animation object or null</returns>
        public SlotAnimation getAnimation(int line, int slot)
        {
            // Returns null when the cell has no animation.
            return animations[line, slot];
        }

        /// <summary>
        /// set a animation for a specific slot
        /// </summary>
        /// <param name="line">the slotline</param>
        /// <param name="slot">the slot</param>
        /// <param name="aniType">the animation type</param>
        /// <param name="overlay">whether to run the animation as overlay animation (above the symbols)</param>
        public void Animate(int line, int slot, SlotAnimationType aniType, bool overlay, bool winalert)
        {
            if (overlay)
            {
                // On the overlay path, aniType must yield an animation. Unlike the other branch,
                // there is no null check here.
                animationsOverlay[line, slot] = aniPlayer.GetAnimation(aniType);

                if (!animationsOverlay[line, slot].Enabled)
                {
                    animationsOverlay[line, slot].Enabled = true;
                }
            }
            else
            {
                animations[line, slot] = aniPlayer.GetAnimation(aniType);

                if (animations[line, slot] != null && !animations[line, slot].Enabled)
                {
                    animations[line, slot].Enabled = true;
                }
            }
        }

        /// <summary>
        /// animate a win line
        /// </summary>
        /// <param name="winLine">the win line</param>
        /// <param name="feature">whether it is a special feature (no negative collection counters)</param>
        public void Animate(PayLine winLine, bool feature)
        {
            // Only symbol win animations are cleared first. Scatter, wild and other animations
            // keep running.
            StopAnimation();
            int payIndex = 0;
            int[,] winMap = new int[slotLines.Count, ReelInfo.SlotsPerReel];

            winLine.ToSlotMap(ref winMap, true, feature);

            for (int slotLine = winMap.GetLowerBound(0); slotLine <= winMap.GetUpperBound(0); slotLine++)
            {
                for (int slotReel = winMap.GetLowerBound(1); slotReel <= winMap.GetUpperBound(1); slotReel++)
                {
                    // Cells holding 0 or -2 are not part of the win. A value above 1 is passed on
                    // as the highlighted flag.
                    if (winMap[slotLine, slotReel] != 0 && winMap[slotLine, slotReel] != -2)
                    {
                        SlotAnimationType aniType = AnimationHelper.WinPatternToType(winLine.Symbol(payIndex), (winMap[slotLine, slotReel] > 1));
                        Animate(slotLine, slotReel, aniType, false, (winMap[slotLine, slotReel] > 1));
                        slotLines[slotLine].SetAnimation(slotReel, aniType != SlotAnimationType.None);
                        // For lines below 101, payIndex counts winning cells only, so the nth
                        // winning cell takes the nth pay symbol.
                        if (winLine.Line < 101)                     //Countup All Wins Pay
                            payIndex++;
                    }
                    else
                    {
                        // A cell outside the win keeps its animation flag only while it shows a
                        // scatter or wild animation.
                        SlotAnimation ani = slotmachine.SlotAnimations.getAnimation(slotLine, slotReel);

                        if (ani == null || (ani.SlotAniType != SlotAnimationType.Scatter1 &&
                                            ani.SlotAniType != SlotAnimationType.Scatter2 &&
                                            ani.SlotAniType != SlotAnimationType.Wild &&
                                            ani.SlotAniType != SlotAnimationType.Wild1 &&
                                            ani.SlotAniType != SlotAnimationType.Wild2))
                        {
                            slotLines[slotLine].SetAnimation(slotReel, false);
                        }
                    }

                    if (winLine.Line >= 101)                    //Countup All Wins Pay
                        payIndex++;
                }
            }
        }

        /// <summary>
        /// Stop playback of symbol win animations
        /// </summary>
        public void StopAnimation()
        {
            // Only SymbolWinAnimation instances are removed. Reset below removes every type.
            for (int slotLine = 0; slotLine < slotLines.Count; slotLine++)
            {
                for (int slotReel = 0; slotReel < ReelInfo.SlotsPerReel; slotReel++)
                {
                    SlotAnimation ani = animations[slotLine, slotReel];

                    if (ani != null && ani is SymbolWinAnimation)
                    {
                        ani.Enabled = false;
                        animations[slotLine, slotReel] = null;
                    }

                    ani = animationsOverlay[slotLine, slotReel];

                    if (ani != null && ani is SymbolWinAnimation)
                    {
                        ani.Enabled = false;
                        animationsOverlay[slotLine, slotReel] = null;
                    }
                }
            }
        }

        /////////////////////////////////////////////
        //  Widget Interface implementation
        /////////////////////////////////////////////

        /// <summary>
        /// Draw implemenation
        /// </summary>
        /// <param name="spriteBatch">SpriteBatch object to be used</param>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!Enabled)
            {
                return;
            }

            // Scans all 10 rows regardless of slotLines.Count. Rows beyond the count are always
            // null and are skipped.
            for (int line = 0; line < 10; line++)
            {
                for (int slot = 0; slot < ReelInfo.SlotsPerReel; slot++)
                {
                    SlotAnimation ani = animations[line, slot];

                    if (ani == null || !ani.Enabled)
                        continue;

                    Vector2 drawPosition = drawPositions[line, slot];
                    // ReelInfo.Scale takes line + 1, the same way SymbolMoveAnimation.Prepare
                    // calls it.
                    float scale = ReelInfo.Scale(line + 1);

                    // The shake offset is added only when drawing, so the stored positions never
                    // drift.
                    if (slotmachine.Shaking)
                    {
                        drawPosition += slotmachine.ShakingValue;
                    }

                    // Unlike DrawOverlay, no batch is opened here, so one must already be open
                    // when this runs.
                    ani.Draw(spriteBatch, drawPosition, scale, false);
                }
            }
        }

        /// <summary>
        /// Overlay Draw Implementation
        /// </summary>
        /// <param name="spriteBatch">SpriteBatch object to be used</param>
        public void DrawOverlay(SpriteBatch spriteBatch)
        {
            if (!Enabled)
                return;

            // One batch covers all overlay animations. End sits in finally so an exception cannot
            // leave the batch open.
            SpriteBatchExtension.Begin(spriteBatch);

            try
            {
                for (int line = 0; line < 10; line++)
                {
                    for (int slot = 0; slot < ReelInfo.SlotsPerReel; slot++)
                    {
                        SlotAnimation ani = animationsOverlay[line, slot];

                        if (ani == null || !ani.Enabled)
                            continue;

                        Vector2 drawPosition = drawPositions[line, slot];
                        float scale = ReelInfo.Scale(line + 1);

                        if (slotmachine.Shaking)
                        {
                            drawPosition += slotmachine.ShakingValue;
                        }

                        ani.Draw(spriteBatch, drawPosition, scale, false);
                    }
                }
            }
            finally
            {
                spriteBatch.End();
            }
        }

        /// <summary>
        /// stop all animations
        /// </summary>
        public void Reset()
        {
            // Disabling first makes both draw paths return at once while the maps are cleared.
            Enabled = false;

            for (int line = 0; line < slotLines.Count; line++)
            {
                for (int slot = 0; slot < ReelInfo.SlotsPerReel; slot++)
                {
                    SlotAnimation ani = animations[line, slot];

                    if (ani != null)
                    {
                        ani.Enabled = false;
                        animations[line, slot] = null;
                    }

                    ani = animationsOverlay[line, slot];

                    if (ani != null)
                    {
                        ani.Enabled = false;
                        animationsOverlay[line, slot] = null;
                    }
                }
            }
        }

        /// <summary>
        /// update slotline draw positions
        /// </summary>
        protected void InitDrawPositions()
        {
            for (int line = 0; line < slotLines.Count; line++)
            {
                // Each reel starts at slot 0 and steps down by ScaledHeight(line). For example,
                // SlotY(0) = 100 and a height of 150 give 100, 250, 400 and so on.
                Vector2 pos = new Vector2(slotLines[line].SlotX, slotLines[line].SlotY(0));

                for (int slot = 0; slot < ReelInfo.SlotsPerReel; slot++)
                {
                    drawPositions[line, slot] = pos;
                    pos.Y += ReelInfo.ScaledHeight(line);
                }
            }
        }

        /// <summary>
        /// update center rect for a give draw position
        /// </summary>
        /// <param name="position">the draw position</param>
        /// <returns>the modified draw position</returns>
        protected Vector2 DrawPosition(Vector2 position)
        {
            return position;
        }
    }
}
