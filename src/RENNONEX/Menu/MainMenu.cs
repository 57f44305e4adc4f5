/*
 * Drives the slide-in options menu: it lays out sound, music, back, new-game and full-version
 * buttons plus two text panels, animates the panel on and off screen, and reports the outcome
 * through OnShow, OnHide, OnCloseMenu and OnNewGame. Content comes from a dedicated "menu" content
 * manager, loaded on a thread-pool thread by BeginLoading and released when the hide animation
 * ends. Show and Hide set the starting position and state; DoUpdate then advances a small state
 * machine each frame, using a time-based animation for movement and a short timer as a pause
 * between the two legs. Store purchase events switch the layout to a purchased-confirmation view.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Animation;
using RENNONEX.Core.UI2;
using RENNONEX.Core.SpriteBatchExt;
using System.Threading;
using RENNONEX.Core.Logic;
using RENNONEX.Core.Store;
using Android.Content;
using Android.Net;

namespace RENNONEX.Menu
{
    public class MainMenuDialog:Widget2
    {
        Texture2D texture;
        
        /// <summary>
        /// Set by Show; until then DoUpdate and DoDraw do nothing.
        /// </summary>
        bool enabled = false;
        /// <summary>
        /// Animation stage: 0 and 1 slide in, 2 and 3 slide out, 4 finishes hiding, -1 is idle.
        /// </summary>
        int _state = -1;
        TimeBasedAnimation animation = new TimeBasedAnimation();
        RENNONEX.Core.Timer.SimpleTimer timer = new RENNONEX.Core.Timer.SimpleTimer();

        MainMenuButton btnNewGame;
        MainMenuButton btnSound;
        MainMenuButton btnMusic;
        MainMenuButton btnBack;
        MainMenuButton btnFullversion;
        RENNONEX.Core.UI2.Button btnFacebook;

        SimpleText textPurchased;
        SimpleText textExpired;

        bool canclose = true;

        #region public 
        public event EventHandler OnShow;
        public event EventHandler OnHide;
        public event EventHandler OnCloseMenu;
        public event EventHandler OnNewGame;
        

        public bool InAnimation { get { return animation.Enabled; } }
        public bool CanClose { get { return canclose; } }

        public volatile bool IsLoading = false;
        #endregion
        /// <summary>
        /// Content is loaded manually, so the caller must use BeginLoading before showing; the
        /// subscription to the static StoreManager.OnPurchased event keeps it tied to the store
        /// events.
        /// </summary>
        public MainMenuDialog(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            manager.CreateContent("menu", "Content");
            ManualLoading = true;
            CreateControls();

            StoreManager.OnPurchased += new EventHandler<RENNONEX.Core.Store.PurchasedEventArgs>(StoreManager_OnPurchased);
        }

        protected override void DoLoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            texture = content.Load<Texture2D>("Menu/menudlg");
        }

        /// <summary>
        /// Releases the whole "menu" content manager, not just this texture, and forces a garbage
        /// collection so the memory is returned right away.
        /// </summary>
        public override void UnLoadContent()
        {
            texture = null;
            manager.ContentByName("menu").Unload();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            
            base.UnLoadContent();
        }

        protected override void DoUpdate(Microsoft.Xna.Framework.GameTime gameTime)
        {
            if (enabled)
            {
                switch (_state)
                {
                    // First leg of the slide-in: from y 871 up to 120 over the 200 ms started by
                    // Show, then a 40 ms pause is armed before the next leg.
                    case 0:
                        if (UpdateAnimation(gameTime))
                        {
                            TopLeft = new Vector2(0, MathHelper.SmoothStep(871, 120, animation.Position));
                        }
                        else
                        {
                            TopLeft = new Vector2(0, 120);

                            animation.Start(TimeSpan.FromMilliseconds(100), 1);
                            _state = 1;

                            timer.Start(TimeSpan.FromMilliseconds(40));
                        }
                        break;
                    case 1:
                        // Until the timer expires the animation is not updated and the panel holds
                        // at y 120.
                        if (CheckTimer(gameTime))
                        {
                            // Settles from 120 down to 160 over 100 ms; reaching 160 ends the
                            // sequence and raises OnShow.
                            if (UpdateAnimation(gameTime))
                            {
                                TopLeft = new Vector2(0, MathHelper.SmoothStep(120, 160, animation.Position));
                            }
                            else
                            {
                                TopLeft = new Vector2(0, 160);
                                _state = -1;
                                if (OnShow != null) OnShow(this, EventArgs.Empty);
                            }
                        }
                        break;
                    // Hide first lifts the panel from 160 to 120, then arms a 90 ms pause and a
                    // 150 ms slide down off-screen to 871.
                    case 2:
                        if (UpdateAnimation(gameTime))
                        {
                            TopLeft = new Vector2(0, MathHelper.SmoothStep(160, 120, animation.Position));
                        }
                        else
                        {
                            TopLeft = new Vector2(0, 120);

                            animation.Start(TimeSpan.FromMilliseconds(150), 1);
                            timer.Start(TimeSpan.FromMilliseconds(90));
                            
                            _state = 3;
                        }
                        break;
                    case 3:
                        if (CheckTimer(gameTime))
                        {
                            if (UpdateAnimation(gameTime))
                            {
                                TopLeft = new Vector2(0, MathHelper.SmoothStep(120, 871, animation.Position));
                            }
                            else
                            {
                                _state = 4;
                            }
                        }
                        break;
                    // The hide sequence ends by making the widget invisible and unloading its
                    // content before raising OnHide, so a new Show needs the content loaded again.
                    case 4:
                        _state = -1;
                        Visible = false;
                        UnLoadContent();
                        if (OnHide != null) OnHide(this, EventArgs.Empty);
                        break;
                }
            }
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            if (enabled)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null);
                try
                {
                    // The background spans the full screen width and keeps the texture's own
                    // height.
                    spriteBatch.Draw(texture, new Rectangle((int)Position.X, (int)Position.Y, manager.ScreenRect.Width, texture.Height), color);
                }
                finally
                {
                    spriteBatch.End();
                }
            }
        }

        /// <summary>
        /// IsLoading is volatile so the game thread sees it return to false once the worker
        /// finishes ManualLoadContent.
        /// </summary>
        public void BeginLoading()
        {

            IsLoading = true;
            ThreadPool.QueueUserWorkItem(ThreadLoadContent);
        }

        protected void ThreadLoadContent(object state)
        {
            ManualLoadContent(manager.ContentByName("menu"));
            IsLoading = false;
        }

        /// <summary>
        /// Layout is rebuilt before each showing so captions and trial state are current; the panel
        /// starts below the screen at y 871.
        /// </summary>
        public void Show()
        {
            UpdateControls();

            TopLeft = new Vector2(0, 871);
            animation.Start(TimeSpan.FromMilliseconds(200), 1);
            _state = 0;
            enabled = true;
            Visible = true;
        }

        /// <summary>
        /// Starts the out animation from stage 2; the panel stays drawn until stage 4.
        /// </summary>
        public void Hide()
        {
            Visible = true;
            animation.Start(TimeSpan.FromMilliseconds(100), 1);
            _state = 2;
        }

        protected bool UpdateAnimation(GameTime gameTime)
        {
            animation.Update(gameTime);
            return animation.Enabled;
        }

        /// <summary>
        /// True once the timer has run out, i.e. when the pause is over.
        /// </summary>
        protected bool CheckTimer(GameTime gameTime)
        {
            timer.Update(gameTime);
            return !timer.Enabled;
        }

        /// <summary>
        /// Positions of the menu buttons are assigned later in UpdateControls; only the Facebook
        /// button gets a fixed spot here.
        /// </summary>
        protected void CreateControls()
        {

            btnNewGame = new MainMenuButton(manager, this);
            btnNewGame.Visible = false;
            btnNewGame.OnClick += new EventHandler(btnNewGame_OnClick);

            btnSound = new MainMenuButton(manager, this);
            btnSound.Visible = true;
            btnSound.OnClick += new EventHandler(btnSound_OnClick);
            

            btnMusic = new MainMenuButton(manager, this);
            btnMusic.Visible = true;
            btnMusic.OnClick += new EventHandler(btnMusic_OnClick);
            

            btnBack = new MainMenuButton(manager, this);
            btnBack.Visible = true;
            btnBack.OnClick += new EventHandler(btnBack_OnClick);
            


            btnFullversion = new MainMenuButton(manager, this);
            btnFullversion.Visible = true;
            btnFullversion.OnClick += new EventHandler(btnFullversion_OnClick);

            btnFacebook = new Core.UI2.Button(manager, this, "Menu/btnFacebook", false);
            btnFacebook.Visible = true;
            btnFacebook.OnClick += new EventHandler(btnFacebook_OnClick);
            btnFacebook.TopLeft = new Vector2(1775, 348);

            textPurchased = new Core.UI2.SimpleText(manager, this);
            textPurchased.FontName = "Menu/fontMenu";
            textPurchased.Alignment = RENNONEX.Core.UI2.TextAlignment.taCenter;
            textPurchased.TextColor = Color.White;
            textPurchased.Spacing = -5;
            textPurchased.Visible = false;

            textExpired = new Core.UI2.SimpleText(manager, this);
            textExpired.FontName = "Menu/fontMenu";
            textExpired.Alignment = RENNONEX.Core.UI2.TextAlignment.taCenter;
            textExpired.TextColor = Color.White;
            textExpired.Spacing = -5;
            textExpired.Visible = false;
        }

        protected void UpdateControls()
        {
            // Buttons are stacked 80 pixels apart starting at y 83; the new-game slot is only
            // consumed outside trial mode. Outside trial: new game 83, sound 163, music 243, back
            // 323; in trial: sound 83, music 163, back 243, full version 323.
            int pos = 110 - 27;
            btnNewGame.Visible = !PlayerAccount.Instance.Trial;
            btnNewGame.Caption = RENNONEX.Core.Localization.MultiLanguageSupport.GetLocalizedString("menu_newgame");
            btnNewGame.TopLeft = new Vector2(manager.ScreenRect.Width / 2, pos);
            
            if (!PlayerAccount.Instance.Trial) pos += 80;

            btnSound.Visible = true;
            btnSound.Caption = RENNONEX.Core.Logic.GameSettings.SoundOn ? RENNONEX.Core.Localization.MultiLanguageSupport.GetLocalizedString("menu_sound_on") : RENNONEX.Core.Localization.MultiLanguageSupport.GetLocalizedString("menu_sound_off");
            btnSound.TopLeft = new Vector2(manager.ScreenRect.Width / 2, pos);
            pos += 80;

            btnMusic.Visible = true;
            btnMusic.Caption = RENNONEX.Core.Logic.GameSettings.MusicOn ? RENNONEX.Core.Localization.MultiLanguageSupport.GetLocalizedString("menu_music_on") : RENNONEX.Core.Localization.MultiLanguageSupport.GetLocalizedString("menu_music_off");
            btnMusic.TopLeft = new Vector2(manager.ScreenRect.Width / 2, pos);
            pos += 80;

            btnBack.Visible = true;
            btnBack.Caption = RENNONEX.Core.Localization.MultiLanguageSupport.GetLocalizedString("menu_back");
            btnBack.TopLeft = new Vector2(manager.ScreenRect.Width / 2, pos);
            pos += 80;

            btnFullversion.Caption = RENNONEX.Core.Localization.MultiLanguageSupport.GetLocalizedString("menu_fullversion");
            btnFullversion.Visible = PlayerAccount.Instance.Trial;
            btnFullversion.TopLeft = new Vector2(manager.ScreenRect.Width / 2, pos);
            // The purchase button is greyed out when the store is not available.
            btnFullversion.Enabled = RENNONEX.Core.Store.StoreManager.Available;

            textPurchased.Visible = false;
            textExpired.Visible = false;


            // Closing is allowed by default; the expired and offline layouts turn it off.
            canclose = true;

            // When an internet connection is required, the normal layout is replaced by the
            // offline message, which hides the back button and blocks closing.
            if (PlayerAccount.Instance.InternetIsNeeded)
            {
               
                SwitchNoConnectionControls();
            }
        }

        protected void PlayMenuSound()
        {
            manager.SoundManager.PlaySoundNew("click");
        }

        /// <summary>
        /// After a purchase only the confirmation text and the back button remain, with closing
        /// allowed again.
        /// </summary>
        protected void SwitchPurchasedControls()
        {
            btnFullversion.Visible = false;
            btnMusic.Visible = false;
            btnSound.Visible = false;

            textExpired.Visible = false;

            textPurchased.Lines = Core.Localization.MultiLanguageSupport.GetLocalizedStringList("menu_purchase_complete");
            textPurchased.Multiline = true;
            textPurchased.Visible = true;
            textPurchased.TopLeft = new Vector2(manager.ScreenRect.Width / 2, 105);

            btnBack.Visible = true;
            btnBack.TopLeft = new Vector2(manager.ScreenRect.Width / 2, 325);
            canclose = true;
        }

        /// <summary>
        /// Shows the expired message with only the purchase button, so the user cannot leave the
        /// menu without buying.
        /// </summary>
        protected void SwitchExpiredControls()
        {
            btnMusic.Visible = false;
            btnSound.Visible = false;

            btnBack.Visible = false;

            textExpired.Lines = Core.Localization.MultiLanguageSupport.GetLocalizedStringList("menu_expired");
            textExpired.Multiline = true;
            textExpired.Visible = true;
            textExpired.TopLeft = new Vector2(manager.ScreenRect.Width / 2, 105);

            btnFullversion.Caption = Core.Localization.MultiLanguageSupport.GetLocalizedString("menu_purchase");
            btnFullversion.TopLeft = new Vector2(manager.ScreenRect.Width / 2, 325);
            btnFullversion.Enabled = RENNONEX.Core.Store.StoreManager.Available;

            canclose = false;
        }

        /// <summary>
        /// Same layout as the expired view but with the offline message text.
        /// </summary>
        protected void SwitchNoConnectionControls()
        {
            btnMusic.Visible = false;
            btnSound.Visible = false;

            btnBack.Visible = false;

            textExpired.Lines = Core.Localization.MultiLanguageSupport.GetLocalizedStringList("menu_offline");
            textExpired.Multiline = true;
            textExpired.Visible = true;
            textExpired.TopLeft = new Vector2(manager.ScreenRect.Width / 2, 105);

            btnFullversion.Caption = Core.Localization.MultiLanguageSupport.GetLocalizedString("menu_purchase");
            btnFullversion.TopLeft = new Vector2(manager.ScreenRect.Width / 2, 325);
            btnFullversion.Enabled = RENNONEX.Core.Store.StoreManager.Available;

            canclose = false;
        }
        #region Events Handlers
        private void btnFullversion_OnClick(object sender, EventArgs e)
        {
            PlayMenuSound();

            RENNONEX.Core.Store.StoreManager.PurchaseFullversion();
        }

        void btnBack_OnClick(object sender, EventArgs e)
        {
            if (OnCloseMenu != null) OnCloseMenu(this, EventArgs.Empty);

            PlayMenuSound();
        }

        /// <summary>
        /// Flips the setting, applies it to the sound manager, then rebuilds the layout so the
        /// caption shows the new state; UpdateControls also resets any special view to the normal
        /// or offline layout.
        /// </summary>
        void btnMusic_OnClick(object sender, EventArgs e)
        {
            GameSettings.MusicOn = !GameSettings.MusicOn;
            manager.SoundManager.MusicOn = GameSettings.MusicOn;

            UpdateControls();
            PlayMenuSound();
        }

        void btnSound_OnClick(object sender, EventArgs e)
        {
            GameSettings.SoundOn = !GameSettings.SoundOn;
            manager.SoundManager.SoundOn = GameSettings.SoundOn;

            UpdateControls();
            PlayMenuSound();
        }

        void btnNewGame_OnClick(object sender, EventArgs e)
        {
            PlayMenuSound();
            if (OnNewGame != null) OnNewGame(this, EventArgs.Empty);
        }

        /// <summary>
        /// Opens the external page through an Android view intent on the game's activity.
        /// </summary>
        void btnFacebook_OnClick(object sender, EventArgs e)
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse("http://www.facebook.com/ExampleSlotStudio");
            Android.Content.Intent intent = new Intent(Intent.ActionView, uri);
            Game.Activity.StartActivity(intent);
        }

        /// <summary>
        /// Raised by the store, so this can switch the layout even while the menu is idle.
        /// </summary>
        void StoreManager_OnPurchased(object sender, PurchasedEventArgs e)
        {
            SwitchPurchasedControls();
            manager.SoundManager.PlaySound("cash", false);
        }
        #endregion
    }
}
