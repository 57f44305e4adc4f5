using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RENNONEX.Core.Interfaces
{
    /// <summary>
    /// As an IGameComponent it can sit in Game.Components and receive Initialize. As an
    /// IDisposable, its owner should call Dispose when done with it.
    /// </summary>
    public interface IWidgetManager : IGameComponent, IDisposable
    {
        /// <summary>
        /// Gets the sound manager.
        /// </summary>
        /// <value>The sound manager.</value>
        ISoundManager SoundManager { get; }
        /// <summary>
        /// Gets the timer.
        /// </summary>
        /// <value>The timer.</value>
        ITimerController Timer { get; }
        /// <summary>
        /// Gets the screen rect.
        /// </summary>
        /// <value>The screen rect.</value>
        Rectangle ScreenRect { get; }
        /// <summary>
        /// Gets the focused widget.
        /// </summary>
        /// <value>The focused widget.</value>
        IWidget FocusedWidget { get; }
        /// <summary>
        /// Gets the state of the blink.
        /// </summary>
        /// <value>The state of the blink.</value>
        IBlinkState BlinkState { get; }
        /// <summary>
        /// Gets a value indicating whether this instance is trial.
        /// </summary>
        /// <value><c>true</c> if this instance is trial; otherwise, <c>false</c>.</value>
        bool IsTrial { get; }
        /// <summary>
        /// Gets or sets a value indicating whether [trail limit flag].
        /// </summary>
        /// <value><c>true</c> if [trail limit flag]; otherwise, <c>false</c>.</value>
        bool TrailLimitFlag { get; set; }
        /// <summary>
        /// Gets a value indicating whether this instance is low memory device.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is low memory device; otherwise, <c>false</c>.
        /// </value>
        bool IsLowMemoryDevice { get; }
        /// <summary>
        /// Gets or sets a value indicating whether [in game loading].
        /// </summary>
        /// <value><c>true</c> if [in game loading]; otherwise, <c>false</c>.</value>
        bool InGameLoading { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [ignore low memory].
        /// </summary>
        /// <value><c>true</c> if [ignore low memory]; otherwise, <c>false</c>.</value>
        bool IgnoreLowMemory { get; set; }
        /// <summary>
        /// Occurs when [on loading thread].
        /// </summary>
        event System.EventHandler OnLoadingThread;
        /// <summary>
        /// Occurs when [on loading complete].
        /// </summary>
        event System.EventHandler OnLoadingComplete;
        /// <summary>
        /// Occurs when [on exit game].
        /// </summary>
        event System.EventHandler OnExitGame;
        /// <summary>
        /// Like the other events here it uses EventHandler, so handlers get only the sender and
        /// EventArgs.
        /// </summary>
        event System.EventHandler AfterUpdate;
        /// <summary>
        /// Gets the game.
        /// </summary>
        /// <value>The game.</value>
        Microsoft.Xna.Framework.Game Game { get; }
        /// <summary>
        /// Gets the graphics device.
        /// </summary>
        /// <value>The graphics device.</value>
        GraphicsDevice GraphicsDevice { get; }
        /// <summary>
        /// Adds the widget.
        /// </summary>
        /// <param name="widget">The widget.</param>
        void AddWidget(IWidget widget);
        /// <summary>
        /// Removes the widget.
        /// </summary>
        /// <param name="widget">The widget.</param>
        void RemoveWidget(IWidget widget);
        /// <summary>
        /// Focuses the widget.
        /// </summary>
        /// <param name="widget">The widget.</param>
        void FocusWidget(IWidget widget);
        /// <summary>
        /// Content, take separate content manager by name.
        /// searches the managers dictionary collection by key
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>content manager</returns>
        ContentManager ContentByName(string name);
        /// <summary>
        /// Content, create new content manager that be referenced by `name`.
        /// stores in the managers dictionary collection by key
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="root">The root path.</param>
        void CreateContent(string name, string root);
        /// <summary>
        /// Exits the game.
        /// </summary>
        void ExitGame();
    }
}
