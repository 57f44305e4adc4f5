/*
 * Holds one player's slot-machine money state: the point balance, the current stake and its step
 * limits, a pending win, and free-spin counters. It starts from the shared PlayerAccount singleton
 * and writes balance and stake back to it after stake changes, settlements and refills, so the two
 * stay aligned. A round is settled in two steps: UpdatePunkteGewinn records the win amount, then
 * UpdatePunkteKonto either credits that pending win or debits the stake. UpdateEinsatz then lowers
 * the stake when the balance can no longer cover it.
 */
using System;

using RENNONEX.Core.Logic;

namespace RENNONEX.Logic
{
    public class PlayerLogic
    {
        #region Props
        public int minBet
        {
            get {return 50;}
        }

        public int GambleLimit
        {
            get { return 14000; }
        }

        /// <summary>
        /// Largest stake the balance can cover, the smaller of the balance and MaxBet: a balance of
        /// 120 gives 120, a balance of 500 gives 200.
        /// </summary>
        protected int MaxEinsatz
        {
            get
            {
                if (punkteKonto - this.MaxBet < 0) return punkteKonto;
                else return MaxBet;
            }
        }
        #endregion

        #region Store
        int punkteKonto;
        int punkteGewinn;
        public int Einsatz = 50;
        int letzterPunkteGewinn;
        public int Multiplier = 2;
        int freispiele;
        int punkteFreispiele;
        public int FreispieleTotal;
        #endregion
        #region Public Props
        public int PunkteKonto
        {
            get { return punkteKonto; }
            set { punkteKonto = value; }
        }

        public int PunkteGewinn
        {
            get { return punkteGewinn; }
        }

        public int LetzterPunkteGewinn
        {
            get { return letzterPunkteGewinn; }
        }

        public int MaxBet { get {return 200;} }

        /// <summary>
        /// Playable when a positive stake fits in the balance, or when free spins remain, whatever
        /// the balance.
        /// </summary>
        public bool CanPlay { get { return (Einsatz > 0 && PunkteKonto - Einsatz >= 0) || freispiele > 0; } }

        public bool CanMaxBet { get { return (Einsatz < MaxEinsatz); } }

        public int PunkteFreispiele { get { return punkteFreispiele; } }

        public int Freispiele { get { return freispiele; } }

        /// <summary>
        /// Absolute gap between remaining and total free spins, never below 1: 3 remaining of 10
        /// gives 7, 10 of 10 gives 1.
        /// </summary>
        public int FreispieleGespielt { get { return Math.Max(Math.Abs(Freispiele - FreispieleTotal), 1); } }
        #endregion

        public PlayerLogic()
        {
            punkteKonto = PlayerAccount.Instance.Punktekonto;
            punkteGewinn = 0;

            Einsatz = minBet;
        }

        /// <summary>
        /// Steps the stake up by minBet and wraps back to minBet once it passes MaxBet or the
        /// balance: with balance 120 and stake 100 it becomes 150, then resets to 50. A stake
        /// already at MaxBet stays there unless it exceeds the balance.
        /// </summary>
        public void IncBet()
        {
            if (Einsatz < MaxBet)
                Einsatz += minBet;

            if (Einsatz > MaxBet || Einsatz > PunkteKonto)
                Einsatz = minBet;
            PlayerAccount.Instance.Einsatz = Einsatz;
        }

        public void DecBet()
        {
            if (Einsatz > minBet)
                Einsatz -= minBet;
            PlayerAccount.Instance.Einsatz = Einsatz;
        }

        public bool CanIncBet() { return (Einsatz < MaxBet && !(Einsatz > punkteKonto)); }

        public bool CanDecBet() { return Einsatz > minBet; }

        /// <summary>
        /// On a win the pending punkteGewinn is credited and then cleared so it cannot be paid
        /// twice, and feature wins also add to the free-spin total; on a loss the stake is debited.
        /// Either way the new balance is mirrored into PlayerAccount.
        /// </summary>
        public void UpdatePunkteKonto(bool win, bool feature)
        {
            if (win)
            {
                punkteKonto += punkteGewinn;
                letzterPunkteGewinn = punkteGewinn;

                if (feature) punkteFreispiele += punkteGewinn;
                PlayerAccount.WinTotal += punkteGewinn;
                punkteGewinn = 0;
            }
            else
            {
                punkteKonto -= Einsatz;
                letzterPunkteGewinn = 0;

                PlayerAccount.PayedTotal += Einsatz;
            }

            PlayerAccount.Instance.Punktekonto = punkteKonto;
        }

        public bool UpdateEinsatz()
        {
            bool result = punkteKonto - Einsatz < 0;
            

            if (result)
            {
                // Integer division floors the balance to whole minBet steps before Math.Round sees
                // it, with minBet as the floor: a balance of 130 gives 2 steps, so 100; a balance
                // of 30 gives 0 steps, so 50.
                Einsatz = Math.Max((int)Math.Round((double)(punkteKonto / minBet)) * minBet, minBet);
            }

            return result;
        }

        public void UpdatePunkteGewinn(int value)
        {
            punkteGewinn = value;
        }

        /// <summary>
        /// Refits the stake to the new balance before both values are mirrored into PlayerAccount.
        /// </summary>
        public void Refill(int ammount)
        {
            punkteKonto += ammount;
            UpdateEinsatz();
            PlayerAccount.Instance.Punktekonto = punkteKonto;
            PlayerAccount.Instance.Einsatz = Einsatz;
        }

        /// <summary>
        /// Counts how many doublings bring punkte to at least GambleLimit: 1000 becomes 2000, 4000,
        /// 8000, 16000, giving 4; a value already at 14000 or more gives 0.
        /// </summary>
        public int GetGambleTime(int punkte)
        {
            int result = 0;

            while (punkte < GambleLimit)
            {
                punkte += punkte;
                result += 1;
            }

            return result;
        }

        public void UpdateFreispiele(int value)
        {
            freispiele += value;
        }

        public void ResetFreispiele()
        {
            freispiele = 0;
            punkteFreispiele = 0;
            FreispieleTotal = 0;
        }

        #region Sync
        /// <summary>
        /// Reads balance and stake from PlayerAccount; SyncToAccount writes them back.
        /// </summary>
        public void SyncWithAccount()
        {
            PunkteKonto = PlayerAccount.Instance.Punktekonto;
            Einsatz = PlayerAccount.Instance.Einsatz;
        }

        public void SyncToAccount()
        {
            PlayerAccount.Instance.Punktekonto = PunkteKonto;
            PlayerAccount.Instance.Einsatz = Einsatz;
        }
        #endregion
    }
}
