/*
 * Holds a width and height, set once in the constructor because both setters are private.
 */
namespace teldeRa
{
    public class Area
    {
        public Area(int nWidth, int nHeight)
        {
            Width = nWidth;
            Height = nHeight;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
    }
}
