/*
 * Builds and caches a static list of audio capture device names from the "audio" device category,
 * along with up to eight device handles kept in the same order as the names. Duplicate names get a
 * "#n" suffix. Names that pass a prefix and substring test are kept only if their channel pair
 * appears in VideoInputDevices.MagewellValidChannels. All state is static, so every instance and
 * caller shares the same list.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace DraleTix
{
    public class AudioInputDevices : IDisposable
    {
        /// <summary>
        /// Handles for the kept devices; slot i belongs to name i in devNameList. Devices beyond
        /// the eighth are released during enumeration.
        /// </summary>
        protected unsafe static DsDevice*[] audioInDevMonikerList = new DsDevice*[8];
        /// <summary>
        /// Number of used handle slots, which after a build equals the number of names.
        /// </summary>
        protected static int audioInDevMonikerCount = 0;
        /// <summary>
        /// Null until the first build. After that, calls without rebuild return this same
        /// collection object.
        /// </summary>
        protected static StringCollection devNameList = null;


        public AudioInputDevices()
        {

        }

        /// <summary>
        /// Get the names of the audio input devices currently installed, ready and valid, up to
        /// eight; the video device list is built first, as IsValidAudioDevice reads it.
        /// </summary>
        /// <param name="rebuild">true to force the rebuilding of the list of all names</param>
        /// <returns>the names of the installed devices</returns>
        public static unsafe StringCollection GetAudioDevices(bool rebuild)
        {
            // Passing false reuses a video list that is already built, so rebuilding the audio
            // list alone does not refresh the video channels.
            VideoInputDevices.GetVideoDevices(false);
            if (devNameList != null && !rebuild)
                return devNameList;

            // Before rebuilding, each handle from the previous build is released and its slot
            // cleared, so the new enumeration starts from slot zero.
            for (int i = 0; i < audioInDevMonikerCount; i++)
            {
                audioInDevMonikerList[i]->Release();
                audioInDevMonikerList[i] = null;
            }
            audioInDevMonikerCount = 0;
            devNameList = new StringCollection();

            foreach (DsDevice* device in DsDevice.GetDevicesOfCat("audio"))
            {
                string name = device->GetFriendlyName();
                // The && order matters: AddUniqueDevName adds the name as a side effect, and it
                // runs only when a slot is free and the device is valid. This keeps names and
                // handles in step; any device not kept is released at once.
                if (audioInDevMonikerCount < audioInDevMonikerList.Length && IsValidAudioDevice(name) && AddUniqueDevName(name))
                    audioInDevMonikerList[audioInDevMonikerCount++] = device;
                else
                    device->Release();
            }
            return devNameList;
        }

        /// <summary>
        /// Adds devName, appending "#1", "#2" and so on until the name is unused. With "Mic" and
        /// "Mic#1" already present, a new "Mic" is stored as "Mic#2". Returns false and adds
        /// nothing while the list is null.
        /// </summary>
        public static bool AddUniqueDevName(string devName)
        {
            bool valRet = false;
            if (devNameList != null)
            {
                string ni = String.Copy(devName);
                int j = 1;
                if (devNameList.Contains(ni))
                {
                    do
                    {
                        ni = devName + "#" + j;
                        j++;
                    } while (devNameList.Contains(ni));
                }
                devNameList.Add(ni);
                valRet = true;
            }
            return valRet;
        }

        /// <summary>
        /// Names that fail the prefix and substring test are always valid. Matching names are valid
        /// only if their channel and sub-channel pair is found in the shared channel list.
        /// </summary>
        public static bool IsValidAudioDevice(string deviceName)
        {
            bool valRet = true;

            if( deviceName.StartsWith("Audio") 
                &&  deviceName.Contains("Pro Capture") )
            {
                valRet = false;
                // A name shorter than eleven characters or with non-digit characters makes the
                // parse throw; the exception is swallowed with valRet still false, so the device
                // is rejected. An empty channel list also rejects it.
                try
                {
                    List<int> vch = VideoInputDevices.MagewellValidChannels;
                    if( vch.Count > 0 )
                    {
                        // The list holds flat pairs of channel then sub-channel, so 6 entries give
                        // 3 pairs; an odd trailing entry is ignored.
                        int nbc = vch.Count >> 1;
                        // The channel is taken from characters 7 and 8 and the sub-channel from
                        // character 10; for example "03" and "2" give channel 3 and sub-channel 2.
                        int chid = Int32.Parse(deviceName.Substring(7, 2));
                        int subch = Int32.Parse(deviceName.Substring(10, 1));
                        for (int i = 0; i < nbc && valRet == false; i++)
                        {
                            if ((vch[i * 2] == chid) && (vch[i * 2 + 1] == subch))
                                valRet = true;
                        }
                    }
                }
                catch ( Exception ) { }
            }
            return valRet;
        }

        // Dispose pattern adapted from 
        // http://msdn.microsoft.com/library/en-us/cpgenref/html/cpconfinalizedispose.asp?frame=true
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
        }
        // Most derived type implemented
        // Dispose(true) free ressources
        public void Dispose()
        {
            // free native resources
            Dispose(true);
            GC.SuppressFinalize(this);
        }


    }
}
