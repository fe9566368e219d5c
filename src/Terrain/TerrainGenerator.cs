/*
 * Averages all added Perlin generators at a point, so the result keeps their 0..1 scale; with none
 * added, 0 divided by 0 gives NaN.
 */
using System.Collections.Generic;

namespace Terrain
{
    public class TerrainGenerator
    {
        private List<PerlinValueGenerator> Generators = new List<PerlinValueGenerator>();

        public void AddGenerator(PerlinValueGenerator generator)
        {
            Generators.Add(generator);
        }

        public float GetHeight(float x, float y)
        {
            float sum = 0f;
            foreach (PerlinValueGenerator generator in Generators)
            {
                sum += generator.GetValue(x, y);
            }
            return sum / Generators.Count;
        }
    }
}
