/*
 * Base class for reel-symbol animations timed in milliseconds. Setting Enabled rewinds to
 * StartIndex and arms an optional start delay. Update then waits out that delay and any pause
 * between loops, and advances one frame per 1000/fps milliseconds. At the end it either jumps back
 * to LoopAt for Loop animations or stops and raises OnFinished. Subclasses load a sheet in
 * LoadContent and draw the current animationIndex in Draw. Setting Scale precomputes scaleOffset
 * so the scaled image stays centred on the unscaled one.
 */
using System;
using RENNONEX.Core.Animation;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core;
using RENNONEX.Core.Timer;
using RENNONEX.Core.SpriteBatchExt;
namespace Aztec.Objects
{
		public class SlotAnimation
		{
			internal int animationIndex ;
			internal int animationFrameCount ;
			internal int animationFramesPerSecond ;
			internal float elapsedTime;
			private bool enabled;
			internal bool isLoaded;
			private	bool loop;
			internal bool animating;
			internal SimpleTimer loopwait=new SimpleTimer();
			internal SimpleTimer startWait=new SimpleTimer();
			public int LoopAt;
			public int Width;
			public int Height;
			public int StartIndex;
			public float Rotation;
			public SlotAnimationType SlotAniType;

			public TimeSpan LoopWait = TimeSpan.Zero;
			public TimeSpan StartDelay = TimeSpan.Zero;

			public virtual bool Enabled {
				get { return enabled; }
				set {
					if (enabled != value) {
						enabled =value;
						// Both enabling and disabling rewind to StartIndex and clear the frame
						// timer, and animating follows the new value.
						animationIndex =StartIndex;
						elapsedTime = 0;
						loop=false;
					animating=value;
						if (StartDelay != TimeSpan.Zero) {
							startWait.Start(StartDelay);
						}
					}
				}
			}
			public bool IsLoaded
			{
				get{return isLoaded;}
			}
			
			public int DrawOffsetX { get; set; }
			public int DrawOffsetY { get; set; }

			public AnimationType Type {get;set;}

			public bool IsAnimating
			{
				get{return animating;}
			}
			
			private float scale = 1;
			internal Vector2 scaleOffset = Vector2.Zero;
			public float Scale { 
				get { return scale; } 
				set { 
					if (scale != value) {
						scale = value;
						if (scale != 1.0f) {
							// The offset is half the size difference, so the image stays centred.
							// With Width 100, Scale 0.5 gives X = 50 - 25 = 25, and Scale 1.5
							// gives -(75 - 50) = -25. Width and Height must already be set when
							// Scale changes.
							if (scale < 1f) {
								//scale to smaller
								scaleOffset.X = Width/2 - ((float)Width*Scale)/2;
								scaleOffset.Y = Height/2 - ((float)Height*Scale)/2;
							}
							else {
								//scale to larger
								scaleOffset.X = -(((float)Width*Scale)/2 - Width/2);
								scaleOffset.Y = -(((float)Height*Scale)/2 - Height/2);
							}
						}else{
							scaleOffset = Vector2.Zero;
						}

					}
				} 
			}
			
		public SlotAnimation (int frameCount, SlotAnimationType slotanitype)
		{

			animationFramesPerSecond = 12;
			animationFrameCount = frameCount;
			Type=AnimationType.Loop;
			SlotAniType=slotanitype;
		}
			public virtual void Update(GameTime gameTime)
			{
				if(Enabled)
				{
					if (animating)
					{
						if (StartDelay!= TimeSpan.Zero) {
							startWait.Update(gameTime);
							if (startWait.Enabled) return;
						}
						
						loopwait.Update(gameTime);
						if (loopwait.Enabled) return;
						
						elapsedTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
						// The threshold uses integer division: 12 fps gives 83 ms and 15 fps gives
						// 66 ms, and a rate of zero throws. At most one frame advances per call,
						// and any leftover time is dropped when elapsedTime is reset.
						if(elapsedTime >= 1000/animationFramesPerSecond)
						{
							animationIndex ++;
							
							// With 15 frames this branch fires once the index reaches 14, so a
							// Loop animation jumps to LoopAt within the same call.
							if(animationIndex >= animationFrameCount-1)
							{
								
								if(Type==AnimationType.Loop)
								{
									if(!loop)
									{
										loop=true;
									}
									if(loop)
									{
										animationIndex =LoopAt;
										if (LoopWait > TimeSpan.Zero) {
											loopwait.Start(LoopWait);
										}
									}
									else
									{
										animationIndex =0;
									}
								}
								else
								{
									animating=false;
										if(OnFinished!= null)
										{
											OnFinished(this, EventArgs.Empty);
										}
								}
							}
							elapsedTime = 0;
						}
					}
					else
					{
						// After a non-looping run finishes, the next Update clears the field
						// directly, skipping the setter, so no rewind or start delay happens.
						enabled = false;
					}
				}
			}


			public virtual void LoadContent(ContentManager content)
			{
				
			}
			
			public virtual void ReleaseContent()
			{
				isLoaded = false;
			}
			
			public virtual void Draw(SpriteBatch spriteBatch, Vector2 drawPosition,float scale,bool batch)
			{
				
			}
			
	            public event EventHandler OnFinished;
				
		}
		

	
}
