using System;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Logic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.UI;
using RENNONEX.UI;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.Input;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Popup;
using System.Threading;
using Aztec.Logic;
#if ANDROID

using Color = Microsoft.Xna.Framework.Color;
#else

using Color = System.Drawing.Color;
#endif

namespace Aztec.GameScreens
{
    internal class PayTableHelper
    {
        public static Vector2[] Position = new Vector2[]
        {
            new Vector2(750f, 309f),
            new Vector2(1118f, 309f),
            new Vector2(1483f, 309f),
            new Vector2(750f, 471f),
            new Vector2(1118f, 471f),
            new Vector2(1483f, 471f),
            new Vector2(750f, 633f),
            new Vector2(1118f, 633f),
            new Vector2(1483f, 633f),
            new Vector2(750f, 794f),
            new Vector2(1118f, 794f),
            new Vector2(1483f, 794f)
        };
        public static int[] TextCount = new int[]
        {
            3,
            3,
            3,
            3,
            3,
            3,
            3,
            3,
            3,
            3,
            3,
            3
        };

        public static int[] TextLineOffset = new int[]
        {
            38,
            38,
            38,
            38,
            38,
            38,
            38,
            38,
            38,
            38,
            38,
            38
        };

        public static SlotSymbol[] SymbolMap = new SlotSymbol[]
        {
            SlotSymbol.Wild,
            SlotSymbol.Coins,
            SlotSymbol.Ring,
            SlotSymbol.Bar,
            SlotSymbol.Statue,
            SlotSymbol.Diamond,
            SlotSymbol.Ace,
            SlotSymbol.King,
            SlotSymbol.Queen,
            SlotSymbol.Jack,
            SlotSymbol.Ten,
            SlotSymbol.Nine
        };

        public static Vector2 TextPosition(int symbolIndex)
        {
            return new Vector2(Position[symbolIndex].X, Position[symbolIndex].Y);
        }

        public static string FormatPayout(int payout, SpriteFont font)
        {
            return payout.ToString();
        }

        public static Vector2 TextPosition(int symbolIndex, int row)
        {
            return new Vector2(Position[symbolIndex].X, Position[symbolIndex].Y + row * TextLineOffset[symbolIndex]) + new Vector2(-12.0f, 16.0f);
        }
    }

    public class Widget2HorzSlideTransition : Widget2Transition
    {
        public Widget2 Widget;

        protected float distance;
        protected Vector2 widgetOrigin;

        protected override void DoInitTransition()
        {
            distance = -Widget.Width;
            widgetOrigin = Widget.TopLeft;

            Widget.Visible = true;
        }

        protected override void DoUpdateTransition(Microsoft.Xna.Framework.GameTime gameTime)
        {
            float transFactor = TransitionPosition;

            if (TransitionDirection < 0)
            {
                transFactor = 1.0f - transFactor;
            }

            float distanceFactor = distance * transFactor;

            Widget.TopLeft = new Vector2(widgetOrigin.X - distanceFactor, widgetOrigin.Y);
        }
    }

    internal class PayTableScreen : Widget2
    {
       
        private Texture2D activePage;
        private Texture2D tempPage;

        private PlayerLogic player;
        private SpriteFont font;
        private SpriteFont fontInfo;

        private string[,] text = new string[12, 3];

        private Widget2HorzSlideTransition trans = new Widget2HorzSlideTransition();

        private UISlotGameBarButton2 btnRTG;
        private UISlotGameBarButton2 btnNext;

        private int pageIndex = 0;
        private static bool isLoading = false;
        private bool pageState = false;
        private int loadPageIndex = 0;

        public static bool IsLoading
        {
            get { return isLoading; }
        }

        public PayTableScreen(IWidgetManager manager, IWidget parent, PlayerLogic player)
            : base(manager, parent)
        {
            ManualLoading = true;

            this.player = player;

            Width = 1920;
            Height = 1080;

            TopLeft = new Vector2(0.0f, 0.0f);

            btnRTG = new UISlotGameBarButton2(manager, this);
            btnRTG.Button = SlotGameBarButton2.ReturnToGame;
            btnRTG.TopLeft = new Vector2(45, 955.0f);
            btnRTG.AllowDown = false;
            btnRTG.OnClick += new EventHandler(BtnRTG_OnClick);

            btnNext = new UISlotGameBarButton2(manager, this);
            btnNext.Button = SlotGameBarButton2.NextPage;
            btnNext.TopLeft = new Vector2(1787, 955.0f);
            btnNext.AllowDown = false;
            btnNext.OnClick += new EventHandler(BtnNext_OnClick);

            manager.CreateContent("paytable", "Content");
            manager.CreateContent("paytable_nextpage", "Content");
            manager.CreateContent("paytable_currentpage", "Content");
        }

        private void BtnNext_OnClick(object sender, EventArgs e)
        {
            MoveToNextPage();
        }

        private void BtnRTG_OnClick(object sender, EventArgs e)
        {
            ((GameScreen)Parent).ShowPayTable(false);
        }

        protected override void DoLoadContent(ContentManager content)
        {
            if (CanLoadContent)
            {
                font = content.Load<SpriteFont>("Games/Aztec/Textures/fontpaytable");
                fontInfo = content.Load<SpriteFont>("Gamebar/fontMessage");

                SwitchPage();

                Width = activePage.Width;
                Height = activePage.Height;

                isLoading = false;
                manager.InGameLoading = false;
            }
        }

        public override void UnLoadContent()
        {
            activePage = null;
            tempPage = null;
            font = null;
            fontInfo = null;
            loadPageIndex = 0;

            pageIndex = 0;

            base.UnLoadContent();
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            fontInfo.Spacing = -2f;

            spriteBatch.Begin();

            try
            {
                spriteBatch.Draw(activePage, Position, color);

                if (pageIndex == 0)
                {
                    for (int i = text.GetLowerBound(0); i <= text.GetUpperBound(0); i++)
                    {
                        for (int j = 0; j < PayTableHelper.TextCount[i]; j++)
                        {
                            DrawScore(spriteBatch, i, j, color);
                        }
                    }
                }

                TextHelper.DrawText(spriteBatch, fontInfo, (pageIndex + 1).ToString() + " / 2", Position + new Vector2(manager.ScreenRect.Width / 2, 1040), TextAlignment.taRight, 0.5f, color);
            }
            finally
            {
                spriteBatch.End();
            }
        }

        protected internal override void DoAfterOutTransition()
        {
            ReleaseContent();

            base.DoAfterOutTransition();
        }

        public void StartLoading()
        {
            isLoading = true;
            manager.InGameLoading = true;

            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadLoadingContent));
        }

        protected void SwitchPage()
        {
            ContentManager loader = null;

            if (pageState)
            {
                loader = manager.ContentByName("paytable_currentpage");
                tempPage = loader.Load<Texture2D>("Games/Aztec/Textures/ptp" + (loadPageIndex + 1).ToString() + "_hd");

                activePage = tempPage;
                tempPage = null;

                manager.ContentByName("paytable_nextpage").Unload();
            }
            else
            {
                loader = manager.ContentByName("paytable_nextpage");
                tempPage = loader.Load<Texture2D>("Games/Aztec/Textures/ptp" + (loadPageIndex + 1).ToString() + "_hd");

                activePage = tempPage;
                tempPage = null;

                manager.ContentByName("paytable_currentpage").Unload();
            }

            pageState = !pageState;
            pageIndex = loadPageIndex;
        }

        protected void BeginSwitchPage()
        {
            isLoading = true;
            manager.InGameLoading = true;

            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadSwitchPage));
        }

        protected void ThreadSwitchPage(object stateInfo)
        {
            SwitchPage();

            isLoading = false;
            manager.InGameLoading = false;
        }

        public void ReleaseContent()
        {
            if (isLoaded)
            {
                Visible = false;
                UnLoadContent();

                manager.ContentByName("paytable").Unload();
                manager.ContentByName("paytable_currentpage").Unload();
                manager.ContentByName("paytable_nextpage").Unload();

                System.GC.Collect();
            }
        }

        public void ShowPayTable()
        {
            pageIndex = 0;

            UpdatePayOut(player.Einsatz);

            TopLeft = new Vector2(-Width, 0.0f);
            Visible = true;            

            trans.Widget = this;
            trans.TransitionDirection = 1;
            trans.TransitionTime = TimeSpan.FromMilliseconds(300);

            ExecuteInTransition(trans);
        }

        public void HidePaytable()
        {
            trans.TransitionDirection = -1;

            ExecuteOutTransition(trans);
        }

        public void UpdatePayTable()
        {
            UpdatePayOut(player.Einsatz);
        }

        public void MoveToNextPage()
        {
            if (isLoading)
            {
                return;
            }

            manager.SoundManager.PlaySoundNew("click");

            loadPageIndex = pageIndex;
            loadPageIndex++;

            if (loadPageIndex > 1)
            {
                loadPageIndex = 0;
            }

            BeginSwitchPage();
        }

        protected void UpdatePayOut(float bet)
        {
            for (int i = text.GetLowerBound(0); i <= text.GetUpperBound(0); i++)
            {
                for (int j = 0; j < PayTableHelper.TextCount[i]; j++)
                {
                    int payout = (int)(OddsTable.GetMultiplier(PayTableHelper.SymbolMap[i], 5 - j) * bet);

                    text[i, j] = payout.ToString();
                }
            }
        }

        protected void DrawScore(SpriteBatch batch, int symbolIndex, int row, Color color)
        {
            font.Spacing = -5f;

            TextHelper.DrawTextEx(batch, font, text[symbolIndex, row], PayTableHelper.TextPosition(symbolIndex, row) + Position + new Vector2(5, -1), TextAlignment.taRight, 1.0f, color);
        }
  

        protected void ThreadLoadingContent(object stateInfo)
        {
            ManualLoadContent(manager.ContentByName("paytable"));
        }
    }
}
