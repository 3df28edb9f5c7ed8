namespace DraleTix
{
    public partial class AviFileStreamer
    {
        #region frame writers
        /// <summary>
        /// No AVI stream is opened here, so no frame is written: 1, "not written".
        /// </summary>
        unsafe private int _compressCurrentFrameUncompressed()
        {
            return 1;
        }

        unsafe private int _compressWriteCurrentFrameBic1()
        {
            return 1;
        }

        unsafe private int _compressWriteCurrentFrameBic2()
        {
            return 1;
        }

        unsafe private int _compressWriteCurrentFrameB264()
        {
            return 1;
        }
        #endregion
    }
}
