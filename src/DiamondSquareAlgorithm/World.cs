/*
 * A fixed-size grid of floats indexed as [x, y]; every cell starts at 0, and out-of-range indices
 * throw IndexOutOfRangeException from the array.
 */
namespace DiamondSquareAlgorithm
{
    public class World
    {
        public World(int lengthX, int lengthY)
        {
            this.LengthX = lengthX;
            this.LengthY = lengthY;
            Values = new float[lengthX, lengthY];
        }

        public int LengthX { get; private set; }
        public int LengthY { get; private set; }

        private float[,] Values;

        public float this[int x, int y]
        {
            get { return Values[x, y]; }
            set { Values[x, y] = value; }
        }
    }
}
