/*
 * Runs the library from the command line, with a compressor name in args[0] and an output picture
 * path in args[1]. It prints the capture devices and compressors, then looks up the named
 * compressor and reports its output pin. Next it builds a 2 x 2 packed DIB in a byte array,
 * converts it to a Bitmap and saves it as PNG. Last, it writes a B264Parameters element to the
 * console as XML.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml;
using DraleTix;

namespace DraleTix.Example
{
    /// <summary>
    /// Uses the library as a caller would: Example.exe compressorName picture.png
    /// </summary>
    public static class Program
    {
        public static unsafe void Main(string[] args)
        {
            Console.WriteLine(Utilities.GetBioDSsignature());

            Console.WriteLine("Video capture devices:");
            foreach (string name in VideoInputDevices.GetVideoDevices(true))
                Console.WriteLine("  " + name + (VideoInputDevices.IsDVDevice(name) ? " (DV)" : ""));
            Console.WriteLine("Audio capture devices:");
            foreach (string name in AudioInputDevices.GetAudioDevices(true))
                Console.WriteLine("  " + name);

            Console.WriteLine("Video compressors: " + string.Join(", ", Utilities.GetVideoCompressors()));
            IBaseFilter* compressor;
            // A negative HRESULT means the name was not found; its text comes from
            // GetErrorMessage, and compressor is then not used.
            int hr = Utilities.GetVideoCompressor(args[0], &compressor);
            if (hr < 0)
                Console.WriteLine("Compressor " + args[0] + ": HRESULT 0x" + hr.ToString("X8") + ", " + Utilities.GetErrorMessage(hr));
            else
            {
                IPin* output;
                hr = Utilities.GetPinDir(compressor, &output, PinDirection.Output);
                // The pin is dereferenced only when hr shows success.
                Console.WriteLine("Compressor " + args[0] + ": found, output pin " + (hr < 0 ? "missing" : output->QueryName()));
                if (hr >= 0)
                    output->Release();
                // The pin holds its own reference, so it is released separately; releasing the
                // filter then drops the filter's own references to its pins.
                compressor->Release();
            }

            // A 2 x 2 packed DIB, 24 bits, bottom-up, rows padded to 8 bytes:
            // bottom row blue, green; top row red, white.
            byte[] dib = new byte[sizeof(BITMAPINFOHEADER) + 16];
            // The stride is (2 * 3 + 3) & ~3 = 8, so each row is two BGR triples followed by two
            // padding bytes, and the first stored row is the bottom one.
            byte[] bits = { 255, 0, 0, 0, 255, 0, 0, 0, 0, 0, 255, 255, 255, 255, 0, 0 };
            bits.CopyTo(dib, sizeof(BITMAPINFOHEADER));
            fixed (byte* p = dib)
            {
                BITMAPINFOHEADER* header = (BITMAPINFOHEADER*)p;
                // biSize must equal the header size because the bits are found at the header
                // address plus biSize; biCompression stays zero from the new array, which marks
                // the DIB as uncompressed.
                header->biSize = (uint)sizeof(BITMAPINFOHEADER);
                header->biWidth = 2;
                header->biHeight = 2;
                header->biPlanes = 1;
                header->biBitCount = 24;
                using (Bitmap bitmap = Utilities.GetBitmapFrom(header))
                    bitmap.Save(args[1], ImageFormat.Png);
            }
            Console.WriteLine("DIB saved as " + args[1]);

            XmlWriterSettings settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true };
            using (XmlWriter writer = XmlWriter.Create(Console.Out, settings))
                new B264Parameters(0, NvCodec.HEVC, EncoderPreset.HQ).Save(writer, "example");
            Console.WriteLine();
        }
    }
}
