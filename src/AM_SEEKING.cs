/*
 * Bit flags for seeking capabilities. Each value is a distinct power of two, so flags combine with
 * bitwise OR and are tested with AND.
 */
namespace DraleTix
{
    public class AM_SEEKING
    {
        public static uint CanSeekAbsolute = 1;
        public static uint CanSeekForwards = 2;
        public static uint CanSeekBackwards = 4;
        public static uint CanGetCurrentPos = 8;
        public static uint CanGetStopPos = 16;
        public static uint CanGetDuration = 32;
        public static uint CanPlayBackwards = 64;
        public static uint CanDoSegments = 128;
        public static uint Source = 256;
    }
}
