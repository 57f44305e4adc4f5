/*
 * Plays the sound for a win and ends it with the win presentation. PlayWinSound starts either a
 * one-shot feature track for scatter wins or a looping win song for other wins. It then arms a
 * named timer for 200 ms less than the given duration. When that timer expires, Update plays the
 * closing stop sound and fades the song out. StopWinSound ends early: it plays the stop sound when
 * needed, fades out and stops the win-line music. LoadContent must run with matching scatter and
 * winalert flags before playing, since each branch loads only the assets its case uses.
 */
using System;
using RENNONEX.Core.Interfaces;
using Aztec.Logic;
using Microsoft.Xna.Framework.Content;

namespace Aztec.Reels
{
	public class WinSound
	{
		const string timerName = "tmr_winsound";
		
		IWidgetManager manager;
		string assetName;
		string stopAssetName;
		bool enabled;
		bool isLoaded;
		bool needStop = true;

		public WinSound (IWidgetManager manager)
		{
			this.manager = manager;
			// The timer is registered under a fixed name, and Play, Stop and Update all address it
			// by that name.
			manager.Timer.AddTimer (timerName, TimeSpan.Zero);
		}
		
		public void PlayWinSound (double duration, bool big, bool fiveofakind, bool scatter, bool feature, bool winalert)
		{
			if (scatter) {
				assetName = "feature_win";
				manager.SoundManager.PlayMusic (assetName, false);
				// Ending 200 ms early leaves room for the 200 ms fade-out. For example, a duration
				// of 1500 gives a 1300 ms timer.
				manager.Timer.StartTimer (timerName, TimeSpan.FromMilliseconds (duration - 200.0));
				// With needStop false, the feature track is left to end on its own, and Update
				// plays no stop sound and does no fade.
				needStop = false;
			} else {
				assetName = "winsoundloop";
				stopAssetName = "winsoundstop";
				manager.Timer.StartTimer (timerName, TimeSpan.FromMilliseconds (duration - 200.0));
				manager.SoundManager.PlaySong (assetName, true, 0.4f);
				if (winalert)
				{
					manager.SoundManager.PlaySound("bigwin",false);
				}
				needStop = true;
			}
			enabled = true;
		}
		

		
		public void StopWinSound ()
		{
			if (enabled) {
				enabled = false;
				manager.Timer.StopTimer (timerName);
				if (needStop) {
					manager.SoundManager.PlayMusic (stopAssetName, false);
				}
				manager.SoundManager.FadeOutSong (true, false, 0, TimeSpan.FromMilliseconds (200));
				manager.SoundManager.StopMusic ("winlines");
			}
		}

		public void Update (Microsoft.Xna.Framework.GameTime gameTime)
		{
			if (enabled) {
				if (manager.Timer.CheckTimerState (timerName)) {
					if (needStop) {
						manager.SoundManager.PlayMusic (stopAssetName,false);
						manager.SoundManager.FadeOutSong(true,false,0,TimeSpan.FromMilliseconds(200));
					}
					enabled = false;
				}
			}
		}
		
		public void LoadContent (ContentManager content, bool big, bool fiveofakind, bool scatter, bool feature, bool winalert)
		{
			if (scatter) {
				manager.SoundManager.LoadMusic (content, "Games/Aztec/Sounds/winsounds/feature_win");
				manager.SoundManager.LoadSound (content, "Games/Aztec/Sounds/winalert");
			}else
			{
				manager.SoundManager.LoadSong (content, "Games/Aztec/Sounds/winsounds/winsoundloop");
				manager.SoundManager.LoadMusic (content, "Games/Aztec/Sounds/winsounds/winsoundstop");
				
				// Inside this else branch scatter is already false, so the test depends only on
				// feature.
				if (!feature && !scatter) {
					manager.SoundManager.LoadMusic (content, "Core/Sounds/musicloopwait");
				}
				
				manager.SoundManager.LoadMusic (content, "Games/Aztec/Sounds/winlines");
				if (winalert)
				{
					manager.SoundManager.LoadSound(content, "Games/Aztec/Sounds/winalert");
					manager.SoundManager.LoadSound(content, "Core/Sounds/cashrain");
					manager.SoundManager.LoadSound(content, "Games/Aztec/Sounds/winsounds/bigwin");
				}
			}
			isLoaded = true;
		}

		public void UnloadContent ()
		{
			// Every asset that either branch of LoadContent may have loaded is removed by its
			// short name, whichever branch actually ran.
			if (isLoaded) {
				manager.SoundManager.RemoveSong ("winsoundloop");
				manager.SoundManager.RemoveMusic ("winsoundstop");
				manager.SoundManager.RemoveSound ("winalert");
				manager.SoundManager.RemoveMusic ("musicloopwait");
				manager.SoundManager.RemoveMusic("feature_win");
				manager.SoundManager.RemoveSound("cashrain");
				manager.SoundManager.RemoveMusic("winlines");
				manager.SoundManager.RemoveSound("bigwin");
				isLoaded = false;
			}
		}
	}
}
