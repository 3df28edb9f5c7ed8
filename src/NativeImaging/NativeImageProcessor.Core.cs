using System.Drawing;

namespace NativeImaging
{
	internal partial class NativeImageProcessor
	{
		/// <summary>
		/// Drops the native pointers the instance holds; harmless when run again.
		/// </summary>
		private unsafe void Cleanup()
		{
			Context = null;
			Session = null;
			Detector = null;
			Buffer = null;
			IsLoaded = false;
		}

		/// <summary>
		/// Processes the bitmap only when loaded, enabled and with a detector.
		/// </summary>
		private unsafe bool AnalyzeCore(Bitmap bitmap, bool option, bool checkState)
		{
			if (!IsLoaded || !IsEnabled || Detector == null)
				return false;
			ProcessBitmap(bitmap);
			return true;
		}
	}
}
