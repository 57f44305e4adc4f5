using System;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading;
using Microsoft.Xna.Framework;
using RENNONEX.Core.Net;

namespace RENNONEX.Core.Logic
{
    /// <summary>
    /// The player's account: credits (Punktekonto), bet (Einsatz), the free version (Trial) and the casino server login.
    /// Saved in the user's isolated storage of the game assembly (on Linux under $XDG_DATA_HOME, else ~/.local/share, /IsolatedStorage).
    /// </summary>
    public class PlayerAccount
    {
        /// <summary>
        /// Line order is UserID, credits, bet, SoundOn, MusicOn. Reader and writer must keep the
        /// same order.
        /// </summary>
        const string FileName = "account.txt";
        static readonly TimeSpan LoginRetryTime = TimeSpan.FromSeconds(10);
        static readonly PlayerAccount instance = new PlayerAccount();

        public static PlayerAccount Instance { get { return instance; } }

        public static int WinTotal;
        public static int PayedTotal;

        /// <summary>
        /// Written by the server answer callback and read by Update and InternetIsNeeded.
        /// </summary>
        volatile bool offline;
        /// <summary>
        /// -1 makes the first non-forced update send for any non-negative balance.
        /// </summary>
        int sentCredits = -1;
        TimeSpan loginRetry = LoginRetryTime;

        PlayerAccount()
        {
            // Starting values for a player with no save.
            Punktekonto = 2500;
            Einsatz = 50;
            Trial = true;
        }

        public int Punktekonto { get; set; }

        public int Einsatz { get; set; }

        /// <summary>
        /// The free version; ends only when the store reports the full version bought (never read from the save).
        /// </summary>
        public bool Trial { get; private set; }

        /// <summary>
        /// The account is loaded: the game may run.
        /// </summary>
        public bool Enabled { get; private set; }

        /// <summary>
        /// The free version could not reach the casino server: it cannot be played.
        /// </summary>
        public bool InternetIsNeeded { get { return Trial && offline; } }

        public string UserID { get; private set; }

        /// <summary>
        /// The casino server connection, at the address of the setting by default.
        /// </summary>
        public ICasinoClient Client { get; set; }

        public void LoadFromIsolatedStorage()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly())
            {
                if (store.FileExists(FileName))
                {
                    using (StreamReader reader = new StreamReader(store.OpenFile(FileName, FileMode.Open)))
                    {
                        UserID = reader.ReadLine();
                        // A missing or non-numeric line throws here, and Enabled then stays false.
                        Punktekonto = int.Parse(reader.ReadLine());
                        Einsatz = int.Parse(reader.ReadLine());
                        GameSettings.SoundOn = bool.Parse(reader.ReadLine());
                        GameSettings.MusicOn = bool.Parse(reader.ReadLine());
                    }
                }
            }
            // A new player gets a fresh 32-hex-digit ID, kept from the next save on.
            if (UserID == null) UserID = Guid.NewGuid().ToString("N");
            Enabled = true;
        }

        public void SaveToIsolatedStorage()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly())
            using (StreamWriter writer = new StreamWriter(store.CreateFile(FileName)))
            {
                writer.WriteLine(UserID);
                writer.WriteLine(Punktekonto);
                writer.WriteLine(Einsatz);
                writer.WriteLine(GameSettings.SoundOn);
                writer.WriteLine(GameSettings.MusicOn);
            }
        }

        /// <summary>
        /// Logs the player in at the casino server (creating the user there) and waits for the answer.
        /// </summary>
        public void Net_Login()
        {
            // Waits, so offline and InternetIsNeeded reflect the server's answer when this
            // returns.
            Send(answer => Client.ApiLogin(UserID, Environment.UserName, CultureInfo.CurrentCulture.Name, answer), true);
        }

        /// <summary>
        /// Sends the credits when they changed since the last update; force sends anyway and waits for the answer (on exit).
        /// </summary>
        public void Net_UpdateCredits(bool force)
        {
            // sentCredits is set before sending, so a failed send is not repeated until the
            // credits change again.
            if (!force && Punktekonto == sentCredits) return;
            sentCredits = Punktekonto;
            Send(answer => Client.ApiUpdateCredits(UserID, sentCredits, answer), force);
        }

        /// <summary>
        /// While the server is unreachable, tries to log in again every few seconds.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (!offline) return;
            loginRetry -= gameTime.ElapsedGameTime;
            if (loginRetry > TimeSpan.Zero) return;
            // Runs only while offline, once every LoginRetryTime (10 s), and does not wait for the
            // answer.
            loginRetry = LoginRetryTime;
            Send(answer => Client.ApiLogin(UserID, Environment.UserName, CultureInfo.CurrentCulture.Name, answer), false);
        }

        internal void FullVersionPurchased()
        {
            Trial = false;
        }

        void Send(Func<Action<CasinoClientResponse>, bool> call, bool wait)
        {
            // The client is created on first use.
            if (Client == null) Client = new CasinoClient(CasinoClient.ServerFromSettings());
            ManualResetEventSlim done = new ManualResetEventSlim();
            // If call returns false, the request was not sent: the account counts as offline at
            // once and is not waited on.
            if (!call(answer => { offline = !answer.Success; done.Set(); }))
                offline = true;
            else if (wait)
                done.Wait();
        }
    }
}
