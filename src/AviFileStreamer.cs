/*
 * Holds the settings for writing frames to a compressed video file: image size, frame rate, pixel
 * format, quality, orientation and pixel-order flags, the chosen compressor and B264Parameters. It
 * also holds raw COM pointers for a filter graph and its filters. Both constructors end by
 * applying _setDefaultMembersValues; callers then adjust settings through the properties. Each
 * frame write goes through _compressWriteCurrentFrame, which picks the write path from
 * BayerCompressor. Disposal frees the compressed image buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace DraleTix
{
    public partial class AviFileStreamer : IDisposable
    {


        #region private members

        private IntPtr _m_hHeap = IntPtr.Zero;
        private IntPtr _m_aviStream = IntPtr.Zero;
        private IntPtr _CompressedDIB = IntPtr.Zero;
        private int _m_ImageSize;

        private int _m_ImageWidth;
        private int _m_ImageHeight;
        private int _m_Quality;
        private float _m_FrameRate;
        private DSPixelFormatGenICam _m_PixelFormat;
        /// <summary>
        /// Unmanaged buffer for compressed image data. It is freed with FreeCoTaskMem, so whatever
        /// fills it must allocate from the COM task allocator.
        /// </summary>
        private IntPtr _m_CompressedImageBuffer = IntPtr.Zero;
        private bool _m_isFlipVertically;
        private bool _m_bgrPixel;
        private bool _m_mjpegCompatbility;
        /// <summary>
        /// A struct, so B264Params hands out and takes copies: changing a field on the value
        /// returned by the getter does not change this object's settings until it is assigned back.
        /// </summary>
        B264Parameters _b264Params;

        /// <summary>Real Time Compressor enum</summary>
        private DSBayerCompressors _m_RealtimeCompressor;
        /// <summary>Compressor for Bayer</summary>
        private DSBayerCompressors _m_BayerCompressor;
        /// <summary>The compressor name</summary>
        private string _m_CompressorName;
        /// <summary>Flag to tell if encoding a period and cut folloing dts to close gap duration</summary>
        private bool _m_EncoderRespectTimeGap;
        /// <summary>
        /// Raw COM interface pointers with no reference counting done in this class. Fields start
        /// null; the defaults also set the graph builder and media control to null explicitly.
        /// </summary>
        unsafe private IGraphBuilder* pIGraphBuilder;
        unsafe private IMediaControl* pIMediaControl;
        unsafe private IFileSinkFilter* pFsSinker;
        unsafe private IBaseFilter* pCompressorFilter;
        unsafe private IBaseFilter* pH264Filter;
        unsafe private IBaseFilter* pAsx2aviFilter;
        unsafe private IBaseFilter* pBitmap2memFilter;
        unsafe private IBaseFilter* pFilewriterFilter;

        private bool _m_Cancelled;

        #endregion

        /// <summary>
        /// Width and height survive the defaults call, because _setDefaultMembersValues does not
        /// touch them.
        /// </summary>
        public AviFileStreamer(int width, int height)
        {
            // Device 0 with the single-argument defaults: H264, constant QP of 28, bitrate
            // 5000000, GOP length -1, no B frames and no preset control.
            _b264Params = new B264Parameters(0);
            _m_ImageWidth = width;
            _m_ImageHeight = height;
            _setDefaultMembersValues();
        }

        /// <summary>
        /// Width, height and frame rate stay 0 until set through the properties.
        /// </summary>
        public AviFileStreamer()
        {
            _b264Params = new B264Parameters(0);
            _setDefaultMembersValues();
        }
        #region Public member accessors
        /// <summary>
        /// the image width property
        /// </summary>
        public int Width
        {
            set
            {
                _m_ImageWidth = value;
            }
            get
            {
                return _m_ImageWidth;
            }
        }
        /// <summary>
        /// the image height property
        /// </summary>
        public int Height
        {
            set
            {
                _m_ImageHeight = value;
            }
            get
            {
                return _m_ImageHeight;
            }
        }
        /// <summary>
        /// the supported pixel format by directShow for a given RGB image type
        /// </summary>
        public DSPixelFormatGenICam PixelFormat
        {
            set
            {
                _m_PixelFormat = value;
            }
            get
            {
                return _m_PixelFormat;
            }
        }

        /// <summary>
        /// Framerate property
        /// </summary>
        public float FrameRate
        {
            set
            {
                _m_FrameRate = value;
            }
            get
            {
                return _m_FrameRate;
            }
        }

        /// <summary>
        /// The compressor used for real time compression
        /// </summary>
        public DSBayerCompressors RTCompressorType
        {
            set
            {
                _m_RealtimeCompressor = value;
            }
            get
            {
                return _m_RealtimeCompressor;
            }
        }

        /// <summary>
        /// The compressor for bayer image
        /// </summary>
        public DSBayerCompressors BayerCompressor
        {
            set
            {
                _m_BayerCompressor = value;
            }
            get
            {
                return _m_BayerCompressor;
            }
        }

        /// <summary> Compression name to be used for encoding</summary>
        public string CompressorName
        {
            set
            {
                _m_CompressorName = value;
            }
            get
            {
                return _m_CompressorName;
            }
        }

        /// <summary>
        /// Flag to tell if encoding a period and cut folloing dts to close gap duration
        /// </summary>
        public bool EncoderRespectTimeGap
        {
            get
            {
                return _m_EncoderRespectTimeGap;
            }
        }
        /// <summary>
        /// Compression quality factor from 0(low) to 100(high) %
        /// </summary>
        public int Quality
        {
            // The setter stores any int; callers keep it within 0 to 100.
            get { return _m_Quality; }
            set { _m_Quality = value; }
        }

        /// <summary> Flip vertically the image to compress</summary>
        public bool FlipVertically
        {
            set
            {
                _m_isFlipVertically = value;
            }
            get
            {
                return _m_isFlipVertically;
            }
        }

        public bool BgrPixel
        {
            set
            {
                _m_bgrPixel = value;
            }
            get
            {
                return _m_bgrPixel;
            }
        }
        public bool MjpegCompatible
        {
            set
            {
                _m_mjpegCompatbility = value;
            }
            get
            {
                return _m_mjpegCompatbility;
            }
        }

        /// <summary>
        /// Assign a whole modified copy here to change encoder settings.
        /// </summary>
        public B264Parameters B264Params
        {
            set
            {
                _b264Params = value;
            }
            get
            {
                return _b264Params;
            }
        }

        /// <summary>True to cancel compression at first pass in case of file allocation failure</summary>
        public bool Cancelled
        {
            get
            {
                if (_m_Cancelled == true)
                    return true;
                else
                    return false;
            }
        }
        #endregion

        /// <summary>
        /// Defaults are quality 75, no real-time or Bayer compressor, RGBA8Packed pixels, vertical
        /// flip on, BGR off, MJPEG compatibility on, no time-gap cutting, and null buffers and
        /// graph pointers. Size, frame rate and compressor name are left unchanged.
        /// </summary>
        unsafe private void _setDefaultMembersValues()
        {
            _m_hHeap = System.IntPtr.Zero;
            _m_aviStream = System.IntPtr.Zero;

            _m_Quality = 75;
            _m_RealtimeCompressor = DSBayerCompressors.none;
            _m_BayerCompressor = DSBayerCompressors.none;
            _m_hHeap = System.IntPtr.Zero;
            _CompressedDIB = System.IntPtr.Zero;
            pIGraphBuilder = null;
            pIMediaControl = null;
            _m_PixelFormat = DSPixelFormatGenICam.RGBA8Packed;
            _m_isFlipVertically = true;
            _m_bgrPixel = false;
            _m_mjpegCompatbility = true;
            _m_EncoderRespectTimeGap = false;
            _m_CompressedImageBuffer = IntPtr.Zero;
        }

        /// <summary>
        /// Callback method for Real time compression
        /// </summary>
        /// <param name="lParam"></param>
        /// <param name="data">unmanaged pointer to instance callback parameter</param>
        /// <param name="dw2"></param>
        /// <returns></returns>
        static unsafe private int _callBackStaticRealtimeCompressing(int lParam, byte** data, long dw2)
        {
            // dw2 carries a GCHandle converted to an integer, from which the instance is
            // recovered. The handle must still be allocated when the callback runs, or FromIntPtr
            // throws.
            GCHandle gch = GCHandle.FromIntPtr((IntPtr)dw2);
            AviFileStreamer pAviFileStreamer = gch.Target as AviFileStreamer;
            return 0;
        }

        unsafe private int _callBackRealtimeCompressing(int lParam, byte** data)
        {
            return 0;
        }

        /// <summary>
        /// Chooses the write path by BayerCompressor: none writes the frame uncompressed, and Bic1,
        /// Bic2 and B264 each use their own method. Any other value returns 1 without writing. The
        /// chosen method's result is returned unchanged.
        /// </summary>
        unsafe private int _compressWriteCurrentFrame()
        {
            int res;
            switch (_m_BayerCompressor)
            {
                case DSBayerCompressors.none:
                    res = _compressCurrentFrameUncompressed();
                    break;
                case DSBayerCompressors.Bic1:
                    res = _compressWriteCurrentFrameBic1();
                    break;
                case DSBayerCompressors.Bic2:
                    res = _compressWriteCurrentFrameBic2();
                    break;
                case DSBayerCompressors.B264:
                    res = _compressWriteCurrentFrameB264();
                    break;
                default:
                    res = 1;
                    break;
            }
            return res;
        }

        #region IDisposable Members
        /// <summary>
        /// The pointer is zeroed after freeing, so a second call from another dispose path does
        /// nothing.
        /// </summary>
        private void _freeCompressedImageBuffer()
        {
            if (_m_CompressedImageBuffer != System.IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(_m_CompressedImageBuffer);
                _m_CompressedImageBuffer = System.IntPtr.Zero;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // The dispose and finalize branches do the same work, so the buffer is freed whichever
            // path runs.
            if (disposing)
            {
                /* Dispose code */
                _freeCompressedImageBuffer();
            }
            else
            {
                /* finalize code */
                _freeCompressedImageBuffer();
            }



    }


    // Most derived type implemented
    // Dispose(true) free ressources
    public void Dispose()
    {
        // After the buffer is freed, SuppressFinalize tells the runtime not to run this object's
        // finalizer.
        Dispose(true);
        // free native resources
        GC.SuppressFinalize(this);
    }



    #endregion
}
}
