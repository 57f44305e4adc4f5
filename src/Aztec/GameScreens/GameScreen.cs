/*
 * Runs the main slot-game screen as a state machine over gameState. The constructor builds every
 * child widget hidden and hooks their events: reels, player, card ladder, pay table, button bar,
 * dialogs and menu. Each Update call then advances gameState through spinning, choosing to collect
 * or gamble, the ladder, the pay table, the menu, refills and the free-games feature, and enables
 * or disables bar buttons to match. The event handlers resolve each spin and change gameState
 * along with the shared flags gameStarted, autoStart, collecting, feature and slotFinished, which
 * Update, UpdateButtons and SwitchButtons read on later frames. Feature assets load on a
 * thread-pool thread, and Update holds the FeatureStart state until the static
 * featureContentLoaded flag turns true. Credits are written back to PlayerAccount when a collect
 * finishes, on exit and on deactivation.
 */
using System;
using System.Collections.Generic;
using Aztec.Core.Objects;
using Aztec.Core.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Aztec.Reels;
using Aztec.Core.Screens;
using Aztec.Logic;
using Aztec.Objects;
using RENNONEX.Core;
using RENNONEX.Core.Widgets;
using RENNONEX.UI;
using RENNONEX.Objects;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.AdNetworks.AdMob;
using RENNONEX.Core.Logic;
using RENNONEX.Menu;
using System.Threading;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Localization;
using RENNONEX.Menu.MoreGames;

namespace Aztec.GameScreens
{
    /// <summary>
    /// Owns all the child widgets it creates. AddedToManager registers them with the manager and
    /// RemovedFromManager removes the same set of eighteen, so a new child must be added to both
    /// lists.
    /// </summary>
    class GameScreen :  Widget
    {
        private Slotmachine     slotMachine;
        private Player          player;
        private Ladder          ladder;
        /// <summary>
        /// Current step of the screen's flow; only the switch in Update and the event handlers
        /// below move it between GameState values.
        /// </summary>
        private GameState       gameState;
        /// <summary>
        /// State to return to when the pay table closes. PayTableButtonClick saves it before
        /// switching to PayTableLoading, and ShowPayTable(false) restores it.
        /// </summary>
        private GameState       oldGameState;
        private PayTableScreen  payTableScreen;
        private SlotGameBar2     playerUI;
        private Notifier        playerNotifier;
        private BackgroundLight bkLight;
        private BackgroundLight bkLightWheel;
        /// <summary>
        /// True from the moment StartButtonClick launches a spin until the round is resolved by a
        /// loss, a collect, a lost gamble, a feature end or a scatter hand-off. While it is true,
        /// Update skips the autostart restart, the refill checks and its UpdateButtons call.
        /// </summary>
        private bool            gameStarted  = false;
        /// <summary>
        /// Changed only by AutoStartButtonClick, which also copies it into slotMachine.AutoStart.
        /// </summary>
        private bool            autoStart    = false;
        /// <summary>
        /// Set by PerformCollect while the win is counted into the balance. Update clears it once
        /// player.CollectingDone is true, and AbortGewinnbuchung clears it early.
        /// </summary>
        private bool            collecting   = false;
        /// <summary>
        /// True for the whole free-games feature, from CheckBonusGame triggering it until the
        /// FeatureEnd state clears it.
        /// </summary>
        private bool            feature      = false;
        /// <summary>
        /// Set to false by StartButtonClick and back to true at the end of DoOnSlotmachineFinished,
        /// unless that handler returns early. AutoStartButtonClick only arms the autostart timer
        /// and collects a pending win while it is true.
        /// </summary>
        private bool            slotFinished = true;
        /// <summary>
        /// Static and volatile because LoadFeatureContent writes it on a thread-pool thread while
        /// Update reads it on the game thread. CheckBonusGame clears it before queuing the load,
        /// and UnloadFeatureContent clears it again.
        /// </summary>
        private static volatile bool featureContentLoaded = false;
        private DialogBox       dialogbox;
        private MenuButton      btnSettings;
        private FeatureSplash   featureSplash;
        private CoinGlowOverlay coinsGlowOverlay;
        private GlitterRainParticleEffects particlesTouch;
        private MainMenuDialog menuDialog;
        /// <summary>
        /// Song position used to resume feature_loop after a free spin. DoOnSlotmachineFinished
        /// only resumes from it when it is above zero, and every restart or resume sets it back to
        /// zero.
        /// </summary>
        internal TimeSpan loop_Position = TimeSpan.Zero;
        public bool SingleEdition;

        /// <summary>
        /// Every child starts hidden and is only wired here; none of them reaches the manager until
        /// AddedToManager runs.
        /// </summary>
        public GameScreen(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
            player = new Player(manager, this);
            slotMachine = new Slotmachine(manager, this);
            slotMachine.Visible = false;
            slotMachine.Player = player;
            // The reel events drive the round. OnStartWinning books the win, OnWin sets the status
            // text, OnFinished resolves the spin, and OnLineIntro, OnIntroFinished and
            // OnStopAnimation keep the bar's progress and pay fields in step.
            slotMachine.OnLineWin           += DoOnSlotmachineLineWin;
            slotMachine.OnFinished          += DoOnSlotmachineFinished;
            slotMachine.OnWin               += DoOnSlotMachineWin;
            slotMachine.AfterWin            += DoAfterSlotMachineWin;
            slotMachine.OnStartWinning      += DoOnSlotMachineStartWinning;
            slotMachine.OnWinAlert          += slotMachine_OnWinAlert;
            slotMachine.OnStopAnimation     += slotMachine_OnStopAnimation;
            slotMachine.OnLineIntro         += slotMachine_OnLineIntro;
            slotMachine.OnIntroFinished     += SlotMachine_OnIntroFinished;

            // The ladder texture path goes through MultiLanguageSupport, so each language can
            // supply its own ladder graphic.
            ladder = new Ladder(manager, this,MultiLanguageSupport.FormatLocalizedTexture("Core/Textures/ladder","ladder"));
            ladder.Visible = false;
            // OnLoose zeroes the win, and AfterLoose closes the ladder and returns the screen to
            // Normal. The two collect and gamble buttons reuse the bar's handlers.
            ladder.OnLoose += DoCardGameLoose;
            ladder.AfterLoose += DoCardGameAfterLoose;
            ladder.OnClickCollect += ladder_OnClickCollect;
            ladder.OnClickGamble += ladder_OnClickGamble;
            ladder.StartPosition = new Vector2(439, -480);

            payTableScreen = new PayTableScreen(manager, this, player.Logic);
            payTableScreen.Visible = false;

            playerUI = new SlotGameBar2(manager, this);
            playerUI.BlinkButton(SlotGameBarButton2.Start, true);
            playerUI.OnButtonClick +=   playerUI_OnButtonClick;
            playerUI.Visible = false;
            // The status line ends up showing the localized game-over text, which is also the idle
            // text restored after every collect.
            playerUI.StatusText = "";
            playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gameover");
            playerUI.Progressbar = true;
            playerUI.StatusTextTop = "Playing 100 Lines";

            playerNotifier = new Notifier(manager, this);
            playerNotifier.Visible = false;

            //------------ menu ui -----------------
            menuDialog = new MainMenuDialog(manager, this);
            menuDialog.Visible = false;
            menuDialog.OnHide += menuDialog_OnHide;
            menuDialog.OnCloseMenu += menuDialog_OnExitGame;
            menuDialog.OnNewGame += menuDialog_OnNewGame;
            //-------------------------------------------

            bkLight = new BackgroundLight(manager, this);
            // bkLight dims the scene behind the pay table. bkLightWheel dims behind the ladder,
            // the menu and the feature dialogs; its opacity is set again before each fade-in
            // because feature start lowers it to 0.49.
            bkLight.Opacity = 0.7f;
            bkLight.Visible = false;

            bkLightWheel = new BackgroundLight(manager, this);
            bkLightWheel.Opacity = 0.85f;
            bkLightWheel.Visible = false;

            dialogbox = new DialogBox(manager, this, slotMachine);
            dialogbox.Visible = false;
            // ManualLoading means the dialog's content comes from LoadFeatureContent calling
            // dialogbox.ManualLoadContent with the feature content manager.
            dialogbox.ManualLoading = true;
            dialogbox.AfterOutTransition += dialogbox_AfterOutTransition;

            btnSettings = new MenuButton(manager, this, "Menu/btnMenuSettings");
            btnSettings.TopLeft = new Vector2(1830, 8);
            btnSettings.Visible = false;
            btnSettings.OnClick += btnSettings_OnClick;

            featureSplash = new FeatureSplash(manager, this);
            featureSplash.Visible = false;

            // The overlay shares the reel machine's Coins and Glows widgets; AddedToManager
            // registers those separately.
            coinsGlowOverlay = new CoinGlowOverlay(manager, this, slotMachine.Coins, slotMachine.Glows);

            particlesTouch = new GlitterRainParticleEffects(manager, this);
            particlesTouch.BatchDraw = true;
            particlesTouch.Visible = false;

            // Named timers used by Update and the handlers. AutoStart paces autoplay respins at
            // 500 ms, Refill delays a refill by 0.5 s, and feature_wait is restarted with 1 s or 4
            // s durations at each feature step.
            manager.Timer.AddTimer("timer_menu",TimeSpan.FromMilliseconds(600));
            manager.Timer.AddTimer("AutoStart", TimeSpan.FromMilliseconds(500));
            manager.Timer.AddTimer("Refill", TimeSpan.FromSeconds(0.5));
            manager.Timer.AddTimer("levelup", TimeSpan.FromMilliseconds(600));
            manager.Timer.AddTimer("feature_wait", TimeSpan.FromMilliseconds(1000));
        }

        // -------------------------------------------
        // ---------------- Menu ---------------------
        protected void ShowMenu()
        {
            // Only starts loading. The MenuLoading case in Update shows the dialog once
            // menuDialog.IsLoading turns false, and then moves to Menu.
            menuDialog.BeginLoading();
            gameState = GameState.MenuLoading;
        }

        protected void HideMenu()
        {
            // The Visible guard makes a second call harmless. gameState goes back to Normal
            // through menuDialog_OnHide, not here.
            if (menuDialog.Visible)
            {
                bkLightWheel.FadeOutTransition(TimeSpan.FromMilliseconds(200));
                menuDialog.Hide();
            }
        }
        
        /// <summary>
        /// Fires when the menu finishes hiding. It restores Normal and recomputes the bar, which
        /// stayed fully disabled while the menu was open.
        /// </summary>
        void menuDialog_OnHide(object sender, EventArgs e)
        {
            gameState = GameState.Normal;
            UpdateButtons();
        }
        void menuDialog_OnExitGame(object sender, EventArgs e)
        {
            HideMenu();
            ExitGame();
        }

        /// <summary>
        /// Zeroing the balance drops PunkteKonto below minBet, so once the menu closes and the
        /// state is Normal with no pending win, Update's refill logic moves to RefillStarted and
        /// credits a new balance.
        /// </summary>
        void menuDialog_OnNewGame(object sender, EventArgs e)
        {
            player.UpdatePunkteKonto(0);
            HideMenu();
        }

        /// <summary>
        /// Scatter wins keep the feature text set by DoOnSlotMachineWin. Other wins show the
        /// localized winline_pays text filled with the number of winning lines.
        /// </summary>
        private void SlotMachine_OnIntroFinished(object sender, EventArgs e)
        {
            if (!slotMachine.PayLines.ScatterWin)
                playerUI.StatusText = String.Format(MultiLanguageSupport.GetLocalizedString("winline_pays"), slotMachine.PayLines.WinCount.ToString());
        }
        /// <summary>
        /// The progress bar follows the win-line intro count and is reset to 0 when the win
        /// animation stops.
        /// </summary>
        private void slotMachine_OnLineIntro(object sender, WinLineEventArgs e)
        {
            playerUI.Progress = e.IntroCount;
        }

        void btnSettings_OnClick(object sender, EventArgs e)
        {
            // Opening the menu is possible only while btnSettings is enabled, which UpdateButtons
            // allows only when the screen is idle in Normal.
            manager.SoundManager.PlaySound("click", false);
            ShowMenu();
        }

        protected override void DoAfterInTransition()
        {
            // Intro music starts only after the screen's fade-in has finished.
            manager.SoundManager.PlayMusic("intro", false);
            base.DoAfterInTransition();
        }

        public void SaveState()
        {
            // Only copies the game logic into the account. Unlike ExitGame and DoDeactivated, it
            // neither saves to isolated storage nor sends credits.
            player.Logic.SyncToAccount();
        }

        void dialogbox_AfterOutTransition(object sender, EventArgs e)
        {
            // Once the feature-end dialog has faded out, the feature assets are released and any
            // remaining feature win is collected.
            if (dialogbox.DialogType == DialogBoxType.FeatureEnd)
            {
                UnloadFeatureContent();
                if (player.Logic.PunkteGewinn > 0)
                {
                    CollectButtonClick();
                }
            }
        }

        void ladder_OnClickGamble(object sender, EventArgs e)
        {
            GambleCardsButtonClick();
        }

        void ladder_OnClickCollect(object sender, EventArgs e)
        {
            CollectButtonClick();
        }

        void ladder_OnGameOver(object sender, EventArgs e)
        {
            bkLightWheel.FadeOutTransition(TimeSpan.FromMilliseconds(200));
        }

        void slotMachine_OnStopAnimation(object sender, EventArgs e)
        {
            // Clears the bar's total pay, line pay and intro progress when the win animation
            // stops.
            playerUI.UpdateGamePays(0);
            playerUI.UpdateLinePays(0, 0, false);
            playerUI.Progress = 0;
        }


        void ExitGame()
        {
            // Setting Exiting first means any later Update frame only keeps controls disabled. The
            // account is synced, saved and sent before the game exits.
            gameState = GameState.Exiting;
            DisableControlsFull();

            player.Logic.SyncToAccount();
            PlayerAccount.Instance.SaveToIsolatedStorage();
            PlayerAccount.Instance.Net_UpdateCredits(true);

            manager.Game.Exit();
        }

        void slotMachine_OnWinAlert(object sender, EventArgs e)
        {
            // Shows the running total of all winning lines while the win alert plays.
            playerUI.UpdateGamePays(slotMachine.PayLines.CalcTotalWin());
        }


        void menu_OnExitGame(object sender, EventArgs e)
        {
            slotMachine.StopWinAnimation();
            ExitWidget(false, true, TimeSpan.FromMilliseconds(500));
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void DoSetFocus()
        {
            base.DoSetFocus();
        }

        /// <summary>
        /// Input is dropped entirely while the ladder or the pay table loads, including the base
        /// widget's own input handling.
        /// </summary>
        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            if (gameState == GameState.GambleCardsLoading || gameState == GameState.PayTableLoading)
                return;

            if (gameState == GameState.Normal)
            {

                // Touch glitter only plays in Normal, and gestures reported at the origin are
                // ignored.
                foreach (GestureSample gs in gestures)
                {
                    if (!gs.Position.Equals(Vector2.Zero))
                    {
                        particlesTouch.StartTouch2(gs.Position.Transform());
                    }
                }
            }

            // The hardware Back button closes an open pay table and stops there. Otherwise each of
            // the following checks runs in turn against the state as the earlier checks leave it.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                if (payTableScreen.Visible)
                {
                    ShowPayTable(false);
                    return;
                }
 
                // Back turns autoplay off, with a notifier, except during the feature, where
                // autoplay is controlled by the feature flow.
                if (this.autoStart && !feature)
                {
                    this.AutoStartButtonClick(true, false);
                }
                if (GameStateIs(GameState.Choose))
                {
                    CollectButtonClick();
                }
                if (GameStateIs(GameState.GambleCards))
                {
                    ExitLadderGame();
                }
                // In the open menu, Back closes it when the dialog allows that, and otherwise
                // exits the game. Nothing happens while the dialog is still animating.
                if (gameState == GameState.Menu && !menuDialog.InAnimation)
                {
                    if (menuDialog.CanClose)
                    {
                        HideMenu();
                    }
                    else
                    {
                        ExitGame();
                    }
                }
                else if (!gameStarted && GameStateIs(GameState.Normal))
                {
                    ShowMenu();
                }
            }
            base.HandleInput(touchState, gestures);
        }

        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            base.UnLoadContent();
        }

        /// <summary>
        /// Runs every frame. The block before the switch finishes collects and, only while no spin
        /// runs, restarts autoplay and detects an empty balance. The switch then advances whichever
        /// state is current.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // While the account is disabled, every control is off and the rest of Update,
            // including base.Update, is skipped.
            if (!PlayerAccount.Instance.Enabled)
            {
                 DisableControlsFull();
                return;
            }
            

            if (!gameStarted)
            {
                UpdateButtons();
            }

            // --- handle collecting, show message ---
            if (collecting && player.CollectingDone)
            {
                collecting = false;
                player.ActionPunkteGewinn(0, false);
                
                PlayerAccount.Instance.Net_UpdateCredits(false);
                CheckBonusGame();
                playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gameover");
                
            }

            if (!gameStarted)
            {
                //----------- handle restart autostart ---------
                if (gameState == GameState.Normal && autoStart && player.CollectingDone && manager.Timer.CheckTimer("AutoStart"))
                {
                    StartButtonClick();
                }

                if (!GameStateIs(GameState.Refilling))
                {
                    // With no pending win and a balance below minBet (for example minBet 100 and
                    // PunkteKonto 40), autoplay is switched off before a refill is considered.
                    if (!GameStateIs(GameState.RefillStarted) && player.Logic.PunkteGewinn == 0)
                    {
                        if (player.Logic.PunkteKonto == 0 || player.Logic.PunkteKonto < player.Logic.minBet)
                        {
                            if (autoStart)
                                AutoStartButtonClick(false, false);
                        }
                    }

                    if (!GameStateIs(GameState.RefillStarted) && player.Logic.PunkteGewinn == 0)
                    {
                        if (player.Logic.PunkteKonto == 0 || player.Logic.PunkteKonto < player.Logic.minBet)
                        {
                            // A refill starts only from Normal, so an open menu or pay table
                            // delays it. The Refill timer sets the pause before credits are added.
                            if (gameState == GameState.Normal)
                            {
                                gameState = GameState.RefillStarted;
                                if (autoStart)
                                    AutoStartButtonClick(false, false);
                                manager.Timer.StartTimer("Refill");
                            }
                        }
                    }
                }
                // Recomputes the bar after the changes above, so it reflects them in the same
                // frame.
                UpdateButtons();
            }

            switch (gameState)
            {
                case GameState.Choose:
                    // In Choose, Collect waits until the ladder has finished loading, while Gamble
                    // stays available.
                    playerUI.EnableButton(SlotGameBarButton2.Collect, !Ladder.IsLoading);
                    playerUI.EnableButton(SlotGameBarButton2.Gamble, true);
                    btnSettings.Enabled = false;

                    break;

                case GameState.GambleCards:
                    DisableControlsFull();
                    // While the ladder runs, the pending win follows the ladder's current Punkte
                    // every frame until the ladder reports GameOver.
                    if (!ladder.GameOver)
                        player.ActionPunkteGewinn(ladder.Punkte, false);
                    break;

                case GameState.GambleCardsLoading:
                    DisableControls();
                    // Returning skips base.Update for this frame. Once loading ends, the ladder
                    // starts with the current PunkteGewinn and the screen moves to GambleCards.
                    if (Ladder.IsLoading)
                        return;
                    bkLightWheel.Opacity = 0.85f;
                    bkLightWheel.FadeInTransition(TimeSpan.FromMilliseconds(200));
                    ladder.Start(player.Logic.PunkteGewinn);
                    gameState = GameState.GambleCards;
                    SwitchButtons();
                    break;

                case GameState.PayTableLoading:
                    DisableControlsFull();
                    // When the pay table has loaded, ShowPayTable(true) switches to the PayTable
                    // state.
                    if (PayTableScreen.IsLoading)
                        return;
                    ShowPayTable(true);
                    break;

                case GameState.Exiting:
                    DisableControls();
                    break;

                case GameState.FeatureStartAnimation:
                    {
                        DisableControls();
                        // Waits for the 1 s feature_wait timer that CheckBonusGame started along
                        // with the splash fade-in.
                        if (manager.Timer.CheckTimerState("feature_wait"))
                        {
                            gameState = GameState.FeatureStart;
                        }
                    }
                    break;

                case GameState.FeatureStart:
                    {
                        DisableControls();
                        // Nothing proceeds until the background load has set featureContentLoaded.
                        // Until then, base.Update is also skipped.
                        if (!featureContentLoaded)
                            return;

                        // ShowMessageBox is called every frame in this state. Frames where it
                        // returns true prepare the feature presentation. Once it returns false,
                        // EndMessageBox(false) is polled until it reports the dialog closed.
                        bool opened = dialogbox.ShowMessageBox(DialogBoxType.FeatureStart);
                        if (!opened)
                        {
                            bool closed = dialogbox.EndMessageBox(false);

                            if (closed)
                            {
                                // The free games begin here. CheckBonusGame has already turned
                                // autoplay off, so the toggle below switches it on and the free
                                // spins play automatically. Because feature is true, that toggle
                                // leaves the bar's buttons untouched.
                                gameState = GameState.Normal;
                                player.ActionUpdateFeature(true);
                                UpdateFreeGamesText();
                                playerUI.BlinkButton(SlotGameBarButton2.Start, true);

                                AutoStartButtonClick(false, true);
                                bkLightWheel.FadeOutTransition(TimeSpan.FromMilliseconds(300));

                                slotMachine.ShowHeader(true);

                                // Any earlier loop stops, and feature_loop starts from the
                                // beginning with loop_Position zeroed.
                                manager.SoundManager.StopMusicLoop();
                                loop_Position = TimeSpan.Zero;
                                manager.SoundManager.PlaySong("feature_loop", true, 0.4f);
                                slotMachine.showBonusHeader = true;
                            }
                        }
                        else
                        {
                            // Sets up the feature scene: the counter shows 0 of
                            // slotMachine.FreeGames, the feature background replaces the header,
                            // the splash fades out, new reels are generated and the wheel light
                            // dims to 0.49.
                            playerUI.EnableButton(SlotGameBarButton2.Autostart, false);
                            playerUI.UpdateFreeGames(0, slotMachine.FreeGames, 0);
                            playerUI.FreeGames = true;
                            slotMachine.ShowFeatureBackground(true);
                            slotMachine.ShowHeader(false);
                            

                            featureSplash.FadeOutTransition(TimeSpan.FromMilliseconds(400));

                            slotMachine.GenerateReels();

                            bkLightWheel.Opacity = 0.49f;
                            bkLightWheel.FadeInTransition(TimeSpan.FromMilliseconds(100));
                            manager.SoundManager.PlayMusicLoop("feature_start");
                        }
                    }
                    break;

                case GameState.FeatureEndWait:
                    {
                        DisableControlsFull();
                        // After the 4 s wait from CheckBonusGame, the splash fades back in and a
                        // further 1 s wait begins before FeatureEnd tears the feature down.
                        if (manager.Timer.CheckTimerState("feature_wait"))
                        {
                            featureSplash.FadeInTransition(TimeSpan.FromMilliseconds(600));
                            manager.Timer.StartTimer("feature_wait", TimeSpan.FromMilliseconds(1000));
                            gameState = GameState.FeatureEnd;
                            playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gameover");
                        }
                    }
                    break;

                case GameState.FeatureEnd:
                    {
                        DisableControlsFull();
                        // Teardown waits for both the splash fade-in and the timer, so the reels
                        // are restored while they are covered.
                        if (featureSplash.InTransition)
                            return;
                        if (manager.Timer.CheckTimerState("feature_wait"))
                        {
                            // Leaves the feature: reels and flags are reset, assets unloaded, and
                            // the accumulated feature win counted into the balance by
                            // PerformCollect before the round ends in Normal.
                            slotMachine.RestoreReels();
                            slotMachine.DialogBox.Hide(true);
                            feature = false;
                            slotMachine.Feature = false;
                            player.ActionUpdateFeature(false);
                            playerUI.FreeGames = false;

                            slotMachine.showBonusHeader = false;
                            slotMachine.ShowFeatureBackground(false);
                            featureSplash.FadeOutTransition(TimeSpan.FromMilliseconds(400));
                            UnloadFeatureContent();

                            PerformCollect();
                            gameState = GameState.Normal;
                            gameStarted = false;
                            SwitchButtons();
                            playerUI.BlinkButton(SlotGameBarButton2.Start, true);
                        }
                    }
                    break;

                case GameState.FeatureRetrigger:
                    {
                        DisableControlsFull();
                        // After the 4 s retrigger dialog, autoplay is toggled back on, since
                        // CheckBonusGame toggled it off, and the feature song fades in again.
                        if (manager.Timer.CheckTimerState("feature_wait"))
                        {
                            slotMachine.DialogBox.Hide(false);
                            AutoStartButtonClick(false, true);
                            gameState = GameState.Normal;
                            manager.SoundManager.FadeInSong(TimeSpan.FromMilliseconds(300));
                        }
                    }
                    break;

                case GameState.OutOfCredits:
                    DisableControlsFull();
                    break;

                case GameState.RefillStarted:
                    // Waits for the 0.5 s Refill timer, then credits 2500 through
                    // player.ActionRefill and plays the cash sound.
                    if (!manager.Timer.CheckTimer("Refill"))
                    {
                        return;
                    }

                    player.ActionRefill(2500);
                    gameState = GameState.Refilling;
                    manager.SoundManager.PlaySound("cash",false);
                    break;

                case GameState.Refilling:
                    DisableControlsFull();
                    // CollectingDone also marks the end of the refill count-up. Trial accounts
                    // then see an AdMob interstitial.
                    if (player.CollectingDone)
                    {
                        gameState = GameState.Normal;
                        playerUI.BlinkButton(SlotGameBarButton2.Start, true);
                        if (PlayerAccount.Instance.Trial)
                            AdMobInterstitial.ShowAd();
                    }
                    break;

                case GameState.PayTable:
                    // Keeps the pay-table button disabled while the table is open. Start, Collect,
                    // Gamble, Autostart and Back close it by calling ShowPayTable(false).
                    playerUI.EnableButton(SlotGameBarButton2.Paytable, false);
                    break;

                case GameState.MenuLoading:
                    {
                        DisableControlsFull();
                        // Waits for the menu's content, then dims the background, shows the dialog
                        // and switches to Menu.
                        if (!menuDialog.IsLoading)
                        {
                            bkLightWheel.Opacity = 0.85f;
                            bkLightWheel.FadeInTransition(TimeSpan.FromMilliseconds(200));
                            menuDialog.Show();
                            gameState = GameState.Menu;
                        }
                    }
                    break;

                case GameState.Menu:
                    DisableControlsFull();
                    break;
            }

            // Reached only when no case above has returned, so child updates are skipped during
            // the waiting frames of the loading, feature and refill states.
            base.Update(gameTime);
        }

        protected void UpdateButtons()
        {
            // done collects the shared preconditions for the bet, pay-table and settings buttons:
            // no count-up running, pay table not animating, player able to play, and the pay table
            // not loading.
            bool done = player.CollectingDone 
                && !payTableScreen.InTransition 
                && player.CanPlay && !GameStateIs(GameState.PayTableLoading);

            // Because && binds tighter than ||, Start is enabled whenever the reels are in the
            // Animation state, whatever the other conditions, so a running win animation can
            // always be skipped.
            playerUI.EnableButton(SlotGameBarButton2.Start,     player.CanPlay
                                                            && done
                                                            && !autoStart 
                                                            && !GameStateIs(GameState.FeatureStart)
                                                            && !GameStateIs(GameState.FeatureRetrigger) 
                                                            || slotMachine.SlotState == SlotMachineState.Animation);
            // StartSkip always matches Start, since SwitchButtons shows one or the other in the
            // same slot.
            playerUI.EnableButton(SlotGameBarButton2.StartSkip, playerUI.ButtonIsEnabled(SlotGameBarButton2.Start));
            playerUI.EnableButton(SlotGameBarButton2.BetInc,    done 
                                                            && player.Logic.PunkteKonto > 0 
                                                            && !autoStart 
                                                            && player.Logic.CanIncBet()
                                                            && !feature);
            playerUI.EnableButton(SlotGameBarButton2.BetDec,    done 
                                                            && player.Logic.PunkteKonto > 0 
                                                            && !autoStart 
                                                            && player.Logic.CanDecBet()
                                                            && !feature);
            playerUI.EnableButton(SlotGameBarButton2.Paytable,  done 
                                                            && !autoStart 
                                                            && !payTableScreen.InTransition
                                                            && !feature
                                                            && !GameStateIs(GameState.Choose));
            playerUI.EnableButton(SlotGameBarButton2.Autostart, !feature);
            playerUI.EnableButton(SlotGameBarButton2.Gamble,    GameStateIs(GameState.Choose));
            // Settings opens only when the screen is idle: no spin, no count-up, no feature and
            // state Normal.
            btnSettings.Enabled = !gameStarted && done && !feature && GameStateIs(GameState.Normal);

            // This overrides the enable above, so Autostart also stays off while a win is still
            // being counted.
            if (!player.CollectingDone || this.feature)
                playerUI.EnableButton(SlotGameBarButton2.Autostart, false);
        }
        /// <summary>
        /// Leaves Autostart and StartSkip alone, so states such as ladder loading, feature start
        /// and exiting can still show their current autoplay state. DisableControlsFull below also
        /// turns those two off.
        /// </summary>
        protected void DisableControls()
        {
            playerUI.EnableButton(SlotGameBarButton2.Start,     false);
            playerUI.EnableButton(SlotGameBarButton2.BetInc,    false);
            playerUI.EnableButton(SlotGameBarButton2.BetDec,    false);
            playerUI.EnableButton(SlotGameBarButton2.Gamble,    false);
            playerUI.EnableButton(SlotGameBarButton2.Paytable,  false);
            playerUI.EnableButton(SlotGameBarButton2.Collect,   false);
        }

        protected void DisableControlsFull()
        {
            playerUI.EnableButton(SlotGameBarButton2.Start, false);
            playerUI.EnableButton(SlotGameBarButton2.BetInc, false);
            playerUI.EnableButton(SlotGameBarButton2.BetDec, false);
            playerUI.EnableButton(SlotGameBarButton2.Gamble, false);
            playerUI.EnableButton(SlotGameBarButton2.Paytable, false);
            playerUI.EnableButton(SlotGameBarButton2.Collect, false);
            playerUI.EnableButton(SlotGameBarButton2.Autostart, false);
            playerUI.EnableButton(SlotGameBarButton2.StartSkip, false);
        }
       /// <summary>
       /// Ignored while the pay table is animating. Opening it gives it focus and dims the
       /// background. Closing it restores oldGameState and returns focus to this screen.
       /// </summary>
       internal void ShowPayTable(bool value)
        {
            if (payTableScreen.InTransition)
                return;

            if (value)
            {
                gameState = GameState.PayTable;
                SwitchButtons();

                payTableScreen.SetFocus();
                payTableScreen.ShowPayTable();
                bkLight.FadeInTransition(TimeSpan.FromMilliseconds(200));

            }
            else
            {
                payTableScreen.HidePaytable();
                gameState = oldGameState;
                SwitchButtons();
                bkLight.FadeOutTransition(TimeSpan.FromMilliseconds(200));
                SetFocus();
            }

            // Keeps the bar's pay-table button pressed while the table is open.
            playerUI.DownButton(SlotGameBarButton2.Paytable, value);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }

        public override void AddedToManager()
        {
            // Registers the screen's own children together with the effect widgets owned by
            // slotMachine (Glows, Coins, Winshine, Fireworks), which the screen adds to the
            // manager itself.
            manager.AddWidget(slotMachine);
            manager.AddWidget(bkLight);
            manager.AddWidget(player);
            manager.AddWidget(slotMachine.Glows);
            manager.AddWidget(slotMachine.Coins);
            manager.AddWidget(slotMachine.Winshine);
            manager.AddWidget(playerUI);
            manager.AddWidget(coinsGlowOverlay);
            manager.AddWidget(slotMachine.Fireworks);
            manager.AddWidget(btnSettings);
            manager.AddWidget(bkLightWheel);
            manager.AddWidget(dialogbox);
            manager.AddWidget(ladder);
            manager.AddWidget(payTableScreen);
            manager.AddWidget(particlesTouch);
            manager.AddWidget(playerNotifier);
            manager.AddWidget(featureSplash);
            manager.AddWidget(menuDialog);

            base.AddedToManager();
        }
        

        public override void RemovedFromManager()
        {
            // Removes the same eighteen widgets that AddedToManager registered.
            manager.RemoveWidget(particlesTouch);
            manager.RemoveWidget(btnSettings);
            manager.RemoveWidget(ladder);
            manager.RemoveWidget(slotMachine.Glows);
            manager.RemoveWidget(slotMachine.Coins);
            manager.RemoveWidget(slotMachine.Fireworks);
            manager.RemoveWidget(slotMachine.Winshine);
            manager.RemoveWidget(bkLightWheel);
            manager.RemoveWidget(bkLight);
            manager.RemoveWidget(slotMachine);
            manager.RemoveWidget(player);
            manager.RemoveWidget(payTableScreen);
            manager.RemoveWidget(dialogbox);
            manager.RemoveWidget(playerUI);
            manager.RemoveWidget(playerNotifier);
            manager.RemoveWidget(featureSplash);
            manager.RemoveWidget(coinsGlowOverlay);
            
            manager.RemoveWidget(menuDialog);
            base.RemovedFromManager();
        }

        protected override void DoInitWidget()
        {
            base.DoInitWidget();

            // Loads the balance from the account, then gives the player its button bar and
            // refreshes the bet display.
            player.Logic.SyncWithAccount();
            player.PlayerUI = playerUI;
            player.ActionUpdateEinsatz();

        }



        public override void FadeInTransition(TimeSpan time)
        {
            // Only the reels, the player, the bar and the settings button fade with the screen.
            // Dialogs, lights and overlays keep their own transitions.
            slotMachine.FadeInTransition(time);
            player.FadeInTransition(time);
            playerUI.FadeInTransition(time);
            btnSettings.FadeInTransition(time);
            base.FadeInTransition(time);
        }

        public override void FadeOutTransition(TimeSpan time)
        {
            slotMachine.FadeOutTransition(time);
            player.FadeOutTransition(time);
            playerUI.FadeOutTransition(time);
            btnSettings.FadeOutTransition(time);
            base.FadeOutTransition(time);
        }

        /// <summary>
        /// Chooses which buttons the bar shows for the current state, then makes Collect and Gamble
        /// blink where a choice is pending.
        /// </summary>
        protected void SwitchButtons()
        {
            switch (gameState)
            {
                case GameState.Normal:
                case GameState.GambleCards:
                    {
                        // While the reels are starting, spinning or playing the win-line intro,
                        // and throughout the feature, the first slot shows StartSkip instead of
                        // Start.
                        bool stopmode = (slotMachine.SlotState == SlotMachineState.Spinning) ||
                                        (slotMachine.SlotState == SlotMachineState.Starting) ||
                                        (slotMachine.SlotState == SlotMachineState.WinlineIntro) ||
                                        feature;
                        // The last slot shows Stop while autoplay is on outside the feature, and
                        // Autostart otherwise.
                        playerUI.SwitchButton(  stopmode      ? SlotGameBarButton2.StartSkip : SlotGameBarButton2.Start,
                                                SlotGameBarButton2.BetInc, SlotGameBarButton2.BetDec,
                                                SlotGameBarButton2.Paytable,
                                                autoStart&&!feature ? SlotGameBarButton2.Stop : SlotGameBarButton2.Autostart);
                    }
                    break;

                case GameState.Choose:
                    // After a win that is not collected at once, the bar offers Collect and Gamble
                    // in place of Start and Autostart.
                    playerUI.SwitchButton(  SlotGameBarButton2.Collect, 
                                            SlotGameBarButton2.Gamble,
                                            SlotGameBarButton2.BetInc, 
                                            SlotGameBarButton2.BetDec,
                                            SlotGameBarButton2.Paytable);
                    break;
            }

            switch (gameState)
            {
                case GameState.Choose:
                    this.playerUI.BlinkButton(SlotGameBarButton2.Collect, true);
                    this.playerUI.BlinkButton(SlotGameBarButton2.Gamble, true);
                    break;

                case GameState.GambleCards:
                    this.playerUI.BlinkButton(SlotGameBarButton2.Collect, true);
                    this.playerUI.BlinkButton(SlotGameBarButton2.Gamble, true);
                    break;
            }
        }

        protected bool GameStateIs(GameState state)
        {
            return gameState == state;
        }

        protected void AbortWinAnimation()
        {
            playerUI.AbortAnimation();
            // Passing autoStart lets the reel machine know whether autoplay will continue after
            // the aborted animation.
            slotMachine.AbortWinAnimation(autoStart);
        }

        protected void AbortGewinnbuchung()
        {
            // Stops a running count-up and clears collecting, so Update's completion step (zeroing
            // the win, sending credits, bonus check) does not run for it.
            if (collecting)
            {
                collecting = false;
                player.ActionAbortUpdatePunkteKonto();
            }
        }

        /// <summary>
        /// The response depends on the reel state. During a win animation it aborts the animation
        /// if the reels allow it. While spinning it stops the reels. While starting or finished it
        /// does nothing. When Ready it may begin a new spin.
        /// </summary>
        protected void StartButtonClick()
        {
            switch (slotMachine.SlotState)
            {
                default:
                    {
                        return;
                    }
                case SlotMachineState.Animation:
                    {
                        if (slotMachine.CanStop)
                        {
                            AbortWinAnimation();
                            playerUI.EnableButton(SlotGameBarButton2.Start, false);
                        }
                        return;
                    }
                case SlotMachineState.Spinning:
                    {
                        slotMachine.Stop();
                        break;
                    }
                case SlotMachineState.Starting:
                case SlotMachineState.Finished:
                    return;
                case SlotMachineState.Ready:
                    {
                        // Closing the pay table restores oldGameState, so a table opened from
                        // Normal lets the spin below start in the same click.
                        if (GameStateIs(GameState.PayTable))
                        {
                            ShowPayTable(false);
                        }

                        // A collect count-up still running from the previous round is cut short
                        // before the next bet is taken.
                        AbortGewinnbuchung();

                        // A new spin needs no round in progress, a player able to play and the
                        // Normal state. The bet, pay-table and gamble buttons are locked until
                        // DoOnSlotmachineFinished resolves the spin.
                        if (!gameStarted && player.CanPlay && GameStateIs(GameState.Normal))
                        {
                            btnSettings.Enabled = false;
                            slotMachine.StopWinAnimation();
                            player.ActionStartGame(feature);
                            slotMachine.Start();
                            SwitchButtons();
                            playerUI.EnableButton(SlotGameBarButton2.BetInc, false);
                            playerUI.EnableButton(SlotGameBarButton2.BetDec, false);
                            playerUI.EnableButton(SlotGameBarButton2.Paytable, false);
                            playerUI.EnableButton(SlotGameBarButton2.Gamble, false);
                            playerUI.BlinkButton(SlotGameBarButton2.StartSkip, true);
                            gameStarted = true;
                            slotFinished = false;
                        }
                        playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_luck");
                        UpdateFreeGamesText();
                        break;
                    }
            }
        }

        protected void BetButtonClick(bool increase)
        {
            // Changing the bet also cuts a running count-up short. Bets only change in Normal or
            // with the pay table open, and then the old win lines and animation are cleared.
            this.AbortGewinnbuchung();
            if (GameStateIs(GameState.Normal) ||
                GameStateIs(GameState.PayTable))
            {
                player.ActionBetUpdate(increase);
                slotMachine.StopWinAnimation();
                manager.SoundManager.PlaySoundNew("changebet");
                slotMachine.PayLines.Reset();
            }
            // With the pay table open, it is refreshed so its values match the new bet.
            if (GameStateIs(GameState.PayTable))
                payTableScreen.UpdatePayTable();
        }

        protected void CollectButtonClick()
        {
            if (GameStateIs(GameState.PayTable))
            {
                ShowPayTable(false);
            }
            Collect(false);
        }

        /// <summary>
        /// The state-specific part runs first: Choose stops the wait music, and GambleCards books
        /// the ladder's Punkte as the win and dims the wheel light. Then PerformCollect starts the
        /// count-up and the round ends in Normal.
        /// </summary>
        protected void Collect(bool delayed)
        {
            switch (gameState)
            {
                case GameState.Choose:
                    {
                        manager.SoundManager.StopMusic("musicloopwait");

                        break;
                    }

                case GameState.GambleCards:
                    player.ActionPunkteGewinn(ladder.Punkte, false);
                    bkLightWheel.FadeOutTransition(TimeSpan.FromMilliseconds(200));
                    break;
            }

            PerformCollect();
            gameState = GameState.Normal;
            gameStarted = false;
            SwitchButtons();
            playerUI.BlinkButton(SlotGameBarButton2.Start, true);
        }

        protected void GambleCardsButtonClick()
        {
            // Inside the ladder, Gamble means another ladder step. Otherwise it closes the pay
            // table, stops the win animation and wait music, and begins loading the ladder; Update
            // starts it once loading ends.
            if (GameStateIs(GameState.GambleCards))
            {
                ladder.Push();
            }
            else
            {
                if (GameStateIs(GameState.PayTable))
                    ShowPayTable(false);

                slotMachine.StopWinAnimation();
                manager.SoundManager.StopMusic("musicloopwait");
                DisableControls();
                gameState = GameState.GambleCardsLoading;
                ladder.BeginLoading();
            }
        }

        /// <summary>
        /// Toggles autoplay. showmessage adds the on/off notifier and silent suppresses the button
        /// sound. Feature code calls it with silent set to switch autoplay on and off around
        /// dialogs.
        /// </summary>
        protected void AutoStartButtonClick(bool showmessage, bool silent)
        {
            this.autoStart = !this.autoStart;
            playerUI.DownButton(SlotGameBarButton2.Autostart, autoStart);
            if (this.autoStart)
            {
                if (GameStateIs(GameState.PayTable))
                {
                    ShowPayTable(false);
                }
                if (!silent)
                    manager.SoundManager.PlaySound("buttonAutoPlayOn", false);
                // Turning autoplay on between spins arms the AutoStart timer. Outside the feature,
                // it also collects a win still waiting in Choose, so autoplay can continue.
                if (slotFinished)
                {
                    manager.Timer.StartTimer("AutoStart");
                    if (player.Logic.PunkteGewinn > 0 && !feature)
                        CollectButtonClick();
                }
            }
            else
            {
                if (!silent)
                    manager.SoundManager.PlaySound("buttonAutoPlayOff", false);
                // When autoplay is switched off with no spin running, the bar shows Autostart
                // again straight away. During a spin, the disabled Stop button stays until the
                // round ends and SwitchButtons runs.
                if (!this.gameStarted)
                {
                    playerUI.SwitchButton(SlotGameBarButton2.Stop, false);
                    playerUI.SwitchButton(SlotGameBarButton2.Autostart, true);
                }
            }
            slotMachine.AutoStart = this.autoStart;
            // During the feature, only slotMachine.AutoStart changes; the bar's Stop and Autostart
            // buttons and the notifier are left unchanged.
            if (feature)
                return;
            if (this.autoStart)
            {
                playerUI.SwitchButton(SlotGameBarButton2.Autostart, false);
                playerUI.SwitchButton(SlotGameBarButton2.Stop, true);
                playerUI.DownButton(SlotGameBarButton2.Stop, true);
                playerUI.EnableButton(SlotGameBarButton2.Stop, true);
            }
            else
            {
                if (gameStarted)
                    playerUI.EnableButton(SlotGameBarButton2.Stop, false);
            }
            if (showmessage)
            {
                playerNotifier.Show(MultiLanguageSupport.GetLocalizedString(this.autoStart ? "autostart_on" : "autostart_off"), TimeSpan.FromMilliseconds(1000));
            }
        }

        protected void PayTableButtonClick(object sender, EventArgs e)
        {
            manager.SoundManager.PlaySoundNew("click");
            // The first press saves the state and starts loading the table. Update shows it later.
            // A press while the table is open evaluates ShowPayTable(!true), which closes it.
            if (!GameStateIs(GameState.PayTable))
            {
                slotMachine.StopWinAnimation();
                oldGameState = gameState;
                gameState = GameState.PayTableLoading;
                payTableScreen.StartLoading();
            }
            else
            {
                ShowPayTable(!GameStateIs(GameState.PayTable));
            }
        }


        //------------------------------------------------------------------
        private void playerUI_OnButtonClick(object sender, SlotGameBarEventArgs2 e)
        {
            // Routes bar clicks. Start and StartSkip share one handler, and Autostart and Stop
            // both toggle autoplay with the notifier shown.
            switch (e.Button)
            {
                case SlotGameBarButton2.Start:
                case SlotGameBarButton2.StartSkip:
                {
                    StartButtonClick();
                    break;
                }
                case SlotGameBarButton2.BetInc:
                {
                    BetButtonClick(true);
                    break;
                }
                case SlotGameBarButton2.BetDec:
                {
                    BetButtonClick(false);
                    break;
                }
                case SlotGameBarButton2.Collect:
                {
                    CollectButtonClick();
                    break;
                }
                case SlotGameBarButton2.Gamble:
                {
                    GambleCardsButtonClick();
                    break;
                }
                case SlotGameBarButton2.Paytable:
                {
                    PayTableButtonClick(this, EventArgs.Empty);
                    break;
                }
                case SlotGameBarButton2.Autostart:
                case SlotGameBarButton2.Stop:
                {
                    this.AutoStartButtonClick(true, false);
                    break;
                }
            }
        }


        protected void DoOnSlotmachineLineWin(object sender, WinLineEventArgs args)
        {
            // Shows the line number and payout of each winning line as the reel machine presents
            // it.
            playerUI.UpdateLinePays(args.Line.Line, args.Line.LinePayout, false);
        }

        protected void DoOnSlotMachineStartWinning(object sender, EventArgs args)
        {
            // The total win is booked together with the win-animation length from WinLineHelper.
            // In Normal, Start and StartSkip are enabled so the player can skip the presentation.
            int win = slotMachine.PayLines.CalcTotalWin();
            float duration = WinLineHelper.WinAnimationDuration(slotMachine.PayLines);
            player.ActionPunkteGewinn(win, duration);
            playerUI.UpdateGamePays(win);

            if (gameState == GameState.Normal)
            {
                playerUI.EnableButton(SlotGameBarButton2.Start, true);
                playerUI.EnableButton(SlotGameBarButton2.StartSkip, true);
                playerUI.BlinkButton(SlotGameBarButton2.StartSkip, true);
            }
        }

        /// <summary>
        /// Resolves a finished spin. In the base game, three or more scatters hand off to
        /// CheckBonusGame and return. Feature spins check for a retrigger or the end. Base-game
        /// wins either collect at once or wait in Choose.
        /// </summary>
        protected void DoOnSlotmachineFinished(object sender, EventArgs args)
        {
            // During the feature with three or more scatters, the buttons are left alone because
            // CheckBonusGame's retrigger path sets them.
            if (!feature || (slotMachine.PayLines.ScatterCount <= 2) )
                SwitchButtons();

            if (!autoStart && !feature && gameState == GameState.Normal && slotMachine.ScatterCount < 3)
            {
                playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gameover");
            }

            if (!feature)
            {
                // Clearing gameStarted first lets the feature flow run. If CheckBonusGame has
                // started the feature, nothing else here applies and slotFinished stays false.
                if (slotMachine.ScatterCount > 2)
                {
                    gameStarted = false;
                    CheckBonusGame();
                    if (feature)
                        return;
                }
            }

            switch (gameState)
            {
                case GameState.Normal:
                    // Free-spin wins stay in PunkteGewinn and are collected at FeatureEnd. A spin
                    // only resumes the feature loop and lets CheckBonusGame decide whether the
                    // feature retriggers or ends.
                    if (feature)
                    {
                        if (feature
                            && loop_Position > TimeSpan.Zero
                            && slotMachine.ScatterCount < 3)
                        {
                            manager.SoundManager.PlaySong("feature_loop", true, 0.4f, loop_Position);
                            loop_Position = TimeSpan.Zero;
                        }
                        gameStarted = false;
                        UpdateButtons();
                        if (!autoStart)
                            playerUI.BlinkButton(SlotGameBarButton2.Start, true);

                        CheckBonusGame();
                        return;
                    }

                    if (player.Logic.PunkteGewinn > 0)
                    {
                        // A win collects immediately under autoplay or when it exceeds 12000; for
                        // example 15000 goes straight to Collect, while 5000 without autoplay
                        // enters Choose with the wait music.
                        if (autoStart|| player.Logic.PunkteGewinn > 12000)
                        {
                            gameState = GameState.Normal;            
                            Collect(autoStart);
                        }
                        else
                        {
                            manager.SoundManager.PlayMusic("musicloopwait",true);
                            gameState = GameState.Choose;
                            playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gamble");
                            
                        }
                        SwitchButtons();
                    }
                    else
                    {
                        // A spin with no win ends the round here, and the Start button blinks
                        // unless autoplay will respin.
                        player.ActionUpdatePunkteKonto(false);
                        gameStarted = false;
                        if (!autoStart)
                            playerUI.BlinkButton(SlotGameBarButton2.Start, true);

                        CheckBonusGame();
                    }

                    // --- prepare switch ---
                    if (gameState != GameState.Choose && !feature)
                    {
                        playerUI.SwitchButton(SlotGameBarButton2.Stop, autoStart);
                        playerUI.SwitchButton(SlotGameBarButton2.Autostart, !autoStart);
                    }
                    break;

                case GameState.Choose:
                case GameState.PayTable:
                    // Spins finishing while the player is choosing or viewing the pay table keep
                    // the wait music playing.
                    manager.SoundManager.PlayMusic("musicloopwait",true);
                    break;
            }
            slotFinished = true;
        }
        
        

        protected void DoOnSlotMachineWin(object sender, EventArgs args)
        {
            // More than two scatters means the feature text. A Freispiele count of zero or less
            // marks a first trigger, and anything above marks a retrigger.
            if (slotMachine.PayLines.ScatterCount > 2)
            {
                if (player.Logic.Freispiele <= 0)
                    playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_feature");
                else
                    playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_feature_retrigger");
            }
            else
            {
                playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_win");
            }
        }


        protected void DoAfterSlotMachineWin(object sender, EventArgs args)
        {
        }

        protected void DoCardGameLoose(object sender, EventArgs args)
        {
            // A lost gamble discards the pending win and refreshes the bet display. AfterLoose
            // then closes the ladder.
            player.ActionPunkteGewinn(0, false);
            player.ActionUpdateEinsatz();
            playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gameover");
        }

        protected void DoCardGameAfterLoose(object sender, EventArgs args)
        {
            // Runs after the loss presentation: the ladder stops, the round ends and the screen
            // returns to Normal with Start blinking.
            ladder.Stop();
            gameStarted = false;
            gameState = GameState.Normal;
            SwitchButtons();
            playerUI.BlinkButton(SlotGameBarButton2.Start, true);
            bkLightWheel.FadeOutTransition(TimeSpan.FromMilliseconds(200));
        }

        protected void ExitLadderGame()
        {
            // Back inside the ladder collects whatever the ladder allows. Either way the wheel
            // light fades and the idle status returns.
            if (ladder.CanCollect)
            {
                CollectButtonClick();
            }
            else
            {
                playerUI.BlinkButton(SlotGameBarButton2.Start, true);
            }
            player.ActionUpdateEinsatz();
            bkLightWheel.FadeOutTransition(TimeSpan.FromMilliseconds(200));
            playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gameover");
        }

        protected void PerformCollect()
        {
            // Starts counting PunkteGewinn into the balance. The collecting flag lets Update
            // finish the collect once player.CollectingDone is true.
            manager.SoundManager.PlaySound("collect2",false);

            player.ActionUpdatePunkteKonto(false);
            collecting = true;
        }

        public void StartParticlesTouch(Vector2 touch)
        {
            // A touch at the origin is ignored. Otherwise the glitter starts at that point and
            // fades in over 100 ms.
            if (!touch.Equals(Vector2.Zero))
            {
                particlesTouch.StartTouch(touch);
                particlesTouch.FadeInTransition(TimeSpan.FromMilliseconds(100));
            }
        }

        protected bool CheckMenu()
        {
            return false;
        }

        protected void menu_OnClose(object sender, EventArgs e)
        {
            player.UpdatePunkteKonto(PlayerAccount.Instance.Punktekonto);

            if (gameState == GameState.Normal && PlayerAccount.Instance.Punktekonto > 0)
            {
                playerUI.BlinkButton(SlotGameBarButton2.Start, true);
            }
        }

        /// <summary>
        /// Handles the feature transitions. With three or more scatters outside the feature, it
        /// triggers the feature. Inside the feature, it either ends it once no free games remain or
        /// adds spins on a retrigger.
        /// </summary>
        protected void CheckBonusGame()
        {
            if (!feature && slotMachine.ScatterCount >= 3 )
            {
                // Autoplay is switched off silently so FeatureStart can switch it back on for the
                // free spins.
                if (this.autoStart)
                {
                    AutoStartButtonClick(false, true);
                }
                
                slotMachine.Feature = true;

                // The free-spin count comes from OddsTable for the scatter count and is copied
                // into FreispieleTotal and the logic's Freispiele.
                slotMachine.FreeGames = OddsTable.FreeSpins(slotMachine.ScatterCount);
                player.Logic.FreispieleTotal = slotMachine.FreeGames;
                player.Logic.UpdateFreispiele(slotMachine.FreeGames);
                this.feature = true;
                // The flag is cleared before the load is queued, so FeatureStart waits for this
                // load rather than an earlier one.
                featureContentLoaded = false;
                playerUI.UpdateLinePays(0, 0, false);
                playerUI.UpdateGamePays(0);
                slotMachine.StopWinAnimation();
                dialogbox.ScatterCount = slotMachine.ScatterCount;

                gameState = GameState.FeatureStartAnimation;
                featureSplash.FadeInTransition(TimeSpan.FromMilliseconds(600));
                manager.Timer.StartTimer("feature_wait", TimeSpan.FromMilliseconds(1000));

                // The assets load in the background while the splash fades in and the 1 s
                // feature_wait runs.
                AsyncLoadFeatureContent();
            }
            else
            {
                if (feature)
                {   
                    // The feature ends only once no free games remain and the last spin did not
                    // land three scatters, so a final-spin retrigger still adds spins.
                    if ((slotMachine.FreeGames <= 0) && slotMachine.ScatterCount < 3)
                    {
                        slotMachine.StopWinAnimation();

                        dialogbox.FeatureGewinn = player.Logic.PunkteGewinn;

                        gameState = GameState.FeatureEnd;
                        manager.SoundManager.FadeOutSong(true, false, 0, TimeSpan.FromMilliseconds(400));
                        manager.SoundManager.PlayMusic("feature_end",false);
                        
                        AutoStartButtonClick(false, true);
                        // The state ends as FeatureEndWait. Update waits out the 4 s timer while
                        // the dialog shows either the total feature win or, with no win, the
                        // number of spins played.
                        gameState = GameState.FeatureEndWait;
                        if (player.Logic.PunkteGewinn > 0)
                        {
                            slotMachine.DialogBox.PunkteGewinn = player.Logic.PunkteGewinn;
                            slotMachine.DialogBox.Show(FeatureDlgType.Win);
                        }
                        else
                        {
                            slotMachine.DialogBox.FreeSpins = player.Logic.FreispieleTotal;
                            slotMachine.DialogBox.Show(FeatureDlgType.End);
                            
                        }

                        manager.Timer.StartTimer("feature_wait", TimeSpan.FromSeconds(4));

                        manager.SoundManager.StopSong();
                    }
                    else
                    {
                        if (slotMachine.ScatterCount >= 3)
                        {
                            // A retrigger adds OddsTable.RetriggerFreeSpins to the remaining games
                            // and the total. Autoplay is toggled off during the 4 s dialog, and
                            // StartSkip is disabled until FeatureRetrigger resumes play.
                            int free = OddsTable.RetriggerFreeSpins(slotMachine.ScatterCount);
                            AutoStartButtonClick(false, true);
                            slotMachine.FreeGames += free;
                            player.Logic.FreispieleTotal += free;
                            player.Logic.UpdateFreispiele(free);
                            slotMachine.StopWinAnimation();
                            gameState = GameState.FeatureRetrigger;
                            slotMachine.DialogBox.FreeSpins = free;
                            slotMachine.DialogBox.Show(FeatureDlgType.Retrigger);
                            manager.Timer.StartTimer("feature_wait", TimeSpan.FromSeconds(4));
                            manager.SoundManager.FadeOutSong(false, true, 0.2f, TimeSpan.FromMilliseconds(300));
                            manager.SoundManager.PlayMusic("feature_retrigger",false);
                            UpdateFreeGamesText();
                            playerUI.EnableButton(SlotGameBarButton2.StartSkip, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread and loads everything into the feature content manager.
        /// featureContentLoaded is set last, so Update only proceeds once every asset is in place.
        /// </summary>
        protected void LoadFeatureContent(object stateInfo)
        {
            ContentManager content = manager.ContentByName("feature");
            slotMachine.LoadFeatureContent(content);
            dialogbox.ManualLoadContent(content);
            manager.SoundManager.LoadMusic(content, "Games/Aztec/Sounds/Feature/feature_start");
            manager.SoundManager.LoadSong(content, "Games/Aztec/Sounds/Feature/feature_loop");
            manager.SoundManager.LoadMusic(content, "Games/Aztec/Sounds/Feature/feature_end");
            manager.SoundManager.LoadMusic(content, "Games/Aztec/Sounds/Feature/feature_retrigger");
            manager.SoundManager.LoadSound(content, "Games/Aztec/Sounds/Feature/button");
            featureContentLoaded = true;
        }

        protected void UnloadFeatureContent()
        {
            // The sound manager's entries are removed before the feature content manager unloads
            // the assets they refer to. The flag is then cleared and a collection is forced.
            slotMachine.UnloadFeatureContent();
            manager.SoundManager.RemoveMusic("feature_start");
            manager.SoundManager.RemoveSong("feature_loop");
            manager.SoundManager.RemoveMusic("feature_end");
            manager.SoundManager.RemoveMusic("feature_retrigger");
            manager.SoundManager.RemoveSound("button");

            manager.ContentByName("feature").Unload();
            featureContentLoaded = false;
            GC.Collect();
        }

        protected void AsyncLoadFeatureContent()
        {
            // Queued work runs off the game thread; the only result Update reads is the
            // featureContentLoaded flag.
            ThreadPool.QueueUserWorkItem(LoadFeatureContent, null);
        }

        protected void UpdateFreeGamesText()
        {
            // Outside the feature, the free-games display is left untouched.
            if (feature)
            {
                playerUI.UpdateFreeGames(player.Logic.FreispieleGespielt, player.Logic.FreispieleTotal, 0);
                playerUI.FreeGames = true;
            }
        }

        protected void CheckTrialExpired()
        {
            // When the account needs the internet, the menu opens on activation.
            if (PlayerAccount.Instance.InternetIsNeeded)
            {
                ShowMenu();
            }
        }

        public void DoActivated()
        {
            CheckTrialExpired();
        }

        /// <summary>
        /// Deactivation saves the same way as ExitGame, syncing the logic, saving the account and
        /// sending credits, and then forces a collection and waits for finalizers.
        /// </summary>
        public void DoDeactivated()
        {
            player.Logic.SyncToAccount();
            PlayerAccount.Instance.SaveToIsolatedStorage();
            PlayerAccount.Instance.Net_UpdateCredits(true);
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

    }
}
