/*
 * Shows one info texture at a fixed screen position, loading it on a thread-pool thread into its
 * own "winlineinfo" content manager. StartLoading raises the manager's InGameLoading flag and the
 * static IsLoading flag, and the worker clears both when loading ends. After the out transition,
 * the texture is dropped and that content manager is unloaded.
 */
using Aztec.Interfaces;
using Aztec.Logic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;

namespace Aztec.Reels
{
	public class WinLineInfo : Widget
	{
		/// <summary>
		/// Static and volatile, so other code can poll it on the game thread while the worker
		/// thread writes it.
		/// </summary>
		private static volatile bool isLoading;

		public static bool IsLoading => isLoading;

		public WinLineInfo(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
			// The texture is not loaded together with other widgets; StartLoading loads it through
			// ManualLoadContent.
			this.ManualLoading = true;
			manager.CreateContent("winlineinfo", "Content");
		}

		public void StartLoading()
		{
			manager.InGameLoading = true;
			isLoading = true;
			System.Threading.ThreadPool.QueueUserWorkItem(ThreadLoadContent);
		}

		protected void ThreadLoadContent(object stateInfo)
		{
			ManualLoadContent(manager.ContentByName("winlineinfo"));
			manager.InGameLoading = false;
			isLoading = false;
		}

		protected override void DoAfterOutTransition()
		{
			UnLoadContent();
			// Unloads the dedicated content manager that the worker thread filled, then forces a
			// full garbage collection.
			manager.ContentByName("winlineinfo").Unload();
			System.GC.Collect();
			base.DoAfterOutTransition();
		}

		Texture2D texture;

		public override void LoadContent(ContentManager content)
		{
			if (CanLoadContent)
			{
				texture = content.Load<Texture2D>("Moon/Textures/winlineInfo");

			}
			base.LoadContent(content);
		}

		public override void UnLoadContent()
		{
			texture = null;

			base.UnLoadContent();
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				spriteBatch.Draw(texture, new Vector2(59, 132), FadeColor);
			}
			finally
			{
				spriteBatch.End();
			}
			base.Draw(spriteBatch);
		}

		protected override void DoInitWidget()
		{
			base.DoInitWidget();
		}
	}
}
