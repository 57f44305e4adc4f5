// Hand-written XNB files (MonoGame DesktopGL, LZ4-compressed; SpriteSheet as SpriteSheetRuntime's reader in
// stubs/Android reads it): Texture2D, SpriteSheet, SpriteFont, SoundEffect, Song (+ silent .ogg).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Drawing;

namespace ContentGen;

static class Xnb
{
    const string R = "Microsoft.Xna.Framework.Content.";
    /// <summary>
    /// Each reader name is written into the header of every file that uses it, and the type ids
    /// written later are 1-based positions in that same reader list.
    /// </summary>
    const string Tex = R + "Texture2DReader";

    /// <summary>
    /// Must be set before any writer runs; every output path is combined with it.
    /// </summary>
    public static string Root;
    /// <summary>
    /// Gets one line per written .xnb, holding the asset name and its kind.
    /// </summary>
    public static readonly List<string> Log = new List<string>();

    static string PathOf(string name, string ext)
    {
        string p = Path.Combine(Root, name + ext);
        // Creates any subfolders named in the asset name, so names like "fonts/small" work.
        Directory.CreateDirectory(Path.GetDirectoryName(p));
        return p;
    }

    /// <summary>
    /// Builds the uncompressed payload in memory, compresses it, then writes the 14-byte header:
    /// four magic bytes, version, flags, total size and raw size.
    /// </summary>
    static void Write(string name, string kind, string[] readers, Action<BinaryWriter> body)
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write7BitEncodedInt(readers.Length);
        // Each reader name is followed by an int32 reader version of 0.
        foreach (var r in readers) { w.Write(r); w.Write(0); }
        w.Write7BitEncodedInt(0);
        // Type id of the root object: 1 selects the first reader, so readers[0] must match what
        // the body writes.
        w.Write7BitEncodedInt(1);
        body(w);
        w.Flush();
        byte[] raw = ms.ToArray(), z = Lz4(raw);
        using var f = new BinaryWriter(File.Create(PathOf(name, ".xnb")));
        f.Write("XNBd"u8);
        f.Write((byte)5);
        f.Write((byte)0x40);
        // The total file size includes the 14 header bytes.
        f.Write(14 + z.Length);
        f.Write(raw.Length);
        f.Write(z);
        Log.Add(name + "  " + kind);
    }

    /// <summary>
    /// Texture payload: surface format 0, width, height, one mip level, then the level's byte count
    /// (4 per pixel) and its pixels as little-endian uints.
    /// </summary>
    static void TexBody(BinaryWriter w, Img im)
    {
        w.Write(0);
        w.Write(im.W);
        w.Write(im.H);
        w.Write(1);
        w.Write(im.W * im.H * 4);
        foreach (uint p in im.P) w.Write(p);
    }

    public static void Texture(string name, Img im) =>
        Write(name, "Texture2D", new[] { Tex }, w => TexBody(w, im));

    // Sprite sheet: the cells are packed in rows; frame i shows cell frames[i] (all cells in order when null).
    public static void Sheet(string name, IList<Img> cells, int[] frames = null)
    {
        frames ??= Enumerable.Range(0, cells.Count).ToArray();
        var rects = Pack(cells, out var atlas);
        Write(name, "SpriteSheet",
            new[] { "SpriteSheetRuntime.SpriteSheetReader, Stubs", Tex }, w =>
            {
                // The atlas is a nested object, so it is prefixed with type id 2, which is the
                // second reader, Tex.
                w.Write7BitEncodedInt(2);
                TexBody(w, atlas);
                w.Write(frames.Length);
                // Frames may repeat or reorder cells; an index outside the cell list throws.
                foreach (int i in frames)
                {
                    w.Write(rects[i].X); w.Write(rects[i].Y); w.Write(rects[i].Width); w.Write(rects[i].Height);
                }
            });
    }

    /// <summary>
    /// Shelf packing, placing cells left to right in input order. A row wraps when the next cell
    /// would pass maxW, which is 1024 or the widest cell. For example, widths 600 and 600 go in two
    /// rows. The atlas is as wide as the furthest x reached and ends at the last row's bottom.
    /// </summary>
    static Rectangle[] Pack(IList<Img> cells, out Img atlas)
    {
        int maxW = 1024, x = 0, y = 0, rowH = 0, w = 0;
        foreach (var c in cells) maxW = Math.Max(maxW, c.W);
        var r = new Rectangle[cells.Count];
        for (int i = 0; i < cells.Count; i++)
        {
            if (x + cells[i].W > maxW) { x = 0; y += rowH; rowH = 0; }
            r[i] = new Rectangle(x, y, cells[i].W, cells[i].H);
            x += cells[i].W;
            w = Math.Max(w, x);
            rowH = Math.Max(rowH, cells[i].H);
        }
        atlas = new Img(w, y + rowH);
        for (int i = 0; i < cells.Count; i++) atlas.Blit(cells[i], r[i].X, r[i].Y);
        return r;
    }

    // SpriteFont of chars 32..126 ('?' for the rest); extra widens each advance (for callers' negative Spacing).
    public static void Font(string name, int px, int extra)
    {
        var f = FontSize.Get(px);
        var glyphs = new List<Img>();
        var chars = new List<char>();
        foreach (var kv in f.Glyphs)
        {
            chars.Add(kv.Key);
            var g = kv.Value;
            // Zero-sized glyphs such as space still get a 1x1 cell, so every char has a nonzero
            // rectangle.
            var im = new Img(Math.Max(g.W, 1), Math.Max(g.H, 1));
            // Alpha is copied into all four bytes, so 0x80 becomes 0x80808080, which is
            // premultiplied white.
            for (int i = 0; i < g.W * g.H; i++) im.P[i] = g.A[i] * 0x01010101u;
            glyphs.Add(im);
        }
        var rects = Pack(glyphs, out var atlas);
        int n = chars.Count;
        Write(name, "SpriteFont",
            new[] { R + "SpriteFontReader", Tex,
                R + "ListReader`1[[Microsoft.Xna.Framework.Rectangle, Microsoft.Xna.Framework]]", R + "RectangleReader",
                R + "ListReader`1[[System.Char, mscorlib]]", R + "CharReader",
                R + "ListReader`1[[Microsoft.Xna.Framework.Vector3, Microsoft.Xna.Framework]]", R + "Vector3Reader" }, w =>
            {
                w.Write7BitEncodedInt(2);
                TexBody(w, atlas);
                // Type ids 3, 5 and 7 pick the Rectangle, Char and Vector3 list readers by their
                // position in the reader list. All lists follow the same dictionary order, so
                // entry k describes one char.
                w.Write7BitEncodedInt(3);
                w.Write(n);
                foreach (var r in rects) { w.Write(r.X); w.Write(r.Y); w.Write(r.Width); w.Write(r.Height); }
                w.Write7BitEncodedInt(3);
                w.Write(n);
                foreach (var c in chars)
                {
                    var g = f.Glyphs[c];
                    // Cropping rectangle: the glyph offset, moved down by the ascent, with the
                    // same clamped size as its atlas cell.
                    w.Write(g.XOff); w.Write(f.Ascent + g.YOff); w.Write(Math.Max(g.W, 1)); w.Write(Math.Max(g.H, 1));
                }
                w.Write7BitEncodedInt(5);
                w.Write(n);
                foreach (var c in chars) w.Write(c);
                // Line spacing, followed by a float character spacing of 0.
                w.Write(f.Ascent - f.Descent + f.LineGap);
                w.Write(0f);
                w.Write7BitEncodedInt(7);
                w.Write(n);
                // Kerning as left bearing, width and right bearing, so each advance is Advance
                // plus extra.
                foreach (var c in chars) { w.Write(0f); w.Write((float)f.Advance); w.Write((float)extra); }
                // A default character exists and is '?'.
                w.Write(true);
                w.Write('?');
            });
    }

    // SoundEffect: 0.1 s of silence, 16-bit mono 44.1 kHz PCM.
    public static void Sound(string name)
    {
        const int samples = 4410;
        Write(name, "SoundEffect", new[] { R + "SoundEffectReader" }, w =>
        {
            // An 18-byte format block: PCM, mono, 44100 Hz, 88200 bytes/s (44100 times 2), block
            // align 2, 16 bits, no extra bytes.
            w.Write(18);
            w.Write((short)1); w.Write((short)1); w.Write(44100); w.Write(88200); w.Write((short)2); w.Write((short)16); w.Write((short)0);
            // 4410 samples of 2 bytes gives 8820 zero bytes.
            w.Write(samples * 2);
            w.Write(new byte[samples * 2]);
            // Loop start 0 and loop length of all samples, then the duration of 100 ms (4410 /
            // 44100 s).
            w.Write(0);
            w.Write(samples);
            w.Write(100);
        });
    }

    // Song: name.xnb naming name.ogg, 1 s of silence made by sox.
    public static void Song(string name)
    {
        string ogg = PathOf(name, ".ogg");
        // sox runs only when the .ogg is absent, so existing audio is kept.
        if (!File.Exists(ogg)) using (Process sox = Process.Start("sox", new[] { "-n", "-r", "44100", "-c", "1", ogg, "trim", "0", "1" })) sox.WaitForExit();
        if (!File.Exists(ogg)) throw new Exception("sox failed for " + ogg);
        Write(name, "Song", new[] { R + "SongReader", R + "Int32Reader" }, w =>
        {
            // Only the file name is stored, so the .ogg has to stay next to the .xnb.
            w.Write(Path.GetFileName(ogg));
            // Type id 2 (Int32Reader) precedes the duration of 1000 ms.
            w.Write7BitEncodedInt(2);
            w.Write(1000);
        });
    }

    // LZ4 block compression (greedy, hash of 4 bytes), as MonoGame's XNB reader expects with flag 0x40.
    static byte[] Lz4(byte[] s)
    {
        var o = new MemoryStream();
        // Holds position+1, so 0 means an empty slot.
        var table = new int[1 << 16];
        int n = s.Length, anchor = 0, i = 0;
        // Matches start at least 12 bytes before the end and stop 5 bytes short of it, so the tail
        // always goes out as literals.
        while (i < n - 12)
        {
            uint v = BitConverter.ToUInt32(s, i);
            int h = (int)((v * 2654435761u) >> 16), r = table[h] - 1;
            table[h] = i + 1;
            // Rejects empty slots, offsets too large for two bytes, and hash collisions whose
            // bytes differ.
            if (r < 0 || i - r > 65535 || BitConverter.ToUInt32(s, r) != v) { i++; continue; }
            int len = 4;
            while (i + len < n - 5 && s[r + len] == s[i + len]) len++;
            Sequence(o, s, anchor, i - anchor, i - r, len);
            i += len;
            anchor = i;
        }
        // The final sequence holds only literals and no match.
        Sequence(o, s, anchor, n - anchor, 0, 0);
        return o.ToArray();
    }

    static void Sequence(MemoryStream o, byte[] s, int start, int lit, int offset, int len)
    {
        // The token's high nibble is the literal count and its low nibble is the match length
        // minus 4, each capped at 15. For example, 20 literals give nibble 15 plus an extra byte
        // of 5.
        o.WriteByte((byte)(Math.Min(lit, 15) << 4 | (len == 0 ? 0 : Math.Min(len - 4, 15))));
        if (lit >= 15) Length(o, lit - 15);
        o.Write(s, start, lit);
        if (len == 0) return;
        o.WriteByte((byte)offset);
        o.WriteByte((byte)(offset >> 8));
        // A match of 19 sets nibble 15 and writes one extra byte of 0.
        if (len - 4 >= 15) Length(o, len - 19);
    }

    static void Length(MemoryStream o, int l)
    {
        // Values of 255 or more emit 255 bytes until the remainder fits; 300 gives 255 then 45.
        for (; l >= 255; l -= 255) o.WriteByte(255);
        o.WriteByte((byte)l);
    }
}
