/*
 * Sets up and runs the slot game on top of a widget manager: the constructor creates the graphics
 * device manager and widget manager and hooks their loading events, and Initialize sets a
 * 1920x1080 virtual resolution, touch gestures and English strings, creates named content
 * managers, loads the player account and adds a hidden game screen under a loading screen. When
 * the widget manager reports loading complete, the game screen fades in, and Update later closes
 * the loading screen, unloads its content and focuses the game screen. For trial accounts an
 * interstitial ad is shown once both the loading screen has faded out and the store has
 * initialized, whichever finishes last. Draw renders either straight to the back buffer or through
 * a virtual-resolution render target.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

using RENNONEX.Core;
using RENNONEX.Core.Input;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Store;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Localization;
using RENNONEX.Core.Logic;
using RENNONEX.Menu;
using RENNONEX.Core.AdNetworks;
using RENNONEX.Core.AdNetworks.AdMob;

namespace Aztec
{
    /// <summary>
    /// Game host: owns the widget manager component, the two top-level screens and the optional
    /// render target.
    /// </summary>
    public class SlotmachineGame : Game
    {
        GraphicsDeviceManager graphics;

        RENNONEX.Core.Interfaces.IWidgetManager widgetManager;
        internal RenderTarget2D _renderTarget;
        /// <summary>
        /// Fixed at false, so LoadContent creates no render target and Draw takes the direct path;
        /// both must stay in step if this changes.
        /// </summary>
        private bool _useRenderTarget = false;
        SpriteBatch spriteBatch = null;

        private LoadingScreen loadingScreen;
        private GameScreens.GameScreen gamescreen;
        /// <summary>
        /// Set when the loading screen finishes before the store has initialized, so
        /// StoreManager_OnInitialized knows to show the ad it missed.
        /// </summary>
        private bool _showAd = false;

        public SlotmachineGame()
            : base()
        {
            graphics = new GraphicsDeviceManager(this);

            graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;
            graphics.IsFullScreen = true;

            Content.RootDirectory = "Content";

            // MonoGame sleeps this long between frames while the game is inactive, limiting work
            // in the background.
            InactiveSleepTime = TimeSpan.FromSeconds(1);

            // Created in the constructor so the loading handlers are attached before Initialize
            // registers the manager as a component and loading can start.
            widgetManager = WidgetManager.CreateInstance(this, "Content");
            widgetManager.OnLoadingComplete += new EventHandler(OnLoadingComplete);
            widgetManager.OnLoadingThread += new EventHandler(OnLoadingThread);
            widgetManager.SoundManager.OnLoading += new EventHandler<RENNONEX.Core.Interfaces.SoundManagerLoadingArgs>(SoundManager_OnLoading);
        }

        /// <summary>
        /// Registers the game's sounds only when the sound manager is not loading directly, using
        /// the "default" content manager. The same asset is registered under several names
        /// (scatterreelrun1 to 10, reelstop1 to 9) through the alias argument, so each name can be
        /// requested on its own.
        /// </summary>
        void SoundManager_OnLoading (object sender, RENNONEX.Core.Interfaces.SoundManagerLoadingArgs e)
        {
            if (!e.LoadDirect)
            {
                ContentManager c = widgetManager.ContentByName("default");
                //Loading sounds
                e.SoundManager.LoadMusic(c, "Games/Aztec/Sounds/reelrun");
                e.SoundManager.LoadMusic(c, "Games/Aztec/Sounds/scatterreelrun", "scatterreelrun1");
                e.SoundManager.LoadMusic(c, "Games/Aztec/Sounds/scatterreelrun", "scatterreelrun3");
                e.SoundManager.LoadMusic(c, "Games/Aztec/Sounds/scatterreelrun", "scatterreelrun5");
                e.SoundManager.LoadMusic(c, "Games/Aztec/Sounds/scatterreelrun", "scatterreelrun6");
                e.SoundManager.LoadMusic(c, "Games/Aztec/Sounds/scatterreelrun", "scatterreelrun8");
                e.SoundManager.LoadMusic(c, "Games/Aztec/Sounds/scatterreelrun", "scatterreelrun10");
                e.SoundManager.LoadMusic(c, "Games/Aztec/Sounds/teaser1");
                e.SoundManager.LoadMusic(c, "Games/Aztec/Sounds/teaser2");
                e.SoundManager.LoadMusic(c, "Games/Aztec/Sounds/wildmove");
                e.SoundManager.LoadMusic(c, "Games/Aztec/Sounds/mystery");
                e.SoundManager.LoadSound(c, "Games/Aztec/Sounds/reelstop");
                e.SoundManager.LoadSoundAs(c, "Games/Aztec/Sounds/reelstop", "reelstop1");
                e.SoundManager.LoadSoundAs(c, "Games/Aztec/Sounds/reelstop", "reelstop2");
                e.SoundManager.LoadSoundAs(c, "Games/Aztec/Sounds/reelstop", "reelstop3");
                e.SoundManager.LoadSoundAs(c, "Games/Aztec/Sounds/reelstop", "reelstop4");
                e.SoundManager.LoadSoundAs(c, "Games/Aztec/Sounds/reelstop", "reelstop5");
                e.SoundManager.LoadSoundAs(c, "Games/Aztec/Sounds/reelstop", "reelstop6");
                e.SoundManager.LoadSoundAs(c, "Games/Aztec/Sounds/reelstop", "reelstop7");
                e.SoundManager.LoadSoundAs(c, "Games/Aztec/Sounds/reelstop", "reelstop8");
                e.SoundManager.LoadSoundAs(c, "Games/Aztec/Sounds/reelstop", "reelstop9");
                e.SoundManager.LoadSound(c, "Core/Sounds/changebet");
                e.SoundManager.LoadSound(c, "Core/Sounds/collect2");
                e.SoundManager.LoadSound(c, "Core/Sounds/cash");
                e.SoundManager.LoadSound(c, "Core/Sounds/click");
                e.SoundManager.LoadSound(c, "Core/Sounds/buttonAutoPlayOn");
                e.SoundManager.LoadSound(c, "Core/Sounds/buttonAutoPlayOff");
                e.SoundManager.LoadMusic(c, "Games/Aztec/Sounds/wildteaser");
                e.SoundManager.LoadSound(c, "Core/Sounds/Click");
            }
        }

        /// <summary>
        /// Base runs first, then the game screen is told; the null check covers activation before
        /// Initialize has built it.
        /// </summary>
        protected override void OnActivated (object sender, EventArgs args)
        {
            base.OnActivated(sender, args);
            if (gamescreen != null) gamescreen.DoActivated();
        }

        protected override void OnDeactivated (object sender, EventArgs args)
        {
            base.OnDeactivated(sender, args);
            if (gamescreen != null) gamescreen.DoDeactivated();
        }

        protected override void Initialize()
        {
            // All layout uses this 1920x1080 virtual space; LoadContent sizes the render target
            // from the resulting VirtualWidth and VirtualHeight.
            SpriteBatchExtension.Init(GraphicsDevice, 1920, 1080);

            TouchPanel.EnabledGestures = GestureType.Tap | GestureType.Flick | GestureType.VerticalDrag;

            TouchPanel.EnableMouseGestures = true;
            TouchPanel.EnableMouseTouchPoint = true;

            IsMouseVisible = true;

            InitMultiLanguageSupport();
			
			// As a component, the widget manager is updated and drawn by base.Update and
			// base.Draw.
			Components.Add(widgetManager);

			// Named content managers; "startscreen" is unloaded by name in Update once the loading
			// screen closes.
			widgetManager.CreateContent ("startscreen", "Content");
			widgetManager.CreateContent ("menu", "Content");
			widgetManager.CreateContent ("winanimation", "Content");
			widgetManager.CreateContent ("feature", "Content");
			widgetManager.CreateContent ("ladder", "Content");

            PlayerAccount.Instance.LoadFromIsolatedStorage();

			// Stays invisible until OnLoadingComplete fades it in over 200 ms.
			gamescreen = new GameScreens.GameScreen (widgetManager, null);
			gamescreen.Visible = false;
			
			// Load start screen after initial loading.
			loadingScreen = new LoadingScreen(widgetManager, null);
            loadingScreen.ContentName = "startscreen";
            // The ad decision is deferred to this handler, which runs once the loading screen has
            // faded out.
            loadingScreen.AfterOutTransition += loadingScreen_AfterOutTransition;
            loadingScreen.FadeInTransition(TimeSpan.FromSeconds(1));
			
			widgetManager.AddWidget (gamescreen);
            widgetManager.AddWidget(loadingScreen);

            // Covers the other order: the store finishing after the loading screen is gone.
            StoreManager.OnInitialized += new EventHandler(StoreManager_OnInitialized);
			
			base.Initialize();
        }

        /// <summary>
        /// Shows the ad only if the loading screen already finished and set _showAd while the store
        /// was not ready.
        /// </summary>
        void StoreManager_OnInitialized(object sender, System.EventArgs e)
        {
            if(PlayerAccount.Instance.Trial && _showAd) AdMobInterstitial.ShowAd();
        }

        /// <summary>
        /// If the store is ready and the account is a trial, the ad is shown now; otherwise _showAd
        /// is set and StoreManager_OnInitialized shows it later if the account is still a trial.
        /// </summary>
        private void loadingScreen_AfterOutTransition(object sender, EventArgs e)
        {
            if(StoreManager.Initialized && PlayerAccount.Instance.Trial) AdMobInterstitial.ShowAd();
            else _showAd = true;
        }

        /// <summary>
        /// The render target matches the virtual resolution and uses the back buffer format and the
        /// same depth-stencil format requested in the constructor.
        /// </summary>
        protected override void LoadContent()
        {       
            if (_useRenderTarget)
            {
                _renderTarget = new RenderTarget2D(GraphicsDevice, SpriteBatchExtension.VirtualWidth, SpriteBatchExtension.VirtualHeight, false, GraphicsDevice.PresentationParameters.BackBufferFormat, graphics.PreferredDepthStencilFormat);
            }
            spriteBatch = new SpriteBatch(GraphicsDevice);
        }

        /// <summary>
        /// Mirrors LoadContent: the render target is disposed only in render-target mode, while the
        /// sprite batch is always disposed.
        /// </summary>
        protected override void UnloadContent()
        {
            if (_useRenderTarget)
            {
                _renderTarget.Dispose();
                _renderTarget = null;
            }
            spriteBatch.Dispose();
            spriteBatch = null;
        }

        protected override void Update(GameTime gameTime)
        {
            // Player account state advances every frame, before widgets update in base.Update.
            PlayerAccount.Instance.Update (gameTime);

            // Runs once: after loading completes and the loading screen allows closing, it exits
            // immediately, its content is unloaded and the field is nulled so the condition fails
            // from then on.
            if (loadingComplete && loadingScreen != null && loadingScreen.CanClose)
            {
                loadingScreen.ExitWidget(false, true, TimeSpan.Zero);
                widgetManager.ContentByName("startscreen").Unload();
                loadingScreen = null;                
                widgetManager.FocusWidget(gamescreen);
			}	

            base.Update(gameTime);
        }
        
        /// <summary>
        /// Set by OnLoadingComplete and read by Update to close the loading screen.
        /// </summary>
        bool loadingComplete = false;
        protected void OnLoadingComplete (object src, EventArgs e)
        {
            loadingComplete = true;
			gamescreen.FadeInTransition(TimeSpan.FromMilliseconds (200));
        }

        /// <summary>
        /// Raised by the widget manager's OnLoadingThread event; performs the network login during
        /// loading.
        /// </summary>
        protected void OnLoadingThread (object sender, EventArgs e)
        {
            PlayerAccount.Instance.Net_Login ();
        }

        /// <summary>
        /// In render-target mode, scaling is turned off so widgets draw into the target at virtual
        /// size, then the target is drawn scaled to the window. In direct mode, the extension
        /// scales each draw and the back buffer is cleared to black first.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            if (_useRenderTarget)
            {
                SpriteBatchExtension.Enabled = false;
                if (_renderTarget != null)
                {
                    GraphicsDevice.SetRenderTarget(_renderTarget);
                    GraphicsDevice.Clear(Color.Transparent);
                }
                else
                {
                    GraphicsDevice.Clear(Color.Black);
                }
            } else {
                SpriteBatchExtension.Enabled = true;
                SpriteBatchExtension.ResetViewPort();
                GraphicsDevice.Clear(Color.Black);
            }
            base.Draw(gameTime);

            if (_useRenderTarget)
            {
                if (_renderTarget != null)
                {
                    GraphicsDevice.SetRenderTarget(null);
                }
                SpriteBatchExtension.ResetViewPort();
                GraphicsDevice.Clear(Color.Black);

                // Draw the rendertarget scaled to the window
                SpriteBatchExtension.Enabled = true;
                SpriteBatchExtension.Begin(spriteBatch);
                // The finally block always ends the batch and turns scaling back off, so a throw
                // here cannot leave the batch open for the next frame.
                try
                {
                    spriteBatch.Draw(_renderTarget, Vector2.Zero, Color.White);
                }
                finally
                {
                    spriteBatch.End();
                    SpriteBatchExtension.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Registers English text by key; {0} and {1} are format placeholders filled by whoever
        /// looks the string up.
        /// </summary>
        protected void InitMultiLanguageSupport()
        {
            MultiLanguageSupport.Initialize();
            MultiLanguageSupport.AddLocalizedString("en", "autostart_on", "AUTOSPIN ACTIVATED");
            MultiLanguageSupport.AddLocalizedString("en", "autostart_off", "AUTOSPIN DEACTIVATED");
            MultiLanguageSupport.AddLocalizedString("en", "linepays", "Line {0} pays = {1}");
            MultiLanguageSupport.AddLocalizedString("en", "scatterpays", "Scatter pays = {0}");
            MultiLanguageSupport.AddLocalizedString("en", "gamepays", "Game pays = {0} Credits");
            MultiLanguageSupport.AddLocalizedString("en", "status_gameover", "Game Over - Start new game");
            MultiLanguageSupport.AddLocalizedString("en", "status_gamble", "Game Over - Gamble or take win");
            MultiLanguageSupport.AddLocalizedString("en", "status_win", "WINNER!");
            MultiLanguageSupport.AddLocalizedString("en", "status_luck", "GOOD LUCK!");
            MultiLanguageSupport.AddLocalizedString("en", "status_feature", "YOU HAVE WON THE FEATURE!");
            MultiLanguageSupport.AddLocalizedString("en", "status_feature_retrigger", "FEATURE RETRIGGERED!");
            MultiLanguageSupport.AddLocalizedString("en", "status_feature_end", "Feature completed!");

            MultiLanguageSupport.AddLocalizedString("en", "gamepays_feature", "Bonus Game pays = {0} Credits");

            MultiLanguageSupport.AddLocalizedString("en", "winline_pays", "Payed on {0} Lines!");

            MultiLanguageSupport.AddLocalizedString("en", "menu_sound_on", "SOUND ON");
            MultiLanguageSupport.AddLocalizedString("en", "menu_sound_off", "SOUND OFF");
            MultiLanguageSupport.AddLocalizedString("en", "menu_music_on", "MUSIC ON");
            MultiLanguageSupport.AddLocalizedString("en", "menu_music_off", "MUSIC OFF");
            MultiLanguageSupport.AddLocalizedString("en", "menu_back", "EXIT GAME");
            MultiLanguageSupport.AddLocalizedString("en", "menu_fullversion", "REMOVE ADS");
            MultiLanguageSupport.AddLocalizedString("en", "menu_purchase", "PURCHASE");
            MultiLanguageSupport.AddLocalizedString("en", "menu_newgame", "NEW GAME");
            MultiLanguageSupport.AddLocalizedString("en", "menu_purchase_complete", "THANK YOU!\nPurchase completed!");
            MultiLanguageSupport.AddLocalizedString("en", "menu_offline", "FREE VERSION\nAn Internet connection\nis required!");
        }
    }
}
