using System;
using Microsoft.Xna.Framework;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Logic;
using RENNONEX.Core.Widgets;
using RENNONEX.Logic;
using RENNONEX.UI;

namespace RENNONEX.Objects
{
    /// <summary>
    /// The player at the slot machine: books bets, wins and refills through PlayerLogic (which keeps the account
    /// in step) and shows credits, win and bet on the PlayerUI, counting the bookings up.
    /// </summary>
    public class Player : Widget
    {
        PlayerUserInterface ui;
        bool feature;
        TimeSpan collecting = TimeSpan.Zero;

        public Player(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            Logic = new PlayerLogic();
        }

        public PlayerLogic Logic { get; private set; }

        /// <summary>
        /// The game bar; setting it shows the current credits, win and bet.
        /// </summary>
        public PlayerUserInterface PlayerUI
        {
            get { return ui; }
            set
            {
                ui = value;
                // Setting the UI copies the current values at once. Every Action below needs it
                // set first.
                ui.Punktespeicher = Logic.PunkteKonto;
                ui.Punktegewinn = Logic.PunkteGewinn;
                ui.Einsatz = Logic.Einsatz;
            }
        }

        /// <summary>
        /// A game can start: the credits cover the bet (or free games are left) and the free version is not cut off from the casino server.
        /// </summary>
        public bool CanPlay { get { return Logic.CanPlay && !PlayerAccount.Instance.InternetIsNeeded; } }

        /// <summary>
        /// The count-up of the last booking into the credits has finished.
        /// </summary>
        public bool CollectingDone { get { return collecting <= TimeSpan.Zero; } }

        /// <summary>
        /// Takes the bet from the credits; a free game of the feature takes none (ActionUpdateFreispiele counts it).
        /// </summary>
        public void ActionStartGame(bool feature)
        {
            ui.AbortAnimation();
            if (!feature)
            {
                Logic.UpdatePunkteKonto(false, false);
                ui.Punktespeicher = Logic.PunkteKonto;
            }
        }

        /// <summary>
        /// Counts a started free game off the feature's free games.
        /// </summary>
        public void ActionUpdateFreispiele()
        {
            if (feature && Logic.Freispiele > 0)
                Logic.UpdateFreispiele(-1);
        }

        public void ActionUpdateFeature(bool feature)
        {
            this.feature = feature;
            if (!feature)
                Logic.ResetFreispiele();
        }

        /// <summary>
        /// Sets the win (the ladder's value, or 0).
        /// </summary>
        public void ActionPunkteGewinn(int value, bool animate)
        {
            // The difference is taken before the update, so only the change is counted up on the
            // display.
            int add = value - Logic.PunkteGewinn;
            Logic.UpdatePunkteGewinn(value);
            if (animate)
                ui.AddPunktegewinn(add, CountUpTime(add));
            else
                ui.Punktegewinn = value;
        }

        /// <summary>
        /// Adds a game's win to the win (in the feature the free games' wins add up), counted up over duration milliseconds.
        /// </summary>
        public void ActionPunkteGewinn(int value, float duration)
        {
            Logic.UpdatePunkteGewinn(Logic.PunkteGewinn + value);
            ui.AddPunktegewinn(value, TimeSpan.FromMilliseconds(duration));
        }

        /// <summary>
        /// Books the win into the credits, counted up; CollectingDone tells when the count-up has finished.
        /// </summary>
        public void ActionUpdatePunkteKonto(bool feature)
        {
            // Read before booking, so the credits count up by exactly the booked win.
            int win = Logic.PunkteGewinn;
            Logic.UpdatePunkteKonto(true, feature);
            // Ends any running count-up at its final value before the new one starts.
            ui.AbortAnimation();
            CountUpCredits(win);
            // The win counts down by the same amount, over the same time that the credits count
            // up.
            ui.AddPunktegewinn(-win, collecting);
        }

        public void ActionAbortUpdatePunkteKonto()
        {
            // Zeroing makes CollectingDone true at once.
            collecting = TimeSpan.Zero;
            ui.AbortAnimation();
        }

        public void ActionBetUpdate(bool increase)
        {
            if (increase)
                Logic.IncBet();
            else
                Logic.DecBet();
            ui.Einsatz = Logic.Einsatz;
        }

        /// <summary>
        /// Lowers the bet to what the credits allow and shows it.
        /// </summary>
        public void ActionUpdateEinsatz()
        {
            Logic.UpdateEinsatz();
            ui.Einsatz = Logic.Einsatz;
        }

        public void ActionRefill(int amount)
        {
            Logic.Refill(amount);
            ui.AbortAnimation();
            CountUpCredits(amount);
            ui.Einsatz = Logic.Einsatz;
        }

        /// <summary>
        /// Sets the credits (0 for a new game, which the game screen then refills).
        /// </summary>
        public void UpdatePunkteKonto(int value)
        {
            Logic.PunkteKonto = value;
            // Written to the account directly as well as to the logic.
            PlayerAccount.Instance.Punktekonto = value;
            ui.Punktespeicher = value;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (collecting > TimeSpan.Zero)
                collecting -= gameTime.ElapsedGameTime;
        }

        void CountUpCredits(int amount)
        {
            collecting = CountUpTime(amount);
            ui.AddPunktespeicher(amount, collecting);
        }

        static TimeSpan CountUpTime(int amount)
        {
            // 500 ms plus 1 ms per 5 points, capped at 2 s. For example, 1000 gives 700 ms, and
            // from 7500 on it is 2000 ms. An amount of 0 gives no count-up.
            return amount == 0 ? TimeSpan.Zero : TimeSpan.FromMilliseconds(Math.Min(2000, 500 + Math.Abs(amount) / 5));
        }
    }
}
