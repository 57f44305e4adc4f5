/*
 * Shows a loading texture stretched over the whole screen and starts the intro song a second after
 * the screen finishes fading in. The constructor registers a 5-second and a 1-second timer,
 * DoAfterInTransition starts both and sets the started flag, and Update polls the 1-second timer
 * until it fires and then plays the song once. CanClose reports the manager's state of the
 * 5-second timer, so the owner can decide when to leave this screen.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;

using RENNONEX.Core.Widgets;

namespace RENNONEX.Menu
{
	class LoadingScreen : Widget
	{
		#region Properties
		
		#region Texture
		
		private Texture2D texture;
		
		#endregion

		#region Public

		public bool CanClose
		{
			get { return manager.Timer.CheckTimerState("timer_startscreen"); }
		}

		#endregion

		#region Private
		
		/// <summary>
		/// Set at the end of the in-transition and cleared when the song starts, so Update plays
		/// the song only once per start.
		/// </summary>
		private bool started = false;
		
		#endregion

		#endregion

		#region Methods
		
		#region virtual

		#region Construction
		
		public LoadingScreen(IWidgetManager manager, IWidget parent) : base(manager, parent)
		{
			ThreadedLoading = false;
			manager.Timer.AddTimer("timer_startscreen", TimeSpan.FromSeconds(5));
			manager.Timer.AddTimer("timer_startscreen_sound", TimeSpan.FromMilliseconds(1000));
		}
		
		#endregion
		
		#region LoadContent
		
		public override void LoadContent(ContentManager content)
		{
			texture = content.Load<Texture2D>("Core/Textures/loading");

			manager.SoundManager.LoadSong(content, "Games/Aztec/Sounds/intro");
			base.LoadContent(content);
		}
		
		#region Unload
		
		public override void UnLoadContent()
		{
			texture = null;

			manager.SoundManager.RemoveSong("intro");

			base.UnLoadContent();
		}
		
		#endregion
		
		#region Update
		
		public override void Update(GameTime gameTime)
		{
			if (started)
			{
				if (manager.Timer.CheckTimer("timer_startscreen_sound"))
				{
					started = false;
					manager.SoundManager.PlaySong("intro", false, 1);
				}
			}
			base.Update(gameTime);
		}
		
		#endregion

		#region Draw Callback

		public override void Draw(SpriteBatch spriteBatch)
		{
			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				spriteBatch.Draw(texture, manager.ScreenRect, null, FadeColor);
			} finally
			{
				spriteBatch.End();
			}
		}
		
		#endregion

		#region InTransition

		protected override void DoAfterInTransition()
		{
			manager.Timer.StartTimer("timer_startscreen");
			manager.Timer.StartTimer("timer_startscreen_sound");
			started = true;
			base.DoAfterInTransition();
		}

		#endregion
		
		#endregion
		
		#endregion

		#endregion
	}
}
