using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;

using Aztec.Logic;
using Aztec.Reels;

namespace Aztec.Objects
{
    ///////////////////////////////////////////////////////////
    /// AnimationPlayer
    ///////////////////////////////////////////////////////////
    
    /// <summary>
    /// This is the AnimationPlayer class.
    /// it implements the functionality of loading and updating animations
    /// </summary>
    public class AnimationPlayer : Widget
    {
        /// <summary>
        /// animations
        /// </summary>
        private SlotAnimation[] animations = new SlotAnimation [18];

        /// <summary>
        /// list of animations to be updated
        /// </summary>
        private List<SlotAnimation> updateList = new List<SlotAnimation>();

        /// <summary>
        /// list of animations to be loaded
        /// </summary>
        private List<SlotAnimation> loadList = new List<SlotAnimation>();

        /// <summary>
        /// indicats whether all animations have been loaded and are available after this (min device req)
        /// </summary>
        private bool allLoaded = false;

        /// <summary>
        /// indicats whether the animations currently are loaded/unloaded (isloading flag) - used for threaded loading
        /// </summary>
        private static bool isLoading = false;

        /// <summary>
        /// win multiplier quick fix (free games)
        /// </summary>
        public int Multiplier = 1;

        /// <summary>
        /// AnimationPlayer Constructor
        /// </summary>
        /// <param name="manager">a reference to the underlying WidgetManager</param>
        /// <param name="parent">a reference to the parent widget</param>
        public AnimationPlayer(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
            // The base constructor runs first, so manager is set before the factory uses it. All
            // 18 animations are created up front.
            CreateAnimations();
        }

        /// <summary>
        /// Update implementation
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            // isLoading is static, so loading in any player pauses updates in every player.
            if (isLoading)
                return;

            foreach (SlotAnimation sa in updateList)
            {
                if (!sa.Enabled)
                    continue;

                sa.Update(gameTime);
            }
        }

        /// <summary>
        /// UnLoadContent implementation
        /// </summary>
        public override void UnLoadContent()
        {
            UnloadAnimations();
            base.UnLoadContent();
        }

        /// <summary>
        /// enables an animation for playback, load it if required 
        /// </summary>
        /// <param name="aniType">the animation type</param>
        public void AddAnimation(SlotAnimationType aniType)
        {
            // None yields null here. ToAnimationList already drops None.
            SlotAnimation sa = GetAnimation(aniType);

            if (updateList.Contains(sa))
                return;

            updateList.Add(sa);
        }

        /// <summary>
        /// converter for payments to animation type translation
        /// </summary>
        /// <param name="lines">payment lines to parse into animation types</param>
        /// <param name="slotmachine">a slotmachine (to fetch active slotlines)</param>
        public void AddFromPayLines(PayLines lines, Slotmachine slotmachine)
        {
            List<SlotAnimationType> aniTypes = new List<SlotAnimationType>();

            lines.ToAnimationList(aniTypes, slotmachine);

            foreach (SlotAnimationType aniType in aniTypes)
            {
                AddAnimation(aniType);
            }
        }

        /// <summary>
        /// gets an animation
        /// </summary>
        /// <param name="aniType">the animation type</param>
        /// <returns>the animation object</returns>
        public SlotAnimation GetAnimation(SlotAnimationType aniType)
        {
            if (aniType == SlotAnimationType.None)
                return null;

            // Types index the array directly, so they must be 0..17.
            return animations[(int)aniType];
        }

        /// <summary>
        /// load queued animations
        /// </summary>
        public void StartLoading()
        {
            // After LoadAll everything is loaded, and there is nothing to queue.
            if (allLoaded)
                return;

            if (updateList.Count == 0)
                return;

            // The flag covers the whole synchronous loop and keeps Update out while content loads.
            isLoading = true;

            foreach (SlotAnimation sa in updateList)
            {
                if (sa.isLoaded)
                    continue;

                sa.LoadContent(manager.ContentByName("winanimation"));
                // This drops the animation from the queue so LoadNextFromLoadList won't load it
                // again.
                RemoveFromLoadList(sa);
            }

            isLoading = false;
        }

        /// <summary>
        /// directly load an animation
        /// </summary>
        /// <param name="aniType">the animation type</param>
        public void LoadAnimationDirect(SlotAnimationType aniType)
        {
            SlotAnimation sa = GetAnimation(aniType);

            // aniType must not be None, because GetAnimation returns null for it.
            if (sa.isLoaded)
                return;

            sa.LoadContent(manager.ContentByName("winanimation"));
            RemoveFromLoadList(sa);
        }

        /// <summary>
        /// load all animations (memory dependent)
        /// </summary>
        public void LoadAll()
        {
            // Low-memory devices load only on demand through StartLoading.
            if (manager.IsLowMemoryDevice)
                return;

            for (int index = animations.GetLowerBound(0); index <= animations.GetUpperBound(0); index++)
            {
                animations[index].LoadContent(manager.ContentByName(ContentName));
            }

            // Afterwards StartLoading does nothing, and UnloadAnimations keeps the content.
            allLoaded = true;
        }

        /// <summary>
        /// load next animation from queue
        /// </summary>
        public void LoadNextFromLoadList()
        {
            if (loadList.Count == 0)
                return;

            int index = 0;
            SlotAnimation aniToLoad = loadList[index];

            if (!aniToLoad.IsLoaded)
            {
                aniToLoad.LoadContent(manager.ContentByName("winanimation"));
            }

            // The entry leaves the queue whether or not it needed loading.
            loadList.RemoveAt(index);
        }

        /// <summary>
        /// unload all animations if necessary, clear update list
        /// </summary>
        public void UnloadAnimations()
        {
            foreach (SlotAnimation sa in updateList)
            {
                sa.Enabled = false;

                // Content is released only on low-memory devices that loaded on demand. Otherwise
                // it stays for the next win.
                if (manager.IsLowMemoryDevice && !allLoaded)
                {
                    sa.ReleaseContent();
                }
            }

            // The next win builds its list from empty.
            updateList.Clear();
        }

        /// <summary>
        /// create all animations
        /// </summary>
        protected void CreateAnimations()
        {
            for (int index = animations.GetLowerBound(0); index <= animations.GetUpperBound(0); index++)
            {
                animations[index] = AnimationFactory.CreateAnimation((SlotAnimationType)index, manager);
            }
        }

        /// <summary>
        /// remove an animation from the queue
        /// </summary>
        /// <param name="animation">the animation object to be removed</param>
        protected void RemoveFromLoadList(SlotAnimation animation)
        {
            if (!loadList.Contains(animation))
                return;

            loadList.Remove(animation);
        }
    }
}
