/*
 * Video Mixing Renderer 7 variant of DSFilter. setMembers gives it a 4:3 aspect ratio, mixer mode
 * and parameter 0, one stream, and a filter name copied into COM task memory; the constructor and
 * both disposal paths run it. It reports deinterlace capability, overriding the base answer of
 * false.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DraleTix
{
        public class VMR7 : DSFilter
        {
                /// <summary> Pointer on a Windows Media Video Renderer 7 Object, casted as a <see cref="IVMRDeinterlaceControl"/> </summary>
                private unsafe IVMRDeinterlaceControl* pIVMRDeinterlaceControl;
                private unsafe IVMRMixerBitmap* pIVMRMixerBitmap;
                /// <summary> Pointer on a Windows Media Video Renderer 7 Object, casted as a <see cref="IVMRMixerControl"/> </summary>
                unsafe private IVMRMixerControl* pIVMRMixerControl;

                private unsafe void setMembers()
                {
                        pictAspectRatioX = 4;
                        pictAspectRatioY = 3;
                        mixerMode = 0;
                        mixerParam = 0;
                        numberOfStreams = 1;
                        // StringToCoTaskMemUni returns a fresh UTF-16 copy, so each call stores a
                        // new pointer in filterName.
                        filterName = (char*)Marshal.StringToCoTaskMemUni("Video Mixing Renderer 7").ToPointer();
                }
                /// <summary>
                /// A new renderer with its defaults.
                /// </summary>
                public VMR7()
                {
                        setMembers();
                }

                #region IDisposable Members
                private void kill()
                {
                        setMembers();
                }
                [HandleProcessCorruptedStateExceptions]
                protected override void Dispose(bool disposing)
                {
                        // kill and setMembers do the same reset, so both branches leave the same
                        // member values.
                        if (disposing == true)
                        {
                                try
                                {
                                        kill();
                                }
                                finally
                                {
                                        // The finally block makes base disposal, and so
                                        // freeResources, run even if the reset throws.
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
                                        // Passing false tells the base this is the finalize path,
                                        // although the base does the same work either way.
                                        base.Dispose(false);
                                }
                        }
                }
                #endregion
                public override bool HasDeinterlaceCapabilities()
                {
                        return (true);
                }

        }
}
