/*
 * Builds a heightmap by diamond-square on a square grid whose side is a power of two plus one.
 * Cells pinned with SetValue before Create keep their value, and Create fills the rest level by
 * level, halving the random offset each time. GaussianFilter swaps in a smoothed copy of the grid,
 * and GetMaxAndMin scans whichever grid is current. Unpinned corners stay 0 and the random source
 * is unseeded, so every run differs.
 */
namespace DiamondSquareAlgorithm
{
    public class DiamondSquareCreator
    {
        /// <summary>
        /// Side becomes the smallest 2^k + 1, with k at least 1, that is not below size: 5 stays 5,
        /// 6 becomes 9, 100 becomes 129, and anything up to 3 gives 3.
        /// </summary>
        public DiamondSquareCreator(int size)
        {
            int length = 2;
            while (length + 1 < size)
            {
                length *= 2;
            }
            World = new World(length + 1, length + 1);
            Fixed = new bool[length + 1, length + 1];
            Random = new System.Random();
        }

        public World World { get; private set; }

        private bool[,] Fixed;
        private System.Random Random;

        public void SetValue(int x, int y, float value)
        {
            World[x, y] = value;
            Fixed[x, y] = true;
        }

        public void Create()
        {
            float range = 1f;
            for (int step = World.LengthX - 1; step > 1; step /= 2)
            {
                int half = step / 2;

                // Diamond step: each square centre gets the mean of its four corners plus noise;
                // on a 9 grid the first level sets only (4, 4).
                for (int y = half; y < World.LengthY; y += step)
                {
                    for (int x = half; x < World.LengthX; x += step)
                    {
                        float mean = (World[x - half, y - half] + World[x + half, y - half] + World[x - half, y + half] + World[x + half, y + half]) / 4f;
                        SetPoint(x, y, mean, range);
                    }
                }

                // Square step: rows at even multiples of half start at x = half and odd ones at 0,
                // so only edge midpoints are visited; step 8 on a 9 grid sets (4, 0), (0, 4), (8,
                // 4) and (4, 8).
                for (int y = 0; y < World.LengthY; y += half)
                {
                    for (int x = (y / half) % 2 == 0 ? half : 0; x < World.LengthX; x += step)
                    {
                        SetPoint(x, y, GetNeighbourMean(x, y, half), range);
                    }
                }

                range /= 2f;
            }
        }

        public void GaussianFilter(float sigma)
        {
            if (sigma <= 0f) return;
            int radius = (int)System.Math.Ceiling(sigma * 3f);
            // Weights peak at 1 and are not normalised; dividing by the summed in-grid weight
            // below does that, so edge cells are not darkened. sigma 1 gives radius 3.
            float[] kernel = new float[radius * 2 + 1];
            for (int i = -radius; i <= radius; ++i)
            {
                kernel[i + radius] = (float)System.Math.Exp(-(i * i) / (2f * sigma * sigma));
            }

            World filtered = new World(World.LengthX, World.LengthY);
            for (int y = 0; y < World.LengthY; ++y)
            {
                for (int x = 0; x < World.LengthX; ++x)
                {
                    float sum = 0f;
                    float weight = 0f;
                    for (int ky = -radius; ky <= radius; ++ky)
                    {
                        for (int kx = -radius; kx <= radius; ++kx)
                        {
                            if (!IsInside(x + kx, y + ky)) continue;
                            float w = kernel[kx + radius] * kernel[ky + radius];
                            sum += World[x + kx, y + ky] * w;
                            weight += w;
                        }
                    }
                    filtered[x, y] = sum / weight;
                }
            }
            // Fixed is not consulted, so pinned cells are smoothed like any other.
            World = filtered;
        }

        public void GetMaxAndMin(out float max, out float min)
        {
            max = float.MinValue;
            min = float.MaxValue;
            for (int y = 0; y < World.LengthY; ++y)
            {
                for (int x = 0; x < World.LengthX; ++x)
                {
                    max = System.Math.Max(max, World[x, y]);
                    min = System.Math.Min(min, World[x, y]);
                }
            }
        }

        private void SetPoint(int x, int y, float mean, float range)
        {
            if (Fixed[x, y]) return;
            World[x, y] = mean + (float)(Random.NextDouble() * 2.0 - 1.0) * range;
        }

        private float GetNeighbourMean(int x, int y, int distance)
        {
            float sum = 0f;
            int count = 0;
            int[,] neighbours = { { x - distance, y }, { x + distance, y }, { x, y - distance }, { x, y + distance } };
            for (int i = 0; i < 4; ++i)
            {
                if (!IsInside(neighbours[i, 0], neighbours[i, 1])) continue;
                sum += World[neighbours[i, 0], neighbours[i, 1]];
                ++count;
            }
            // Only interior points and edge midpoints come here, so count is 3 or 4, never 0.
            return sum / count;
        }

        private bool IsInside(int x, int y)
        {
            return x >= 0 && y >= 0 && x < World.LengthX && y < World.LengthY;
        }
    }
}
