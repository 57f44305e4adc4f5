using System;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;

namespace RENNONEX.UI
{
    /// <summary>
    /// The player's display (the game bar): credits (Punktespeicher), win (Punktegewinn) and bet (Einsatz).
    /// RENNONEX.Objects.Player drives it; a display counts the Add* changes up over the given time.
    /// </summary>
    public abstract class PlayerUserInterface : Widget2
    {
        protected PlayerUserInterface(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
        }

        public virtual int Punktespeicher { get; set; }

        public virtual int Punktegewinn { get; set; }

        public virtual int Einsatz { get; set; }

        /// <summary>
        /// A count-up is running.
        /// </summary>
        public virtual bool InAnimation { get { return false; } }

        /// <summary>
        /// The base changes the value at once and ignores the time. Displays that count up override
        /// these methods.
        /// </summary>
        public virtual void AddPunktegewinn(int addValue, TimeSpan time)
        {
            Punktegewinn += addValue;
        }

        public virtual void AddPunktespeicher(int addValue, TimeSpan time)
        {
            Punktespeicher += addValue;
        }

        /// <summary>
        /// Ends the running count-ups at their final values.
        /// </summary>
        public virtual void AbortAnimation()
        {
        }
    }
}
