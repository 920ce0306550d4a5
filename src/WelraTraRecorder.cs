/*
 * Records microphone audio and saves it as a WAV file. Call checkRecordPermission, then
 * startRecord, then stopRecord, and pass the position it returns to saveRecord. That call trims
 * the clip to the recorded samples and writes the file.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Android;

public static class WelraTraRecorder {

    /// <summary>
    /// Returns false both when there is no microphone and when permission was only just requested,
    /// so the caller must check again once the user has answered.
    /// </summary>
    public static bool checkRecordPermission()
    {
        if (Microphone.devices == null || Microphone.devices.Length == 0)
        {
            return false;
        }

        // request microphone permission, it is necessary in android
        if (!Permission.HasUserAuthorizedPermission("android.permission.RECORD_AUDIO"))
        {
            Permission.RequestUserPermission("android.permission.RECORD_AUDIO");
            return false;
        }

        return true;
    }

    public static bool startRecord(AudioSource destAudioSource, int recordTimeMaxSec)
    {
        int minFreq = 0;
        int maxFreq = 0;
        Microphone.GetDeviceCaps(null, out minFreq, out maxFreq);

        // The recording does not loop, so it stops by itself after recordTimeMaxSec seconds. At
        // 44100 Hz it falls back to the device's maximum rate.
        destAudioSource.clip = Microphone.Start(null, false, recordTimeMaxSec, 44100);
        if (destAudioSource.clip == null)
        {
            destAudioSource.clip = Microphone.Start(null, false, recordTimeMaxSec, maxFreq);
            if (destAudioSource.clip == null)
            {
                return false;
            }
        }

        // Waits for the microphone to deliver its first sample and blocks the calling thread until
        // it does.
        while (!(Microphone.GetPosition(null) > 0))
        {
        }

        return true;
    }

    public static int stopRecord()
    {
        // The position is read before End, while the microphone is still running.
        int ret = Microphone.GetPosition(null);
        Microphone.End(null);
        return ret;
    }

    public static string saveRecord(AudioSource destAudioSource, int microPosition, string saveDir)
    {
        AudioClip destAudioClip = destAudioSource.clip;

        // The clip has recordTimeMaxSec seconds of room. At 44100 Hz with one channel, 2 seconds
        // recorded gives 88200 samples. Only those leading samples are copied, as interleaved
        // floats, samples times channels.
        int samples = microPosition;
        string songMixPath;

        float[] waveData = new float[destAudioClip.samples * destAudioClip.channels];
        destAudioClip.GetData(waveData, 0);
        float[] targetWaveData = new float[samples * destAudioClip.channels];

        for (int i = 0; i < targetWaveData.Length; i++)
        {
            targetWaveData[i] = waveData[i];
        }

        AudioClip targetAudioClip = AudioClip.Create(destAudioClip.name, samples, destAudioClip.channels, destAudioClip.frequency, false);
        targetAudioClip.SetData(targetWaveData, 0);

        WavUtility.FromAudioClip(targetAudioClip, out songMixPath, true, saveDir);
        // Only the file name is returned, not the full path.
        return Path.GetFileName(songMixPath);
    }
}
