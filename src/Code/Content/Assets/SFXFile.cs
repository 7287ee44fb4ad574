/*
 * Wraps sound effects, either mp3 and ogg files from content packs or clips found through
 * Resources, and loads pack files lazily from disk with UnityWebRequest. Folders register each
 * file in a static, case-insensitive name dictionary, and lookups try that dictionary before
 * Resources. PlaySFX and PlaySFXLoop play a loaded clip at once; otherwise they start a load and
 * call themselves again from the Loaded event when the request completes. Finished loads are
 * reported to ContentLoader with CacheLoadedFile and unloads with UncacheUnloadedFile, while
 * vanilla and internal clips are never unloaded.
 */
using Homebrewery.Code.Component;
using Homebrewery.Code.Config;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace Homebrewery.Code.Content.Assets
{
    internal sealed class SFXFile : HBFile
    {

        
        
        /// <summary>
        /// Keyed by asset name, ignoring case, so a later file that produces the same name replaces
        /// the earlier entry.
        /// </summary>
        private static readonly Dictionary<string, SFXFile> _dictionary = new(StringComparer.OrdinalIgnoreCase);

        internal static bool TryGetSFXFile(string sfxname, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out SFXFile sfxFile)
        {
            if (_dictionary.TryGetValue(sfxname, out sfxFile)) return true;
            // Each Resources hit is wrapped in a new vanilla SFXFile on every call and is not
            // stored in _dictionary.
            if (ResourcesTryLoadAudioClip(sfxname, out sfxFile)) return true;
            
            return false;
        }

        internal static SFXFile CreateSFXFile(FileInfo fileInfo, SFXFolder sfxfolder)
        {
            // The name drops the last four characters of the file name, which removes the
            // extension. For example, pack "Pack" with root file "Boom.mp3" gives "Pack-SFX-Boom";
            // in a subfolder, the folder's _path takes the place of "SFX".
            SFXFile sfxFile = new(fileInfo, sfxfolder) 
            {
                _assetName = sfxfolder._contentPack.Name + "-" + (sfxfolder._isRootFolder ? "SFX" + "-" + fileInfo.Name[..^4] : sfxfolder._path + "-" + fileInfo.Name[..^4])
            };
            
            _dictionary[sfxFile._assetName] = sfxFile;

            return sfxFile;
        }
        
        
        
        

        private readonly SFXFolder _parentFolder;
        
        private readonly bool _isVanillaAsset;
        
        /// <summary>
        /// Set only when NothingAudioClip first builds its clip.
        /// </summary>
        internal static int _nothingAudioClipID;
        private bool _isInternalAsset;
        
        private string _assetName = String.Empty;
        
        private AudioClip _soundEffect;
        private AudioType _format = AudioType.MPEG;
        
        private bool _loaded;
        private bool _loading;

        private UnityWebRequestAsyncOperation _operation;
        
        private event Action Loaded;

        private SFXFile(FileInfo fileInfo, SFXFolder parentFolder = null) : base(fileInfo, parentFolder._contentPack, parentFolder._directoryInfo)
        {
            if (parentFolder != null)
            {
                _parentFolder = parentFolder;
            }
        }

        private static bool ResourcesTryLoadAudioClip(string sfxname, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out SFXFile sfxFile)
        {
            sfxFile = null;
            AudioClip audioClip = Resources.Load<AudioClip>(sfxname);
            
            if (audioClip)
            {
                sfxFile = new SFXFile(audioClip);
                return true;
            }
            return false;
        }

        private SFXFile(AudioClip audioclip) : base(null, ContentPack._atylssItself)
        {
            _soundEffect = audioclip;
            _isVanillaAsset = true;
            _loaded = true;
        }

        internal bool TryGetInternalAudioClip([System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out AudioClip clip)
        {
            // Marking the file internal makes UnloadAsync skip it, so the returned clip is not
            // destroyed while it is being used.
            _isInternalAsset = true;
            ContentLoader._current.UncacheUnloadedFile(this);
            return (clip = _soundEffect);
        }

        /// <summary>
        /// Only the flags are reset. The old clip stays until the next load, where CacheAudioClip
        /// destroys it before storing the new one.
        /// </summary>
        internal static void ClearLoadState(SFXFile sfxFile)
        {
            sfxFile._loaded = false;
            sfxFile._loading = false;
        }

        internal override void Unload()
        {
            UnloadAsync();
        }

        private async Task UnloadAsync()
        {
            // Awaiting an already completed task finishes synchronously, so the rest runs inline
            // during Unload.
            await Task.CompletedTask;
            // Vanilla and internal clips are left alone, and a file that is still loading is left
            // for its pending request to finish.
            if (_isVanillaAsset || _isInternalAsset || _loading) return;
            
            HB.Log("[ContentLoader] 'Unloading': " + _assetName, HB.LogType.Debug);
            
            ClearLoadState(this);
            UnityEngine.Object.Destroy(_soundEffect);
            
            ContentLoader._current.UncacheUnloadedFile(this);
        }

        internal static void LoadAudioClip(SFXFile file, Action action)
        {
            // The timestamp is bumped even when the call returns early, so an already loaded or
            // loading file still counts as recently used.
            file.BumpTimestamp();
            // When the file is already loaded or loading, this returns before action is
            // subscribed, so that callback does not run for this call.
            if (file._loaded || file._loading) return;
            
            // The extension check ignores case, so "Hit.OGG" loads as OGGVORBIS; any other
            // extension loads as MPEG.
            file._format = file._fileInfo.Extension.Equals(".ogg", StringComparison.OrdinalIgnoreCase) ? AudioType.OGGVORBIS : AudioType.MPEG;
            
            HB.Log("[ContentLoader] Loading: '" + file._assetName + "'", HB.LogType.Debug);
            
            file._loading = true; 
            
            UnityWebRequest req = UnityWebRequestMultimedia.GetAudioClip(new Uri(PathUtils.StripLongPathPrefix(file._fileInfo.FullName)), file._format);
            
            // Files larger than the configured size are streamed instead of being fully decoded up
            // front.
            if (file._fileInfo.Length > MainConfig._streamIfLargerThan)
            {
                DownloadHandlerAudioClip handler = (DownloadHandlerAudioClip)req.downloadHandler;
                handler.streamAudio = true;
            }
            
            file._operation = req.SendWebRequest();
            // On completion CacheAudioClip runs, which fires Loaded and then clears it.
            file._operation.completed += file.CacheAudioClip;

            if (action != null) file.Loaded += action;

        }

        private void CacheAudioClip(AsyncOperation c) {

            CacheAudioClip(this);

        }

        private static void CacheAudioClip(SFXFile file)
        {
            if (file._soundEffect != null)
            {
                UnityEngine.Object.Destroy(file._soundEffect);
            }
            
            // GetContent takes the clip from the finished request held in _operation, and the
            // operation is dropped right after.
            file._soundEffect = DownloadHandlerAudioClip.GetContent(file._operation?.webRequest);
            file._soundEffect.name = file._assetName;
            
            file._operation = null;
            // _loaded is set before CacheLoadedFile and _loading is cleared after it, so the file
            // is never seen as neither loaded nor loading in between.
            file._loaded = true;
            
            ContentLoader._current.CacheLoadedFile(file);
            
            file._loading = false;
            
            // Clearing Loaded after invoking it makes each queued callback run exactly once.
            file.Loaded?.Invoke();
            file.Loaded = null;
        }
        
        internal static void PlaySFX(SFXFile file, AudioSource audioSource, float volume) {
            
            if (file._loaded && file._soundEffect)
            {
                
                file.BumpTimestamp();
                
                // Clips longer than the configured reset point first stop whatever the source is
                // playing. With a reset point of 2 seconds, a 3.5 second clip cuts off earlier
                // sounds, while a 1 second clip overlaps them.
                if (file._soundEffect.length > MainConfig._current._customSFXResetPoint.Value)
                {
                    audioSource.Stop();
                }
                
                audioSource.PlayOneShot(file._soundEffect, volume);

            }
            else
            {
                // After the load, the callback calls PlaySFX again, which now takes the loaded
                // branch.
                LoadAudioClip(file, () => { PlaySFX(file, audioSource, volume); });
            }
        }

        internal static void PlaySFXLoop(SFXFile file, AudioSource audioSource, float volume) {
            
            if (file._loaded && file._soundEffect)
            {
                
                file.BumpTimestamp();
                
                // Stopping first lets the clip be swapped on a source that is already playing.
                audioSource.Stop();
                
                audioSource.clip = file._soundEffect;
                audioSource.volume = volume;
                audioSource.Play();
                
            }
            else
            {
                LoadAudioClip(file, () => PlaySFXLoop(file, audioSource, volume));
            }
        }
        
        private static AudioClip _nothingAudioClip;
        
        internal static AudioClip NothingAudioClip
        {
            get
            {
                if (_nothingAudioClip == null)
                {
                    // The clip has one sample, one channel, 44100 Hz and no streaming.
                    // DontDestroyOnLoad keeps it across scene loads, and it is rebuilt only if it
                    // has been destroyed.
                    _nothingAudioClip = AudioClip.Create("NothingAudioClip", 1, 1, 44100, false);
                    UnityEngine.Object.DontDestroyOnLoad(_nothingAudioClip);
                    _nothingAudioClipID = _nothingAudioClip.GetInstanceID();
                }
                return _nothingAudioClip;
            }
        }

    }
}
