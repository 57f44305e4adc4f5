/*
 * Shows a win highlight for a regular symbol by drawing its cell from the shared symbols sheet and
 * blinking it through alpha. Update runs a two-state machine on a SimpleTimer and a
 * TimeBasedAnimation, and the animation's Position becomes the fade factor that Draw applies.
 * Enabling starts the machine at state 0 at full opacity. Disabling parks it at -1 and stops both
 * timers.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core;
using RENNONEX.Core.Timer;
using RENNONEX.Core.Animation;
using RENNONEX.Core.SpriteBatchExt;
using SpriteSheetRuntime;

namespace Aztec.Objects
{
	public class SymbolWinAnimation : SlotAnimation
	{
		SimpleTimer timer = new SimpleTimer ();
		TimeBasedAnimation aniFade = new TimeBasedAnimation ();
		
		SpriteSheetRuntime.SpriteSheet sheet;
		Aztec.Logic.SlotSymbol symbol;
		Rectangle sheetRect;

		int _state = -1;
		float fade = 1.0f;
		
		public override bool Enabled{
			get{return base.Enabled;}
			set{
				base.Enabled = value;
				if(value){
					fade = 1.0f;
					_state = 0;
				}else{
					_state = -1;
					timer.Stop();
					aniFade.Stop();
				}
			}
		}

		public SymbolWinAnimation (Aztec.Logic.SlotSymbol symbol, SlotAnimationType slotanitype)
			:base(15,slotanitype)
		{
			this.symbol = symbol;
		}

		public override void LoadContent (ContentManager content)
		{
			sheet = content.Load<SpriteSheetRuntime.SpriteSheet> ("Games/Aztec/Symbols/symbols");
			// The symbol's integer value is used as the frame index in the sheet.
			sheetRect = sheet.SourceRectangle((int)symbol);
		}
		
		public override void ReleaseContent ()
		{
			sheet = null;
		}
		
		public override void Draw (SpriteBatch spriteBatch, Vector2 drawPosition,float scale, bool batch)
		{
			if (batch)
			{
				SpriteBatchExtension.Begin (spriteBatch);
			}
			try
			{
			var color = Color.White * fade;
				var paintPosition = drawPosition;
				if (Aztec.Logic.SlotInfo.IsOversizeSymbol(symbol)) {
					// Oversize symbols are lifted by 57 pixels, scaled by the draw scale, so their
					// extra height rises above the cell.
					paintPosition = drawPosition - new Vector2(0, 57f) * scale;
				}
				spriteBatch.Draw (sheet.Texture, paintPosition, sheetRect, color,0,Vector2.Zero,scale,SpriteEffects.None,0);
				
			} finally
			{ 
				if (batch) spriteBatch.End (); 
			}
			
		}
		
		public override void Update (GameTime gameTime)
		{
			base.Update(gameTime);
			
			timer.Update(gameTime);
			if(aniFade.Enabled){
		    	aniFade.Update(gameTime);
		    	this.fade = aniFade.Position;
		    }

		    if(Enabled){
		    	// State 0 waits for the timer to run out. If fade is exactly 0 it fades in over
		    	// 200 ms and holds for 400 ms, otherwise it just holds for 250 ms. State 1 then
		    	// fades out over 200 ms and waits 250 ms before returning to state 0. The first
		    	// pass starts at fade 1, so the symbol begins fully visible.
		    	switch(_state){
		    	case 0:
		    		if(!timer.Enabled){
			    		// entering 'on' state
			    		if(fade==0.0f){
			    			aniFade.Start(TimeSpan.FromMilliseconds(200), 1);
			    			timer.Start(TimeSpan.FromMilliseconds(400));
			    		}else{
			    			timer.Start(TimeSpan.FromMilliseconds(250));
			    		}
			    			
			    		_state = 1;
			    	}
		    		break;
		    	case 1:
				    if(!timer.Enabled){
				    	// leaving 'on' state
				    	aniFade.Start(TimeSpan.FromMilliseconds(200), -1);
				    	timer.Start(TimeSpan.FromMilliseconds(250));
				    	_state = 0;
				    }
				    break;
		    	}
		    }
			
		}
	}
}
