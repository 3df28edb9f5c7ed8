/*
 * Wraps native imaging state for a bitmap processor: pointers to a context, session, detector and
 * byte buffer, plus static counters and shared native pointers. Release, ReleaseInternal and both
 * Dispose overloads all delegate to Cleanup, so teardown lives in one place. Three exception types
 * report native module failures.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Security;
using System.Runtime.Serialization;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Data.SqlTypes;


using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using Microsoft.Win32;

namespace NativeImaging
{
	internal partial class NativeImageProcessor : IDisposable
	{
		public unsafe NativeContext* Context;

		public unsafe NativeSession* Session;

		public unsafe NativeDetector* Detector;

		public Guid SessionId;

		public bool IsLoaded;

		public unsafe byte* Buffer;

		public bool IsEnabled;

		public static int LastId;

		public static int DefaultFlags;

		public static unsafe void* SharedBuffer;

		public static unsafe void** SharedHandles;

		private void ReleaseInternal()
		{
			Cleanup();
		}

		public void Release()
		{
			Cleanup();
		}

		public unsafe NativeContext* GetContext()
		{
			return Context;
		}

		public unsafe void ProcessBitmap(Bitmap bitmap)
		{
			if (Detector != null)
			{
				// The call receives only the bitmap's width and height, not its pixels. When
				// Detector is null the bitmap is never read.
				Module1.adi(Detector, bitmap.Width, bitmap.Height);
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Analyze(Bitmap bitmap, [MarshalAs(UnmanagedType.U1)] bool option)
		{
			// The third AnalyzeCore argument is fixed at true; the option flag passes through
			// unchanged and, like the result, marshals as a single byte.
			return AnalyzeCore(bitmap, option, true);
		}

		public static int NextId()
		{
			// LastId is only read, not stored back, so repeated calls return the same value: with
			// LastId 0, every call returns 1.
			return LastId + 1;
		}

		/// <summary>
		/// The disposing flag is not consulted, so Cleanup runs the same way on either path.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			Cleanup();
		}

		public void Dispose()
		{
			Dispose(true);
			// Cleanup has already run, so finalization is skipped.
			GC.SuppressFinalize(this);
		}

		static unsafe NativeImageProcessor()
		{
			LastId = 0;
			DefaultFlags = 0;
			SharedBuffer = null;
			SharedHandles = null;
		}
	}
}

namespace NativeImaging
{
	[Serializable]
	internal class NativeModuleException : Exception
	{
		/// <summary>
		/// Serialization constructor that lets a formatter rebuild the exception from stored data.
		/// </summary>
		protected NativeModuleException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public NativeModuleException(string message, Exception inner)
			: base(message, inner)
		{
		}

		public NativeModuleException(string message)
			: base(message)
		{
		}
	}
}

namespace NativeImaging
{
	[Serializable]
	internal class NativeModuleLoadException : Exception
	{
		public const string NestedExceptionMessage = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

		protected NativeModuleLoadException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public NativeModuleLoadException(string message, Exception inner)
			: base(message, inner)
		{
		}

		public NativeModuleLoadException(string message)
			: base(message)
		{
		}
	}
}

namespace NativeImaging
{
	[Serializable]
	internal class NativeStateException : Exception
	{
		protected NativeStateException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// Creates the exception with the base default message and no inner exception.
		/// </summary>
		public NativeStateException()
		{
		}
	}
}
