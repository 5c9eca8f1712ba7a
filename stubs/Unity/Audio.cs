// Stand-in for the Unity engine's audio: AudioClip, an AudioSource that plays silently for the
// clip's length, and the clip download (UnityWebRequestMultimedia), which reads a WAV's length
// from its header.
using System;
using System.Text;

namespace UnityEngine
{
    public enum AudioType
    {
        UNKNOWN = 0,
        ACC = 1,
        AIFF = 2,
        IT = 10,
        MOD = 12,
        MPEG = 13,
        OGGVORBIS = 14,
        S3M = 17,
        WAV = 20,
        XM = 21,
        XMA = 22,
        VAG = 23,
        AUDIOQUEUE = 24
    }

    public sealed class AudioClip : Object
    {
        private AudioClip() { }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency == 0 ? 0 : (float)samples / frequency;

        /// <summary>
        /// The stream flag is ignored and no sample data is kept; the clip holds only its name and
        /// counts.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };

        /// <summary>A RIFF/WAVE file's clip (its fmt and data chunks); null for anything else.</summary>
        internal static AudioClip FromWav(string name, byte[] data)
        {
            if (data == null || data.Length < 12 || Encoding.ASCII.GetString(data, 0, 4) != "RIFF" ||
                Encoding.ASCII.GetString(data, 8, 4) != "WAVE") return null;
            int channels = 0, rate = 0, blockAlign = 0;
            long dataSize = -1;
            for (var i = 12; i + 8 <= data.Length;)
            {
                var id = Encoding.ASCII.GetString(data, i, 4);
                var size = BitConverter.ToInt32(data, i + 4);
                if (id == "fmt " && i + 22 <= data.Length)
                {
                    channels = BitConverter.ToInt16(data, i + 10);
                    rate = BitConverter.ToInt32(data, i + 12);
                    blockAlign = BitConverter.ToInt16(data, i + 20);
                }
                else if (id == "data")
                {
                    dataSize = Math.Min((uint)size, data.Length - i - 8);
                    break;
                }
                if (size < 0) break;
                i += 8 + size + (size & 1);
            }
            if (rate <= 0 || blockAlign <= 0 || dataSize < 0) return null;
            return Create(name, (int)(dataSize / blockAlign), channels, rate, false);
        }
    }

    /// <summary>Plays nothing; time runs on the frame clock while it plays, up to the clip's length.</summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        private float _startedAt;
        private float _pausedTime;
        private bool _playing;
        private bool _paused;

        public AudioClip clip
        {
            get => m_Clip;
            set
            {
                m_Clip = value;
                _playing = _paused = false;
                _pausedTime = 0;
            }
        }

        public bool isPlaying => _playing && m_Clip != null && Time.time - _startedAt < m_Clip.length;

        public float time
        {
            get
            {
                if (m_Clip == null) return 0;
                if (_paused) return _pausedTime;
                return isPlaying ? Time.time - _startedAt : 0;
            }
            set
            {
                var t = Math.Max(0, value);
                if (_paused) _pausedTime = t;
                else _startedAt = Time.time - t;
            }
        }

        public void Play()
        {
            if (m_Clip == null) return;
            _startedAt = Time.time - (_paused ? _pausedTime : 0);
            _playing = true;
            _paused = false;
        }

        public void Pause()
        {
            if (!isPlaying) return;
            _pausedTime = time;
            _paused = true;
            _playing = false;
        }

        public void UnPause()
        {
            if (_paused) Play();
        }

        public void Stop()
        {
            _playing = _paused = false;
            _pausedTime = 0;
        }
    }
}

namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        private readonly string _uri;
        private readonly AudioType _type;

        public DownloadHandlerAudioClip(string url, AudioType audioType)
        {
            _uri = url;
            _type = audioType;
        }

        public AudioClip audioClip { get; private set; }

        /// <summary>A WAV clip gets its real length; another format, a clip of no length.</summary>
        internal override void Complete(UnityWebRequest request)
        {
            var name = System.IO.Path.GetFileNameWithoutExtension(_uri ?? "");
            // Unity decodes MPEG, Ogg Vorbis and other formats, but this stub reads only a WAV
            // header. A real WAV gets its length whatever type was asked for, any other file gives
            // a silent clip of length 0, and a file declared as WAV that is not one gives null.
            audioClip = AudioClip.FromWav(name, bytes) ?? (_type == AudioType.WAV ? null : AudioClip.Create(name, 0, 1, 44100, false));
        }

        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) =>
            new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType), null);
    }
}
