/*
 * Provides a frame-counting animation widget: while enabled, each Update turns the accumulated
 * time and frames-per-second into a frame index within AnimationFrameCount and calls the
 * overridable UpdateAnimation only when that index changes. Subclasses supply the visuals through
 * UpdateAnimation and DrawAnimation. A run-once animation disables itself when the index wraps,
 * and StopAt disables the animation when a chosen frame is reached.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;

namespace RENNONEX.Objects
{
    public class Animation:Widget
    {
        bool enabled;
        int animationFrameCount;
        int animationFramesPerSecond;
        internal int animationIndex;
        AnimationType animationType = AnimationType.Loop;
        int totalAnimationFrames;
        int stopAtIndex;
        bool stoppingAt;
        float time;

        public int AnimationFrameCount
        {
            get { return animationFrameCount; }
            set { animationFrameCount = value; }
        }

        public int AnimationFramesPerSecond
        {
            get { return animationFramesPerSecond; }
            set { animationFramesPerSecond = value; }
        }

        public AnimationType AnimationType
        {
            get { return animationType; }
            set { animationType = value; }
        }

        /// <summary>
        /// Every change of Enabled resets time, counters and any pending StopAt, and sets the index
        /// to -1 so the first Update always reports a frame change.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;

                    totalAnimationFrames = 0;
                    animationIndex = -1;

                    stopAtIndex = 0;
                    stoppingAt = false;

                    time = 0;
                }
            }
        }

        public int X { get; set; }
        public int Y { get; set; }

        public Animation(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {

        }

        public override void Update(GameTime gameTime)
        {
            if (Enabled)
            {
                time += (float)gameTime.ElapsedGameTime.TotalSeconds;

                int prevFrame = animationIndex;

                // The index wraps through the frame count: at 10 frames per second with 8 frames,
                // 0.95 seconds gives frame 9 % 8 = 1.
                animationIndex = (int)(time * animationFramesPerSecond) % animationFrameCount;
                totalAnimationFrames += (int)((time * animationFramesPerSecond) / AnimationFrameCount);

                if (animationType == AnimationType.RunOnce)
                {
                    // A wrap shows up as the index dropping below the previous one; disabling then
                    // resets the state, so the index is set past the last frame and reported once
                    // more.
                    Enabled = (prevFrame <= animationIndex);
                    
                    if (!Enabled) 
                    { 
                        animationIndex = AnimationFrameCount;
                        UpdateAnimation(gameTime, animationIndex);
                        
                    }
                }

                // Stops when the requested frame is reached; the Enabled reset also clears the
                // stop request.
                if (stoppingAt)
                {
                    Enabled = (animationIndex != stopAtIndex);
                }

                if (prevFrame != animationIndex)
                {                    
                    UpdateAnimation(gameTime, animationIndex);
                }
            }
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (enabled)
            {
                // An index of -1 means no Update has run since enabling, so nothing is drawn yet.
                if (animationIndex >= 0)
                {
                    DrawAnimation(spriteBatch);
                }
            }
            base.Draw(spriteBatch);
        }

        protected virtual void UpdateAnimation(GameTime gameTime, int animationFrame)
        {

        }

        protected virtual void DrawAnimation(SpriteBatch spriteBatch)
        {
        }

        public void StopAt(int animationIndex)
        {
            stoppingAt = true;
            stopAtIndex = animationIndex;
        }

        
    }
}
