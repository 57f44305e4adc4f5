// Placeholder content generator: writes every asset the game loads (ASSETS.md) under src/Content, sized and framed
// as the code draws them. Run from the repository root: dotnet run --project tools/ContentGen [outDir]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ContentGen;

/// <summary>
/// Main writes each asset through Xnb under Xnb.Root; the helpers below build the images it passes
/// in.
/// </summary>
static class Program
{
    // SlotSymbol order (src/Aztec/Logic/enums.cs): one colour and one name per frame of the symbols sheet
    static readonly string[] Names = { "Mystery", "Wild", "Diamond", "Ring", "Bar", "Statue", "Ace", "King", "Queen", "Jack",
        "Ten", "Nine", "Scatter1", "Scatter2", "Coins", "Bk", "Teaser", "Scatter", "Mystery1", "Mystery2" };
    /// <summary>
    /// Parallel to Names: each index is a SlotSymbol value and gives that symbol's cell colour.
    /// </summary>
    static readonly int[] Colors = { 0x8E24AA, 0xFFC400, 0x00E5FF, 0xFF6D00, 0x795548, 0x9E9E9E, 0xE53935, 0x1E63E5, 0xD81B60, 0x2E7D32,
        0x00897B, 0x3949AB, 0xFFFF00, 0xFF9E80, 0xC6FF00, 0x37474F, 0xF5F5F5, 0xB2FF59, 0xF48FB1, 0x80DEEA };

    const string AT = "Games/Aztec/Textures/", AS = "Games/Aztec/Symbols/";

    static uint White => Img.C(0xFFFFFF);

    /// <summary>
    /// Halves each channel and adds 0x80. The mask clears each channel's low bit so the shift does
    /// not carry into the next channel, e.g. 0x2E7D32 → 0x2E7C32 &gt;&gt; 1 = 0x173E19, + 0x808080
    /// = 0x97BE99.
    /// </summary>
    static int Light(int rgb) => ((rgb & 0xFEFEFE) >> 1) + 0x808080;

    /// <summary>
    /// Index 15 is drawn as an unlabelled cell; every other cell shows its name and its index
    /// number.
    /// </summary>
    static Img Symbol(int i) => i == 15 ? Img.Panel(222, 188, Colors[i], null) // Bk: the empty slot behind an animated symbol
        : Img.Panel(222, 188, Colors[i], Names[i], 40).Text(i.ToString(), 20, 22, 18, Img.Ink(Img.C(Colors[i])));

    static Img Stack(params Img[] parts)
    {
        // Stacks the parts top to bottom in argument order, each at x 0, on one new image large
        // enough for all of them.
        var im = new Img(parts.Max(p => p.W), parts.Sum(p => p.H));
        int y = 0;
        foreach (var p in parts) { im.Blit(p, 0, y); y += p.H; }
        return im;
    }

    // Animation sheet: frames alternate between two shades of one labelled cell.
    static void Anim(string name, int frames, int w, int h, int rgb, string label)
    {
        var f = new int[frames];
        // Frame list 0, 1, 0, 1, …; e.g. 5 frames give 0, 1, 0, 1, 0, indexes into the two shades.
        for (int i = 0; i < frames; i++) f[i] = i % 2;
        Xnb.Sheet(name, new[] { Img.Panel(w, h, rgb, label, 36), Img.Panel(w, h, Light(rgb), label, 36) }, f);
    }

    static Img Digits(int w, int h, int px, int rgb)
    {
        // Ten glyphs side by side, digit d centred at w × d + w / 2; e.g. w 26 puts 3 at x 91.
        var im = new Img(w * 10, h);
        for (int d = 0; d < 10; d++) im.Text(d.ToString(), px, w * d + w / 2, h / 2, Img.C(rgb));
        return im;
    }

    static Img Dialog(int rgb, string title) => Img.Panel(800, 480, rgb, null).Label(title, 0, 20, 800, 160, White, 56);

    static Img States(int w, int h, int rgb, string label) =>
        Stack(Img.Panel(w, h, rgb, label, 20), Img.Panel(w, h, Light(rgb), label, 20), Img.Panel(w, h, 0x616161, label, 20));

    /// <summary>
    /// A 186 × 80 transparent cell with a 136-wide label area starting at x (0, 25 or 50 in the
    /// callers).
    /// </summary>
    static Img Caption(string text, int x) => new Img(186, 80).Label(text, x, 0, 136, 80, White, 30);

    static Img Disc(int d)
    {
        var im = new Img(d, d);
        for (int y = 0; y < d; y++)
            for (int x = 0; x < d; x++)
                if ((2 * x + 1 - d) * (2 * x + 1 - d) + (2 * y + 1 - d) * (2 * y + 1 - d) <= d * d) im.P[y * d + x] = 0xFFFFFFFF;
        return im;
    }

    static Img Winline(int h, bool mirror)
    {
        var im = new Img(960, h);
        // Heights up to 16 give a flat 8 px bar; taller ones give a diagonal 8 px line from corner
        // to corner, which mirror reverses.
        return h <= 16 ? im.Fill(0, 4, 960, 8, White) : im.Line(4, mirror ? h - 5 : 4, 955, mirror ? 4 : h - 5, 8, White);
    }

    static void Main(string[] args)
    {
        // The output root is the first argument, or src/Content when none is given.
        Xnb.Root = args.Length > 0 ? args[0] : "src/Content";

        // --- plain textures ---
        Xnb.Texture("Core/Textures/blank", new Img(4, 4).Fill(0, 0, 4, 4, White));
        Xnb.Texture("Core/Textures/loading", Img.Panel(480, 270, 0x1A237E, "EGYPTIAN DREAMS\nloading...", 32));
        Xnb.Texture("Core/Textures/particlestar", new Img(32, 32).Line(16, 2, 16, 29, 4, White).Line(2, 16, 29, 16, 4, White)
            .Line(7, 7, 24, 24, 2, White).Line(7, 24, 24, 7, 2, White));
        Xnb.Texture("Core/Textures/particleshpere", Disc(64));
        Xnb.Texture("Core/Textures/particlefirework", Disc(16));
        Xnb.Texture("Core/Textures/notifier", Img.Panel(800, 100, 0x212121, null));
        Xnb.Texture(AT + "header", Img.Panel(468, 200, 0x7B5B12, "EGYPTIAN\nDREAMS"));
        var lines = Img.Panel(75, 100, 0x4E342E, "100\nLINES", 24);
        // The same 75 × 100 cell drawn twice side by side.
        Xnb.Texture(AT + "reelwinlines", new Img(150, 100).Blit(lines, 0, 0).Blit(lines, 75, 0));
        Xnb.Texture(AT + "wintext", Stack(Img.Panel(860, 150, 0xFF8F00, "BIG WIN", 96),
            Img.Panel(860, 150, 0xF4511E, "SUPER BIG WIN", 96), Img.Panel(860, 150, 0xD50000, "MEGA BIG WIN", 96)));
        Xnb.Texture(AT + "winshine", Img.Panel(600, 80, 0xFFF59D, "WIN SHINE"));
        Xnb.Texture(AT + "scatterreelrun", Img.Hollow(202, 624, 0xFFEA00, 12));
        Xnb.Texture(AT + "scatterreelrun_colossal", Img.Hollow(116, 1068, 0xFFEA00, 6));
        Xnb.Texture(AT + "reellight", Img.Hollow(222, 188, 0xFFEB3B, 8));
        Xnb.Texture(AT + "scatterlight", Img.Hollow(222, 188, 0x00E5FF, 8));
        Xnb.Texture(AT + "Feature/multiplikator", Img.Panel(300, 150, 0xFFD600, "MULTIPLIER"));
        Xnb.Texture(AT + "Feature/text_bonusreels", Img.Panel(300, 48, 0xAD1457, "BONUS REELS"));
        Xnb.Texture(AS + "symbolmove", Img.Hollow(244, 202, 0x00E676, 8));
        Xnb.Texture("Moon/Textures/winlineInfo", Img.Panel(600, 300, 0x263238, "WIN LINES INFO"));
        var points = new Img(26, 480);
        // Twenty 26 × 24 cells stacked; the first ten and the last ten use different colours, and
        // each group is numbered 1 to 10.
        for (int i = 0; i < 20; i++)
            points.Blit(Img.Panel(26, 24, i < 10 ? 0xFFD54F : 0x5D4037, (i % 10 + 1).ToString(), 16), 0, i * 24);
        Xnb.Texture("Moon/Textures/winlinepoints", points);
        // Heights for winline1 to winline5; winline1 is the flat one and gets no mirrored copy.
        int[] wlh = { 16, 188, 376, 564, 564 };
        for (int i = 0; i < 5; i++)
        {
            Xnb.Texture("Games/Aztec/Winlines/winline" + (i + 1), Winline(wlh[i], false));
            if (i > 0) Xnb.Texture("Games/Aztec/Winlines/winline" + (i + 1) + "_mirror", Winline(wlh[i], true));
        }

        // --- paytable pages (1920x1080, drawn 1:1); page 1 has the 12 payout cells of PayTableHelper ---
        var p1 = Img.Panel(1920, 1080, 0x1B1B2F, null).Label("PAYTABLE   page 1 / 2", 0, 30, 1920, 90, White, 56);
        // Cell k uses column px[k % 3], row py[k / 3] and symbol map[k]; e.g. k 4 is at 1118, 471
        // and shows symbol 5, Statue.
        int[] px = { 750, 1118, 1483 }, py = { 309, 471, 633, 794 }, map = { 1, 14, 3, 4, 5, 2, 6, 7, 8, 9, 10, 11 };
        for (int k = 0; k < 12; k++)
        {
            int x = px[k % 3], y = py[k / 3], s = map[k];
            p1.Box(x - 352, y - 4, 360, 140, White, 2).Fill(x - 346, y + 2, 110, 128, Img.C(Colors[s]))
                .Label(Names[s], x - 346, y + 2, 110, 128, Img.Ink(Img.C(Colors[s])), 24);
            // Three rows labelled 5x, 4x and 3x, 38 px apart.
            for (int j = 0; j < 3; j++) p1.Text((5 - j) + "x", 24, x - 205, y + 30 + 38 * j, White);
        }
        Xnb.Texture(AT + "ptp1_hd", p1);
        Xnb.Texture(AT + "ptp2_hd", Img.Panel(1920, 1080, 0x1B2F1B,
            "PAYTABLE   page 2 / 2\n\n100 LINES\n3+ SCATTERS START FREE GAMES", 56));

        // --- menu ---
        Xnb.Texture("Menu/menudlg", Img.Panel(480, 520, 0x1B2631, null));
        Xnb.Texture("Menu/btnMenuSettings", Stack(Img.Panel(80, 80, 0x455A64, "MENU", 20), Img.Panel(80, 80, 0x90A4AE, "MENU", 20)));
        Xnb.Texture("Menu/btnFacebook", Stack(Img.Panel(120, 120, 0x3B5998, "f", 72), Img.Panel(120, 120, 0x8B9DC3, "f", 72)));

        // --- gamble ladder: 8 steps of 1040x60, normal above (y 0..479), hot below (y 480..959); buttons Gamble|Collect ---
        var ladder = new Img(1040, 960);
        for (int i = 0; i < 8; i++)
            ladder.Blit(Img.Panel(1040, 60, 0x4E342E, null), 0, i * 60).Blit(Img.Panel(1040, 60, 0xFFB300, null), 0, 480 + i * 60);
        Xnb.Texture("Core/Textures/ladder/en/ladder", ladder);
        var lb = new Img(480, 400);
        // Colours by row, then column (Gamble, Collect); row 3 is left unlabelled.
        int[][] lbc = { new[] { 0x2E7D32, 0x1565C0 }, new[] { 0x66BB6A, 0x64B5F6 }, new[] { 0x616161, 0x616161 }, new[] { 0xFFF176, 0xFFF176 } };
        for (int r = 0; r < 4; r++)
            for (int c = 0; c < 2; c++)
                lb.Blit(Img.Panel(240, 100, lbc[r][c], r == 3 ? null : c == 0 ? "GAMBLE" : "COLLECT", 36), c * 240, r * 100);
        Xnb.Texture("Core/Textures/ladder/en/ladderbuttons", lb);

        // --- sprite sheets ---
        var symbols = Enumerable.Range(0, 20).Select(Symbol).ToArray();
        Xnb.Sheet(AS + "symbols", symbols);
        Xnb.Sheet("Games/Egypt/Symbols/symbols", symbols);
        Xnb.Sheet("Games/Aztec/Backgrounds/background", new[] {
            Img.Panel(480, 270, 0x12343B, null),
            Img.Hollow(980, 630, 0xC9A227, 4, "REELS"),
            Img.Hollow(570, 1070, 0xC9A227, 4, "MINI REELS") });
        Xnb.Texture("Games/Aztec/Backgrounds/background_feature", Img.Panel(480, 270, 0x3B1240, "FEATURE", 16));
        Xnb.Sheet("Games/Aztec/Winlines/winlines", new[] { Img.Panel(40, 8, 0xFFFFFF, null), Img.Panel(40, 150, 0xFFFFFF, null),
            Img.Panel(40, 150, 0xFFFFFF, null), Img.Panel(40, 300, 0xFFFFFF, null), Img.Panel(40, 300, 0xFFFFFF, null) });
        Xnb.Sheet("Games/Egypt/Textures/winfield", new[] { Img.Panel(1092, 400, 0x3E2723, "WIN FIELD") });
        Xnb.Sheet(AT + "Feature/featuredlg", new[] { Img.Hollow(900, 560, 0xFFD600, 12),
            Dialog(0x4A148C, "FEATURE END\nTOTAL WIN"), Dialog(0x1A237E, "FEATURE END\nFREE GAMES PLAYED"), Dialog(0x880E4F, "RETRIGGER\nMORE FREE GAMES") });
        Xnb.Sheet(AT + "Feature/dialogbox", new[] {
            Dialog(0x4A148C, "FREE GAMES\nFEATURE START"), Dialog(0x880E4F, "FEATURE\nRETRIGGER"), Dialog(0x1A237E, "FEATURE END") });

        // game bar (SlotGameBar2, UISlotGameBarButton2, SlotGameBarScoreText): frame = index the code uses
        var bet = Img.Panel(195, 64, 0x203060, null).Fill(96, 0, 2, 64, White)
            .Label("BET +", 0, 0, 97, 26, White, 18).Label("BET -", 98, 0, 97, 26, White, 18);
        // Frame order is fixed because the game bar code draws frames by index; see the index on
        // each entry.
        Xnb.Sheet("Gamebar/en/gamebar2", new[] {
            Img.Panel(765, 100, 0x102040, null), // 0 bar (drawn over the buttons' inner 50 px)
            bet, // 1 bet panel at (15,24)
            Img.Panel(80, 64, 0x5078C8, null), // 2 Bet+ at (15,24) / Bet- at (130,24), pressed
            Img.Panel(209, 64, 0x203060, null).Label("CREDITS", 0, 0, 209, 26, White, 18), // 3 credit panel at (556,24)
            Img.Panel(186, 80, 0x2E7D32, null), // 4-6 big button normal / highlighted / pressed
            Img.Panel(186, 80, 0x66BB6A, null),
            Img.Panel(186, 80, 0x1B5E20, null),
            Img.Panel(110, 64, 0x6A1B9A, "PAYTABLE", 20), // 7-8 paytable button at (-253,28)
            Img.Panel(110, 64, 0xCE93D8, "PAYTABLE", 20),
            Img.Panel(195, 64, 0x8E24AA, null).Label("FREE GAMES", 0, 0, 195, 26, White, 18), // 9 free games panel
            Caption("AUTO", 0), Caption("STOP", 0), Caption("GAMBLE", 0), // 10-15 captions (visible part of the button)
            Caption("START", 50), Caption("COLLECT", 50), Caption("SKIP", 50),
            Digits(26, 36, 36, 0xFFEB3B), // 16 win digits 0-9
            Digits(22, 32, 32, 0xFFFFFF), // 17 credit / bet digits 0-9
            Img.Panel(1009, 106, 0x0A1428, null), // 18 back plate at (-122,-3)
            Img.Panel(290, 6, 0x76FF03, null), // 19 progress bar at (240,16)
            Img.Panel(120, 80, 0xC62828, "BACK", 28), Img.Panel(120, 80, 0xEF9A9A, "BACK", 28), // 20-21 return to game
            Img.Panel(120, 80, 0x1565C0, "NEXT", 28), Img.Panel(120, 80, 0x90CAF9, "NEXT", 28)  // 22-23 next page
        });
        // first game bar (UISlotGameBarButton): strips of 3 states, captions 6 rows (SlotGameBarButton order), bet captions 2 rows
        Xnb.Sheet("Gamebar/en/gamebar", new[] {
            Img.Panel(765, 100, 0x102040, null),
            States(186, 80, 0x2E7D32, null), States(100, 64, 0x203060, null), States(110, 64, 0x6A1B9A, "PAYTABLE"),
            Stack(new[] { "START", "COLLECT", "INFO", "GAMBLE", "AUTO", "STOP" }.Select(t => Caption(t, 25)).ToArray()),
            Stack(new Img(100, 64).Label("BET +", 0, 0, 100, 64, White, 24), new Img(100, 64).Label("BET -", 0, 0, 100, 64, White, 24)) });

        // animations (SymbolMovieAnimation sheets): frame count as their constructors say
        Anim(AS + "animation_scatter", 30, 222, 188, Colors[17], "SCATTER\nanim");
        Anim(AS + "animation_scatter1", 15, 222, 188, Colors[12], "Scatter1\nanim");
        Anim(AS + "animation_scatter2", 15, 222, 188, Colors[13], "Scatter2\nanim");
        Anim(AS + "animation_wild", 15, 222, 188, Colors[1], "WILD\nanim");
        Anim(AS + "animation_wild_1", 30, 222, 188, Colors[1], "WILD 1\nanim");
        Anim(AS + "animation_wild_2", 30, 222, 188, Colors[1], "WILD 2\nanim");
        Anim(AS + "animation_mystery1", 30, 222, 188, Colors[18], "MYSTERY 1\nanim");
        Anim(AS + "animation_mystery2", 30, 222, 188, Colors[19], "MYSTERY 2\nanim");
        Anim("Games/Egypt/Symbols/animation_transform", 6, 222, 188, Colors[1], "TRANSFORM");
        Anim("Core/Animations/animation_coin", 17, 96, 96, 0xFFC107, null);
        Anim("Core/Animations/animation_diamond", 24, 96, 96, 0x00E5FF, null);

        // --- fonts: DejaVu Sans Mono Bold; extra advance where the callers set a negative Spacing ---
        Xnb.Font("Gamebar/fontGamebar", 20, 0);
        Xnb.Font("Gamebar/fontStatus", 34, 4);
        Xnb.Font("Gamebar/fontMessage", 48, 2);
        Xnb.Font("Games/Aztec/Textures/fontpaytable", 30, 5);
        Xnb.Font("Menu/fontMenu", 44, 5);
        Xnb.Font("Games/Egypt/Textures/winfieldfont", 56, 5);
        Xnb.Font("Games/Aztec/Textures/Feature/fontFeature", 64, 0);

        // --- sounds (SoundEffect: LoadSound / LoadSoundAs / LoadMusic) and songs (LoadSong) ---
        foreach (var s in new[] { "reelrun", "scatterreelrun", "teaser1", "teaser2", "wildmove", "mystery", "reelstop", "wildteaser",
            "winalert", "winlines", "winsounds/feature_win", "winsounds/winsoundstop", "winsounds/bigwin",
            "Feature/feature_start", "Feature/feature_end", "Feature/feature_retrigger", "Feature/button" })
            Xnb.Sound("Games/Aztec/Sounds/" + s);
        foreach (var s in new[] { "changebet", "collect2", "cash", "click", "Click", "buttonAutoPlayOn", "buttonAutoPlayOff",
            "musicloopwait", "cashrain" })
            Xnb.Sound("Core/Sounds/" + s);
        // These three are written as songs for LoadSong and play through the MediaPlayer.
        foreach (var s in new[] { "intro", "winsounds/winsoundloop", "Feature/feature_loop" })
            Xnb.Song("Games/Aztec/Sounds/" + s);

        // Prints the lines collected in Xnb.Log once all assets are written.
        foreach (var l in Xnb.Log) Console.WriteLine(l);
    }
}
