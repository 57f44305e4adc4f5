// Images and text for the placeholder content: premultiplied RGBA pixels, filled and outlined boxes,
// thick lines and labels rasterised from DejaVu Sans Mono Bold with StbTrueTypeSharp.
using System;
using System.Collections.Generic;
using System.IO;
using StbTrueTypeSharp;

namespace ContentGen;

class Glyph
{
    public byte[] A;
    public int W, H, XOff, YOff;
}

// One pixel size of the font: ascent, advance and glyph bitmaps (chars 32..126).
unsafe class FontSize
{
    static StbTrueType.stbtt_fontinfo info;
    static readonly Dictionary<int, FontSize> sizes = new Dictionary<int, FontSize>();

    public int Px, Ascent, Descent, LineGap, Advance;
    public readonly Dictionary<char, Glyph> Glyphs = new Dictionary<char, Glyph>();

    public static FontSize Get(int px)
    {
        if (info == null)
            info = StbTrueType.CreateFont(File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/DejaVuSansMono-Bold.ttf"), 0);
        if (!sizes.TryGetValue(px, out var f))
            sizes[px] = f = new FontSize(px);
        return f;
    }

    FontSize(int px)
    {
        Px = px;
        float s = StbTrueType.stbtt_ScaleForPixelHeight(info, px);
        int asc, desc, gap, adv, lsb;
        StbTrueType.stbtt_GetFontVMetrics(info, &asc, &desc, &gap);
        Ascent = (int)Math.Round(asc * s);
        Descent = (int)Math.Round(desc * s);
        LineGap = (int)Math.Round(gap * s);
        StbTrueType.stbtt_GetCodepointHMetrics(info, 'M', &adv, &lsb);
        Advance = (int)Math.Round(adv * s);
        for (char c = ' '; c <= '~'; c++)
        {
            int w, h, xo, yo;
            byte* b = StbTrueType.stbtt_GetCodepointBitmap(info, s, s, c, &w, &h, &xo, &yo);
            var g = new Glyph { W = w, H = h, XOff = xo, YOff = yo, A = new byte[w * h] };
            for (int i = 0; i < w * h; i++) g.A[i] = b[i];
            if (b != null) StbTrueType.stbtt_FreeBitmap(b, null);
            Glyphs[c] = g;
        }
    }
}

class Img
{
    public readonly int W, H;
    public readonly uint[] P;

    public Img(int w, int h) { W = w; H = h; P = new uint[w * h]; }

    // Opaque colour from 0xRRGGBB (pixel bytes R,G,B,A).
    public static uint C(int rgb) => 0xFF000000u | (uint)((rgb & 0xFF) << 16 | (rgb & 0xFF00) | (rgb >> 16 & 0xFF));

    // Black or white, whichever reads on c.
    public static uint Ink(uint c) => (c & 0xFF) * 299 + (c >> 8 & 0xFF) * 587 + (c >> 16 & 0xFF) * 114 > 140000 ? C(0) : C(0xFFFFFF);

    public Img Fill(int x, int y, int w, int h, uint c)
    {
        for (int j = Math.Max(y, 0); j < Math.Min(y + h, H); j++)
            for (int i = Math.Max(x, 0); i < Math.Min(x + w, W); i++)
                P[j * W + i] = c;
        return this;
    }

    public Img Box(int x, int y, int w, int h, uint c, int t)
    {
        return Fill(x, y, w, t, c).Fill(x, y + h - t, w, t, c).Fill(x, y, t, h, c).Fill(x + w - t, y, t, h, c);
    }

    public Img Line(int x0, int y0, int x1, int y1, int t, uint c)
    {
        int n = Math.Max(Math.Abs(x1 - x0), Math.Abs(y1 - y0));
        for (int k = 0; k <= n; k++)
            Fill(x0 + (x1 - x0) * k / Math.Max(n, 1) - t / 2, y0 + (y1 - y0) * k / Math.Max(n, 1) - t / 2, t, t, c);
        return this;
    }

    public Img Blit(Img s, int x, int y)
    {
        for (int j = 0; j < s.H; j++)
            Array.Copy(s.P, j * s.W, P, (y + j) * W + x, s.W);
        return this;
    }

    void Blend(int x, int y, uint c, int a)
    {
        if (x < 0 || y < 0 || x >= W || y >= H || a == 0) return;
        uint d = P[y * W + x], o = 0;
        for (int k = 0; k < 32; k += 8)
            o |= (uint)((((c >> k) & 255) * a + ((d >> k) & 255) * (255 - a)) / 255) << k;
        P[y * W + x] = o;
    }

    // Text lines centred on (cx, cy) at the given pixel size.
    public Img Text(string text, int px, int cx, int cy, uint c)
    {
        var f = FontSize.Get(px);
        var lines = text.Split('\n');
        int lh = f.Ascent - f.Descent, y = cy - lh * lines.Length / 2 + f.Ascent;
        foreach (var line in lines)
        {
            int x = cx - f.Advance * line.Length / 2;
            foreach (char ch in line)
            {
                var g = f.Glyphs.TryGetValue(ch, out var gg) ? gg : f.Glyphs['?'];
                for (int j = 0; j < g.H; j++)
                    for (int i = 0; i < g.W; i++)
                        Blend(x + g.XOff + i, y + g.YOff + j, c, g.A[j * g.W + i]);
                x += f.Advance;
            }
            y += lh;
        }
        return this;
    }

    // Text centred in the rectangle, as large as fits (at most maxPx).
    public Img Label(string text, int x, int y, int w, int h, uint c, int maxPx = 48)
    {
        var lines = text.Split('\n');
        int len = 1;
        foreach (var l in lines) len = Math.Max(len, l.Length);
        int px = Math.Min(maxPx, Math.Min((w - 6) * 10 / (6 * len), (h - 4) * 8 / (10 * lines.Length)));
        return Text(text, Math.Max(px, 8), x + w / 2, y + h / 2, c);
    }

    // Flat panel with an outline and a centred label.
    public static Img Panel(int w, int h, int rgb, string label, int maxPx = 48)
    {
        uint c = C(rgb), ink = Ink(c);
        var im = new Img(w, h).Fill(0, 0, w, h, c).Box(0, 0, w, h, ink, Math.Max(1, Math.Min(3, Math.Min(w, h) / 16)));
        return label == null ? im : im.Label(label, 0, 0, w, h, ink, maxPx);
    }

    // Transparent frame: outline only, optional label at the top.
    public static Img Hollow(int w, int h, int rgb, int t, string label = null)
    {
        var im = new Img(w, h).Box(0, 0, w, h, C(rgb), t);
        return label == null ? im : im.Label(label, t, t, w - 2 * t, Math.Min(40, h - 2 * t), C(rgb), 28);
    }
}
