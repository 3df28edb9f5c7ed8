/*
 * Mutable rectangle with float edges, filled by Set or the static Copy. Both take edges in top,
 * left, bottom, right order, and ToString prints them in that order.
 */
namespace DraleTix
{
    public class NormRect
    {
        public float top;
        public float left;
        public float bottom;
        public float right;


        public void Set(float theTop, float theLeft, float theBottom, float theRight)
        {
            top = theTop;
            left = theLeft;
            bottom = theBottom;
            right = theRight;
        }

        /// <summary>
        /// Writes into an existing instance, so a null dstRect throws NullReferenceException.
        /// </summary>
        public static void Copy(NormRect dstRect, float top, float left, float bottom, float right)
        {
            dstRect.top = top;
            dstRect.left = left;
            dstRect.bottom = bottom;
            dstRect.right = right;
        }

        public override string ToString()
        {
            return "top: " + top + " left: " + left + " bottom: " + bottom + " right: " + right;
        }

    }
}
