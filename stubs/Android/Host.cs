// Stands in for the Android device around the game: its touchscreen is the mouse (left button
// down/move/up become touch events and so gestures), its back key is Escape (GamePad Back, through
// a virtual SDL game controller), and window focus drives the activity's OnResume/OnPause.
// The launcher installs it; game tests may call Touch/Back directly to inject taps and the back key.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Android.App;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Stubs
{
    public static unsafe class Host
    {
        const int BackButton = 4; // SDL_CONTROLLER_BUTTON_BACK
        static IntPtr sdl, joystick;
        static Game joystickGame;
        static int joystickIndex = -1;
        static Activity activity;
        static bool focused, mouseDown, backDown;
        static BackRelease backRelease;

        // Hooks MonoGame's SDL event stream (once): mouse, Escape and focus reach the game/activity from then on.
        public static void Install(Activity focusActivity = null)
        {
            activity = focusActivity;
            if (sdl != IntPtr.Zero) return;
            sdl = (IntPtr)typeof(Game).Assembly.GetType("Sdl").GetField("NativeLibrary").GetValue(null);
            ((delegate* unmanaged<delegate* unmanaged<IntPtr, byte*, int>, IntPtr, void>)Sdl("SDL_AddEventWatch"))(&OnEvent, IntPtr.Zero);
        }

        // One touch event, in window pixels, as the touchscreen reports it.
        public static void Touch(int id, TouchLocationState state, Vector2 position)
        {
            typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2), typeof(bool) })
                .Invoke(null, new object[] { id, state, position, false });
        }

        // Holds (true) or releases (false) the back key (after Install); works without a running event loop too (RunOneFrame).
        public static void Back(bool pressed)
        {
            SetBack(pressed);
            ((delegate* unmanaged<void>)Sdl("SDL_JoystickUpdate"))();
            if (!GamePad.GetState(PlayerIndex.One).IsConnected)
                typeof(GamePad).GetMethod("AddDevice", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { joystickIndex });
        }

        static IntPtr Sdl(string name) { return NativeLibrary.GetExport(sdl, name); }

        static Game Current { get { return (Game)typeof(Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); } }

        static void SetBack(bool pressed)
        {
            if (joystick == IntPtr.Zero || joystickGame != Current) AttachController(); // a new game restarted SDL
            ((delegate* unmanaged<IntPtr, int, byte, int>)Sdl("SDL_JoystickSetVirtualButton"))(joystick, BackButton, (byte)(pressed ? 1 : 0));
        }

        // A virtual SDL game controller; MonoGame's GamePad picks it up like a plugged-in one.
        static void AttachController()
        {
            joystickIndex = ((delegate* unmanaged<int, int, int, int, int>)Sdl("SDL_JoystickAttachVirtual"))(1, 6, 15, 0); // SDL_JOYSTICK_TYPE_GAMECONTROLLER
            joystick = ((delegate* unmanaged<int, IntPtr>)Sdl("SDL_JoystickOpen"))(joystickIndex);
            joystickGame = Current;
        }

        // The back key as MonoGame Android reports it: Back reads pressed for one Update (released at once after it).
        static void BackKey()
        {
            SetBack(true);
            backDown = true;
            if (backRelease != null) return;
            Current.Components.Add(backRelease = new BackRelease(Current));
        }

        sealed class BackRelease : GameComponent
        {
            public BackRelease(Game game) : base(game) { }
            public override void Update(GameTime gameTime) { if (backDown) { backDown = false; Back(false); } }
        }

        // SDL2 event layouts: type at 0; window event id at 12; key repeat at 13, scancode at 16;
        // mouse motion state at 16, button at 16; mouse x, y at 20, 24.
        [UnmanagedCallersOnly]
        static int OnEvent(IntPtr userdata, byte* e)
        {
            uint type = *(uint*)e;
            // Only the left mouse button makes touches, always with id 0, so unlike a touchscreen
            // there is never a second touch.
            var position = new Vector2(*(int*)(e + 20), *(int*)(e + 24));
            if (type == 0x200) // SDL_WINDOWEVENT
            {
                if (joystick == IntPtr.Zero || joystickGame != Current) AttachController(); // a new game restarted SDL
                if (e[12] == 12 && !focused) { focused = true; if (activity != null) activity.PerformResume(); }
                else if (e[12] == 13 && focused) { focused = false; if (activity != null) activity.PerformPause(); }
            }
            else if (type == 0x300 && *(int*)(e + 16) == 41 && e[13] == 0) // Escape down
                BackKey();
            else if (type == 0x401 && e[16] == 1) { mouseDown = true; Touch(0, TouchLocationState.Pressed, position); }
            else if (type == 0x400 && mouseDown) Touch(0, TouchLocationState.Moved, position);
            else if (type == 0x402 && e[16] == 1 && mouseDown) { mouseDown = false; Touch(0, TouchLocationState.Released, position); }
            return 1;
        }
    }
}
