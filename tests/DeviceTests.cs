/*
 * Tests device and compressor lookup against a catalog file. Each test writes the catalog and
 * points DSHOW_CATALOG at it, then checks the names, filters, pins and error codes the library
 * returns. The environment variable and the cached device lists are shared by the whole process,
 * so all these tests run in one collection with parallel runs disabled. The last tests check that
 * DSFilter and the renderers release their resources only once, even when disposed twice.
 */
using System;
using System.IO;
using System.Linq;
using DraleTix;
using Xunit;

namespace DraleTix.Tests
{
    /// <summary>
    /// Tests that set DSHOW_CATALOG or read the shared device lists run here, one at a time.
    /// </summary>
    [CollectionDefinition("catalog", DisableParallelization = true)]
    public class CatalogCollection
    {
        public static void Write(params string[] lines)
        {
            // Each test overwrites the same file; the catalog is read again on every device query,
            // so the new lines take effect at once.
            string path = Path.Combine(Path.GetTempPath(), "draletix-test-catalog.txt");
            File.WriteAllLines(path, lines);
            Environment.SetEnvironmentVariable("DSHOW_CATALOG", path);
        }
    }

    [Collection("catalog")]
    public unsafe class DeviceTests
    {
        [Fact]
        public void VideoCompressorsListDirectShowThenVfw()
        {
            // The expected order is the DirectShow compressors in file order, then the VfW ones;
            // the video entry belongs to another category and is left out.
            CatalogCollection.Write("compressor Std A", "vfw Vfw B", "video Cam", "compressor Std C");
            Assert.Equal(new[] { "Std A", "Std C", "Vfw B" }, Utilities.GetVideoCompressors());
        }

        [Fact]
        public void VideoCompressorFallsBackToVfwAndGivesItsPins()
        {
            CatalogCollection.Write("compressor Std A", "vfw Vfw B");
            IBaseFilter* filter;
            IPin* pin;
            // Std A appears only under the DirectShow category and Vfw B only under VfW, so
            // success here shows the lookup reaching the VfW list. The bound filter has one Input
            // pin and one Output pin.
            Assert.Equal(0, Utilities.GetVideoCompressor("Vfw B", &filter));
            Assert.Equal(0, Utilities.GetPinDir(filter, &pin, PinDirection.Output));
            Assert.Equal("Output", pin->QueryName());
            // GetPinDir added a reference for the caller; releasing it leaves the filter's own
            // reference, so the pin stays alive.
            pin->Release();
            // Direction and name must both match, and no pin is both an input and named Output, so
            // the call fails and sets pin to null.
            Assert.True(Utilities.GetPinDir(filter, &pin, PinDirection.Input, "Output") < 0);
            Assert.True(pin == null);
            filter->Release();
        }

        [Fact]
        public void UnknownCompressorFailsWithItsErrorText()
        {
            CatalogCollection.Write("compressor Std A", "vfw Vfw B");
            IBaseFilter* filter;
            // Empty and null names match no entry, because every catalog name is the non-empty
            // text after the kind.
            foreach (string name in new[] { "Nothing", "", null })
            {
                int hr = Utilities.GetVideoCompressor(name, &filter);
                Assert.True(hr < 0);
                Assert.True(filter == null);
                Assert.Equal("The requested object was not found.", Utilities.GetErrorMessage(hr));
            }
            // GetVfwVideoCompressor searches only the VfW entries, so a DirectShow compressor's
            // name is not found there; an unknown HRESULT is expected to give empty text.
            Assert.True(Utilities.GetVfwVideoCompressor("Std A", &filter) < 0);
            Assert.Equal("", Utilities.GetErrorMessage(12345));
        }

        [Fact]
        public void VideoDevicesAreNamedUniquelyAndRebuilt()
        {
            // This call keeps DV devices. The second Cam is expected as Cam#1, and 00-0 Pro
            // Capture Quad parses to channel 0 and subchannel 0.
            CatalogCollection.Write("video Cam", "video Cam", "video-dv DV Cam", "video 00-0 Pro Capture Quad", "audio Mic");
            Assert.Equal(new[] { "Cam", "Cam#1", "DV Cam", "00-0 Pro Capture Quad" }, VideoInputDevices.GetVideoDevices(true).Cast<string>());
            Assert.True(VideoInputDevices.IsDVDevice("DV Cam"));
            Assert.False(VideoInputDevices.IsDVDevice("Cam#1"));
            Assert.Equal(new[] { 0, 0 }, VideoInputDevices.MagewellValidChannels);
            // AddUniqueDevName adds Cam#2 to the cached list, which GetVideoDevices(false) returns
            // without reading the catalog.
            Assert.True(VideoInputDevices.AddUniqueDevName("Cam"));
            Assert.Contains("Cam#2", VideoInputDevices.GetVideoDevices(false).Cast<string>());

            CatalogCollection.Write("video-dv DV Cam", "video 01-2 Pro Capture Dual");
            // Without rebuild, the five cached names come back even though the catalog changed.
            // The rebuild with excludeDV releases DV Cam without listing it, clears the channel
            // list, and adds 1 and 2 from 01-2.
            Assert.Equal(5, VideoInputDevices.GetVideoDevices(false).Count);
            Assert.Equal(new[] { "01-2 Pro Capture Dual" }, VideoInputDevices.GetVideoDevices(true, true).Cast<string>());
            Assert.False(VideoInputDevices.IsDVDevice("DV Cam"));
            Assert.Equal(new[] { 1, 2 }, VideoInputDevices.MagewellValidChannels);
        }

        [Fact]
        public void AudioDevicesKeepOnlyMagewellChannelsWithVideo()
        {
            CatalogCollection.Write("video 00-0 Pro Capture Quad", "audio Mic", "audio Mic",
                "audio Audio (00-0 Pro Capture Quad)", "audio Audio (01-2 Pro Capture Quad)");
            // The video list is built first because the audio list is expected to keep a Magewell
            // entry only when its channel pair, here 00-0, came from a video device; 01-2 is
            // dropped.
            VideoInputDevices.GetVideoDevices(true);
            Assert.Equal(new[] { "Mic", "Mic#1", "Audio (00-0 Pro Capture Quad)" }, AudioInputDevices.GetAudioDevices(true).Cast<string>());
            Assert.True(AudioInputDevices.AddUniqueDevName("Mic"));
            Assert.Contains("Mic#2", AudioInputDevices.GetAudioDevices(false).Cast<string>());
        }

        [Fact]
        public void FilterIsReleasedOnceByDispose()
        {
            CatalogCollection.Write("compressor Std A");
            IBaseFilter* filter;
            Utilities.GetVideoCompressor("Std A", &filter);
            // The extra reference lets the filter outlive DSFilter's release. The count is 2
            // before Dispose and 1 after, however many times Dispose runs, and 0 at the last
            // Release.
            filter->AddRef();
            DSFilter dsFilter = new DSFilter(filter);
            Assert.True(dsFilter.GetFilter() == filter);
            dsFilter.Dispose();
            dsFilter.Dispose();
            Assert.True(dsFilter.GetFilter() == null);
            Assert.Equal(0u, filter->Release());
        }

        [Fact]
        public void RenderersHaveTheirDefaults()
        {
            DSFilter[] renderers = { new VMR7(), new VMR9(), new EVR() };
            string[] names = { "Video Mixing Renderer 7", "Video Mixing Renderer 9", "Enhanced Video Renderer" };
            for (int i = 0; i < renderers.Length; i++)
            {
                // Each renderer's name is a char pointer; Dispose frees it and sets it to null, so
                // a second Dispose finds nothing to free.
                Assert.Equal(names[i], new string(renderers[i].GetFilterName()));
                Assert.True(renderers[i].HasDeinterlaceCapabilities());
                renderers[i].Dispose();
                renderers[i].Dispose();
                Assert.True(renderers[i].GetFilterName() == null);
            }
            DSFilter plain = new DSFilter();
            Assert.False(plain.HasDeinterlaceCapabilities());
            // A plain DSFilter has no deinterlacing, and its SetAlpha is expected to fail with the
            // text Unspecified error.
            Assert.Equal("Unspecified error.", Utilities.GetErrorMessage(plain.SetAlpha(0, 1f)));
        }
    }
}
