// Stand-in for UnityEngine.Networking (UnityWebRequest modules): file requests; audio ones yield a clip named after the file,
// with the length, channels and frequency that NVorbis (Ogg Vorbis) or NLayer (MPEG audio) read from it.
using System;
using System.IO;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        public byte[]? data { get; internal set; }
        public bool isDone { get; internal set; }
        public string? error { get; internal set; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        private AudioClip? _clip;
        internal readonly Uri _uri;
        internal readonly AudioType _type;

        public DownloadHandlerAudioClip(Uri uri, AudioType audioType) { _uri = uri; _type = audioType; }
        public DownloadHandlerAudioClip(string url, AudioType audioType) : this(new Uri(url), audioType) { }

        public bool streamAudio { get; set; }
        public AudioClip? audioClip => _clip ??= data == null ? null : Decode(Path.GetFileNameWithoutExtension(_uri.LocalPath));

        /// <summary>A file that can't be decoded logs an error and gives an empty clip.</summary>
        private AudioClip Decode(string name)
        {
            try
            {
                using var stream = new MemoryStream(data!);
                if (_type == AudioType.OGGVORBIS)
                {
                    using var vorbis = new NVorbis.VorbisReader(stream, false);
                    return AudioClip.Create(name, (int)vorbis.TotalSamples, vorbis.Channels, vorbis.SampleRate, streamAudio);
                }
                // Every type but OGGVORBIS is read as MPEG audio, so a WAV file logs an error and
                // gives an empty clip, though Unity decodes WAV.
                using var mpeg = new NLayer.MpegFile(stream);
                // Length counts the decoded bytes: four a sample on each channel.
                return AudioClip.Create(name, (int)(mpeg.Length / (mpeg.Channels * sizeof(float))), mpeg.Channels, mpeg.SampleRate, streamAudio);
            }
            catch (Exception e)
            {
                Debug.LogError($"Error: Cannot create sound for clip \"{name}\" ({e.Message})");
                return AudioClip.Create(name, 0, 1, 44100, streamAudio);
            }
        }

        public static AudioClip? GetContent(UnityWebRequest? www)
        {
            if (www == null) throw new NullReferenceException();
            return (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
        }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; } = null!;
        internal void Finish() => Complete();
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        internal const string kHttpVerbGET = "GET";

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(Uri uri, string method) : this(uri.AbsoluteUri, method) { }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler? downloadHandler { get; set; }
        public Result result { get; private set; }
        public string? error { get; private set; }
        public bool isDone { get; private set; }

        /// <summary>Starts the request: a file address is read on a worker thread and the operation completes in a later frame.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            Task.Run(() =>
            {
                byte[]? bytes = null;
                string? failure = null;
                try
                {
                    var uri = new Uri(url);
                    // Unity sends the request over the network; here any address that isn't a file
                    // fails.
                    if (!uri.IsFile) failure = "Cannot resolve destination host";
                    else bytes = File.ReadAllBytes(uri.LocalPath);
                }
                catch (Exception e) { failure = e is FileNotFoundException or DirectoryNotFoundException ? "Cannot connect to destination host" : e.Message; }
                EngineHost.Post(() =>
                {
                    if (downloadHandler != null) { downloadHandler.data = bytes; downloadHandler.error = failure; downloadHandler.isDone = true; }
                    error = failure;
                    result = failure == null ? Result.Success : Result.ConnectionError;
                    isDone = true;
                    op.Finish();
                });
            });
            return op;
        }
        public void Dispose() { }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => GetAudioClip(new Uri(uri), audioType);
        public static UnityWebRequest GetAudioClip(Uri uri, AudioType audioType)
            => new(uri, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
    }
}
