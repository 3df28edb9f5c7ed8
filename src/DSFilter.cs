/*
 * Base wrapper around a DirectShow filter pointer, holding display state shared by the renderers:
 * a name, picture aspect ratio, mixer mode and parameter, and stream count. Almost every virtual
 * method is a default for derived renderers to override. Image and size queries return null or
 * empty. Mixing, z-order, rectangle, blending and stream-count calls return -2147467259, a
 * negative HRESULT, so callers testing for a result below zero treat them as failed. Disposal
 * calls freeResources on both the dispose and finalize paths.
 */
using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace DraleTix
{
    public partial class DSFilter : IDisposable
    {

        /// <summary> 
        /// Pointer on a Windows Media Video Renderer 7 Object, casted as a <see cref="IBaseFilter"/>
        /// </summary>
        protected unsafe IBaseFilter* pIBaseFilter;

        /// <summary>
        /// Unmanaged UTF-16 name set by derived classes. GetFilterName returns this same pointer,
        /// not a copy.
        /// </summary>
        protected unsafe char* filterName;
        /// <summary>
        /// Derived renderers set this ratio to 1:1 (EVR) or 4:3 (VMR7, VMR9).
        /// </summary>
        protected uint pictAspectRatioX;
        protected uint pictAspectRatioY;
        /// <summary>
        /// Set by SetMixerMode and reset to 0 by the derived renderers' setMembers.
        /// </summary>
        protected int mixerMode;
        protected int mixerParam;
        /// <summary>
        /// 1 after the pointer constructor or a derived renderer's setup; the parameterless
        /// constructor alone leaves it 0.
        /// </summary>
        protected int numberOfStreams;

        /// <summary>
        /// Stores the pointer without calling AddRef.
        /// </summary>
        public unsafe DSFilter(IBaseFilter* anIBaseFilter)
        {
            pIBaseFilter = anIBaseFilter;
            numberOfStreams = 1;
        }

        /// <summary>
        /// EVR, VMR7 and VMR9 start here, and their own constructors then fill the fields.
        /// </summary>
        public unsafe DSFilter()
        {
            pIBaseFilter = null;
        }

        public virtual unsafe IBaseFilter* GetFilter()
        {
            return pIBaseFilter;
        }

        public virtual unsafe char* GetFilterName()
        {
            return filterName;
        }

        public virtual void SetMixerMode(int mixerMode, int mixerParam)
        {
            // The parameters shadow the fields, hence the explicit this.
            this.mixerMode = mixerMode;
            this.mixerParam = mixerParam;
        }
        public virtual int SetBackgroundColor(Color backColor)
        {
            return 0;
        }
        public virtual int FitToContainer(Control container)
        {
            return 0;
        }
        public virtual System.Drawing.Size GetVideoSize()
        {
            // Size.Empty is 0 by 0, which callers see as no known video size.
            return Size.Empty;
        }
        public virtual int SetVideoPosition(ref Rectangle srcRect, ref Rectangle dstRect)
        {
            return 0;
        }
        public virtual Bitmap GetFullCurrentImage()
        {
            return null;
        }
        public virtual int GetCurrentImage(Bitmap dstBitmap, int x, int y)
        {
            return -2147467259; // NOT_INITIALIZED, 0x80004005
        }
        public virtual Bitmap GetCurrentImage()
        {
            return null;
        }
        public virtual unsafe int RepaintVideo(HWND* hwnd, HDC* hdc)
        {
            return -2147467259; // NOT_INITIALIZED, 0x80004005
        }
        public virtual int GetMixingPrefs(out uint stdMixerFlags)
        {
            // Out parameters must be set before returning: flags 0 here and order -1 in GetZOrder,
            // whatever the failure code.
            stdMixerFlags = 0;
            return -2147467259; // NOT_INITIALIZED, 0x80004005
        }
        public virtual int SetMixingPrefs(uint stdMixerFlags)
        {
            return -2147467259; // NOT_INITIALIZED, 0x80004005
        }
        public virtual int SetAlpha(int streamNum, float alpha)
        {
            return -2147467259; // NOT_INITIALIZED, 0x80004005
        }
        public virtual int GetZOrder(int streamNum, out int order)
        {
            order = -1;
            return -2147467259; // NOT_INITIALIZED, 0x80004005
        }
        public virtual int SetZOrder(int streamNum, int order)
        {
            return -2147467259; // NOT_INITIALIZED, 0x80004005
        }


        /// <summary>
        /// [Out] only marks the marshaling direction; the base leaves the rectangle unchanged.
        /// </summary>
        public virtual int GetOuputRect(int streamNum, [Out] NormRect aNormRect)
        {
            return -2147467259; // NOT_INITIALIZED, 0x80004005
        }
        public virtual int SetOuputRect(int streamNum, NormRect aNormRect)
        {
            return -2147467259; // NOT_INITIALIZED, 0x80004005
        }

        public virtual int MoveOuputRect(int streamNum, float dx, float dy)
        {
            return -2147467259; // NOT_INITIALIZED, 0x80004005
        }

        public virtual bool HasDeinterlaceCapabilities()
        {
            return false;
        }

        public virtual unsafe int SetDSDeinterlaceMode(VideoInfoHeader2* pVideoInfoHearder2)
        {
            return -2147467259; // NOT_INITIALIZED, 0x80004005
        }

        public virtual int PrepareToBlend(IntPtr hdc, IntPtr hBitmap, bool blend, float alpha, int width, int height)
        {
            return -2147467259; // NOT_INITIALIZED, 0x80004005
        }
        public virtual unsafe int PrepareToBlend(IntPtr hdc, bool blend, float alpha, int width, int height, HDC* memDC, HBITMAP* memBM)
        {
            return -2147467259; // NOT_INITIALIZED, 0x80004005
        }

        public virtual int SetNumberOfStreams(int nbStreams)
        {
            return -2147467259; // NOT_INITIALIZED, 0x80004005
        }
        public virtual unsafe int GetNumberOfStreams(int* nbStreams)
        {
            return -2147467259; // NOT_INITIALIZED, 0x80004005
        }
        public virtual int EnableStream(int streamIdx, bool enable)
        {
            // Reports success while doing nothing, so enable calls on a base filter appear to
            // succeed.
            return 0; // S_OK
        }
        public virtual int GetStreamPointedBy(float x, float y)
        {
            // Returns -1 for any point.
            return -1;
        }
        #region IDisposable Members



        // Dispose pattern adapted from 
        // http://msdn.microsoft.com/library/en-us/cpgenref/html/cpconfinalizedispose.asp?frame=true
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Both branches call freeResources, so explicit disposal and finalization clean up the
            // same way.
            if (disposing == true)
            {
                /* Dispose code */
                freeResources();
            }
            else
            {
                /* finalize code */
                freeResources();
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
}
