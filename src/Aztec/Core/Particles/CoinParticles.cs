/*
 * Runs a looping shower of coin and diamond particles. Emitt creates 70 particles in shuffled
 * order, and Update moves them, drops finished ones and emits a new wave once none remain. Draw
 * clips the particles to a stencil rectangle until every particle has passed its rising phase;
 * RenderFlag then turns true and drawing moves to DoDraw, called by another widget. LoadContent
 * must run before Draw, because it creates the texture and both stencil states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENNONEX.Core.Widgets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Animation;
using Aztec.Objects;
using RENNONEX.Core.RNG;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core.Easings;
using RENNONEX.Core.SpriteBatchExt;

namespace Aztec.Core.Particles
{
    public class CoinParticles : Widget
    {
        SymbolMovieAnimation coinAnimation;
        SymbolMovieAnimation diamondAnimation;

        private List<ParticleCoin> items = new List<ParticleCoin>();
        private Texture2D textureBlank;
        DepthStencilState stencilMask;
        DepthStencilState stencilTexture;

        /// <summary>
        /// Set by Emitt and cleared by Stop; while false, Update does nothing.
        /// </summary>
        private bool enabled = false;
        /// <summary>
        /// Becomes true once every particle of the current wave is past state 0; Emitt clears it
        /// for each new wave.
        /// </summary>
        private bool renderFlag = false;

        public bool RenderFlag { get { return renderFlag; } }

        public CoinParticles(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            coinAnimation = new SymbolMovieAnimation("Core/Animations/animation_coin", 17, 10, SlotAnimationType.None);
            coinAnimation.Type = AnimationType.Loop;

            diamondAnimation = new SymbolMovieAnimation("Core/Animations/animation_diamond", 24, 10, SlotAnimationType.None);
            diamondAnimation.Type = AnimationType.Loop;

            // With manual loading, LoadContent does its work only when CanLoadContent is true.
            ManualLoading = true;
        }

        public void Start()
        {
            coinAnimation.Enabled = true;
            diamondAnimation.Enabled = true;

            Emitt();

            Visible = true;
        }

        public void Stop()
        {
            Visible = false;
            enabled = false;
            // Each particle's Release discards its cloned animation before the list is emptied.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                items[i].Release();
            }
            items.Clear();
        }

        protected void Emitt()
        {
            renderFlag = false;
            for (int i = 0; i < 50; i++)
            {
                var item = new ParticleCoin();
                // Each particle gets a clone rather than the shared animation, and it releases
                // that clone in its own Release.
                item.Animation = coinAnimation.Clone();
                item.Start();
                items.Add(item);
                enabled = true;
            }
            for (int i = 0; i < 20; i++)
            {
                var item = new ParticleCoin();
                item.Animation = diamondAnimation.Clone();
                item.Start();
                items.Add(item);
                enabled = true;
            }

            // Swaps every position with a random other position, so coins and diamonds are mixed
            // instead of 50 coins followed by 20 diamonds. The retry loop needs at least two
            // items, which the 70 created above provide.
            for (int i = 0; i < items.Count; i++)
            {
                int other = CasinoRNG.GetNumber(0, items.Count);
                while (other == i)
                {
                    other = CasinoRNG.GetNumber(0, items.Count);
                }

                ParticleCoin tmp = items[i];
                items[i] = items[other];
                items[other] = tmp;
            }

            manager.SoundManager.PlaySoundNew("cashrain");
        }

        public override void LoadContent(ContentManager content)
        {
            if (CanLoadContent)
            {
                textureBlank = content.Load<Texture2D>("Core/Textures/blank");
                coinAnimation.LoadContent(content);
                diamondAnimation.LoadContent(content);

                // The stencil states used by Draw and DoDraw are created only here, after content
                // is loaded.
                InitRenderStateObjects();
            }
        }

        public override void UnLoadContent()
        {
            this.ReleaseRenderStateObjects();
            for (int i = 0; i < items.Count; i++)
            {
                items[i].Release();
            }
            coinAnimation.ReleaseContent();
            diamondAnimation.ReleaseContent();
            textureBlank = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            base.UnLoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                coinAnimation.Update(gameTime);

                // Counts particles in states 1 and 2; a finished or unstarted particle reports -1
                // and is not counted.
                int stateCount = 0;
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].Enabled)
                    {
                        items[i].Update(gameTime);
                    }

                    if (items[i].ParticleState > 0)
                    {
                        stateCount++;
                    }
                }

                // Every listed particle, including finished ones not yet removed below, must be
                // past state 0. For example, with 70 items and one still in its start delay,
                // stateCount is 69 and the flag stays false. The stateCount > 0 check keeps an
                // empty list from setting the flag.
                if (stateCount > 0 && stateCount == items.Count)
                {
                    renderFlag = true;
                }

                for (int i = items.Count - 1; i >= 0; i--)
                {
                    if (!items[i].Enabled)
                    {
                        items[i].Release();
                        items.RemoveAt(i);
                    }
                }

                // When the last particle of a wave is gone, a new wave starts and RenderFlag goes
                // back to false.
                if (items.Count == 0)
                {
                    Emitt();
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!renderFlag)
            {
                // First pass: a transparent 1920 by 940 rectangle drawn with the mask state writes
                // stencil value 1 over that area.
                RENNONEX.Core.SpriteBatchExt.SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.AlphaBlend, null, stencilMask, null);
                try
                {
                    spriteBatch.Draw(textureBlank, new Rectangle(0, 0, 1920, 940), Color.Transparent);
                }
                finally
                {
                    spriteBatch.End();
                }

                // Second pass draws particles only where the stencil equals 1. Particles start at
                // y 1000, below the 940 edge, so they stay hidden until they rise into the
                // rectangle.
                DoDraw(spriteBatch, true);
            }
        }

        public void DoDraw(SpriteBatch spriteBatch, bool drawMasked)
        {
            // The overlay takes this unmasked path once RenderFlag is set.
            if (!drawMasked)
            {
                RENNONEX.Core.SpriteBatchExt.SpriteBatchExtension.Begin(spriteBatch);
            }
            else
            {
                RENNONEX.Core.SpriteBatchExt.SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.AlphaBlend, null, stencilTexture, null);
            }
            try
            {
                for (int i = 0; i < items.Count; i++)
                {
                    items[i].Draw(spriteBatch);
                }
            }
            finally
            {
                spriteBatch.End();
            }
        }

        protected void InitRenderStateObjects()
        {
            // Mask state: every pixel passes and its stencil is replaced with 1.
            this.stencilMask = new DepthStencilState();
            this.stencilMask.StencilEnable = true;
            this.stencilMask.StencilFunction = CompareFunction.Always;
            this.stencilMask.StencilPass = StencilOperation.Replace;
            this.stencilMask.ReferenceStencil = 1;
            // Texture state: pixels draw only where the stencil already equals 1, and the stencil
            // is left unchanged.
            this.stencilTexture = new DepthStencilState();
            this.stencilTexture.StencilEnable = true;
            this.stencilTexture.StencilPass = StencilOperation.Keep;
            this.stencilTexture.StencilFunction = CompareFunction.Equal;
            this.stencilTexture.ReferenceStencil = 1;
        }

        protected void ReleaseRenderStateObjects()
        {
            // The null and disposal checks mean that a second call, or a call before
            // InitRenderStateObjects, disposes nothing again.
            if (this.stencilMask != null && !this.stencilMask.IsDisposed)
            {
                this.stencilMask.Dispose();
            }
            this.stencilMask = null;
            if (this.stencilTexture != null && !this.stencilTexture.IsDisposed)
            {
                this.stencilTexture.Dispose();
            }
            this.stencilTexture = null;
        }
    }
}
