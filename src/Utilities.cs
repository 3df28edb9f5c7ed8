using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
using System.Xml;

namespace DraleTix
{
    public partial class Utilities : IDisposable
    {

        public Utilities()
        {
        }

        #region class utility functions
        /// <summary>
        /// Fixed library signature string.
        /// </summary>
        public static string GetBioDSsignature()
        {
            return ("Ralralin DS library Vers 3.3");
        }

        /// <summary>Get the names of the installed compressors</summary>
        public static List<string> GetVideoCompressors()
        {
            // Standard compressors come first, then the VfW ones appended after them.
            List<string> allFilts = GetStdVideoCompressors();
            allFilts.AddRange(GetVfwVideoCompressors());
            return allFilts;
        }

        [DllImport("quartz.dll", CharSet = CharSet.Unicode)]
        private static extern unsafe UInt32 AMGetErrorTextW(
                Int32 hr,
                Char* pbuffer,
                UInt32 cbBuffer);

        /// <summary>
        /// Retrieve a DirectShow compressor filter given its name.
        /// </summary>
        /// <param name="compressorName">The name of the compressor</param>
        /// <param name="compressor">Pointer to the filter if succeed, otherwise NULL</param>
        /// <returns>S_OK if found, an error otherwise</returns>
        public static unsafe int GetVideoCompressor(string compressorName, IBaseFilter** compressor)
        {
            // Falls back to the VfW lookup only when the standard lookup returns a failing HRESULT
            // (negative).
            int hr = GetStdVideoCompressor(compressorName, compressor);
            if (hr < 0)
                hr = GetVfwVideoCompressor(compressorName, compressor);
            return hr;
        }

        /// <summary>
        /// Get the text associated to the error code returned by DirectShow
        /// </summary>
        /// <param name="hr">the hResult code returned by a DirectShof Interface function</param>
        public static unsafe string GetErrorMessage(int hr)
        {

            // Room for 512 wide characters, the buffer size passed to the wide-char call.
            IntPtr strBuf = Marshal.AllocCoTaskMem(512 * sizeof(char));
            AMGetErrorTextW(hr, (char*)strBuf.ToPointer(), 512);

            string result = Marshal.PtrToStringUni(strBuf);
            // The buffer is freed after copying the text into a managed string; if the copy
            // throws, it stays allocated.
            Marshal.FreeCoTaskMem(strBuf);
            return result;
        }
        #endregion


        public static unsafe int GetPinDir(IBaseFilter* pFilter, IPin** ppPin, PinDirection wantedPinDir)
        {
            return GetPinDir(pFilter, ppPin, wantedPinDir, null);
        }

        public static unsafe Bitmap GetBitmapFrom(BITMAPINFOHEADER* pDib, dsRect srcR)
        {
            return GetBitmapFrom(pDib, srcR, null);
        }

        public static unsafe Bitmap GetBitmapFrom(BITMAPINFOHEADER* pDib)
        {
            return GetBitmapFrom(pDib, null);
        }


        public static unsafe void SetBitmapFrom(Bitmap dstBitmap, BITMAPINFOHEADER* pDib, int x, int y)
        {
            SetBitmapFrom(dstBitmap, pDib, x, y, null);
        }

        #region  XML utilities
        public static void WriteElement(XmlWriter writer, string elementName, double value)
        {
            writer.WriteStartElement(elementName);
            writer.WriteValue(value);
            writer.WriteEndElement();
        }
        public static void WriteElement(XmlWriter writer, string elementName, float value)
        {
            writer.WriteStartElement(elementName);
            writer.WriteValue(value);
            writer.WriteEndElement();
        }
        public static void WriteElement(XmlWriter writer, string elementName, int value)
        {
            writer.WriteStartElement(elementName);
            writer.WriteValue(value);
            writer.WriteEndElement();
        }
        public static void WriteElement(XmlWriter writer, string elementName, bool value)
        {
            writer.WriteStartElement(elementName);
            writer.WriteValue(value);
            writer.WriteEndElement();
        }
        
        public static void WriteElement(XmlWriter writer, string elementName, int[] value)
        {
            // Null or empty arrays produce no element, so a reader keeps its default for that
            // name.
            if (value != null && value.Length > 0)    // if the size is zero, we write nothing, we keep default, in case of any further CCM files using a Default value concept 
            {
                writer.WriteStartElement(elementName);
                writer.WriteValue(value);
                writer.WriteEndElement();
            }
        }
        public static void WriteElement(XmlWriter writer, string elementName, Rectangle value)
        {
            writer.WriteStartElement(elementName);
            // Written as "X; Y; Width; Height", the format ReadElementRectangle parses back.
            writer.WriteString(value.X.ToString() + "; " + value.Y.ToString() + "; " + value.Width.ToString() + "; " + value.Height.ToString());
            writer.WriteEndElement();
        }
        public static void WriteElement(XmlWriter writer, string elementName, string value)
        {
            if (value != null)    // if null, we write nothing, we keep default, in case of any further CCM files using a Default value concept 
            {
                writer.WriteStartElement(elementName);
                writer.WriteValue(value);
                writer.WriteEndElement();
            }
        }

        public static Rectangle ReadElementRectangle(XmlReader reader)
        {
            string line = reader.ReadElementContentAsString();
            // Splitting on ';' leaves leading spaces in the fields; int.Parse accepts them. Fewer
            // than four fields throws.
            string[] fields = line.Split(new char[] { ';' });
            Rectangle r = new Rectangle(int.Parse(fields[0]), int.Parse(fields[1]), int.Parse(fields[2]), int.Parse(fields[3]));
            return r;
        }

        public static int[] ReadElementIntTab(XmlReader reader)
        {
            int[] value = (int[])reader.ReadElementContentAs(typeof(int[]), null);
            return value;
        }

        /// <summary>
        /// Advances past the current element, including its end tag or the empty element itself, so
        /// the reader rests on the next sibling. Any read error is swallowed, leaving the reader
        /// where it stopped.
        /// </summary>
        public static void SkipElement(XmlReader reader)
        {
            try
            {
                string eltName = reader.Name;
                int depth = reader.Depth;
                // Only the end tag at the element's own depth ends the loop, not a nested one of
                // the same name.
                while (!(reader.Depth == depth && reader.Name.Equals(eltName) && (reader.NodeType == XmlNodeType.EndElement || (reader.NodeType == XmlNodeType.Element && reader.IsEmptyElement))))
                    reader.Read();
                reader.Read();
            }
            catch (Exception) { }
        }


        private void releaseResources()
        {
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                /* Dispose code */
                releaseResources();
            }
        }
        // Most derived type implemented
        // Dispose(true) free managed ressources
        public void Dispose()
        {
            Dispose(true);
            // free native resources
            GC.SuppressFinalize(this);
        }


        #endregion









    }

    /// <summary>
    /// Handling B264 parameters done by the NV encoders 
    /// </summary>
    public struct B264Parameters
    {
        static string XMLelm_deviceId = "DeviceId";
        static string XMLelm_codec = "Codec";
        static string XMLelm_presetName = "EncoderPreset";
        static string XMLelm_highLevelControlWithPreset = "highLevelControlWithPreset";

        static string XMLelm_bitrate = "BitRate";
        static string XMLelm_rcMode = "RcMode";
        static string XMLelm_qp = "QP";
        static string XMLelm_gopLength = "GopLength";
        static string XMLelm_numB = "NumB";
        public static string XmlElm_B264Parameters = "B264Parameters";

        /// <summary> Device number of the NVENC encoding card  </summary>
        public int DeviceId;

        /// <summary> Codec H264/HEVC </summary>
        public NvCodec Codec;

        /// <summary> Encoder preset, Default/HQ/LowLatencyHP/HP/LowLatencyHQ/Lossless </summary>
        public EncoderPreset encoderPreset;

        /// <summary> if true Codec and EcoderPreset are used and other parameters ignored </summary>
        public bool highLevelControlWithPreset;
        
        /// <summary> Average bitrate </summary>
        public int BitRate;

        /// <summary> rateCOntrol mode  </summary>
        public RateControlMode RcMode;

        /// <summary>
        /// QP value used in CONSTQP (quantization parameter as initial value with the other modes (PLEASE USE IT sparingly!), higher: lower quality of result, default QP=28  
        /// </summary>
        public int QP;

        /// <summary> GOP length, should be 2 or inferior , -1 << infinite  </summary>
        public int GopLength;

        /// <summary> NumB number of consecutive B picture, </summary>
        public int NumB;


        /// <summary>
        /// Explicit B264Parameters constructor, with presetEncoder
        /// </summary>
        public B264Parameters(int deviceId, NvCodec codec, EncoderPreset encoderPreset,
            bool highLevelControlWithPreset, int bitRate, RateControlMode rcMode, int qp, int gopLength, int numB)
        {
            DeviceId = deviceId;
            Codec = codec;
            this.encoderPreset = encoderPreset;
            this.highLevelControlWithPreset = highLevelControlWithPreset;
            BitRate = bitRate;
            RcMode = rcMode;
            QP = qp;
            GopLength = gopLength;
            NumB = numB;
        }

        /// <summary>
        /// B264Parameters Constructor, the 'low level' one, without presetEncoder
        /// </summary>
        public B264Parameters(int deviceId, NvCodec codec,
                           int bitRate, RateControlMode rcMode, int qp, int gopLength, int numB)
        {
            highLevelControlWithPreset = false;
            DeviceId = deviceId;
            Codec = codec;
            encoderPreset = EncoderPreset.Default;
            BitRate = bitRate;
            RcMode = rcMode;
            QP = qp;
            GopLength = gopLength;
            NumB = numB;
        }

        /// <summary>
        /// B264Parameters Constructor, the 'high level' , with presetEncoder
        /// </summary>
        public B264Parameters(int deviceId, NvCodec codec, EncoderPreset encoderPreset)
        {
            DeviceId = deviceId;
            Codec = codec;
            this.encoderPreset = encoderPreset;
            highLevelControlWithPreset = true;
            BitRate = 5000000;
            RcMode = RateControlMode.CONSTQP;
            QP = 28;
            GopLength = -1;
            NumB = 0;
        }


        /// <summary>
        /// Default B264 Constructor for Only the device is explicit
        /// </summary>
        public B264Parameters(int deviceId)
        {
            highLevelControlWithPreset = false;
            DeviceId = deviceId;
            Codec = NvCodec.H264;
            encoderPreset = EncoderPreset.Default;
            BitRate = 5000000;
            RcMode = RateControlMode.CONSTQP;
            QP = 28;
            GopLength = -1;
            NumB = 0;
        }
        #region  XML utilities

        /// <summary>
        /// Writes one B264Parameters element, with an "of" attribute only when ofAttribute is not
        /// null. Enums are stored by their names.
        /// </summary>
        public void Save(XmlWriter writer, string ofAttribute)
        {
            try
            {
                writer.WriteStartElement(B264Parameters.XmlElm_B264Parameters);
                if (ofAttribute != null)
                    writer.WriteAttributeString("of", ofAttribute);

                Utilities.WriteElement(writer, XMLelm_deviceId, DeviceId);
                writer.WriteComment("Codec: H264/HEVC, EncoderPreset: Default/HQ/LowLatencyHP/HP/LowLatencyHQ/Lossless");
                Utilities.WriteElement(writer, XMLelm_codec, Codec.ToString());
                Utilities.WriteElement(writer, XMLelm_presetName, encoderPreset.ToString());

                writer.WriteComment("highLevelControlWithPreset: if true only Codec and EcoderPreset are used");
                Utilities.WriteElement(writer, XMLelm_highLevelControlWithPreset, highLevelControlWithPreset);

                writer.WriteComment("RcMode: CONSTQP / VBR / CBR / VBR_MINQP / _2_PASS_QUALITY / _2_PASS_FRAMESIZE_CAP / _2_PASS_VBR");
                writer.WriteComment("QP (used w CONSTQP or as initial value): low: high quality & BitRate, high: low quality & BitRate, default=28(?)");
                writer.WriteComment("GopLength: -1 = infinite or 2 for seconds, NumB : 3(optimal)");
                Utilities.WriteElement(writer, XMLelm_bitrate, BitRate);
                Utilities.WriteElement(writer, XMLelm_rcMode, RcMode.ToString());
                Utilities.WriteElement(writer, XMLelm_qp, QP);
                Utilities.WriteElement(writer, XMLelm_gopLength, GopLength);
                Utilities.WriteElement(writer, XMLelm_numB, NumB);

                writer.WriteEndElement();
            }
            catch (Exception ex)
            {
                // Rethrowing the captured object restarts its stack trace at this line.
                throw ex;
            }
        }

 #endregion
}

    /// <summary>
    /// Implements <see cref="DsRect"/> since  <see cref="Rectangle"/>  is not marshalable
    /// </summary>
    public class dsRect
    {
        public int top;
        public int left;
        public int bottom;
        public int right;

        /// <summary>
        /// Exclusive right and bottom, as in a RECT: left 10, right 20 gives Width 10.
        /// </summary>
        public static void Copy(ref System.Drawing.Rectangle dstRECT, dsRect srcRect)
        {
            dstRECT.X = srcRect.left;
            dstRECT.Y = srcRect.top;
            dstRECT.Width = srcRect.right - srcRect.left;
            dstRECT.Height = srcRect.bottom - srcRect.top;
        }

        /// <summary>
        /// Rectangle.Right and Bottom are exclusive, as a RECT's right and bottom are.
        /// </summary>
        public static void Copy(dsRect dstRECT, ref System.Drawing.Rectangle srcRect)
        {
            dstRECT.left = srcRect.Left;
            dstRECT.top = srcRect.Top;
            dstRECT.right = srcRect.Right;
            dstRECT.bottom = srcRect.Bottom;
        }
        public static void Copy(dsRect dstRect, int top, int left, int bottom, int right)
        {
            dstRect.top = top;
            dstRect.left = left;
            dstRect.bottom = bottom;
            dstRect.right = right;
        }

    }

    public partial class VideoInputDevices : IDisposable
    {
        /// <summary>
        /// Eight slots, indexed in step with devNameList; VideoDeviceIsDV shares that index.
        /// </summary>
        protected unsafe static DsDevice*[] videoInDevMonikerList = new DsDevice*[8];
        protected static int videoInDevMonikerCount = 0;
        protected static StringCollection devNameList = null;
        protected static List<int> magewellValidChannels = new List<int>();

        protected static bool[] VideoDeviceIsDV = new bool[8];


        public VideoInputDevices()
        {
        }
        /// <summary>
        /// Get the names of all video input devices currently installed and ready
        /// </summary>
        /// <param name="rebuild">true to force the rebuilding of the list of all names</param>
        /// <returns>the names of the installed devices</returns>
        public static  StringCollection GetVideoDevices(bool rebuild)
        {
            return GetVideoDevices(rebuild, false);
        }


        // there may be multiple devices of the same names, so we patch the device name if such a case occures  
        public static bool AddUniqueDevName(string devName)
        {
            bool valRet = false;
            if (devNameList != null)
            {
                string ni = String.Copy(devName);
                int j = 1;
                if (devNameList.Contains(ni))
                {
                    do
                    {
                        ni = devName + "#" + j;
                        j++;
                    } while (devNameList.Contains(ni));
                }
                devNameList.Add(ni);
                valRet = true;
            }
            return valRet;
        }


        /// <summary>
        /// Check if a video capture device is a DV device
        /// </summary>
        /// <param name="captureDeviceName">the capture device name</param>
        public static bool IsDVDevice(string captureDeviceName)
        {
            // Throws if devNameList has not been built; names beyond the eighth index past the end
            // of VideoDeviceIsDV.
            int i = devNameList.IndexOf(captureDeviceName);
            if (i >= 0)
                return VideoDeviceIsDV[i];
            else
                return false;
        }

        /// <summary>
        /// Returns the shared list itself, not a copy; callers see and can change it.
        /// </summary>
        public static List<int> MagewellValidChannels
        {
            get
            {
                return magewellValidChannels;
            }
        }


        #region IDisposable Members

        private void releaseManaged()
        {
        }

        private void releaseUnmanaged()
        {
        }

        // Dispose pattern adapted from 
        // http://msdn.microsoft.com/library/en-us/cpgenref/html/cpconfinalizedispose.asp?frame=true
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {

            if (disposing)
            {
                /* Dispose code */
                releaseManaged();
            }
            else
            {
                /* finalize code */
                releaseUnmanaged();
            }



        }
        // Most derived type implemented
        // Dispose(true) free managed ressources
        public void Dispose()
        {
            // free native resources
            Dispose(true);
            GC.SuppressFinalize(this);
        }



        #endregion

    }
}
