using System;
using Aztec.Logic;
using Aztec.Reels;
using Microsoft.Xna.Framework;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Localization;
using RENNONEX.Core.Timer;

namespace Aztec.Objects
{
    /// <summary>
    /// The game screen's feature message box (start: the free games won and their multiplier;
    /// retrigger; end: the feature's total win).
    /// ShowMessageBox opens the box and returns true only on the call that opened it; while it is
    /// open it returns false. EndMessageBox returns false until the box has been shown for
    /// ShowTime (or immediately is true); then it closes the box (fade out, then AfterOutTransition)
    /// and returns true, as it does on every call until the box is opened again.
    /// </summary>
    public class DialogBox : FeatureMessageBox
    {
        public static readonly TimeSpan ShowTime = TimeSpan.FromSeconds(3);

        private Slotmachine slotmachine;
        private SimpleTimer timer = new SimpleTimer();
        private bool open;
        private int scatterCount;

        /// <summary>The scatter count that won the feature (it sets the multiplier shown).</summary>
        public int ScatterCount
        {
            set { scatterCount = value; }
        }

        public int FeatureGewinn;

        public DialogBoxType DialogType { get; private set; }

        public DialogBox(IWidgetManager manager, IWidget parent, Slotmachine slotmachine)
            : base(manager, parent, "Games/Aztec/Textures/Feature/dialogbox", false)
        {
            this.slotmachine = slotmachine;
        }

        public bool ShowMessageBox(DialogBoxType type)
        {
            // While open, a new request is ignored and returns false. Only the opening call
            // returns true.
            if (open)
                return false;

            open = true;
            DialogType = type;
            // EndMessageBox waits until this timer stops running. Update advances it, so the box
            // must keep being updated.
            timer.Start(ShowTime);
            switch (type)
            {
                case DialogBoxType.FeatureStart:
                    // ScatterCount must be set before this, since it picks the multiplier shown.
                    // FreeGames is read at opening time.
                    Open((int)type, slotmachine.FreeGames.ToString(), String.Format("ALL WINS x{0}", OddsTable.FreeSpinsMultiplier(scatterCount)));
                    break;
                case DialogBoxType.FeatureRetrigger:
                    Open((int)type, slotmachine.FreeGames.ToString(), MultiLanguageSupport.GetLocalizedString("status_feature_retrigger"));
                    break;
                case DialogBoxType.FeatureEnd:
                    Open((int)type, FeatureGewinn.ToString(), MultiLanguageSupport.GetLocalizedString("status_feature_end"));
                    break;
            }
            // This returns true for any type, even one no case handles.
            return true;
        }

        public bool EndMessageBox(bool immediately)
        {
            // immediately skips the wait for ShowTime.
            if (open && (immediately || !timer.Enabled))
            {
                open = false;
                Close(immediately);
            }
            // This is also true for a box that was never opened.
            return !open;
        }

        public override void Update(GameTime gameTime)
        {
            timer.Update(gameTime);
            base.Update(gameTime);
        }
    }
}
