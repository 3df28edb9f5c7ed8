using System;
using System.Collections.Specialized;

namespace DraleTix
{
    public partial class VideoInputDevices
    {
        /// <summary>
        /// Get the names of the video input devices currently installed and ready, up to eight
        /// </summary>
        /// <param name="rebuild">true to force the rebuilding of the list of all names</param>
        /// <param name="excludeDV">true to leave the DV devices out</param>
        /// <returns>the names of the installed devices</returns>
        public static unsafe StringCollection GetVideoDevices(bool rebuild, bool excludeDV)
        {
            if (devNameList != null && !rebuild)
                return devNameList;

            for (int i = 0; i < videoInDevMonikerCount; i++)
            {
                videoInDevMonikerList[i]->Release();
                videoInDevMonikerList[i] = null;
            }
            videoInDevMonikerCount = 0;
            devNameList = new StringCollection();
            magewellValidChannels.Clear();

            foreach (DsDevice* device in DsDevice.GetDevicesOfCat("video"))
            {
                string name = device->GetFriendlyName();
                if (videoInDevMonikerCount == videoInDevMonikerList.Length || (excludeDV && device->IsDV()))
                {
                    device->Release();
                    continue;
                }
                AddUniqueDevName(name);
                VideoDeviceIsDV[videoInDevMonikerCount] = device->IsDV();
                videoInDevMonikerList[videoInDevMonikerCount++] = device;

                // A Magewell device "NN-N Pro Capture ..." gives its (channel, subchannel) pair.
                int channel, subchannel;
                if (name.Length > 4 && name.Contains("Pro Capture") && name[2] == '-'
                    && Int32.TryParse(name.Substring(0, 2), out channel) && Int32.TryParse(name.Substring(3, 1), out subchannel))
                {
                    magewellValidChannels.Add(channel);
                    magewellValidChannels.Add(subchannel);
                }
            }
            return devNameList;
        }
    }
}
