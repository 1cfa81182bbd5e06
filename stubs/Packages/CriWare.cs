// Stand-in for CRI ADX (CriWare): cue sheets read from placeholder cue lists in StreamingAssets, and a CriAtomSource that prints Play and Stop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace CriWare
{
    public class CriAtom : MonoBehaviour
    {
        public CriAtomCueSheet[] cueSheets = new CriAtomCueSheet[0];

        // The sheet of that name on the first active CriAtom in the scene that has one.
        internal static CriAtomCueSheet FindSheet(string sheetName)
        {
            foreach (var atom in Engine.Active<CriAtom>())
            {
                foreach (var sheet in atom.cueSheets ?? new CriAtomCueSheet[0])
                {
                    if (sheet != null && sheet.name == sheetName)
                    {
                        return sheet;
                    }
                }
            }
            return null;
        }
    }

    [Serializable]
    public class CriAtomCueSheet
    {
        public string name = "";
        public string acbFile = "";
        private CriAtomExAcb loaded;

        public CriAtomExAcb acb
        {
            get { return loaded ?? (loaded = new CriAtomExAcb(Path.Combine(Application.streamingAssetsPath, acbFile))); }
        }
    }

    // Reads lines "id<TAB>name<TAB>length<TAB>numSamples<TAB>samplingRate"; '#' lines are comments.
    public class CriAtomExAcb
    {
        private readonly SortedDictionary<int, CriAtomEx.CueInfo> cues = new SortedDictionary<int, CriAtomEx.CueInfo>();
        private readonly Dictionary<string, CriAtomEx.WaveformInfo> waves = new Dictionary<string, CriAtomEx.WaveformInfo>();

        internal CriAtomExAcb(string path)
        {
            string[] lines = File.ReadAllLines(path);
            CultureInfo c = CultureInfo.InvariantCulture;
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] f = line.Split('\t');
                try
                {
                    var cue = new CriAtomEx.CueInfo { id = int.Parse(f[0], c), name = f[1], length = float.Parse(f[2], c) };
                    cues.Add(cue.id, cue);
                    waves[cue.name] = new CriAtomEx.WaveformInfo { numSamples = long.Parse(f[3], c), samplingRate = int.Parse(f[4], c) };
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
                {
                    throw new FormatException(path + " line " + (i + 1) + ": bad cue '" + line + "'", e);
                }
            }
        }

        public CriAtomEx.CueInfo[] GetCueInfoList()
        {
            var list = new CriAtomEx.CueInfo[cues.Count];
            cues.Values.CopyTo(list, 0);
            return list;
        }

        public bool GetWaveFormInfo(string cueName, out CriAtomEx.WaveformInfo info)
        {
            return waves.TryGetValue(cueName ?? "", out info);
        }

        internal int GetCueId(string cueName)
        {
            foreach (var cue in cues.Values)
            {
                if (cue.name == cueName)
                {
                    return cue.id;
                }
            }
            return -1;
        }
    }

    public static class CriAtomEx
    {
        public struct CueInfo
        {
            public int id;
            public string name;
            public float length; // seconds; <= 0 loops
        }

        public struct WaveformInfo
        {
            public long numSamples;
            public int samplingRate;
        }
    }

    /// <summary>
    /// This class is empty here; in ADX, a CriAtomExPlayer plays cues.
    /// </summary>
    public class CriAtomExPlayer
    {
    }

    // No audio: playback is state plus a printed line for each Play and Stop.
    public class CriAtomSource : MonoBehaviour
    {
        public string cueSheet = "";
        public string cueName = "";
        public float volume = 1f;
        public bool isPlaying;
        public bool paused;
        public Dictionary<string, float> aisac = new Dictionary<string, float>();

        public void Play()
        {
            isPlaying = true;
            paused = false;
            Engine.Log("sound Play " + Describe());
        }

        public void Stop()
        {
            isPlaying = false;
            paused = false;
            Engine.Log("sound Stop " + Describe());
        }

        public void Pause(bool sw)
        {
            // This only stores the flag. In ADX, pausing halts the playing sound.
            paused = sw;
        }

        public bool IsPaused()
        {
            return paused;
        }

        public void SetAisacControl(string controlName, float value)
        {
            // The value is only stored and no sound changes. In ADX, an AISAC control changes
            // playback parameters as it moves.
            aisac[controlName] = value;
        }

        private string Describe()
        {
            int id = CriAtom.FindSheet(cueSheet)?.acb.GetCueId(cueName) ?? -1;
            return cueSheet + "/" + cueName + (id < 0 ? " (no such cue)" : " (cue " + id + ")") + " at " + transform.position;
        }
    }
}
