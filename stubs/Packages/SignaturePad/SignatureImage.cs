// Stand-in for SignaturePad.Forms (not served here): draws strokes into an RGB bitmap and encodes it as a PNG file.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    static class SignatureImage
    {
        const int MaxSide = 4096;

        public static byte[] Render(IReadOnlyList<IReadOnlyList<Point>> strokes, Color stroke, Color background, float strokeWidth, float padding)
        {
            var points = strokes.SelectMany(s => s).ToList();
            var radius = Math.Max(strokeWidth, 1f) / 2;
            var margin = padding + radius;
            var left = points.Min(p => p.X) - margin;
            var top = points.Min(p => p.Y) - margin;
            var width = Math.Min(MaxSide, Math.Max(1, (int)Math.Ceiling(points.Max(p => p.X) + margin - left)));
            var height = Math.Min(MaxSide, Math.Max(1, (int)Math.Ceiling(points.Max(p => p.Y) + margin - top)));

            var pixels = new byte[width * height * 3];
            var back = ToRgb(background);
            for (var i = 0; i < pixels.Length; i += 3)
            {
                back.CopyTo(pixels, i);
            }

            var ink = ToRgb(stroke);
            foreach (var line in strokes)
            {
                var previous = line[0];
                foreach (var point in line)
                {
                    // Stamps a round brush every half pixel along the segment.
                    var length = Math.Sqrt(Math.Pow(point.X - previous.X, 2) + Math.Pow(point.Y - previous.Y, 2));
                    var steps = Math.Max(1, (int)Math.Ceiling(length * 2));
                    for (var s = 0; s <= steps; s++)
                    {
                        var x = previous.X + (point.X - previous.X) * s / steps - left;
                        var y = previous.Y + (point.Y - previous.Y) * s / steps - top;
                        Stamp(pixels, width, height, x, y, radius, ink);
                    }

                    previous = point;
                }
            }

            return EncodePng(pixels, width, height);
        }

        static void Stamp(byte[] pixels, int width, int height, double cx, double cy, double radius, byte[] ink)
        {
            var reach = radius + 0.5;
            for (var y = (int)Math.Floor(cy - reach); y <= (int)Math.Ceiling(cy + reach); y++)
            {
                for (var x = (int)Math.Floor(cx - reach); x <= (int)Math.Ceiling(cx + reach); x++)
                {
                    if (x < 0 || y < 0 || x >= width || y >= height)
                    {
                        continue;
                    }

                    var dx = x + 0.5 - cx;
                    var dy = y + 0.5 - cy;
                    if (dx * dx + dy * dy <= reach * reach)
                    {
                        ink.CopyTo(pixels, (y * width + x) * 3);
                    }
                }
            }
        }

        static byte[] ToRgb(Color color)
        {
            return new[] { Channel(color.R), Channel(color.G), Channel(color.B) };
        }

        static byte Channel(double value)
        {
            return (byte)Math.Round(Math.Max(0, Math.Min(1, value)) * 255);
        }

        /// <summary>8-bit RGB, no interlacing, every row with filter type 0.</summary>
        static byte[] EncodePng(byte[] pixels, int width, int height)
        {
            var raw = new byte[(width * 3 + 1) * height];
            for (var y = 0; y < height; y++)
            {
                Buffer.BlockCopy(pixels, y * width * 3, raw, y * (width * 3 + 1) + 1, width * 3);
            }

            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)width);
            WriteBigEndian(header, 4, (uint)height);
            header[8] = 8;
            header[9] = 2;

            using (var png = new MemoryStream())
            {
                png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
                WriteChunk(png, "IHDR", header);
                WriteChunk(png, "IDAT", Zlib(raw));
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        /// <summary>A zlib stream: header, raw deflate data, then the Adler-32 of the input.</summary>
        static byte[] Zlib(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                output.WriteByte(0x78);
                output.WriteByte(0x9C);
                using (var deflate = new DeflateStream(output, CompressionLevel.Optimal, true))
                {
                    deflate.Write(data, 0, data.Length);
                }

                uint a = 1, b = 0;
                foreach (var value in data)
                {
                    a = (a + value) % 65521;
                    b = (b + a) % 65521;
                }

                var adler = new byte[4];
                WriteBigEndian(adler, 0, (b << 16) | a);
                output.Write(adler, 0, 4);
                return output.ToArray();
            }
        }

        static void WriteChunk(Stream png, string type, byte[] data)
        {
            var length = new byte[4];
            WriteBigEndian(length, 0, (uint)data.Length);
            png.Write(length, 0, 4);

            var typeAndData = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            png.Write(typeAndData, 0, typeAndData.Length);

            var crc = new byte[4];
            WriteBigEndian(crc, 0, Crc32(typeAndData));
            png.Write(crc, 0, 4);
        }

        static uint Crc32(byte[] data)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var value in data)
            {
                crc ^= value;
                for (var bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }

            return crc ^ 0xFFFFFFFFu;
        }

        static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }
    }
}
