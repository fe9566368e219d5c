/*
 * Gives seeded 2D gradient noise rescaled toward 0..1. SetSeed shuffles 0..255 with a seeded
 * System.Random into a doubled 512-entry table. GetValueOctave divides coordinates by SizeX and
 * SizeY and sums octaves of GetValue at doubling frequency and shrinking amplitude. It then maps
 * the weighted mean from about -1..1 to 0..1. Equal seeds give equal tables, so values repeat
 * across instances.
 */
namespace PerlinNoise
{
    public class PerlinNoiseGenerator
    {
        public PerlinNoiseGenerator(int sizeX, int sizeY, int seed)
        {
            this.SizeX = sizeX;
            this.SizeY = sizeY;
            SetSeed(seed);
        }

        public int SizeX { get; private set; }
        public int SizeY { get; private set; }

        private int[] Permutation;

        public void SetSeed(int seed)
        {
            System.Random random = new System.Random(seed);
            Permutation = new int[512];
            for (int i = 0; i < 256; ++i)
            {
                Permutation[i] = i;
            }
            for (int i = 255; i > 0; --i)
            {
                int j = random.Next(i + 1);
                int tmp = Permutation[i];
                Permutation[i] = Permutation[j];
                Permutation[j] = tmp;
            }
            // Inner lookups return at most 255, so the highest index reached is 255 + 255 + 1 =
            // 511, and the copy keeps every access in range.
            for (int i = 256; i < 512; ++i)
            {
                Permutation[i] = Permutation[i - 256];
            }
        }

        public float GetValueOctave(float x, float y, int octave, float persistance)
        {
            return GetValueOctave(x, y, 0f, 0f, octave, persistance);
        }

        public float GetValueOctave(float x, float y, float offsetX, float offsetY, int octave, float persistance)
        {
            float total = 0f;
            float amplitudeSum = 0f;
            float amplitude = 1f;
            float frequency = 1f;

            for (int i = 0; i < octave; ++i)
            {
                // For example, with SizeX 8 and x 12 the coordinate is 1.5 at the first octave and
                // 3 at the second.
                total += GetValue((x / SizeX + offsetX) * frequency, (y / SizeY + offsetY) * frequency) * amplitude;
                amplitudeSum += amplitude;
                amplitude *= persistance;
                frequency *= 2f;
            }

            // With octave 0 amplitudeSum stays 0 and the result is NaN.
            return (total / amplitudeSum + 1f) / 2f;
        }

        private float GetValue(float x, float y)
        {
            int cellX = (int)System.Math.Floor(x);
            int cellY = (int)System.Math.Floor(y);
            x -= cellX;
            y -= cellY;
            // & 255 wraps the lattice every 256 cells and also maps negative cells into range: -1
            // becomes 255.
            cellX &= 255;
            cellY &= 255;

            float n00 = Gradient(Permutation[Permutation[cellX] + cellY], x, y);
            float n10 = Gradient(Permutation[Permutation[cellX + 1] + cellY], x - 1f, y);
            float n01 = Gradient(Permutation[Permutation[cellX] + cellY + 1], x, y - 1f);
            float n11 = Gradient(Permutation[Permutation[cellX + 1] + cellY + 1], x - 1f, y - 1f);

            float u = Fade(x);
            float v = Fade(y);
            return Lerp(Lerp(n00, n10, u), Lerp(n01, n11, u), v);
        }

        private static float Gradient(int hash, float x, float y)
        {
            return ((hash & 1) == 0 ? x : -x) + ((hash & 2) == 0 ? y : -y);
        }

        /// <summary>
        /// 6t^5 - 15t^4 + 10t^3 has zero first and second derivatives at 0 and 1, so neighbouring
        /// cells join smoothly.
        /// </summary>
        private static float Fade(float t)
        {
            return t * t * t * (t * (t * 6f - 15f) + 10f);
        }

        private static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }
    }
}
