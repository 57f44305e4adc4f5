using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;

namespace RENNONEX.Core.Interfaces
{
    /// <summary>
    /// Contract for items passed to IWidgetManager.AddWidget, each with an optional Parent and
    /// registered children.
    /// </summary>
    public interface IWidget
    {
        //Methods
        /// <summary>
        /// Loads the content.
        /// </summary>
        /// <param name="defaultContent">Content of the default.</param>
        void LoadContent(ContentManager defaultContent);
        /// <summary>
        /// Unloads the content.
        /// </summary>
        void UnLoadContent();
        /// <summary>
        /// Updates the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        void Update(GameTime gameTime);
        /// <summary>
        /// Draws the specified batch.
        /// </summary>
        /// <param name="batch">The batch.</param>
        void Draw(SpriteBatch batch);
        /// <summary>
        /// Posts the render.
        /// </summary>
        /// <param name="batch">The batch.</param>
        void PostRender(SpriteBatch batch);
        /// <summary>
        /// Handles the input.
        /// </summary>
        /// <param name="touchState">State of the touch.</param>
        /// <param name="gestures">The gestures.</param>
        void HandleInput(TouchCollection touchState, List<GestureSample> gestures);
        /// <summary>
        /// Sets the focus.
        /// </summary>
        void SetFocus();
        /// <summary>
        /// Kills the focus.
        /// </summary>
        void KillFocus();
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        void Initialize();
        /// <summary>
        /// Parent is set separately, so keeping it consistent with child registration is up to the
        /// implementation.
        /// </summary>
        void RegisterChild(IWidget widget);
        void UnregisterChild(IWidget widget);
        /// <summary>
        /// The interface fixes no order for these hooks relative to Initialize or LoadContent.
        /// </summary>
        void AddedToManager();
        void RemovedFromManager();
        // Properties
        /// <summary>
        /// Gets a value indicating whether this instance is active.
        /// </summary>
        /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
        bool IsActive { get; }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IWidget"/> is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        bool Visible { get; set; }
        /// <summary>
        /// Settable flag. Nothing here says which thread LoadContent runs on when it is true.
        /// </summary>
        bool ThreadedLoading { get; set; }
        /// <summary>
        /// Gets a value indicating whether [in transition].
        /// </summary>
        /// <value><c>true</c> if [in transition]; otherwise, <c>false</c>.</value>
        bool InTransition { get; }
        /// <summary>
        /// Gets the color.
        /// </summary>
        /// <value>The color.</value>
        Color Color { get; }
        /// <summary>
        /// Gets the position.
        /// </summary>
        /// <value>The position.</value>
        Vector2 Position { get; }
        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>The parent.</value>
        IWidget Parent { get; set; }
        /// <summary>
        /// Gets a value indicating whether this instance has focus.
        /// </summary>
        /// <value><c>true</c> if this instance has focus; otherwise, <c>false</c>.</value>
        bool HasFocus { get; }
        /// <summary>
        /// Gets a value indicating whether [need update].
        /// </summary>
        /// <value><c>true</c> if [need update]; otherwise, <c>false</c>.</value>
        bool NeedUpdate { get; }
        /// <summary>
        /// Gets a value indicating whether [exit flag].
        /// </summary>
        /// <value><c>true</c> if [exit flag]; otherwise, <c>false</c>.</value>
        bool ExitFlag { get; }
        /// <summary>
        /// Gets the name of the content.
        /// </summary>
        /// <value>The name of the content.</value>
        string ContentName { get; }
    }
}
