using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.RNG;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Timer;
using RENNONEX.Core.Widgets;
using RENNONEX.Logic;

namespace Aztec.Core.Objects
{
    /// <summary>
    /// The gamble ladder. Start(win) slides it in from StartPosition with the steps win, 2*win, 4*win …
    /// up to the first one at or above the gamble limit (PlayerLogic.GambleLimit), a "0" step below
    /// them, and the win lit. Each Push lets the light switch between the next step up and the 0 step
    /// (every SwitchTime, a random 12-19 times); where it stops decides: a win doubles Punkte (on the top
    /// step the ladder only collects), a loss sets Punkte to 0, raises OnLoose and, LooseTime later,
    /// hides the ladder and raises AfterLoose. Its own buttons raise OnClickGamble (the owner then calls
    /// Push) and OnClickCollect (the ladder slides out; Punkte keeps the collected value).
    /// </summary>
    public class Ladder : Widget
    {
        public static readonly TimeSpan SwitchTime = TimeSpan.FromMilliseconds(110);
        public static readonly TimeSpan LooseTime = TimeSpan.FromMilliseconds(1500);
        private static readonly TimeSpan SlideTime = TimeSpan.FromMilliseconds(300);
        private const int PanelWidth = 1042, PlateWidth = 420, ItemHeight = 36, Margin = 24;

        private static volatile bool isLoading;

        private string textureName;
        private Texture2D texture;
        private Texture2D blank;
        private SpriteFont font;
        private LadderItemList items = new LadderItemList();
        private LadderButton btnGamble;
        private LadderButton btnCollect;
        private LadderState state = LadderState.None;
        private PlayerLogic logic = new PlayerLogic();
        private SimpleTimer timer = new SimpleTimer();
        private TimeBasedAnimation slide = new TimeBasedAnimation();
        private Vector2 startPosition;
        private Rectangle panel;
        private int current;
        private int switches;
        private int punkte;
        private bool gameOver;

        public static bool IsLoading
        {
            get { return isLoading; }
        }

        public int Punkte
        {
            get { return punkte; }
        }

        public bool GameOver
        {
            get { return gameOver; }
        }

        public bool CanCollect
        {
            get { return Visible && (state == LadderState.None || state == LadderState.TopWin); }
        }

        public Vector2 StartPosition
        {
            set { startPosition = value; }
        }

        public event EventHandler OnLoose;
        public event EventHandler AfterLoose;
        public event EventHandler OnClickCollect;
        public event EventHandler OnClickGamble;

        public Ladder(IWidgetManager manager, IWidget parent, string textureName)
            : base(manager, parent)
        {
            this.textureName = textureName;
            ManualLoading = true;

            btnGamble = new LadderButton(manager, this);
            btnGamble.ButtonType = LadderButtonType.Gamble;
            btnGamble.OnClick += (s, e) => { if (OnClickGamble != null) OnClickGamble(this, EventArgs.Empty); };

            btnCollect = new LadderButton(manager, this);
            btnCollect.ButtonType = LadderButtonType.Collect;
            btnCollect.OnClick += (s, e) => { if (CanCollect) Collect(true); };
        }

        public void BeginLoading()
        {
            isLoading = true;
            ThreadPool.QueueUserWorkItem(ThreadLoadContent);
        }

        private void ThreadLoadContent(object stateInfo)
        {
            ManualLoadContent(manager.ContentByName("ladder"));
            isLoading = false;
        }

        public void Start(int value)
        {
            items.Clear();
            items.Add(CreateItem(LadderItemType.Playoff, 0));
            for (int i = 0, count = logic.GetGambleTime(value); i <= count; i++)
                items.Add(CreateItem(LadderItemType.Number, value << i));

            current = 1;
            items[current].Hot = true;
            punkte = value;
            gameOver = false;
            state = items.Count == 2 ? LadderState.TopWin : LadderState.None;

            slide.Start(SlideTime, 1);
            FadeInTransition(SlideTime);
            btnGamble.FadeInTransition(SlideTime);
            btnCollect.FadeInTransition(SlideTime);
            UpdateButtons();
        }

        public void Push()
        {
            if (state != LadderState.None || !Visible)
                return;

            state = LadderState.Switch;
            switches = CasinoRNG.GetNumberRange(12, 19);
            timer.Start(SwitchTime);
            UpdateButtons();
        }

        public void Stop()
        {
            state = LadderState.None;
            timer.Stop();
            slide.Stop();
            Visible = false;
            UnLoadContent();
        }

        private LadderItem CreateItem(LadderItemType type, int value)
        {
            LadderItem item = new LadderItem();
            item.ItemType = type;
            item.Value = value;
            item.Height = ItemHeight;
            if (texture != null)
            {
                int w = texture.Width / 2, h = texture.Height / 2, y = type == LadderItemType.Playoff ? h : 0;
                item.SourceRect = new Rectangle(0, y, w, h);
                item.SourceRectHot = new Rectangle(w, y, w, h);
            }
            return item;
        }

        private void Collect(bool raiseEvent)
        {
            state = LadderState.Collect;
            UpdateButtons();
            slide.Start(SlideTime, -1);
            FadeOutTransition(SlideTime);
            btnGamble.FadeOutTransition(SlideTime);
            btnCollect.FadeOutTransition(SlideTime);
            if (raiseEvent && OnClickCollect != null)
                OnClickCollect(this, EventArgs.Empty);
        }

        protected override void DoAfterOutTransition()
        {
            if (state == LadderState.Collect)
                Stop();
            base.DoAfterOutTransition();
        }

        private void UpdateButtons()
        {
            btnGamble.Enabled = state == LadderState.None;
            btnCollect.Enabled = CanCollect;
        }

        private void Switch()
        {
            LadderItem next = items[current + 1];
            next.Hot = !next.Hot;
            items[0].Hot = !next.Hot;
            manager.SoundManager.PlaySound("click", false);

            if (--switches > 0)
            {
                timer.Start(SwitchTime);
                return;
            }

            if (next.Hot)
            {
                items[current].Hot = false;
                current++;
                punkte = next.Value;
                state = current == items.Count - 1 ? LadderState.TopWin : LadderState.None;
                manager.SoundManager.PlaySound("cash", false);
            }
            else
            {
                items[current].Hot = false;
                punkte = 0;
                gameOver = true;
                state = LadderState.GameOver;
                timer.Start(LooseTime);
                if (OnLoose != null)
                    OnLoose(this, EventArgs.Empty);
            }
            UpdateButtons();
        }

        public override void LoadContent(ContentManager content)
        {
            if (CanLoadContent)
            {
                texture = content.Load<Texture2D>(textureName);
                blank = content.Load<Texture2D>("Core/Textures/blank");
                font = content.Load<SpriteFont>("Menu/fontMenu");
                btnGamble.ManualLoadContent(content);
                btnCollect.ManualLoadContent(content);
            }
        }

        public override void UnLoadContent()
        {
            texture = null;
            blank = null;
            font = null;
            btnGamble.UnLoadContent();
            btnCollect.UnLoadContent();
            manager.ContentByName("ladder").Unload();
            base.UnLoadContent();
        }

        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            // the owner has already collected on the back key (GameScreen.ExitLadderGame): just leave
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed && CanCollect)
                Collect(false);

            base.HandleInput(touchState, gestures);
        }

        public override void Update(GameTime gameTime)
        {
            slide.Update(gameTime);
            timer.Update(gameTime);

            if (!timer.Enabled)
            {
                if (state == LadderState.Switch)
                {
                    Switch();
                }
                else if (state == LadderState.GameOver)
                {
                    Stop();
                    if (AfterLoose != null)
                        AfterLoose(this, EventArgs.Empty);
                }
            }

            int height = items.Count * ItemHeight + 2 * Margin;
            Vector2 target = new Vector2(startPosition.X, Math.Max(20, (940 - height) / 2));
            Vector2 position = Vector2.Lerp(startPosition, target, MathHelper.SmoothStep(0, 1, slide.Position));
            panel = new Rectangle((int)position.X, (int)position.Y, PanelWidth, height);
            btnGamble.Position = new Vector2(panel.X + 40, panel.Center.Y - btnGamble.Bounds.Height / 2);
            btnCollect.Position = new Vector2(panel.Right - 40 - btnCollect.Bounds.Width, panel.Center.Y - btnCollect.Bounds.Height / 2);

            btnGamble.Update(gameTime);
            btnCollect.Update(gameTime);
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (texture == null)
                return;

            float alpha = FadeColor.A / 255f;
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                Rectangle frame = panel;
                frame.Inflate(4, 4);
                spriteBatch.Draw(blank, frame, Color.Goldenrod * alpha);
                spriteBatch.Draw(blank, panel, Color.Black * (0.85f * alpha));

                for (int i = 0; i < items.Count; i++)
                {
                    LadderItem item = items[i];
                    Rectangle plate = new Rectangle(panel.Center.X - PlateWidth / 2, panel.Bottom - Margin - (i + 1) * ItemHeight + 2, PlateWidth, ItemHeight - 4);
                    spriteBatch.Draw(texture, plate, item.Hot ? item.SourceRectHot : item.SourceRect, FadeColor);

                    string text = item.Value.ToString();
                    Vector2 size = font.MeasureString(text);
                    float scale = Math.Min(1f, (ItemHeight - 6) / size.Y);
                    spriteBatch.DrawString(font, text, new Vector2(plate.Center.X, plate.Center.Y), (item.Hot ? Color.Black : Color.Gold) * alpha, 0, size / 2, scale, SpriteEffects.None, 0);
                }
            }
            finally
            {
                spriteBatch.End();
            }

            btnGamble.Draw(spriteBatch);
            btnCollect.Draw(spriteBatch);
        }
    }
}
