/*
 * Wraps PerlinNoiseGenerator at size 1 x 1, so coordinates reach the noise unscaled. Octave and
 * Persistance are read afresh on every GetValue call, and SetSeed rebuilds the inner table.
 */
namespace Terrain
{
    public class PerlinValueGenerator
    {
        public PerlinValueGenerator(int seed, int octave, float persistance)
        {
            Generator = new PerlinNoise.PerlinNoiseGenerator(1, 1, seed);
            this.Octave = octave;
            this.Persistance = persistance;
        }

        public int Octave { get; set; }
        public float Persistance { get; set; }

        private PerlinNoise.PerlinNoiseGenerator Generator;

        public void SetSeed(int seed)
        {
            Generator.SetSeed(seed);
        }

        public float GetValue(float x, float y)
        {
            return Generator.GetValueOctave(x, y, Octave, Persistance);
        }
    }
}
