/*
 * A mutable pair of integer coordinates; because it is a class, a change made through one
 * reference shows through every other.
 */
namespace VallaTo.Common
{
    public class IntVector2
    {
        private int mX;
        private int mY;

        public IntVector2(int x, int y)
        {
            mX = x;
            mY = y;
        }

        public int X
        {
            get{return mX;}
            set{mX = value;}
        }

        public int Y
        {
            get{return mY;}
            set{mY = value;}
        }
    }
}
