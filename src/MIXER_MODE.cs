/*
 * Power-of-two mixer mode flags, plus direction values Vertical and Horizontal that reuse 1 and 2.
 */
namespace DraleTix
{
    public class MIXER_MODE
    {
        public static uint Divide = 1;
        public static uint PIP = 2;
        public static uint Mix = 4;
        public static uint Scale = 8;


        public static uint Vertical = 1;
        public static uint Horizontal = 2;
    }
}
