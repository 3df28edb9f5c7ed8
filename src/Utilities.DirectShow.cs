using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace DraleTix
{
    public partial class Utilities
    {
        #region compressors and pins
        /// <summary>Get the names of the installed DirectShow video compressors</summary>
        public static List<string> GetStdVideoCompressors()
        {
            return getDeviceNames("compressor");
        }

        /// <summary>Get the names of the installed VfW video codecs</summary>
        public static List<string> GetVfwVideoCompressors()
        {
            return getDeviceNames("vfw");
        }

        /// <summary>
        /// Retrieve a DirectShow video compressor filter given its name.
        /// </summary>
        public static unsafe int GetStdVideoCompressor(string compressorName, IBaseFilter** compressor)
        {
            return getCompressor("compressor", compressorName, compressor);
        }

        /// <summary>
        /// Retrieve a VfW video codec, as a filter, given its name.
        /// </summary>
        public static unsafe int GetVfwVideoCompressor(string compressorName, IBaseFilter** compressor)
        {
            return getCompressor("vfw", compressorName, compressor);
        }

        private static unsafe List<string> getDeviceNames(string category)
        {
            List<string> names = new List<string>();
            foreach (DsDevice* device in DsDevice.GetDevicesOfCat(category))
            {
                names.Add(device->GetFriendlyName());
                device->Release();
            }
            return names;
        }

        private static unsafe int getCompressor(string category, string compressorName, IBaseFilter** compressor)
        {
            int hr = -2147220970; // VFW_E_NOT_FOUND, 0x80040216
            *compressor = null;
            foreach (DsDevice* device in DsDevice.GetDevicesOfCat(category))
            {
                if (hr != 0 && device->GetFriendlyName() == compressorName)
                {
                    *compressor = device->BindToFilter();
                    hr = 0; // S_OK
                }
                device->Release();
            }
            return hr;
        }

        /// <summary>
        /// Get the first pin of a filter in the wanted direction, and of the given name unless
        /// pinName is null. The caller releases the pin.
        /// </summary>
        /// <returns>S_OK if found, an error otherwise</returns>
        public static unsafe int GetPinDir(IBaseFilter* pFilter, IPin** ppPin, PinDirection wantedPinDir, string pinName)
        {
            *ppPin = null;
            for (int i = 0; i < pFilter->GetPinCount(); i++)
            {
                IPin* pin = pFilter->GetPin(i);
                if (pin->QueryDirection() == wantedPinDir && (pinName == null || pin->QueryName() == pinName))
                {
                    pin->AddRef();
                    *ppPin = pin;
                    return 0; // S_OK
                }
            }
            return -2147220970; // VFW_E_NOT_FOUND, 0x80040216
        }
        #endregion

        #region DIB utilities
        /// <summary>
        /// Copies an uncompressed 24 or 32 bits DIB, or the part of it that srcR bounds, into a new
        /// Bitmap; null for any other format. A null pBits means that the bits follow the header.
        /// </summary>
        public static unsafe Bitmap GetBitmapFrom(BITMAPINFOHEADER* pDib, dsRect srcR, byte* pBits)
        {
            int bytesPerPixel = pDib->biBitCount / 8;
            int height = System.Math.Abs(pDib->biHeight);
            Rectangle r = new Rectangle(0, 0, pDib->biWidth, height);
            if (srcR != null)
            {
                Rectangle part = new Rectangle();
                dsRect.Copy(ref part, srcR);
                r.Intersect(part);
            }
            if (pDib->biCompression != 0 || (bytesPerPixel != 3 && bytesPerPixel != 4) || r.Width <= 0 || r.Height <= 0)
                return null;
            if (pBits == null)
                pBits = (byte*)pDib + pDib->biSize;
            int stride = (pDib->biWidth * bytesPerPixel + 3) & ~3;

            Bitmap bitmap = new Bitmap(r.Width, r.Height, bytesPerPixel == 3 ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppRgb);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, r.Width, r.Height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
            for (int y = 0; y < r.Height; y++)
            {
                // Bottom-up rows for a positive biHeight, top-down for a negative one.
                int row = pDib->biHeight > 0 ? height - 1 - (r.Y + y) : r.Y + y;
                byte* src = pBits + row * stride + r.X * bytesPerPixel;
                byte* dst = (byte*)data.Scan0 + y * data.Stride;
                for (int i = 0; i < r.Width * bytesPerPixel; i++)
                    dst[i] = src[i];
            }
            bitmap.UnlockBits(data);
            return bitmap;
        }

        /// <summary>
        /// Draws a DIB into dstBitmap, its top-left corner at (x, y), clipped to dstBitmap.
        /// </summary>
        public static unsafe void SetBitmapFrom(Bitmap dstBitmap, BITMAPINFOHEADER* pDib, int x, int y, byte* pBits)
        {
            using (Bitmap src = GetBitmapFrom(pDib, null, pBits))
            using (Graphics g = Graphics.FromImage(dstBitmap))
            {
                if (src == null)
                    return;
                g.DrawImage(src, new Rectangle(x, y, src.Width, src.Height));
            }
        }
        #endregion
    }
}
