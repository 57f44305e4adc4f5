/*
 * Plays a movie from a sprite sheet. LoadContent loads the sheet by asset name and takes Width and
 * Height from its first frame. Each Draw overload paints the source rectangle of the current
 * animationIndex. Draws are skipped during the base class's loop pause, while disabled, or before
 * a frame is chosen. When batch is true, each overload wraps the draw in its own Begin/End pair,
 * with End in a finally block so a failing draw still closes the batch.
 */
using RENNONEX.Core.Animation;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using RENNONEX.Core;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core.SpriteBatchExt;

namespace Aztec.Objects
{
	public class SymbolMovieAnimation : SlotAnimation
	{
	internal SpriteSheetRuntime.SpriteSheet sheet;
	string sheetName;
	public bool BlendAdditive;
	protected virtual Color Color {
		get {
			return Color.White;
		}
	}
		public SymbolMovieAnimation (string sheetName, int frameCount, int fps,  SlotAnimationType slotanitype)
			: base (frameCount, slotanitype)
		{
			this.sheetName = sheetName;
			this.animationFramesPerSecond = fps;
		}


		public override void LoadContent (ContentManager content)
		{
			sheet = content.Load<SpriteSheetRuntime.SpriteSheet> (sheetName);
			Width = sheet.SourceRectangle (0).Width;
			Height = sheet.SourceRectangle (0).Height;
			isLoaded = true;
		
		}
		
		public override void ReleaseContent ()
		{
		
			if (sheet != null) {
				sheet = null;
			}
			base.ReleaseContent ();
		}
		
		public SymbolMovieAnimation Clone ()
		{
			// The clone reuses the loaded sheet instead of loading it again and is marked loaded.
			// LoopAt, BlendAdditive, offsets, Scale and the delays keep their defaults.
			var clone = new SymbolMovieAnimation (this.sheetName, this.animationFrameCount, this.animationFramesPerSecond, this.SlotAniType);
			clone.sheet = this.sheet;
			clone.Width = this.Width;
			clone.Height = this.Height;
			clone.isLoaded = true;
			return clone;
		}

		public override void Draw (SpriteBatch spriteBatch, Vector2 drawPosition,float scale, bool batch)
		{
			if (loopwait.Enabled) return;

			if(Enabled && animationIndex>=0)
			{
			var paintPosition = drawPosition;
			paintPosition.X += DrawOffsetX;
			paintPosition.Y += DrawOffsetY;

	
				if (batch)
				{
					// Only this overload honours BlendAdditive. The other overloads begin the
					// batch with the extension's default settings.
					SpriteBatchExtension.Begin (spriteBatch, SpriteSortMode.Deferred, BlendAdditive ? BlendState.Additive : BlendState.AlphaBlend);
				}
				try{
					// This overload scales by the scale argument, while the others use the Scale
					// property. scaleOffset is always derived from Scale.
					spriteBatch.Draw (sheet.Texture, paintPosition +scaleOffset, sheet.SourceRectangle (this.animationIndex), Color,this.Rotation,Vector2.Zero,scale,SpriteEffects.None,0f);
				} finally{ if (batch) spriteBatch.End (); }
			}
		}
					public void Draw (SpriteBatch spriteBatch, Vector2 drawPosition,Color fadeColor, bool batch)
		{

			if(loopwait.Enabled) return;

	
			if(Enabled && animationIndex>=0)
			{
			var paintPosition = drawPosition;
			paintPosition.X += DrawOffsetX;
			paintPosition.Y += DrawOffsetY;
				if (batch)
				{
					SpriteBatchExtension.Begin (spriteBatch);
				}
				try{
					spriteBatch.Draw (sheet.Texture, paintPosition +scaleOffset, sheet.SourceRectangle (this.animationIndex), fadeColor,this.Rotation,Vector2.Zero,Scale,SpriteEffects.None,0f);
				} finally{ if (batch) spriteBatch.End (); }
			
			}
		}		
		
		public void Draw (SpriteBatch spriteBatch, Vector2 drawPosition,Rectangle srcRect,Color fadeColor, bool batch)
		{
			
			if(loopwait.Enabled) return;
			
			
			if(Enabled && animationIndex>=0)
			{
					if (batch)
					{
						SpriteBatchExtension.Begin (spriteBatch);
					}
					try{
					Rectangle sourceRectangle=sheet.SourceRectangle (this.animationIndex);
					// This moves the frame's top edge down by srcRect.Y and replaces its height,
					// cropping the frame vertically. The X and Width of srcRect are not used, and
					// neither are DrawOffsetX/Y.
					sourceRectangle.Y+=srcRect.Y;
					sourceRectangle.Height=srcRect.Height;
						spriteBatch.Draw (sheet.Texture, drawPosition+scaleOffset,sourceRectangle, fadeColor,this.Rotation,Vector2.Zero,Scale,SpriteEffects.None,0f);
					} finally{ if (batch) spriteBatch.End (); }
				
			}
		}
		public void Draw (SpriteBatch spriteBatch, Rectangle destRect,Color fadeColor, bool batch)
		{
			
			if(loopwait.Enabled) return;
			
			
			if(Enabled && animationIndex>=0)
			{
					if (batch)
					{
						SpriteBatchExtension.Begin (spriteBatch);
					}
					try{
						// The frame is stretched into destRect, so Scale, scaleOffset, Rotation
						// and the draw offsets have no effect here.
						spriteBatch.Draw (sheet.Texture, destRect,sheet.SourceRectangle (this.animationIndex),fadeColor);
					} finally{ if (batch) spriteBatch.End (); }
			}
		}
	}
	

	
}
