// Stand-in for the WavUtility plugin (not the plugin): writes an AudioClip's samples as 16-bit PCM WAV.
using System;
using System.IO;
using System.Text;
using UnityEngine;

public static class WavUtility
{
    /// <summary>The clip as WAV bytes; with saveAsFile also written to persistentDataPath/dirname/, its path in filepath.</summary>
    public static byte[] FromAudioClip(AudioClip audioClip, out string filepath, bool saveAsFile = true, string dirname = "recordings")
    {
        var samples = new float[audioClip.samples * audioClip.channels];
        audioClip.GetData(samples, 0);
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        int bytes = samples.Length * 2;
        w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + bytes); w.Write(Encoding.ASCII.GetBytes("WAVE"));
        w.Write(Encoding.ASCII.GetBytes("fmt ")); w.Write(16); w.Write((short)1); w.Write((short)audioClip.channels);
        w.Write(audioClip.frequency); w.Write(audioClip.frequency * audioClip.channels * 2); w.Write((short)(audioClip.channels * 2)); w.Write((short)16);
        w.Write(Encoding.ASCII.GetBytes("data")); w.Write(bytes);
        foreach (var s in samples) w.Write((short)(Mathf.Clamp(s, -1f, 1f) * short.MaxValue));
        w.Flush();
        byte[] wav = ms.ToArray();
        filepath = null;
        if (saveAsFile)
        {
            string dir = Path.Combine(Application.persistentDataPath, dirname);
            Directory.CreateDirectory(dir);
            filepath = Path.Combine(dir, DateTime.UtcNow.ToString("yyMMdd-HHmmss-fff") + ".wav");
            File.WriteAllBytes(filepath, wav);
        }
        return wav;
    }
}
