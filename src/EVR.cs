/*
 * Enhanced Video Renderer variant of DSFilter. setMembers gives it a 1:1 aspect ratio, mixer mode
 * and parameter 0, one stream, and a filter name copied into COM task memory. It reports
 * deinterlace capability. Both disposal paths rerun setMembers and then dispose the base.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.ExceptionServices;

namespace DraleTix
{
    public class EVR : DSFilter
    {

        /// <summary> Pointer on a EVR Object </summary>
        private unsafe IEVRFilterConfig* pIEVRFilterConfig;
        private unsafe IMFVideoMixerBitmap* pIMFVideoMixerBitmap;
        private unsafe IEVRDeinterlaceControl* pIEVRDeinterlaceControl;
        unsafe private IMFGetService* pIMFGetService;

        private unsafe void setMembers()
        {
            pictAspectRatioX = 1;
            pictAspectRatioY = 1;
            mixerMode = 0;
            mixerParam = 0;
            numberOfStreams = 1;
            // StringToCoTaskMemUni returns a fresh UTF-16 copy, so each call stores a new pointer
            // in filterName.
            filterName = (char*)Marshal.StringToCoTaskMemUni("Enhanced Video Renderer").ToPointer();
        }


        /// <summary>
        /// A new renderer with its defaults.
        /// </summary>
        public EVR()
        {
            setMembers();
        }

        #region IDisposable Members
        private void kill()
        {
            setMembers();
        }
        /// <summary>
        /// Overrides the base answer of false.
        /// </summary>
        public override bool HasDeinterlaceCapabilities()
        {
           return (true);
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // The finally block makes base disposal run even if resetting the members throws.
            if (disposing == true)
            {
                /* Dispose code */
                try
                {
                    kill();

                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    setMembers();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
        #endregion

    }
}
