// Stand-in for Unity's image import/export (ImageConversion): PNG read/write and baseline JPEG read/write for Texture2D.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    // Pixel arrays are row-major with row 0 at the bottom (Unity's texture order); files store the top row first.
    internal static class ImageCodec
    {
        #region PNG
        static readonly uint[] sCrc = BuildCrc();

        static uint[] BuildCrc()
        {
            uint[] t = new uint[256];
            for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
            return t;
        }

        static void Chunk(Stream o, string type, byte[] data)
        {
            BE32(o, (uint)data.Length);
            byte[] all = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) all[i] = (byte)type[i];
            Buffer.BlockCopy(data, 0, all, 4, data.Length);
            o.Write(all, 0, all.Length);
            uint c = 0xFFFFFFFFu;
            foreach (byte b in all) c = sCrc[(c ^ b) & 0xFF] ^ (c >> 8);
            BE32(o, c ^ 0xFFFFFFFFu);
        }

        static void BE32(Stream o, uint v) { o.WriteByte((byte)(v >> 24)); o.WriteByte((byte)(v >> 16)); o.WriteByte((byte)(v >> 8)); o.WriteByte((byte)v); }
        static int BE16(byte[] d, int p) { return d[p] << 8 | d[p + 1]; }
        static int BE32(byte[] d, int p) { return d[p] << 24 | d[p + 1] << 16 | d[p + 2] << 8 | d[p + 3]; }

        public static byte[] EncodePng(int w, int h, Color32[] px, bool alpha)
        {
            int ch = alpha ? 4 : 3;
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + w * ch];
                for (int y = h - 1; y >= 0; y--)
                {
                    for (int x = 0; x < w; x++)
                    {
                        Color32 c = px[y * w + x];
                        int p = 1 + x * ch;
                        row[p] = c.r; row[p + 1] = c.g; row[p + 2] = c.b;
                        if (alpha) row[p + 3] = c.a;
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            MemoryStream o = new MemoryStream();
            o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            MemoryStream hdr = new MemoryStream();
            BE32(hdr, (uint)w); BE32(hdr, (uint)h);
            hdr.Write(new byte[] { 8, (byte)(alpha ? 6 : 2), 0, 0, 0 }, 0, 5);
            Chunk(o, "IHDR", hdr.ToArray());
            Chunk(o, "IDAT", raw.ToArray());
            Chunk(o, "IEND", new byte[0]);
            return o.ToArray();
        }

        static Color32[] DecodePng(byte[] d, out int w, out int h)
        {
            w = h = 0;
            int depth = 0, type = 0, p = 8;
            byte[] pal = null, trns = null;
            MemoryStream idat = new MemoryStream();
            while (p + 8 <= d.Length)
            {
                int len = BE32(d, p);
                string t = System.Text.Encoding.ASCII.GetString(d, p + 4, 4);
                int s = p + 8;
                if (len < 0 || s + len > d.Length) return null;
                if (t == "IHDR")
                {
                    w = BE32(d, s); h = BE32(d, s + 4); depth = d[s + 8]; type = d[s + 9];
                    if (d[s + 12] != 0) return null; // interlaced
                }
                else if (t == "PLTE") { pal = new byte[len]; Buffer.BlockCopy(d, s, pal, 0, len); }
                else if (t == "tRNS") { trns = new byte[len]; Buffer.BlockCopy(d, s, trns, 0, len); }
                else if (t == "IDAT") idat.Write(d, s, len);
                else if (t == "IEND") break;
                p = s + len + 4;
            }
            int ch = type == 0 ? 1 : type == 2 ? 3 : type == 3 ? 1 : type == 4 ? 2 : type == 6 ? 4 : 0;
            if (w <= 0 || h <= 0 || ch == 0 || (type == 3 && pal == null)) return null;
            int bitsPx = ch * depth, stride = (w * bitsPx + 7) / 8, bpp = Math.Max(1, bitsPx / 8);
            byte[] data = new byte[(stride + 1) * h];
            idat.Position = 0;
            using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
            {
                int got = 0, n;
                while (got < data.Length && (n = z.Read(data, got, data.Length - got)) > 0) got += n;
                if (got < data.Length) return null;
            }
            byte[] prev = new byte[stride], cur = new byte[stride];
            Color32[] px = new Color32[w * h];
            int max = (1 << Math.Min(depth, 8)) - 1;
            for (int y = 0; y < h; y++)
            {
                int f = data[y * (stride + 1)];
                Buffer.BlockCopy(data, y * (stride + 1) + 1, cur, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
                    int pr = f == 1 ? a : f == 2 ? b : f == 3 ? (a + b) / 2 : f == 4 ? Paeth(a, b, c) : 0;
                    cur[i] = (byte)(cur[i] + pr);
                }
                for (int x = 0; x < w; x++)
                {
                    int[] v = new int[ch];
                    for (int k = 0; k < ch; k++)
                    {
                        int bit = (x * ch + k) * depth;
                        v[k] = depth == 16 ? cur[bit / 8] : depth == 8 ? cur[bit / 8] : (cur[bit / 8] >> (8 - depth - bit % 8)) & max;
                    }
                    Color32 c;
                    if (type == 3)
                    {
                        int i = v[0];
                        c = 3 * i + 2 < pal.Length ? new Color32(pal[3 * i], pal[3 * i + 1], pal[3 * i + 2], trns != null && i < trns.Length ? trns[i] : (byte)255) : new Color32(0, 0, 0, 255);
                    }
                    else
                    {
                        int sc = depth < 8 ? 255 / max : 1;
                        if (ch <= 2) { byte g = (byte)(v[0] * sc); c = new Color32(g, g, g, ch == 2 ? (byte)v[1] : (byte)255); }
                        else c = new Color32((byte)v[0], (byte)v[1], (byte)v[2], ch == 4 ? (byte)v[3] : (byte)255);
                    }
                    px[(h - 1 - y) * w + x] = c;
                }
                byte[] sw = prev; prev = cur; cur = sw;
            }
            return px;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }
        #endregion

        public static Color32[] Decode(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 8) return null;
            try
            {
                if (d[0] == 137 && d[1] == 80 && d[2] == 78 && d[3] == 71) return DecodePng(d, out w, out h);
                if (d[0] == 0xFF && d[1] == 0xD8) return DecodeJpg(d, out w, out h);
            }
            catch (Exception) { }
            w = h = 0;
            return null;
        }

        #region JPEG (baseline, Huffman, 8-bit)
        static readonly int[] ZZ = BuildZigzag();
        static readonly float[] sCos = BuildCos();

        static int[] BuildZigzag()
        {
            int[] z = new int[64];
            int i = 0;
            for (int s = 0; s < 15; s++)
            {
                if (s % 2 == 0) for (int y = Math.Min(s, 7); y >= Math.Max(0, s - 7); y--) z[i++] = y * 8 + s - y;
                else for (int y = Math.Max(0, s - 7); y <= Math.Min(s, 7); y++) z[i++] = y * 8 + s - y;
            }
            return z;
        }

        // sCos[x * 8 + u] = C(u)/2 * cos((2x+1)u*pi/16)
        static float[] BuildCos()
        {
            float[] c = new float[64];
            for (int x = 0; x < 8; x++)
                for (int u = 0; u < 8; u++)
                    c[x * 8 + u] = (float)((u == 0 ? Math.Sqrt(0.5) : 1.0) * 0.5 * Math.Cos((2 * x + 1) * u * Math.PI / 16));
            return c;
        }

        // Separable 8x8 DCT: forward (spatial -> frequency) or inverse.
        static void Dct(float[] b, bool forward)
        {
            float[] t = new float[64];
            for (int y = 0; y < 8; y++)
                for (int k = 0; k < 8; k++)
                {
                    float s = 0f;
                    for (int n = 0; n < 8; n++) s += b[y * 8 + n] * (forward ? sCos[n * 8 + k] : sCos[k * 8 + n]);
                    t[y * 8 + k] = s;
                }
            for (int x = 0; x < 8; x++)
                for (int k = 0; k < 8; k++)
                {
                    float s = 0f;
                    for (int n = 0; n < 8; n++) s += t[n * 8 + x] * (forward ? sCos[n * 8 + k] : sCos[k * 8 + n]);
                    b[k * 8 + x] = s;
                }
        }

        // One Huffman table for DC (12 categories, 4-bit codes) and one for AC (EOB, ZRL, run/size 1..10, 8-bit codes): valid, simple.
        static readonly byte[] sAcVals = BuildAcVals();

        static byte[] BuildAcVals()
        {
            List<byte> v = new List<byte> { 0x00, 0xF0 };
            for (int r = 0; r < 16; r++) for (int s = 1; s <= 10; s++) v.Add((byte)(r << 4 | s));
            return v.ToArray();
        }

        sealed class BitWriter
        {
            public readonly MemoryStream o = new MemoryStream();
            int mAcc, mCount;
            public void Put(int bits, int n)
            {
                for (int i = n - 1; i >= 0; i--)
                {
                    mAcc = mAcc << 1 | (bits >> i & 1);
                    if (++mCount == 8) { o.WriteByte((byte)mAcc); if (mAcc == 0xFF) o.WriteByte(0); mAcc = 0; mCount = 0; }
                }
            }
            public void Flush() { while (mCount != 0) Put(1, 1); }
        }

        static int Category(int v) { v = Math.Abs(v); int n = 0; while (v > 0) { n++; v >>= 1; } return n; }

        public static byte[] EncodeJpg(int w, int h, Color32[] px, int quality)
        {
            quality = Mathf.Clamp(quality, 1, 100);
            int scale = quality < 50 ? 5000 / quality : 200 - quality * 2;
            int[] q = new int[64];
            // Every quantizer here comes from a ramp on the diagonal index i/8 + i%8, and Y, Cb
            // and Cr share it at full resolution, e.g. quality 75 gives scale 50, so q[0] =
            // (8*50+50)/100 = 4 and q[63] = (50*50+50)/100 = 25; Unity's encoder uses the usual
            // separate luma and chroma tables, so file sizes and bytes will not match its output.
            for (int i = 0; i < 64; i++) q[i] = Mathf.Clamp(((8 + 3 * (i / 8 + i % 8)) * scale + 50) / 100, 1, 255);
            MemoryStream o = new MemoryStream();
            o.Write(new byte[] { 0xFF, 0xD8, 0xFF, 0xDB, 0, 67, 0 }, 0, 7);
            for (int i = 0; i < 64; i++) o.WriteByte((byte)q[ZZ[i]]);
            o.Write(new byte[] { 0xFF, 0xC0, 0, 17, 8, (byte)(h >> 8), (byte)h, (byte)(w >> 8), (byte)w, 3, 1, 0x11, 0, 2, 0x11, 0, 3, 0x11, 0 }, 0, 19);
            int dhtLen = 2 + 17 + 12 + 17 + sAcVals.Length;
            o.Write(new byte[] { 0xFF, 0xC4, (byte)(dhtLen >> 8), (byte)dhtLen, 0x00 }, 0, 5);
            for (int l = 1; l <= 16; l++) o.WriteByte((byte)(l == 4 ? 12 : 0));
            for (int i = 0; i < 12; i++) o.WriteByte((byte)i);
            o.WriteByte(0x10);
            for (int l = 1; l <= 16; l++) o.WriteByte((byte)(l == 8 ? sAcVals.Length : 0));
            o.Write(sAcVals, 0, sAcVals.Length);
            o.Write(new byte[] { 0xFF, 0xDA, 0, 12, 3, 1, 0, 2, 0, 3, 0, 0, 63, 0 }, 0, 14);
            int[] acCode = new int[256];
            for (int i = 0; i < sAcVals.Length; i++) acCode[sAcVals[i]] = i;
            BitWriter bw = new BitWriter();
            int[] pred = new int[3];
            float[] blk = new float[64];
            for (int by = 0; by < h; by += 8)
                for (int bx = 0; bx < w; bx += 8)
                    for (int c = 0; c < 3; c++)
                    {
                        for (int y = 0; y < 8; y++)
                            for (int x = 0; x < 8; x++)
                            {
                                Color32 p = px[(h - 1 - Math.Min(by + y, h - 1)) * w + Math.Min(bx + x, w - 1)];
                                float v = c == 0 ? 0.299f * p.r + 0.587f * p.g + 0.114f * p.b
                                    : c == 1 ? -0.168736f * p.r - 0.331264f * p.g + 0.5f * p.b + 128f
                                    : 0.5f * p.r - 0.418688f * p.g - 0.081312f * p.b + 128f;
                                blk[y * 8 + x] = v - 128f;
                            }
                        Dct(blk, true);
                        int dc = (int)Math.Round(blk[0] / q[0]);
                        int diff = dc - pred[c], cat = Category(diff);
                        pred[c] = dc;
                        bw.Put(cat, 4);
                        if (cat > 0) bw.Put(diff < 0 ? diff + (1 << cat) - 1 : diff, cat);
                        int run = 0;
                        for (int k = 1; k < 64; k++)
                        {
                            int v = (int)Math.Round(blk[ZZ[k]] / q[ZZ[k]]);
                            if (v == 0) { run++; continue; }
                            while (run > 15) { bw.Put(acCode[0xF0], 8); run -= 16; }
                            int s = Math.Min(Category(v), 10);
                            v = Mathf.Clamp(v, -1023, 1023);
                            bw.Put(acCode[run << 4 | s], 8);
                            bw.Put(v < 0 ? v + (1 << s) - 1 : v, s);
                            run = 0;
                        }
                        if (run > 0) bw.Put(acCode[0x00], 8);
                    }
            bw.Flush();
            bw.o.WriteTo(o);
            o.WriteByte(0xFF); o.WriteByte(0xD9);
            return o.ToArray();
        }

        sealed class Huff
        {
            public int[] minCode = new int[17], maxCode = new int[18], valPtr = new int[17];
            public byte[] vals;
            public Huff(byte[] d, int p)
            {
                int code = 0, k = 0, total = 0;
                for (int l = 1; l <= 16; l++) total += d[p + l - 1];
                vals = new byte[total];
                Buffer.BlockCopy(d, p + 16, vals, 0, total);
                for (int l = 1; l <= 16; l++)
                {
                    int n = d[p + l - 1];
                    valPtr[l] = k; minCode[l] = code; code += n; k += n;
                    maxCode[l] = n > 0 ? code - 1 : -1;
                    code <<= 1;
                }
                maxCode[17] = int.MaxValue;
            }
        }

        sealed class BitReader
        {
            readonly byte[] d; public int pos; int mAcc, mCount;
            public BitReader(byte[] data, int p) { d = data; pos = p; }
            public int Bit()
            {
                if (mCount == 0)
                {
                    int b = 0;
                    if (pos < d.Length)
                    {
                        b = d[pos];
                        if (b == 0xFF) { int m = pos + 1 < d.Length ? d[pos + 1] : 0; if (m == 0) pos += 2; else b = 0; }
                        else pos++;
                    }
                    mAcc = b; mCount = 8;
                }
                mCount--;
                return mAcc >> mCount & 1;
            }
            public int Bits(int n) { int v = 0; for (int i = 0; i < n; i++) v = v << 1 | Bit(); return v; }
            public int Decode(Huff t)
            {
                int code = Bit(), l = 1;
                while (l <= 16 && code > t.maxCode[l]) { code = code << 1 | Bit(); l++; }
                if (l > 16) throw new InvalidDataException("bad Huffman code");
                return t.vals[t.valPtr[l] + code - t.minCode[l]];
            }
            public void Restart()
            {
                mCount = 0;
                while (pos + 1 < d.Length && !(d[pos] == 0xFF && d[pos + 1] >= 0xD0 && d[pos + 1] <= 0xD7)) pos++;
                pos += 2;
            }
        }

        static int Extend(int v, int s) { return s == 0 ? 0 : v < 1 << (s - 1) ? v - (1 << s) + 1 : v; }

        static Color32[] DecodeJpg(byte[] d, out int w, out int h)
        {
            w = h = 0;
            int[][] qt = new int[4][];
            Huff[] dcT = new Huff[4], acT = new Huff[4];
            int nc = 0, ri = 0, hmax = 1, vmax = 1;
            int[] cid = new int[4], ch = new int[4], cv = new int[4], cq = new int[4];
            float[][] planes = null;
            int[] pw = new int[4];
            int p = 2;
            while (p + 4 <= d.Length)
            {
                if (d[p] != 0xFF) { p++; continue; }
                int m = d[p + 1];
                if (m == 0xD9) break;
                if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7) || m == 0xFF) { p += m == 0xFF ? 1 : 2; continue; }
                int len = BE16(d, p + 2), s = p + 4, end = p + 2 + len;
                if (m == 0xDB)
                    for (int i = s; i < end; )
                    {
                        int prec = d[i] >> 4, id = d[i] & 3; i++;
                        qt[id] = new int[64];
                        for (int k = 0; k < 64; k++) { qt[id][ZZ[k]] = prec == 0 ? d[i] : BE16(d, i); i += prec == 0 ? 1 : 2; }
                    }
                else if (m == 0xC4)
                    for (int i = s; i < end; )
                    {
                        int cls = d[i] >> 4, id = d[i] & 3;
                        Huff t = new Huff(d, i + 1);
                        if (cls == 0) dcT[id] = t; else acT[id] = t;
                        i += 17 + t.vals.Length;
                    }
                else if (m == 0xC0 || m == 0xC1)
                {
                    h = BE16(d, s + 1); w = BE16(d, s + 3); nc = d[s + 5];
                    if (nc != 1 && nc != 3) return null;
                    for (int c = 0; c < nc; c++)
                    {
                        cid[c] = d[s + 6 + c * 3]; ch[c] = d[s + 7 + c * 3] >> 4; cv[c] = d[s + 7 + c * 3] & 15; cq[c] = d[s + 8 + c * 3];
                        hmax = Math.Max(hmax, ch[c]); vmax = Math.Max(vmax, cv[c]);
                    }
                }
                else if (m >= 0xC2 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) return null; // progressive / arithmetic
                else if (m == 0xDD) ri = BE16(d, s);
                else if (m == 0xDA)
                {
                    if (nc == 0) return null;
                    int ns = d[s];
                    int[] sc = new int[ns], td = new int[ns], ta = new int[ns];
                    for (int i = 0; i < ns; i++)
                    {
                        int id = d[s + 1 + i * 2];
                        sc[i] = Array.IndexOf(cid, id, 0, nc);
                        td[i] = d[s + 2 + i * 2] >> 4; ta[i] = d[s + 2 + i * 2] & 15;
                        if (sc[i] < 0) return null;
                    }
                    int mcux = (w + 8 * hmax - 1) / (8 * hmax), mcuy = (h + 8 * vmax - 1) / (8 * vmax);
                    if (planes == null)
                    {
                        planes = new float[nc][];
                        for (int c = 0; c < nc; c++) { pw[c] = mcux * ch[c] * 8; planes[c] = new float[pw[c] * mcuy * cv[c] * 8]; }
                    }
                    bool single = ns == 1;
                    int c0 = sc[0];
                    int ux = single ? (int)Math.Ceiling(Math.Ceiling(w * ch[c0] / (double)hmax) / 8) : mcux;
                    int uy = single ? (int)Math.Ceiling(Math.Ceiling(h * cv[c0] / (double)vmax) / 8) : mcuy;
                    BitReader br = new BitReader(d, end);
                    int[] pred = new int[ns];
                    float[] blk = new float[64];
                    for (int u = 0; u < ux * uy; u++)
                    {
                        if (ri > 0 && u > 0 && u % ri == 0) { br.Restart(); Array.Clear(pred, 0, ns); }
                        int mx = u % ux, my = u / ux;
                        for (int i = 0; i < ns; i++)
                        {
                            int c = sc[i], bh = single ? 1 : ch[c], bv = single ? 1 : cv[c];
                            for (int v = 0; v < bv; v++)
                                for (int hh = 0; hh < bh; hh++)
                                {
                                    Array.Clear(blk, 0, 64);
                                    int t = br.Decode(dcT[td[i]]);
                                    pred[i] += Extend(br.Bits(t), t);
                                    blk[0] = pred[i] * qt[cq[c]][0];
                                    for (int k = 1; k < 64; )
                                    {
                                        int rs = br.Decode(acT[ta[i]]), r = rs >> 4, sz = rs & 15;
                                        if (sz == 0) { if (r == 15) { k += 16; continue; } break; }
                                        k += r;
                                        if (k > 63) break;
                                        blk[ZZ[k]] = Extend(br.Bits(sz), sz) * qt[cq[c]][ZZ[k]];
                                        k++;
                                    }
                                    Dct(blk, false);
                                    int ox = (mx * bh + hh) * 8, oy = (my * bv + v) * 8;
                                    for (int y = 0; y < 8; y++)
                                        for (int x = 0; x < 8; x++)
                                        {
                                            int idx = (oy + y) * pw[c] + ox + x;
                                            if (ox + x < pw[c] && idx < planes[c].Length) planes[c][idx] = blk[y * 8 + x] + 128f;
                                        }
                                }
                        }
                    }
                    end = br.pos;
                }
                p = end;
            }
            if (planes == null || w <= 0 || h <= 0) return null;
            Color32[] px = new Color32[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    float[] v = new float[3];
                    for (int c = 0; c < nc; c++) v[c] = planes[c][(y * cv[c] / vmax) * pw[c] + x * ch[c] / hmax];
                    float yy = v[0], cb = nc == 3 ? v[1] - 128f : 0f, cr = nc == 3 ? v[2] - 128f : 0f;
                    px[(h - 1 - y) * w + x] = new Color32(Clamp(yy + 1.402f * cr), Clamp(yy - 0.344136f * cb - 0.714136f * cr), Clamp(yy + 1.772f * cb), 255);
                }
            return px;
        }

        static byte Clamp(float v) { return (byte)(v < 0f ? 0 : v > 255f ? 255 : (int)(v + 0.5f)); }
        #endregion
    }
}
