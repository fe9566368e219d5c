/*
 * Produces a colour grid by scaling a base colour with octave Perlin noise, one value per texel.
 * The noise generator gets a random seed at construction, which SetSeed can replace. Octave and
 * Persistance default to 0 until assigned; TerrainController sets both before calling Create.
 */
using UnityEngine;

namespace Texture
{
    public class Color
    {
        /// <summary>
        /// Channels are plain ints; TerrainController reads them as 0–255 values.
        /// </summary>
        public Color(int a, int r, int g, int b)
        {
            this.A = a;
            this.R = r;
            this.G = g;
            this.B = b;
        }

        public int A { get; set; }
        public int R { get; set; }
        public int G { get; set; }
        public int B { get; set; }
    }

    public class TextureGenerator
    {
        public TextureGenerator(int sizeX, int sizeY)
        {
            this.SizeX = sizeX;
            this.SizeY = sizeY;
            Random = new System.Random();
            Generator = new PerlinNoise.PerlinNoiseGenerator(SizeX, SizeY, Random.Next());
        }
        public int SizeX { get; private set; }
        public int SizeY { get; private set; }

        public int Octave { get; set; }
        public float Persistance { get; set; }

        public Color BaseColor { get; private set; }

        private PerlinNoise.PerlinNoiseGenerator Generator;
        private System.Random Random;

        public void SetBaseColor(int r, int g, int b)
        {
            // The three-channel overload fixes alpha at 255.
            BaseColor = new Color(255, r, g, b);
        }

        public void SetBaseColor(Color color)
        {
            BaseColor = color;
        }

        public void SetSeed(int seed)
        {
            Generator.SetSeed(seed);
        }

        public Color[,] Create()
        {
            // Indexed [x, y], so the first dimension is the width.
            Color[,] colors = new Color[SizeX, SizeY];

            for (int y = 0; y < SizeY; ++y)
            {
                for (int x = 0; x < SizeX; ++x)
                {
                    // Each channel is the base channel times the noise value, truncated to an int;
                    // for example, R = 200 at value 0.5 gives 100.
                    float value = Generator.GetValueOctave(x, y, 0f, 0f, Octave, Persistance);
                    Color color = new Color(255, (int)(BaseColor.R * value), (int)(BaseColor.G * value), (int)(BaseColor.B * value));
                    colors[x, y] = color;
                }
            }

            return colors;
        }

    }
}
