/*
 * Scales everything drawn at a fixed virtual resolution up or down to the real back buffer, and
 * maps touch positions back into that resolution. Init stores the device and the virtual size.
 * Scale and Transformation recompute the ratio from the device's current back buffer on each read,
 * so a resized buffer takes effect at the next Begin. Every Begin overload hands Transformation to
 * SpriteBatch.Begin, and Transform divides by the same Scale, so drawing and hit testing use one
 * mapping.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RENNONEX.Core.SpriteBatchExt
{
    /// <summary>
    /// Draws the virtual screen (VirtualWidth x VirtualHeight) scaled to the back buffer; Transform maps touch positions back.
    /// </summary>
    public static class SpriteBatchExtension
    {
        /// <summary>
        /// Stays null until Init runs; Scale then falls back to one, and ResetViewPort needs Init
        /// to have run first.
        /// </summary>
        private static GraphicsDevice device;

        public static int VirtualWidth { get; private set; } = 1920;
        public static int VirtualHeight { get; private set; } = 1080;
        public static bool Enabled { get; set; } = true;

        public static void Init(GraphicsDevice device, int virtualWidth, int virtualHeight)
        {
            SpriteBatchExtension.device = device;
            VirtualWidth = virtualWidth;
            VirtualHeight = virtualHeight;
        }

        private static Vector2 Scale
        {
            get
            {
                if (device == null)
                    return Vector2.One;
                PresentationParameters pp = device.PresentationParameters;
                // Example: with a 1280x720 back buffer and a 1920x1080 virtual screen this gives
                // (0.667, 0.667), so the virtual point (960, 540) lands at pixel (640, 360).
                return new Vector2((float)pp.BackBufferWidth / VirtualWidth, (float)pp.BackBufferHeight / VirtualHeight);
            }
        }

        private static Matrix Transformation
        {
            get
            {
                if (!Enabled)
                    return Matrix.Identity;
                Vector2 scale = Scale;
                return Matrix.CreateScale(scale.X, scale.Y, 1);
            }
        }

        public static void ResetViewPort()
        {
            PresentationParameters pp = device.PresentationParameters;
            // The viewport covers the whole back buffer, matching the area that Scale stretches
            // the virtual screen over.
            device.Viewport = new Viewport(0, 0, pp.BackBufferWidth, pp.BackBufferHeight);
        }

        public static void Begin(SpriteBatch batch)
        {
            batch.Begin(transformMatrix: Transformation);
        }

        public static void Begin(SpriteBatch batch, SpriteSortMode sortMode, BlendState blendState)
        {
            batch.Begin(sortMode, blendState, transformMatrix: Transformation);
        }

        public static void Begin(SpriteBatch batch, SpriteSortMode sortMode, BlendState blendState, SamplerState samplerState, DepthStencilState depthStencilState, RasterizerState rasterizerState)
        {
            batch.Begin(sortMode, blendState, samplerState, depthStencilState, rasterizerState, null, Transformation);
        }

        public static void Begin(SpriteBatch batch, SpriteSortMode sortMode, BlendState blendState, SamplerState samplerState, DepthStencilState depthStencilState, RasterizerState rasterizerState, Effect effect)
        {
            batch.Begin(sortMode, blendState, samplerState, depthStencilState, rasterizerState, effect, Transformation);
        }

        public static void Begin(this SpriteBatch batch, Matrix transformMatrix)
        {
            // With XNA's row-vector matrices the caller's matrix applies first, in virtual units,
            // and the scaling comes after it; a 100-unit translation becomes about 67 pixels on a
            // 1280-wide buffer.
            batch.Begin(transformMatrix: transformMatrix * Transformation);
        }

        public static Vector2 Transform(this Vector2 screenPosition)
        {
            // Inverse of the draw scaling: a touch at (640, 360) on a 1280x720 buffer becomes
            // (960, 540) in virtual coordinates.
            return screenPosition / Scale;
        }
    }
}
