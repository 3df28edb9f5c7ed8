// Stand-in for DirectShow's filters, pins and devices: unmanaged structs in unmanaged memory, with
// the devices and codecs "installed" read from the catalog file named by DSHOW_CATALOG.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// A filter's pin, with its direction and name; freed when its last reference is released.
/// </summary>
public unsafe struct IPin
{
    private int refCount;
    private PinDirection direction;
    private char* name;

    internal static IPin* Create(PinDirection direction, string name)
    {
        IPin* pin = (IPin*)Marshal.AllocCoTaskMem(sizeof(IPin));
        pin->refCount = 1;
        pin->direction = direction;
        pin->name = (char*)Marshal.StringToCoTaskMemUni(name);
        return pin;
    }

    public uint AddRef()
    {
        return (uint)++refCount;
    }

    public uint Release()
    {
        int count = --refCount;
        if (count == 0)
        {
            Marshal.FreeCoTaskMem((IntPtr)name);
            fixed (IPin* self = &this)
                Marshal.FreeCoTaskMem((IntPtr)self);
        }
        return (uint)count;
    }

    public PinDirection QueryDirection()
    {
        return direction;
    }

    public string QueryName()
    {
        return Marshal.PtrToStringUni((IntPtr)name);
    }
}

/// <summary>
/// A filter and its pins; the filter holds one reference to each pin.
/// </summary>
public unsafe struct IBaseFilter
{
    private int refCount;
    private int pinCount;
    private IPin** pins;

    internal static IBaseFilter* Create(params IPin*[] filterPins)
    {
        IBaseFilter* filter = (IBaseFilter*)Marshal.AllocCoTaskMem(sizeof(IBaseFilter));
        filter->refCount = 1;
        filter->pinCount = filterPins.Length;
        filter->pins = (IPin**)Marshal.AllocCoTaskMem(sizeof(IPin*) * filterPins.Length);
        for (int i = 0; i < filterPins.Length; i++)
            filter->pins[i] = filterPins[i];
        return filter;
    }

    public uint AddRef()
    {
        return (uint)++refCount;
    }

    public uint Release()
    {
        int count = --refCount;
        if (count == 0)
        {
            for (int i = 0; i < pinCount; i++)
                pins[i]->Release();
            Marshal.FreeCoTaskMem((IntPtr)pins);
            fixed (IBaseFilter* self = &this)
                Marshal.FreeCoTaskMem((IntPtr)self);
        }
        return (uint)count;
    }

    public int GetPinCount()
    {
        return pinCount;
    }

    /// <summary>
    /// The filter's pin at index, without a new reference.
    /// </summary>
    public IPin* GetPin(int index)
    {
        return pins[index];
    }
}

/// <summary>
/// A device or codec of the catalog: its friendly name, and whether it is a DV device.
/// </summary>
public unsafe struct DsDevice
{
    private bool dv;
    private char* friendlyName;

    /// <summary>
    /// The catalog's entries of one kind, read again at each call: "video" (DV devices
    /// included), "audio", "compressor" or "vfw". Each device is released by its holder.
    /// </summary>
    public static DsDevice*[] GetDevicesOfCat(string category)
    {
        List<IntPtr> devices = new List<IntPtr>();
        string catalog = Environment.GetEnvironmentVariable("DSHOW_CATALOG");
        if (!String.IsNullOrEmpty(catalog))
        {
            foreach (string line in File.ReadAllLines(catalog))
            {
                string entry = line.Trim();
                int space = entry.IndexOf(' ');
                if (entry.StartsWith("#") || space < 0)
                    continue;
                string entryKind = entry.Substring(0, space);
                if (entryKind == category || (category == "video" && entryKind == "video-dv"))
                {
                    DsDevice* device = (DsDevice*)Marshal.AllocCoTaskMem(sizeof(DsDevice));
                    device->dv = entryKind == "video-dv";
                    device->friendlyName = (char*)Marshal.StringToCoTaskMemUni(entry.Substring(space + 1).Trim());
                    devices.Add((IntPtr)device);
                }
            }
        }
        DsDevice*[] result = new DsDevice*[devices.Count];
        for (int i = 0; i < result.Length; i++)
            result[i] = (DsDevice*)devices[i];
        return result;
    }

    public void Release()
    {
        Marshal.FreeCoTaskMem((IntPtr)friendlyName);
        fixed (DsDevice* self = &this)
            Marshal.FreeCoTaskMem((IntPtr)self);
    }

    public string GetFriendlyName()
    {
        return Marshal.PtrToStringUni((IntPtr)friendlyName);
    }

    public bool IsDV()
    {
        return dv;
    }

    /// <summary>
    /// A new filter for this compressor, with an input pin and an output pin.
    /// </summary>
    public IBaseFilter* BindToFilter()
    {
        return IBaseFilter.Create(IPin.Create(PinDirection.Input, "Input"), IPin.Create(PinDirection.Output, "Output"));
    }
}
