/*
 * Holds three scene components. MarqueeText clips its first child's Text to a 200 by 16 box and
 * slides the text back and forth when it is too wide. MeshObjManager keeps a shared static queue
 * of MeshObj jobs and runs at most one queued assignment callback per frame. Phone builds its own
 * audio source and DialogTrigger in Awake, then each frame rescues a falling player, starts a call
 * on a key press and runs CheckCall. CheckCall turns load-screen effects on while a call dialog is
 * open and off when it closes. Static flags shared by Update, RescuePlayer and CheckCall hold the
 * rescue and call state between frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Homebrewery.Code.Config;
using Homebrewery.Code.Content;
using Homebrewery.Code.Content.Assets;
using Homebrewery.Code.Enums;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using LogType = UnityEngine.LogType;

namespace Homebrewery.Code.Component
{
    /// <summary>
    /// Needs a first child that carries a Text. The RectMask2D added in Awake clips whatever part
    /// of that child is moved outside the 200-unit box.
    /// </summary>
    internal sealed class MarqueeText : MonoBehaviour
    {
        /// <summary>
        /// Seconds of game time per unit of the PingPong input. With a length of 1.4, each sweep in
        /// one direction takes 7 seconds.
        /// </summary>
        private readonly float _scrollTime = 5f;

        private Transform _child;

        private Text _text;

        private void Awake()
        {
            // The left-middle pivot anchors the box at its left edge, so a zero child offset shows
            // the start of the text.
            RectMask2D rectMask2D = gameObject.AddComponent<RectMask2D>();
            rectMask2D.rectTransform.pivot = new Vector2(0f, 0.5f);
            rectMask2D.rectTransform.sizeDelta = new Vector2(200f, 16f);
            // Throws if the object has no child. _text stays null when that child has no Text, and
            // Update then keeps the child at rest.
            _child = transform.GetChild(0);
            _text = _child.GetComponent<Text>();
        }

        private void Update()
        {
            // The Unity Object cast treats a destroyed Text like null. Text up to 190 wide stays
            // still, so short labels do not jitter.
            if (!(bool)(Object)_text || _text.preferredWidth <= 190f)
            {
                _child.localPosition = Vector3.zeroVector;
                return;
            }

            // PingPong gives 0 to 1.4; minus 0.2 gives -0.2 to 1.2, and Lerp clamps that to 0 to
            // 1. Each end is therefore held for about 2 seconds and each sweep takes about 5
            // seconds. Example: preferredWidth 300 gives a far offset of -(300 - 200 + 10) = -110.
            // The text's right edge then sits at 190, 10 units inside the mask.
            _child.localPosition = new Vector3(Mathf.Lerp(0f,
                -(_text.preferredWidth - 200f + 10f), Mathf.PingPong(Time.time / _scrollTime, 1.4f) - 0.2f), 0f);
        }
    }

    internal sealed class MeshObjManager : MonoBehaviour
    {
        internal static MeshObjManager? _current;

        /// <summary>
        /// Static, so every MeshObjManager instance shares this queue and AddJob works without an
        /// instance.
        /// </summary>
        private static readonly Queue<MeshObj> _meshObjs = new Queue<MeshObj>();

        /// <summary>
        /// Takes one object per frame. An unloaded object goes to the back of the queue without
        /// work. A loaded one runs one callback, and it is queued again only if more callbacks
        /// remain.
        /// </summary>
        private void Update()
        {
            if (_meshObjs.Count > 0)
            {
                MeshObj meshObj = _meshObjs.Dequeue();
                if (meshObj._loaded)
                {
                    // A loaded object whose _assignments is null or empty is dropped from the
                    // queue here, with _assignments left null.
                    if (meshObj._assignments?.Count > 0)
                    {
                        meshObj._assignments.Dequeue()();
                    }
                    else
                    {
                        meshObj._assignments = null;
                    }

                    if (meshObj._assignments?.Count > 0)
                    {
                        _meshObjs.Enqueue(meshObj);
                    }
                }
                else
                {
                    _meshObjs.Enqueue(meshObj);
                }
            }
        }

        internal static void AddJob(MeshObj meshObj)
        {
            // Queue.Contains scans the whole queue, so an object already waiting is never queued
            // twice.
            if (_meshObjs.Contains(meshObj))
            {
                return;
            }

            _meshObjs.Enqueue(meshObj);
        }
    }

    internal sealed class Phone : MonoBehaviour
    {
        internal static Phone? _current;

        internal GameObject? _phoneObj;

        internal AudioSource? _aSrc;

        private DialogTrigger? _dTri;

        private Homebrewery.Code.Objects.Number? _hbPhone;

        private Homebrewery.Code.Objects.Number? _basedDep;

        /// <summary>
        /// Set by the first void rescue. Together with _backupRescuingPlayer it chooses the
        /// destination in RescuePlayer.
        /// </summary>
        internal static bool _rescuingPlayer;

        internal static bool _backupRescuingPlayer;

        /// <summary>
        /// True from the frame CheckCall sees the call dialog open until it sees the dialog closed.
        /// </summary>
        private static bool _inCall;

        /// <summary>
        /// Set when CheckCall throws. After that, Update stops calling CheckCall, but Call still
        /// calls it directly.
        /// </summary>
        private static bool _loadSceneManagerIsKill;

        private static readonly int _animCtrlLoadScreenInitHash =
            Animator.StringToHash("_animCtrl_loadScreenInit");

        internal DialogTrigger DTri
        {
            // Throws when the result of _dTri.L() is null, so DTri can only be read after Awake
            // has assigned it.
            get =>
                _dTri.L() ??
                throw new InvalidOperationException("Trying to use DTri before it's initialised!");
            set => _dTri = value;
        }

        internal Homebrewery.Code.Objects.Number HBPhone
        {
            get => _hbPhone ?? throw new InvalidOperationException(
                "The number you have dialed is not in service! (HBPhone)");
            set => _hbPhone = value;
        }

        internal Homebrewery.Code.Objects.Number BasedDep
        {
            get => _basedDep ?? throw new InvalidOperationException(
                "The number you have dialed is not in service! (BasedDep)");
            set => _basedDep = value;
        }

        /// <summary>
        /// Order matters: _phoneObj must exist before the AudioSource and DialogTrigger are added
        /// to it. DTri._voxAsrc is wired to that same source. HB._homebreweryGameObject and
        /// HB.Internal must already be set, and the master mixer needs at least one group matching
        /// "Voice", or indexing [0] throws.
        /// </summary>
        internal void Awake()
        {
            HB.Log($"{nameof(Phone)}.{nameof(Awake)}()");
            _current = this;
            _phoneObj = new GameObject("HBPhone-GameObject");
            _phoneObj.transform.parent = HB._homebreweryGameObject!.transform;
            _aSrc = _phoneObj.AddComponent<AudioSource>();
            _aSrc.name = "HBPhone-AudioSource";
            _aSrc.volume = 0.5f;
            _aSrc.outputAudioMixerGroup = SettingsManager._current._masterMixer.FindMatchingGroups("Voice")[0];
            DTri = _phoneObj.AddComponent<DialogTrigger>();
            DTri.name = "HBPhone-DialogTrigger";
            DTri._voxAsrc = _aSrc;
            // A -1 dialog index on SelExit is also used by every selection of the shop dialog in
            // Shop.MakeDialog.
            HBPhone = new Homebrewery.Code.Objects.Number { SelExit = { _setDialogIndex = -1 } };
            HBPhone.Init();
            SetupBased(PathUtils.LongCombine(HB.Internal!.FullName, "based.json"));
        }

        /// <summary>
        /// Every path calls BasedDep.Init(), so BasedDep is initialised even when loading fails. A
        /// missing file or bad JSON is logged and leaves default data. Read errors and non-argument
        /// parse errors are rethrown after Init.
        /// </summary>
        internal void SetupBased(string path)
        {
            HB.Log($@"{nameof(Phone)}.{nameof(SetupBased)}()");
            BasedDep = new Homebrewery.Code.Objects.Number();
            string text;
            if (!File.Exists(path))
            {
                HB.Log(
                    $"[InternalFileMissing] Could not find the file: \"{path[HB._bepinPathLength..]}\"",
                    LogType.Warning);
                BasedDep.Init();
                return;
            }


            try
            {
                text = File.ReadAllText(path);
            }
            catch (Exception)
            {
                BasedDep.Init();
                throw;
            }

            try
            {
                // Overwrites the fields of the existing BasedDep in place rather than creating a
                // new object.
                JsonUtility.FromJsonOverwrite(text, BasedDep);
            }
            catch (ArgumentException e)
            {
                HB.Log($@"BasedDep Issue => {e.Message}", LogType.Warning);
                BasedDep.Init();
                return;
            }
            catch (Exception)
            {
                BasedDep.Init();
                throw;
            }

            // Facepic is set only on a successful parse, before the final Init.
            BasedDep.Facepic = HB.Sprites["based"];
            BasedDep.Init();
        }

        internal void Update()
        {
            // No rescue, calling or call-effect tracking happens while there is no main player or
            // the player is in chat or a UI.
            if (!HB.CheckMainPlayer() || Player._mainPlayer._inChat || Player._mainPlayer._inUI)
            {
                return;
            }

            if (_inCall && !_loadSceneManagerIsKill)
            {
                CheckCall();
            }

            // Below y = -600, the first frame sends the player to the sanctum. If a later frame is
            // still below while the first flag is set, the arena is used instead. Once the player
            // is above the line, both flags clear. If both flags are set and the player is below,
            // the third block clears them, so the next frame starts again with the sanctum rescue.
            if (MainConfig._current._rescueFromVoid.Value)
            {
                if (!_rescuingPlayer && Player._mainPlayer.transform.position.y < -600f)
                {
                    _rescuingPlayer = true;
                    RescuePlayer();
                    return;
                }

                if (!_backupRescuingPlayer && _rescuingPlayer && Player._mainPlayer.transform.position.y < -600f)
                {
                    _backupRescuingPlayer = true;
                    RescuePlayer();
                    return;
                }

                if (_rescuingPlayer)
                {
                    _rescuingPlayer = false;
                    _backupRescuingPlayer = false;
                }
            }


            if (Controls._anyCtrl && Input.GetKeyDown(KeyCode.P))
            {
                Call();
            }
        }

        internal static void RescuePlayer()
        {
            // Position and air time are reset before the scene transport request, so the player is
            // no longer below -600 on the next frame unless something moves them back.
            Player._mainPlayer.transform.position = Vector3.zero;
            Player._mainPlayer._pMove._airTime = 0f;


            // The backup flag picks both the scene and the spawn point. With it false the scene
            // path ends in "_zone00_sanctum.unity" and the point is "respawnPoint". With it true
            // the scene is the Arena variant and the point is "spawnPoint".
            Player._mainPlayer.Cmd_SceneTransport(
                $"Assets/Scenes/00_zone_forest/_zone00_sanctum{(_backupRescuingPlayer ? "Arena" : string.Empty)}.unity",
                _backupRescuingPlayer ? "spawnPoint" : "respawnPoint", ZoneDifficulty.Zone0_D);
            ErrorPromptTextManager.current.Init_ErrorPrompt("HB Phone is rescuing you from the void!");
            Player._mainPlayer._pSound._aSrcGeneral.PlayOneShot(Player._mainPlayer._pSound._portalInteract, 0.55f);
            Player._mainPlayer._pVisual.Send_CrossFadeAnim("Idle", 0f, 0, LatencyCheck.Check);
            // Clears the recalled map instance and its name, and sets the command buffer to 2.5.
            Player._mainPlayer._recalledMapInstance = string.Empty;
            Player._mainPlayer._recalledMapInstanceName = string.Empty;
            Player._mainPlayer._pInteract._currentCommandBuffer = 2.5f;
            // Ends any open dialog, such as a phone call, before the transport.
            DialogManager._current.End_Dialog();
        }

        /// <summary>
        /// based is 0 for a random pick, 1 for BasedDep or -1 for HBPhone. Any other value only
        /// moves the trigger and opens no dialog.
        /// </summary>
        internal void Call(int based = 0)
        {
            if (Player._mainPlayer._pMove._movementLockType != MovementLockType.Free)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Can't use HB Phone right now!");
                return;
            }

            // Must run before BeginDialog so the trigger is beside the player and has the current
            // map data.
            Triangulate();
            // Example: based 0 with EasterEggChance() true becomes 1, which opens the BasedDep
            // dialog; with it false it becomes -1, which opens HBPhone.
            based = based != 0 ? based : HB.EasterEggChance() ? 1 : -1;
            if (based == 1)
            {
                DTri.BeginDialog(BasedDep.DialogData);
                // Called right after BeginDialog so the load-screen effects can start in the same
                // frame if the dialog is already enabled.
                CheckCall();
                return;
            }

            if (based == -1)
            {
                DTri.BeginDialog(HBPhone.DialogData);
                CheckCall();
            }
        }

        private void Triangulate()
        {
            DTri._dialogManager = DialogManager._current;
            // Puts the trigger one unit in front of the player.
            DTri.transform.localPosition = Player._mainPlayer.transform.forward * 1f +
                                           Player._mainPlayer.transform.position;


            // The Unity Object cast is false for a missing or destroyed map instance; in that case
            // _worldPortalMapData keeps its previous value.
            if ((bool)(Object)Player._mainPlayer.Network_playerMapInstance)
            {
                string whereami = Player._mainPlayer.Network_playerMapInstance.gameObject.scene.path;
                // Matches the player's scene path against each cached map's _subScene, ignoring
                // case. List.Find gives null when none matches.
                DTri._worldPortalMapData = GameManager._current._cachedScriptableMapDatas.Values.ToList()
                    .Find(m => m._subScene.Equals(whereami, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// Works as a two-state switch driven by DialogManager._isDialogEnabled. Opening the dialog
        /// while not in a call starts the effects once. Closing it while in a call disables the
        /// load screen. Other combinations do nothing.
        /// </summary>
        internal static void CheckCall()
        {
            try
            {
                if (!_inCall && DialogManager._current._isDialogEnabled)
                {
                    _inCall = true;
                    // The fade group alpha is set to 0 and the load-scene camera turned on, so the
                    // swirl and cursor effects can render without the load screen fading in.
                    LoadSceneManager._current._fadeIn = false;
                    LoadSceneManager._current._fadeGroup.alpha = 0f;
                    LoadSceneManager._current._renderLoadSceneCamera.enabled = true;
                    if (!MainConfig._current._noLoadScreenEffectsInCall.Value)
                    {
                        LoadSceneManager._current._loadSwirlEffect.Play();
                        LoadSceneManager._current._loadCursorEffect.Play();
                    }

                    LoadSceneManager._current._loadIcoEffect.Stop();


                    // Plays the load-screen init animation at once, with a zero-length cross-fade
                    // on layer 0.
                    LoadSceneManager._current.GetComponent<Animator>()
                        .CrossFade(_animCtrlLoadScreenInitHash, 0f, 0);
                    return;
                }

                if (_inCall && !DialogManager._current._isDialogEnabled)
                {
                    _inCall = false;
                    LoadSceneManager._current.Init_LoadScreenDisable();
                }
            }
            catch (Exception ex) when (ex is MissingFieldException or NullReferenceException)
            {
                _loadSceneManagerIsKill = true;
                HB.Log(
                    "HB Call background effect method experienced a MissingField or NullRef Exception! Not trying again.",
                    LogType.Warning);
            }
        }
    }
}
