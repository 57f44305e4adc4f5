/*
 * Runs a three-phase button press effect on each Update: a press stretch, then a release stretch,
 * then a wait for a separate timing animation to end. Start resets the phases and must be called
 * before Update does anything. OnClick fires when the press stretch ends and AfterClick when the
 * whole sequence ends, after which the object disables itself. StretchedRect and StatePosition
 * expose the current values for drawing.
 */
using System;
using Microsoft.Xna.Framework;

namespace RENNONEX.Core.Animation
{
    class ButtonStretchAnimation
    {
        /// <summary>
        /// -1 is idle, 0 pressing, 1 releasing, 2 waiting for the timing animation to finish.
        /// </summary>
        private int _state = -1;
        bool enabled;

        public bool Enabled { get { return enabled; } }

        bool isDown;

        public bool IsDown
        {
            get { return isDown; }
            set { isDown = value; }
        }

        StretchAnimation animationDown = new StretchAnimation();
        /// <summary>
        /// When true, isDown stays set after release and StatePosition reports 1.
        /// </summary>
        public bool AllowDown = false;

        public event EventHandler OnClick;
        public event EventHandler AfterClick;
        TimeBasedAnimation animationState = new TimeBasedAnimation();
        public void Start(Vector2 factor)
        {
            isDown = false;
            // Both animations run 150 ms with 1 as the last argument; the no-argument Start passes
            // a factor of (-0.02, 0.03).
            animationDown.Start(factor,
                TimeSpan.FromMilliseconds(150),
                1
                );

            animationState.Start(TimeSpan.FromMilliseconds(150), 1);
            _state = 0;
            enabled = true;
        }
        public void Start()
        {
            Start(new Vector2(-0.02f,0.03f));
        }
        public void Update(GameTime gameTime)
        {
            if (enabled)
                switch (_state)
                {
                    case 0:
                        animationState.Update(gameTime);
                        animationDown.Update(gameTime);
                        if (!animationDown.Enabled)
                        {
                            // isDown is set before OnClick fires, so handlers see the button as
                            // down.
                            isDown = true;
                            _state = 1;
                            // Restarts both animations with -1 as the last argument, 100 ms for
                            // the stretch and 250 ms for timing; the longer timing run is what
                            // phase 2 waits on.
                            animationDown.Start(TimeSpan.FromMilliseconds(100),-1);
                            animationState.Start(
                            TimeSpan.FromMilliseconds(250), -1);
                            if (OnClick != null)
                                OnClick(this, EventArgs.Empty);
                        }

                        break;
                    case 1:
                        animationState.Update(gameTime);
                        animationDown.Update(gameTime);
                        if (!animationDown.Enabled)
                        {
                            if (!AllowDown)
                                isDown = false;
                            _state = 2;
                        }
                        break;
                    case 2:
                        animationState.Update(gameTime);
                        if (!animationState.Enabled)
                        {
                            _state = -1;
                            enabled = false;
                            if (AfterClick != null)
                                AfterClick(this, EventArgs.Empty);
                        }


                        break;
                    default:
                        break;
                }
        }
        public Rectangle StretchedRect(Rectangle rect)
        {
            return animationDown.StretchedRect(rect);
        }

        public bool StateEnabled { get { return animationState.Enabled; } }
        public float StatePosition
        {
            get {
                // A held button reports full position regardless of the timing animation.
                if (isDown && AllowDown)
                    return 1;
                return animationState.Position; } }
    }
}
