/*
 * Plays a pulsing, shining win animation clipped by the stencil buffer. Enabling starts a 350 ms
 * scale animation and a 750 ms shine sweep. Update keeps the scale bouncing back and forth and
 * restarts the shine after each pass. Draw clears the stencil, then paints the symbol while
 * writing 1 into the stencil wherever the alpha test passes. It then paints two additive light
 * sprites that only land where the stencil is 1, so the light stays inside the symbol's shape.
 * LoadContent must run before Draw, because it builds the render states and the effect, and
 * ReleaseContent disposes them.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core;
using RENNONEX.Core.Timer;
using RENNONEX.Core.Animation;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Input;
using Aztec.Logic;
using RENNONEX.Core.SpriteBatchExt;
namespace Aztec.Objects
{
	public class SymbolWinAnimation2 : SlotAnimation
	{
		TimeBasedAnimation animationScale = new TimeBasedAnimation();
		TimeBasedAnimation animationShine = new TimeBasedAnimation();

		SpriteSheetRuntime.SpriteSheet sheet;
		
		Aztec.Logic.SlotSymbol symbol;
		Rectangle sheetRect;
		
		TimeSpan duration_scale  = TimeSpan.FromMilliseconds(350);
		TimeSpan duration_shine  = TimeSpan.FromMilliseconds(750);
		
		//render state objects for a little scaling/shining animation
		DepthStencilState stencilMask;
		DepthStencilState stencilTexture;
		AlphaTestEffect alphaEffect;
		GraphicsDevice device;
		
		public override bool Enabled{
			get{return base.Enabled;}
			set{
				base.Enabled = value;
				
				if(Enabled){
					animationScale.Start(duration_scale, 1);
					animationShine.Start(duration_shine, 1);
				}else{
					animationScale.Stop();
					animationShine.Stop();
				}
			}
		}
		
		public SymbolWinAnimation2 (Aztec.Logic.SlotSymbol symbol,  GraphicsDevice device,SlotAnimationType slotanitype)
			:base(15,slotanitype)
		{
			this.symbol = symbol;
			this.device = device;
		}

		public override void LoadContent (ContentManager content)
		{
			sheet = content.Load<SpriteSheetRuntime.SpriteSheet> ("Games/Egypt/Symbols/symbols");
			
			sheetRect = sheet.SourceRectangle ((int)symbol);

			InitRenderStateObjects ();
		}
		
		public override void ReleaseContent ()
		{
			sheet = null;
			ReleaseRenderStateObjects ();
		}
		
		public override void Update (GameTime gameTime)
		{
			base.Update(gameTime);
			
			if (Enabled)
			{
				UpdateScaleAnimation (gameTime);
				UpdateShineAnimation (gameTime);
			}
		}
		
		public override void Draw (SpriteBatch spriteBatch, Vector2 drawPosition,float scale,bool batch)
		{
			// Clearing the stencil to 0 on every draw keeps masks left by earlier symbols out of
			// this symbol's light pass.
			device.Clear (ClearOptions.Stencil, Color.Transparent, 0.0f, 0);
			
			// first draw symbol
			SpriteBatchExtension.Begin (spriteBatch, SpriteSortMode.Immediate, BlendState.AlphaBlend, null, stencilMask, null, alphaEffect);
			try{
				Vector2 symbolOrigin = new Vector2(sheetRect.Width/2, sheetRect.Height/2);
				// The scale runs from 1.0 at Position 0 to 0.8 at Position 1, multiplied by the
				// draw scale. Drawing around the cell centre, offset by symbolOrigin, keeps the
				// shrink centred.
				spriteBatch.Draw(sheet.Texture, drawPosition + symbolOrigin , sheetRect, Color.White , 0.0f, 
					symbolOrigin, (0.8f + (0.2f - animationScale.Position * 0.2f)) * scale, SpriteEffects.None, 0);
			}finally { spriteBatch.End(); }
			
			// then draw light thingies
			SpriteBatchExtension.Begin (spriteBatch, SpriteSortMode.Immediate, BlendState.Additive, null, stencilTexture, null, alphaEffect);
			try{
				Vector2 symbolOrigin = new Vector2(sheetRect.Width/2, sheetRect.Height/2);
				// The two lights move in opposite directions. At shine Position 0 the first sits
				// one cell width left of the symbol and the second one width right. At Position 1
				// they have swapped places, crossing in the middle at 0.5.
				spriteBatch.Draw (sheet.Texture, drawPosition+symbolOrigin-new Vector2(sheetRect.Width,0)
				                  +new Vector2( 2 * sheetRect.Width * animationShine.Position,0), sheet.SourceRectangle (14), Color.White,  0.0f, 
				                  symbolOrigin, 1.3f, SpriteEffects.FlipHorizontally, 0);
				spriteBatch.Draw (sheet.Texture, drawPosition+symbolOrigin-new Vector2(sheetRect.Width,0)
				                  +new Vector2( 2 * sheetRect.Width * (1f-animationShine.Position),0), sheet.SourceRectangle (14), Color.White,  0.0f, 
				                  symbolOrigin, 1.3f, SpriteEffects.None, 0);
			}finally { spriteBatch.End(); }
		}
		
		protected void UpdateScaleAnimation(GameTime gameTime)
		{
			animationScale.Update(gameTime);
			// 'start' pulsating when one way done
			if (!animationScale.Enabled)
			{
				// Reversing Direction each time one leg ends keeps the scale swinging between its
				// two ends for as long as the animation is enabled.
				animationScale.Start(duration_scale, animationScale.Direction * -1);
			}
		}
		
		protected void UpdateShineAnimation(GameTime gameTime)
		{
			if (animationShine.Enabled)
			{
				animationShine.Update(gameTime);
				// restart the shine when one pass is done
				if (!animationShine.Enabled)
				{
					// The shine restarts only while it is running. After the Stop that disabling
					// performs, it stays off until Enabled is set again.
					animationShine.Start(duration_shine, 1);
				}
			}
		}
			
		protected void InitRenderStateObjects()
		{
			stencilMask = new DepthStencilState();
			stencilMask.StencilEnable			= true;
			stencilMask.StencilFunction			= CompareFunction.Always;
			// Replace with reference 1 marks every pixel the alpha test lets through. The second
			// state's Equal test against 1 limits the light pass to those pixels.
			stencilMask.StencilPass				= StencilOperation.Replace;
			stencilMask.ReferenceStencil		= 1;
			stencilMask.DepthBufferEnable		= false; 

			stencilTexture = new DepthStencilState();
			stencilTexture.StencilEnable		= true;
			stencilTexture.StencilFunction		= CompareFunction.Equal;
			stencilTexture.StencilPass			= StencilOperation.Keep;
			stencilTexture.ReferenceStencil		= 1;
			stencilTexture.DepthBufferEnable	= false;
			
			// The effect needs its own projection over the virtual resolution to place sprites the
			// way SpriteBatch does. The translation shifts everything by half a pixel.
			Matrix projection = 
				Matrix.CreateTranslation(-0.5f, -0.5f, 0) *
					Matrix.CreateOrthographicOffCenter(0, SpriteBatchExtension.VirtualWidth, SpriteBatchExtension.VirtualHeight,
					0, 0, 1);

			alphaEffect = new AlphaTestEffect(device);
			alphaEffect.Projection = projection;
			// With the effect's default Greater test, pixels with alpha of 22 or less out of 255
			// fail. Near-transparent edges therefore neither draw nor mark the stencil.
			alphaEffect.ReferenceAlpha = 22;
		}
		
		protected void ReleaseRenderStateObjects()
		{
			// Checking IsDisposed and then nulling the fields means a second release does not
			// dispose anything twice.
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
