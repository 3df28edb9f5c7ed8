/*
 * Video Mixing Renderer 9 variant of DSFilter, with the same layout as VMR7. setMembers gives it a
 * 4:3 aspect ratio, mixer mode and parameter 0, one stream, and a filter name copied into COM task
 * memory; the constructor and both disposal paths run it. It reports deinterlace capability,
 * overriding the base answer of false.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace DraleTix
{
        public class VMR9 : DSFilter
        {
                /// <summary> Pointer on a Windows Media Video Renderer 9 Object, casted as a <see cref="IVMRDeinterlaceControl9"/> </summary>
                private unsafe IVMRDeinterlaceControl9* pIVMRDeinterlaceControl;
                private unsafe IVMRMixerBitmap9* pIVMRMixerBitmap;

                /// <summary> Pointer on a Windows Media Video Renderer 9 Object, casted as a <see cref="IVMRMixerControl9"/> </summary>
                unsafe private IVMRMixerControl9* pIVMRMixerControl;

                private unsafe void setMembers()
                {
                        pictAspectRatioX = 4;
                        pictAspectRatioY = 3;
                        mixerMode = 0;
                        mixerParam = 0;
                        numberOfStreams = 1;
                        // StringToCoTaskMemUni returns a fresh UTF-16 copy, so each call stores a
                        // new pointer in filterName.
                        filterName = (char*)Marshal.StringToCoTaskMemUni("Video Mixing Renderer 9").ToPointer();
                }
                /// <summary>
                /// A new renderer with its defaults.
                /// </summary>
                public VMR9()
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
