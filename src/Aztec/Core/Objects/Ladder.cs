/*
 * Runs a double-or-nothing gamble ladder as a widget whose content loads on a worker thread and
 * whose steps are driven from Update. Start builds the list of steps and slides it in. Push arms a
 * timer, and each time that timer expires Update calls Switch, until the random count of toggles
 * runs out. The state field gates every action: gamble is enabled only in None, collect only in
 * None or TopWin, and GameOver waits LooseTime before Update calls Stop. Arrange places each step
 * by its distance from the current one, and that row fixes both its texture rectangle and its
 * offset in Draw.
 */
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
    /// them, and the win lit. It shows 8 steps (texture: 8 rows normal, then 8 rows lit): the 0 step at
    /// the bottom, above it the lit value and the next steps up (the view moves up with each win). Each Push lets the light switch between the next step up and the 0 step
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
        private const int Rows = 8;

        /// <summary>
        /// Static and volatile because a thread-pool thread writes it while the game thread reads
        /// it; every Ladder instance shares this one flag.
        /// </summary>
        private static volatile bool isLoading;

        private string textureName;
        private Texture2D texture;
        private SpriteFont font;
        private LadderItemList items = new LadderItemList();
        private LadderButton btnGamble;
        private LadderButton btnCollect;
        private LadderState state = LadderState.None;
        private PlayerLogic logic = new PlayerLogic();
        private SimpleTimer timer = new SimpleTimer();
        private TimeBasedAnimation slide = new TimeBasedAnimation();
        private Vector2 startPosition;
        private Vector2 position;
        /// <summary>
        /// Height of one step in pixels; it is 60 until LoadContent derives it from the texture.
        /// </summary>
        private int stepHeight = 60;
        /// <summary>
        /// Index in items of the lit step. The 0 step is index 0, so the first number step is 1.
        /// </summary>
        private int current;
        /// <summary>
        /// Toggles left in the running gamble.
        /// </summary>
        private int switches;
        /// <summary>
        /// Value currently held on the ladder; it is 0 after a loss.
        /// </summary>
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
            // Collecting is refused while the light is switching, during the slide-out and after a
            // loss.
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
            // Content comes through BeginLoading, which calls ManualLoadContent on a worker
            // thread.
            ManualLoading = true;

            btnGamble = new LadderButton(manager, this);
            btnGamble.ButtonType = LadderButtonType.Gamble;
            btnGamble.OnClick += (s, e) => { if (OnClickGamble != null) OnClickGamble(this, EventArgs.Empty); };

            btnCollect = new LadderButton(manager, this);
            btnCollect.ButtonType = LadderButtonType.Collect;
            // Collect(true) informs the owner through OnClickCollect; the back-key path uses
            // Collect(false) instead.
            btnCollect.OnClick += (s, e) => { if (CanCollect) Collect(true); };
        }

        public void BeginLoading()
        {
            isLoading = true;
            // IsLoading stays true until ManualLoadContent has returned on the pool thread.
            ThreadPool.QueueUserWorkItem(ThreadLoadContent);
        }

        private void ThreadLoadContent(object stateInfo)
        {
            // Uses its own content manager named "ladder", which UnLoadContent unloads as a whole.
            ManualLoadContent(manager.ContentByName("ladder"));
            isLoading = false;
        }

        public void Start(int value)
        {
            items.Clear();
            // Index 0 is always the 0 step, and number steps follow as value << i. For example,
            // value 5 with GetGambleTime 3 gives 0, 5, 10, 20, 40.
            items.Add(CreateItem(LadderItemType.Playoff, 0));
            for (int i = 0, count = logic.GetGambleTime(value); i <= count; i++)
                items.Add(CreateItem(LadderItemType.Number, value << i));

            // current must be set before Arrange, as every row is placed relative to it.
            current = 1;
            items[current].Hot = true;
            Arrange();
            punkte = value;
            gameOver = false;
            // With a single number step there is nothing to gamble for, so only collecting is
            // possible.
            state = items.Count == 2 ? LadderState.TopWin : LadderState.None;

            // The slide runs toward 1, which Update maps to a move from startPosition to Y 200.
            slide.Start(SlideTime, 1);
            FadeInTransition(SlideTime);
            btnGamble.FadeInTransition(SlideTime);
            btnCollect.FadeInTransition(SlideTime);
            UpdateButtons();
        }

        public void Push()
        {
            // A push while switching, after a loss, on the top step or while hidden is ignored.
            if (state != LadderState.None || !Visible)
                return;

            state = LadderState.Switch;
            // The parity of this count decides the outcome. Starting from the next step unlit, the
            // first toggle lights it, so an odd count ends on the next step and an even count on
            // the 0 step.
            switches = CasinoRNG.GetNumberRange(12, 19);
            // Update calls Switch each time this timer runs out.
            timer.Start(SwitchTime);
            UpdateButtons();
        }

        public void Stop()
        {
            state = LadderState.None;
            timer.Stop();
            slide.Stop();
            Visible = false;
            // Drops the texture, so Draw shows nothing until content is loaded again.
            UnLoadContent();
        }

        private LadderItem CreateItem(LadderItemType type, int value)
        {
            LadderItem item = new LadderItem();
            item.ItemType = type;
            item.Value = value;
            return item;
        }

        // rows from the top of the texture: the 0 step in the last row, the lit value above it, then the steps up
        private void Arrange()
        {
            int width = texture != null ? texture.Width : 0;
            for (int i = 0; i < items.Count; i++)
            {
                // Example with current 3: item 3 gets row 6, item 4 row 5, item 9 row 0 and item
                // 10 row -1, while items 1 and 2 get rows 8 and 7.
                int row = i == 0 ? Rows - 1 : Rows - 2 - (i - current);
                // A zero height hides a step above the top row, or one below the lit step, since
                // only the 0 step may use the bottom row.
                items[i].Height = row >= 0 && (i == 0 || row < Rows - 1) ? stepHeight : 0;
                // The row also sets where Draw puts the step, because Draw offsets by
                // SourceRect.Y. Lit rows sit Rows rows lower in the texture.
                items[i].SourceRect = new Rectangle(0, row * stepHeight, width, stepHeight);
                items[i].SourceRectHot = new Rectangle(0, (Rows + row) * stepHeight, width, stepHeight);
            }
        }

        private void Collect(bool raiseEvent)
        {
            state = LadderState.Collect;
            UpdateButtons();
            // The slide back is paired with a fade-out, and DoAfterOutTransition stops the ladder
            // when that fade ends.
            slide.Start(SlideTime, -1);
            FadeOutTransition(SlideTime);
            btnGamble.FadeOutTransition(SlideTime);
            btnCollect.FadeOutTransition(SlideTime);
            if (raiseEvent && OnClickCollect != null)
                OnClickCollect(this, EventArgs.Empty);
        }

        protected override void DoAfterOutTransition()
        {
            // Only a collect fade-out stops and unloads the ladder; other out-transitions leave it
            // as it is.
            if (state == LadderState.Collect)
                Stop();
            base.DoAfterOutTransition();
        }

        private void UpdateButtons()
        {
            // Gambling is allowed only when idle below the top step.
            btnGamble.Enabled = state == LadderState.None;
            btnCollect.Enabled = CanCollect;
        }

        private void Switch()
        {
            // Only reached in Switch state, which Push enters only below the top step, so current
            // + 1 exists.
            LadderItem next = items[current + 1];
            next.Hot = !next.Hot;
            // The light alternates between the next step and the 0 step; the current step stays
            // lit meanwhile.
            items[0].Hot = !next.Hot;
            manager.SoundManager.PlaySound("click", false);

            if (--switches > 0)
            {
                timer.Start(SwitchTime);
                return;
            }

            // On a win Arrange re-rows every step around the new current, moving the view up by
            // one step.
            if (next.Hot)
            {
                items[current].Hot = false;
                current++;
                punkte = next.Value;
                Arrange();
                // Reaching the last item ends the gambling; only collecting remains.
                state = current == items.Count - 1 ? LadderState.TopWin : LadderState.None;
                manager.SoundManager.PlaySound("cash", false);
            }
            else
            {
                items[current].Hot = false;
                punkte = 0;
                gameOver = true;
                state = LadderState.GameOver;
                // The same timer now counts the pause before Update hides the ladder and raises
                // AfterLoose.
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
                // Half of the texture rows are normal and half are lit, so a 960 pixel texture
                // gives 60 pixel steps.
                stepHeight = texture.Height / (2 * Rows);
                font = content.Load<SpriteFont>("Gamebar/fontStatus");
                btnGamble.ManualLoadContent(content);
                btnCollect.ManualLoadContent(content);
            }
        }

        public override void UnLoadContent()
        {
            texture = null;
            font = null;
            btnGamble.UnLoadContent();
            btnCollect.UnLoadContent();
            manager.ContentByName("ladder").Unload();
            base.UnLoadContent();
        }

        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            if (!Visible)
                return;

            // the owner has already collected on the back key (GameScreen.ExitLadderGame): just leave
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed && CanCollect)
                Collect(false);

            base.HandleInput(touchState, gestures);
        }

        public override void Update(GameTime gameTime)
        {
            slide.Update(gameTime);
            // Both are advanced every frame, and the state checks below act on a timer that has
            // just expired.
            timer.Update(gameTime);

            // In None, TopWin and Collect an idle timer triggers nothing here.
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

            // SmoothStep eases the slide so that it starts and ends slowly.
            position = Vector2.Lerp(startPosition, new Vector2(startPosition.X, 200), MathHelper.SmoothStep(0, 1, slide.Position));
            // The buttons sit 20 pixels below the eight visible steps, and Collect is
            // right-aligned to the texture width.
            float bottom = position.Y + Rows * stepHeight + 20;
            btnGamble.Position = new Vector2(position.X, bottom);
            btnCollect.Position = new Vector2(position.X + (texture != null ? texture.Width : 0) - btnCollect.Bounds.Width, bottom);

            btnGamble.Update(gameTime);
            btnCollect.Update(gameTime);
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Nothing is drawn before loading finishes or after Stop.
            if (texture == null)
                return;

            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                // The top Rows steps of the texture form the unlit background; lit steps are drawn
                // over it.
                spriteBatch.Draw(texture, position, new Rectangle(0, 0, texture.Width, Rows * stepHeight), FadeColor);
                foreach (LadderItem item in items)
                {
                    if (item.Height == 0)
                        continue;
                    Vector2 pos = position + new Vector2(0, item.SourceRect.Y);
                    if (item.Hot)
                        spriteBatch.Draw(texture, pos, item.SourceRectHot, FadeColor);
                    string text = item.Value.ToString();
                    // The value is centred in its step, black on a lit step and gold otherwise,
                    // with its alpha scaled by the widget fade.
                    spriteBatch.DrawString(font, text, pos + new Vector2(item.SourceRect.Width, item.Height) / 2 - font.MeasureString(text) / 2,
                        (item.Hot ? Color.Black : Color.Gold) * (FadeColor.A / 255f));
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
