// Stand-in for the native imaging module that NativeImaging calls; its native code is not here.
public struct NativeContext { }
public struct NativeSession { }
public struct NativeDetector { }

public static unsafe class Module1
{
    /// <summary>
    /// Hands a bitmap's size to the detector; the stand-in has no detector to run.
    /// </summary>
    public static void adi(NativeDetector* detector, int width, int height)
    {
    }
}
