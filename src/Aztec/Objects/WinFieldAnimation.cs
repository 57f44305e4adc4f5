/*
 * Shows a win banner that moves in from above the screen, counts its text up from a base value to
 * a final value, and sweeps a shine across its face. Start resets the text, starts the count-up
 * and both time-based animations. DoUpdate then runs a three-step bounce for the position and
 * alternates the shine sweep forward and back. DoDraw writes the lower half of the sheet's first
 * frame into the stencil buffer as a mask, draws the upper half as the banner, then draws the
 * second frame additively wherever the stencil test passes. The stencil states and the alpha-test
 * effect are created on load and disposed on unload.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using SpriteSheetRuntime;

using RENNONEX.Core;
using RENNONEX.Core.Solids;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.UI2;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Animation;


namespace Aztec.Objects
{
    ///////////////////////////////////////////////////////////
    /// WinFieldAnimation
    ///////////////////////////////////////////////////////////

    /// <summary>
    /// This is the WinFieldAnimation class
    /// </summary>
    public class WinFieldAnimation : Widget2
    {

        private SpriteSheet sheet;
        private SpriteFontText text;
        private bool enabled = false;

        private TimeBasedAnimation animation = new TimeBasedAnimation();

        private DepthStencilState stencilMask;
        private DepthStencilState stencilTexture;

        private TimeBasedAnimation animation_move = new TimeBasedAnimation();
        private int _state = -1;
        private int _moveState = -1;


        //
        // effect
        //
        private AlphaTestEffect alphaEffect;

        private GraphicsDevice device;

        ///////////////////////////////////////////////////////////////////////
        public WinFieldAnimation(IWidgetManager manager, IWidget parent, GraphicsDevice device)
            : base(manager, parent)
        {
            this.device = device;

            // The text is a child widget whose count-up is started by Start and cut short by Stop
            // or Abort.
            text = new SpriteFontText(manager, this, "Games/Egypt/Textures/winfieldfont");
            text.ContentName = "winanimation";
            text.TextColor = Color.White;
            text.Spacing = -5;
            text.Alignment = TextAlignment.taCenter;
            text.Text = "";

        }

        protected override void DoLoadContent(ContentManager defaultContent)
        {
            // Frame 0 stacks two halves: the visible banner on top and the stencil mask below.
            // This is why Height is half the frame height.
            sheet = defaultContent.Load<SpriteSheet>("Games/Egypt/Textures/winfield");
            Width = sheet.SourceRectangle(0).Width;
            Height = sheet.SourceRectangle(0).Height / 2;

            // The stencil states and the effect need the graphics device, so they are built here
            // rather than in the constructor.
            InitRenderStateObjects();
        }      
 
        protected override void AfterLoadContent()
        {
			// TopLeft is zeroed first, so the text offset (546, 56) is taken from a zero origin.
			// Only then is the banner moved to its start spot: centered horizontally, with its top
			// at y -192.
			TopLeft = Vector2.Zero;

            text.TopLeft = Position + new Vector2(546, 56);

            TopLeft = new Vector2(manager.ScreenRect.Width / 2 - Width / 2, -192);

            base.AfterLoadContent();
        }

        /// <summary>
        /// UnLoadContent implementation
        /// </summary>
        public override void UnLoadContent()
        {
            sheet = null;

            ReleaseRenderStateObjects();

            base.UnLoadContent();
        }

        public void Start(int basevalue, int value, TimeSpan time)
        {
            enabled = true;

            text.Text = "";
            text.Text = basevalue.ToString();

            text.AnimateValue(value, time);
                 
            // The shine begins with an 1800 ms forward pass and the drop begins in the -1
            // direction, which matches state 0 of each state machine in DoUpdate.
            animation.Start(TimeSpan.FromMilliseconds(1800), 1);

            // Both state fields are reset here, so a later Start replays the drop even after a
            // Stop.
            _state = 0;
            _moveState = 0;

            Visible = true;
            text.Visible = true;

            animation_move.Start(TimeSpan.FromMilliseconds(200), -1);
        }

        public void Stop()
        {
            text.AbortAnimation();
            animation.Stop();

            enabled = false;

            Visible = false;
            text.Visible = false;

            _state = -1;
        }

        public void Abort()
        {
            // Only ends the text count-up; the banner stays visible and keeps animating until
            // Stop.
            if (enabled)
            {
                text.AbortAnimation();
            }
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {                                      
            if (!enabled)
                return; 

            // The stencil is cleared to 0 on every draw, so only this frame's mask can let the
            // shine through.
            device.Clear( ClearOptions.Stencil, Color.Transparent, 0, 0);
            //
            // http://xnatutorial.net/stencil-buffers/
            //

            #region draw the mask with stencil write
            SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Immediate, BlendState.AlphaBlend, null, stencilMask, null, alphaEffect);
            try
            {
                
                // Selects the lower (mask) half of frame 0 by offsetting the source rectangle down
                // by one half-height.
                Rectangle region = sheet.SourceRectangle(0);

                region.Height = Height;
                region.Offset(0, Height);

                // With stencilMask (Always, Replace, reference 1), every pixel that survives the
                // alpha test writes 1 into the stencil. Transparent pixels are discarded by
                // alphaEffect, so they stay 0.
                spriteBatch.Draw(
                    sheet.Texture,
                    Position + new Vector2(1, 0),
                    region,
                    Color.White,
                    0,
                    Vector2.Zero,
                    1,
                    SpriteEffects.None,
                    0
                );

            }
            finally
            {
                spriteBatch.End();
            }
            #endregion draw the mask with stencil write
          
            #region draw the sprite
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {                
                // The upper half of frame 0 is the banner itself, drawn with the widget color and
                // Scale.
                Rectangle region = new Rectangle(0, 0, Width, Height);

                spriteBatch.Draw(
                    sheet.Texture,
                    Position,
                    region,
                    color,
                    0,
                    Vector2.Zero,
                    Scale,
                    SpriteEffects.None,
                    0
                );


            }
            finally
            {
                spriteBatch.End();
            }
            #endregion draw the sprite
                        
            #region draw the effect via stencil test
            SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Immediate, BlendState.Additive, null, stencilTexture, null, alphaEffect);
            try
            {
                // The test is LessEqual with reference 1, so the shine appears only where the
                // stencil holds 1. Its x runs from Position.X - 500 at animation.Position 0 to
                // Position.X + 900 at 1, a 1400-pixel sweep.
                spriteBatch.Draw(
                    sheet.Texture,
                    Position
                        + new Vector2(-500, 0)
                        + new Vector2(1400, 0) * animation.Position,
                    sheet.SourceRectangle(1),
                    Color.White,
                    0,
                    Vector2.Zero,
                    1,
                    SpriteEffects.None,
                    0
                );

            }
            finally
            {
                spriteBatch.End();
            }
            #endregion draw the effect via stencil test
        }

        //
        // update
        //
        protected override void DoUpdate(GameTime gameTime)
        {
            if (enabled)
            {
                //
                // moving animation
                //
                switch (_moveState)
                {
                    // Each state's formula meets the next one at its ends. State 0 spans y -192
                    // (Position 1) to 28 (Position 0), state 1 spans 28 to 4, and state 2 spans 4
                    // to 8. The result is a drop, an overshoot and a settle.
                    case 0:

                        animation_move.Update(gameTime);
                        if (!animation_move.Enabled)
                        { 
                            _moveState = 1;
                            animation_move.Start(TimeSpan.FromMilliseconds(50), 1);
                        }
                        else
                        {
                            TopLeft = new Vector2(manager.ScreenRect.Width / 2 - Width / 2, 28 - 220 * animation_move.Position);
                        }
                        break;
                    case 1:

                        animation_move.Update(gameTime);
                        if (!animation_move.Enabled)
                        {
                            _moveState = 2;
                            animation_move.Start(TimeSpan.FromMilliseconds(50), -1);
                        }
                        else
                        {
                            TopLeft = new Vector2(manager.ScreenRect.Width / 2 - Width / 2, 28 - 24 * animation_move.Position);
                        }
                        break;
                    case 2:

                        animation_move.Update(gameTime);
                        if (!animation_move.Enabled)
                        {
                            // At -1 nothing updates TopLeft any more, so the banner keeps its last
                            // position.
                            _moveState = -1;
                        }
                        else
                        {
                            TopLeft = new Vector2(manager.ScreenRect.Width / 2 - Width / 2, 8 - 4 * animation_move.Position);
                        }
                        break;
                    default:
                        break;
                }

                //
                // blink
                //
                switch (_state)
                {
                    // Alternates an 1800 ms forward sweep with a 900 ms backward sweep for as long
                    // as the banner is enabled.
                    case 0:
                        animation.Update(gameTime);
                        if (!animation.Enabled)
                        { 
                            animation.Start(TimeSpan.FromMilliseconds(900), -1);
                            _state = 1;
                        }
                        break;
                    case 1:
                        animation.Update(gameTime);
                        if (!animation.Enabled)
                        {
                            animation.Start(TimeSpan.FromMilliseconds(1800), 1);
                            _state = 0;
                        }
                        break;
                    default:
                        break;
                }
            }

            base.DoUpdate(gameTime);
        }

        //
        // init stencil states/ effect
        //
        protected void InitRenderStateObjects()
        {
            stencilMask = new DepthStencilState();
            stencilMask.StencilEnable = true;
            stencilMask.StencilFunction = CompareFunction.Always;
            stencilMask.StencilPass = StencilOperation.Replace;
            stencilMask.ReferenceStencil = 1;
            stencilMask.DepthBufferEnable = false;

            stencilTexture = new DepthStencilState();
            stencilTexture.StencilEnable = true;
            // LessEqual compares the reference 1 against the stored value, so it passes only on
            // pixels the mask pass set to 1.
            stencilTexture.StencilFunction = CompareFunction.LessEqual;
            stencilTexture.StencilPass = StencilOperation.Keep;
            stencilTexture.ReferenceStencil = 1;
            stencilTexture.DepthBufferEnable = false;


            //
            // ortho
            //
            Matrix projection = 
                 Matrix.CreateTranslation(-0.5f, -0.5f, 0)
               * Matrix.CreateOrthographicOffCenter(
                    0, SpriteBatchExtension.VirtualWidth,
                    SpriteBatchExtension.VirtualHeight, 0,
                    0, 1
                 );
              

            alphaEffect = new AlphaTestEffect(device);
            alphaEffect.Projection = projection;
            // AlphaTestEffect compares against ReferenceAlpha (0 to 255) with its default Greater
            // test. Mask pixels with alpha 22 or below are discarded and never mark the stencil.
            alphaEffect.ReferenceAlpha = 22;
        }

        protected void ReleaseRenderStateObjects()
        {
            // Each object is disposed only if present and not yet disposed, then nulled, so
            // calling this again does nothing more.
            if (stencilMask != null && !stencilMask.IsDisposed)
            {
                stencilMask.Dispose();
            }
            stencilMask = null;

            if (stencilTexture != null && !stencilTexture.IsDisposed)
            {
                stencilTexture.Dispose();
            }
            stencilTexture = null;

            if (alphaEffect != null && !alphaEffect.IsDisposed)
            {
                alphaEffect.Dispose();
            }
            alphaEffect = null;
        }

    }
}
