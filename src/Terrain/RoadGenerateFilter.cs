/*
 * Scores how near the terrain height at a point is to BaseHeight: 1 on it, falling linearly to 0
 * at HeightRange away. For example, height 0.5, base 0.45 and range 0.1 give 0.5.
 */
namespace Terrain
{
    public class RoadGenerateFilter
    {
        public RoadGenerateFilter(TerrainGenerator generator)
        {
            this.Generator = generator;
        }

        public float BaseHeight { get; private set; }
        public float HeightRange { get; private set; }

        private TerrainGenerator Generator;

        public void SetBaseHeight(float height)
        {
            BaseHeight = height;
        }

        public void SetHeightRange(float range)
        {
            HeightRange = range;
        }

        public float GetHeight(float x, float y)
        {
            float distance = System.Math.Abs(Generator.GetHeight(x, y) - BaseHeight);
            // HeightRange starts at 0; then off-road points give 0 and an exact match gives NaN.
            return System.Math.Max(0f, 1f - distance / HeightRange);
        }
    }
}
