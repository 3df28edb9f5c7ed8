using System;
using System.Runtime.InteropServices;

namespace DraleTix
{
    public partial class DSFilter
    {
        /// <summary>
        /// Frees the filter name and releases the filter, once each; a second call does nothing.
        /// </summary>
        private unsafe void freeResources()
        {
            if (filterName != null)
            {
                Marshal.FreeCoTaskMem((IntPtr)filterName);
                filterName = null;
            }
            if (pIBaseFilter != null)
            {
                pIBaseFilter->Release();
                pIBaseFilter = null;
            }
        }
    }
}
