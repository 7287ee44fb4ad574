/*
 * Carries Homebrewery state between players over CodeTalker, using BF for numeric messages and S
 * for strings. RegisterListeners hooks BP and P. Both drop all traffic until _ready is set, then
 * use CheckPacketSender to confirm that the net ID a packet claims in V[1] belongs to the Steam ID
 * that sent it. FloatsIn and StringsIn dispatch on V[0] to the per-message In handlers, which find
 * the sender in _players and apply the values to that player's CharDisplayManager or
 * CondEffectManager. The Out methods read the local player's state and send it tagged with
 * _mainPlayerIndex; HBHelloIn answers a hello by sending everything at once.
 */
using CodeTalker.Compressors;
using CodeTalker.Networking;
using CodeTalker.Packets;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Compression;

namespace Homebrewery
{
    internal static class CT
    {
        /// <summary>
        /// Maps dyeable folders to the slot numbers that DyeColorIn and AllDyesIn switch on.
        /// DyeColorOut(Folder) throws KeyNotFoundException for any folder not listed here, such as
        /// Skin or Hair.
        /// </summary>
        private static readonly Dictionary<Code.Enums.Folder, int> _typeIndexes = new Dictionary<Code.Enums.Folder, int>
            {
                { Code.Enums.Folder.Helm, 1 },
                { Code.Enums.Folder.Cape, 2 },
                { Code.Enums.Folder.Chestpiece, 3 },
                { Code.Enums.Folder.Leggings, 4 },
                { Code.Enums.Folder.Eyes, 5 },
                { Code.Enums.Folder.Mouth, 6 }
            };

        internal const string MOD_ID = "CodeTalker";
        private static bool? _enabled;
        /// <summary>
        /// Computed on first read from BepInEx's loaded plugin table and cached in _enabled, so
        /// later reads never look again.
        /// </summary>
        internal static bool Enabled
        {
            get
            {
                _enabled ??= BepInEx.Bootstrap.Chainloader.PluginInfos.ContainsKey(MOD_ID);
                return _enabled.Value;
            }
        }
        /// <summary>
        /// Written into V[1] of every outgoing packet and compared against incoming sender and
        /// recipient fields; _players is keyed by the same net IDs.
        /// </summary>
        internal static uint _mainPlayerIndex = 0; // Will also be the Send & Receive Index
        internal static Dictionary<uint, Player> _players = [];

        /// <summary>
        /// Until this is true, P and BP discard every packet before any check.
        /// </summary>
        internal static bool _ready;

        /// <summary>
        /// Set only when the matching listener registered; the Out methods shown here do not
        /// consult these flags.
        /// </summary>
        internal static bool _floatsOn;
        internal static bool _stringsOn;

        internal static void RegisterListeners()
        {
            // On a false result the flag stays false and HB.Log is called with LogType.Exception,
            // but string registration is still attempted.
            if (CodeTalkerNetwork.RegisterListener<BF>(BP))
            {
                // All Floats
                // 0.0 - HBHello Request, 1.0 - LimitsPacket, 2.0 - CondEffect
                // 3.0 - ScaleCmd, 4.0 - DyeColor, 5.0 - AllDyes
                // 6.0 - FlipStates, 7.0 - TailMode
                _floatsOn = true;
            }
            else HB.Log("Could not register float packet listener!", UnityEngine.LogType.Exception);

            if (CodeTalkerNetwork.RegisterListener<S>(P))
            {
                // All Strings
                // 0.0 - ZPartMarkers
                _stringsOn = true;
            }
            else HB.Log("Could not register string packet listener!", UnityEngine.LogType.Exception);
        }

        /// <summary>
        /// Requires at least type, sender and recipient entries and a sender field that parses as a
        /// uint; anything else is dropped silently before StringsIn.
        /// </summary>
        internal static void P(PacketHeader header, PacketBase packet)
        {
            if (!_ready) return;
            if (packet is S s)
            {
                if (s.V != null && s.V.Length >= 3 && uint.TryParse(s.V[1], out uint netID))
                {
                    if (CheckPacketSender(header.SenderID.ToString(CultureInfo.InvariantCulture), netID))
                    {
                        StringsIn(s, netID);
                    }
                }
            }
        }

        /// <summary>
        /// The sender check casts V[1] to uint, so a fractional value such as 3.7 truncates to net
        /// ID 3.
        /// </summary>
        internal static void BP(PacketHeader header, BinaryPacketBase packet)
        {
            if (!_ready) return;
            if (packet is BF f)
            {
                if (f.V != null && f.V.Length >= 3 && CheckPacketSender(header.SenderID.ToString(CultureInfo.InvariantCulture), (uint)f.V[1]))
                {
                    FloatsIn(f);
                }
            }
        }

        /// <summary>
        /// Finds the player by the net ID the packet claims and accepts only when that player's
        /// Network_steamID equals the transport's SenderID, ignoring case, so one connection cannot
        /// issue packets in another player's name. Both failure paths pass LogType.Exception to
        /// HB.Log and return false.
        /// </summary>
        private static bool CheckPacketSender(string steamID, uint senderNetID)
        {
            if (!_players.TryGetValue(senderNetID, out Player player))
            {
                HB.Log($"[MissingPlayerNetID] ({senderNetID}) was not in Players Dictionary!", UnityEngine.LogType.Exception);
                return false;
            }
            else if (player.Network_steamID.Equals(steamID, StringComparison.OrdinalIgnoreCase)) return true;
            else
            {
                HB.Log($"[InvalidPacket] Sender SteamID did not match the SteamID of the Player the packet referenced by NetID ({senderNetID})!\nPacketHeader SteamID: '{steamID}'\nExpected SteamID: '{player.Network_steamID}'", UnityEngine.LogType.Exception);
                return false;
            }
        }

        /// <summary>
        /// Dispatches on exact float equality with V[0]; unknown types are ignored. V[3..] is the
        /// payload after type, sender and recipient, and it is empty when only three values
        /// arrived, which each payload handler's length check rejects. FlipStates is checked here
        /// because it indexes V[3] directly.
        /// </summary>
        internal static void FloatsIn(BF floats)
        {
            uint sender = (uint)floats.V[1];
            switch (floats.V[0])
            {
                case 0f: HBHelloIn(sender); break;
                case 1f: LimitsPacketIn(sender, floats.V[2], floats.V[3..]); break;
                case 2f: CondEffectIn(sender, floats.V[3..]); break;
                case 3f: ScaleCmdIn(sender, floats.V[3..]); break;
                case 4f: DyeColorIn(sender, floats.V[3..]); break;
                case 5f: AllDyesIn(sender, floats.V[2], floats.V[3..]); break;
                case 6f: if (floats.V.Length > 3) FlipStatesIn(sender, floats.V[3]); break;
                case 7f: TailModeIn(sender, floats.V[3..]); break;
            }
        }

        /// <summary>
        /// A hello carrying our own index makes us broadcast markers, limits and dyes. Any other
        /// hello gets replies addressed to its sender: a hello from net ID 4 yields
        /// ZPartMarkersOut("4"), LimitsPacketOut(4) and AllDyesOut(4). Tail mode and flip states
        /// are broadcast in both cases.
        /// </summary>
        private static void HBHelloIn(uint sender)
        {
            if (sender == _mainPlayerIndex)
            {
                ZPartMarkersOut();
                LimitsPacketOut();
                AllDyesOut();
            }
            else
            {
                ZPartMarkersOut(sender.ToString(CultureInfo.InvariantCulture));
                LimitsPacketOut(sender); // So the initial packets are sent directly
                AllDyesOut(sender);
            }
            TailModeOut(Code.Component.CharDisplayManager._local.GetTailMode());
            FlipStatesOut(Code.Component.CharDisplayManager._local.GetFlipStates());
        }

        /// <summary>
        /// Skips our own packets and those addressed to another index, where -1 means everyone.
        /// Needs at least 22 payload values: eleven CondTypes, each a pair applied first with true
        /// and then with false; extra values are ignored.
        /// </summary>
        private static void LimitsPacketIn(uint sender, float recipient, float[] values) // Refers to the netID instead of index
        {
            if (sender == _mainPlayerIndex) { HB.Log("Ignored a LimitsPacket that was ours", UnityEngine.LogType.Warning); return; }
            if (recipient != -1f && recipient != _mainPlayerIndex) { HB.Log("Ignored a LimitsPacket that wasn't for us", UnityEngine.LogType.Warning); return; }
            if (values.Length < 22) { HB.Log("Ignored a LimitsPacket with too few values", UnityEngine.LogType.Warning); return; }
            if (!_players.TryGetValue(sender, out Player player)) { HB.Log($"[MissingPlayerNetID] ({sender}) was not in Players Dictionary!", UnityEngine.LogType.Exception); return; }

            // Pairs are read in the fixed order Boobs, Butt, Belly, Arms, Torso, Muzzle, Height,
            // Width, Head, Voice, Depth, so values[4] and values[5] belong to Belly.
            if (player._pVisual._playerRaceModel.TryGetComponent(out Code.Component.CharDisplayManager hbCDM))
            {
                hbCDM.SetYourLimits(Code.Enums.CondType.Boobs, values[0], true);
                hbCDM.SetYourLimits(Code.Enums.CondType.Boobs, values[1], false);
                hbCDM.SetYourLimits(Code.Enums.CondType.Butt, values[2], true);
                hbCDM.SetYourLimits(Code.Enums.CondType.Butt, values[3], false);

                hbCDM.SetYourLimits(Code.Enums.CondType.Belly, values[4], true);
                hbCDM.SetYourLimits(Code.Enums.CondType.Belly, values[5], false);
                hbCDM.SetYourLimits(Code.Enums.CondType.Arms, values[6], true);
                hbCDM.SetYourLimits(Code.Enums.CondType.Arms, values[7], false);

                hbCDM.SetYourLimits(Code.Enums.CondType.Torso, values[8], true);
                hbCDM.SetYourLimits(Code.Enums.CondType.Torso, values[9], false);
                hbCDM.SetYourLimits(Code.Enums.CondType.Muzzle, values[10], true);
                hbCDM.SetYourLimits(Code.Enums.CondType.Muzzle, values[11], false);

                hbCDM.SetYourLimits(Code.Enums.CondType.Height, values[12], true);
                hbCDM.SetYourLimits(Code.Enums.CondType.Height, values[13], false);
                hbCDM.SetYourLimits(Code.Enums.CondType.Width, values[14], true);
                hbCDM.SetYourLimits(Code.Enums.CondType.Width, values[15], false);

                hbCDM.SetYourLimits(Code.Enums.CondType.Head, values[16], true);
                hbCDM.SetYourLimits(Code.Enums.CondType.Head, values[17], false);
                hbCDM.SetYourLimits(Code.Enums.CondType.Voice, values[18], true);
                hbCDM.SetYourLimits(Code.Enums.CondType.Voice, values[19], false);

                hbCDM.SetYourLimits(Code.Enums.CondType.Depth, values[20], true);
                hbCDM.SetYourLimits(Code.Enums.CondType.Depth, values[21], false);
            }
        }

        /// <summary>
        /// Sends GetAllLimits as type 1 with no length check here; the receiver reads its first 22
        /// values in the order above.
        /// </summary>
        internal static void LimitsPacketOut(float recipient = -1f)
        {
            CodeTalkerNetwork.SendNetworkPacket(new BF(1f, _mainPlayerIndex, Code.Component.CharDisplayManager._local.GetAllLimits(), recipient), CompressionType.None, CompressionLevel.Fastest);
        }

        /// <summary>
        /// Payload is [cond, duration, power, interval, delayed] as CondEffectOut builds it, and
        /// any nonzero fifth value means delayed. Packets tagged with our own index are not skipped
        /// here. The manager is looked up on the Player object itself, not on its race model.
        /// </summary>
        private static void CondEffectIn(uint sender, float[] values)
        {
            if (values.Length < 5) { HB.Log("Ignored a CondEffect packet with too few values", UnityEngine.LogType.Warning); return; }
            if (!_players.TryGetValue(sender, out Player player)) { HB.Log($"[MissingPlayerNetID] ({sender}) was not in Players Dictionary!", UnityEngine.LogType.Exception); return; }

            if (player.TryGetComponent(out Code.Component.CondEffectManager hbCem))
                hbCem.GetEffect((Code.Enums.CondType)(int)values[0], values[1], values[2], values[3], values[4] != 0f);
        }

        internal static void CondEffectOut(Code.Enums.CondType cond, float duration, float power, float interval, bool delayed)
        {
            // The payload is all floats, so the enum travels as its int value and the bool as 1 or
            // 0.
            CodeTalkerNetwork.SendNetworkPacket(new BF(2f, _mainPlayerIndex, [(int)cond, duration, power, interval, delayed ? 1 : 0]), CompressionType.None, CompressionLevel.Fastest);
        }

        /// <summary>
        /// Turns an absolute target and a duration into a rate passed to GetEffect with interval
        /// 1/60: power = (end - start) / time / 60 * overHUN, where start is the player's current
        /// value. Example: Butt at 20 with end 50 and time 2 gives 30 / 2 / 60 = 0.25; Height from
        /// 0.5 to 1.0 over 1 gives 0.5 / 60 * 2000 ≈ 16.67.
        /// </summary>
        private static void ScaleCmdIn(uint sender, float[] values)
        {
            if (values.Length < 3) { HB.Log("Ignored a ScaleCmd packet with too few values", UnityEngine.LogType.Warning); return; }
            if (!_players.TryGetValue(sender, out Player player)) { HB.Log($"[MissingPlayerNetID] ({sender}) was not in Players Dictionary!", UnityEngine.LogType.Exception); return; }

            if (player.TryGetComponent(out Code.Component.CondEffectManager hbCem))
            {
                Code.Enums.CondType cond = (Code.Enums.CondType)(int)values[0];
                float overHUN = 1f;
                float start = 0f;
                // Conditions not listed leave start at 0 and overHUN at 1. HeightWidthDepth takes
                // the current height as its start.
                switch (cond)
                {
                    case Code.Enums.CondType.Boobs: start = hbCem._player._pVisual._playerRaceModel._boobWeight; break;
                    case Code.Enums.CondType.Butt: start = hbCem._player._pVisual._playerRaceModel._bottomWeight; break;
                    case Code.Enums.CondType.Belly: start = hbCem._player._pVisual._playerRaceModel._bellyWeight; break;
                    case Code.Enums.CondType.Height: start = hbCem._player._pVisual._playerAppearanceStruct._heightWeight; overHUN = 2000f; break;
                    case Code.Enums.CondType.Width: start = hbCem._player._pVisual._playerAppearanceStruct._widthWeight; overHUN = 2000f; break;
                    case Code.Enums.CondType.Depth: start = hbCem._charMan.GetDepth(); overHUN = 2000f; break;
                    case Code.Enums.CondType.HeightWidthDepth: start = hbCem._player._pVisual._playerAppearanceStruct._heightWeight; overHUN = 2000f; break;
                    case Code.Enums.CondType.Head: start = hbCem._player._pVisual._playerRaceModel._headWidth; break;
                    case Code.Enums.CondType.Arms: start = hbCem._player._pVisual._playerRaceModel._armWeight; break;
                    case Code.Enums.CondType.Torso: start = hbCem._player._pVisual._playerRaceModel._torsoWeight; break;
                    case Code.Enums.CondType.Muzzle: start = hbCem._player._pVisual._playerRaceModel._muzzleWeight; break;
                    case Code.Enums.CondType.Voice: start = hbCem._player._pSound._voicePitch; break;
                }
                // A time of 0 yields an infinite or NaN power, because float division does not
                // throw.
                float power = (values[1] - start) / values[2] / 60f * overHUN;
                hbCem.GetEffect(cond, values[2], power, 0.01666666666f, false);
            }
        }

        /// <summary>
        /// endPoint is the absolute target, not a delta; each receiver computes the delta from its
        /// own copy of the current value.
        /// </summary>
        internal static void ScaleCmdOut(Code.Enums.CondType slider, float endPoint, float time)
        {
            CodeTalkerNetwork.SendNetworkPacket(new BF(3f, _mainPlayerIndex, [(int)slider, endPoint, time]), CompressionType.None, CompressionLevel.Fastest);
        }

        /// <summary>
        /// Payload is [slot, hue, saturation, brightness, contrast], with slot numbers matching
        /// _typeIndexes.
        /// </summary>
        private static void DyeColorIn(uint sender, float[] values)
        {
            if (sender == _mainPlayerIndex) { HB.Log("Ignored a DyeColor packet that was ours", UnityEngine.LogType.Warning); return; }
            if (values.Length < 5) { HB.Log("Ignored a DyeColor packet with too few values", UnityEngine.LogType.Warning); return; }
            if (!_players.TryGetValue(sender, out Player player)) { HB.Log($"Sender ID ({sender}) was not in Players Dictionary!", UnityEngine.LogType.Exception); return; }

            if (player._pVisual._playerRaceModel.TryGetComponent(out Code.Component.CharDisplayManager hbCDM))
            {
                ColorAdjustShader_Profile colorAdjust = new ColorAdjustShader_Profile()
                {
                    _hue = values[1],
                    _saturation = values[2],
                    _brightness = values[3],
                    _contrast = values[4]
                };
                // Slot 0 dyes the four equipment slots but not eyes or mouth. Numbers outside 0 to
                // 6 match no case and change nothing.
                switch (values[0])
                {
                    case 0f: // Everything
                        hbCDM.SetSlotDye(Code.Enums.Folder.Helm, colorAdjust);
                        hbCDM.SetSlotDye(Code.Enums.Folder.Cape, colorAdjust);
                        hbCDM.SetSlotDye(Code.Enums.Folder.Chestpiece, colorAdjust);
                        hbCDM.SetSlotDye(Code.Enums.Folder.Leggings, colorAdjust);
                        break;
                    case 1f:
                        hbCDM.SetSlotDye(Code.Enums.Folder.Helm, colorAdjust);
                        break;
                    case 2f:
                        hbCDM.SetSlotDye(Code.Enums.Folder.Cape, colorAdjust);
                        break;
                    case 3f:
                        hbCDM.SetSlotDye(Code.Enums.Folder.Chestpiece, colorAdjust);
                        break;
                    case 4f:
                        hbCDM.SetSlotDye(Code.Enums.Folder.Leggings, colorAdjust);
                        break;
                    case 5f:
                        hbCDM.RecolourEyes(colorAdjust);
                        break;
                    case 6f:
                        hbCDM.RecolourMouth(colorAdjust);
                        break;
                }
            }
        }

        /// <summary>
        /// The int overload sends the slot number as given, which allows 0 for every equipment
        /// slot; the Folder overload maps through _typeIndexes.
        /// </summary>
        internal static void DyeColorOut(int type, ColorAdjustShader_Profile colorAdjust)
        {
            CodeTalkerNetwork.SendNetworkPacket(new BF(4f, _mainPlayerIndex, [type, colorAdjust._hue, colorAdjust._saturation, colorAdjust._brightness, colorAdjust._contrast]), CompressionType.None, CompressionLevel.Fastest);
        }
        internal static void DyeColorOut(Code.Enums.Folder type, ColorAdjustShader_Profile colorAdjust)
        {
            CodeTalkerNetwork.SendNetworkPacket(new BF(4f, _mainPlayerIndex, [_typeIndexes[type], colorAdjust._hue, colorAdjust._saturation, colorAdjust._brightness, colorAdjust._contrast]), CompressionType.None, CompressionLevel.Fastest);
        }

        /// <summary>
        /// values[0] is a count, followed by five-value groups of slot, hue, saturation, brightness
        /// and contrast. Unlike DyeColorIn, slot 0 matches no case here.
        /// </summary>
        private static void AllDyesIn(uint sender, float recipient, float[] values) // Refers to the netID instead of index
        {
            if (sender == _mainPlayerIndex) { HB.Log("Ignored an AllDyes Packet that was ours", UnityEngine.LogType.Warning); return; }
            if (recipient != -1f && recipient != _mainPlayerIndex) { HB.Log("Ignored an AllDyes Packet that wasn't for us", UnityEngine.LogType.Warning); return; }
            if (values.Length < 1) { HB.Log("Ignored an AllDyes Packet with no values", UnityEngine.LogType.Warning); return; }
            if (!_players.TryGetValue(sender, out Player player)) { HB.Log($"[MissingPlayerNetID] ({sender}) was not in Players Dictionary!", UnityEngine.LogType.Exception); return; }

            if (player._pVisual._playerRaceModel.TryGetComponent(out Code.Component.CharDisplayManager hbCDM))
            {
                HB.Log("Got an AllDyes packet from: " + player._nickname, UnityEngine.LogType.Warning);
                int valueIndex = 1; // Skip count
                // Stops at the count or when fewer than five values remain. Example: [2,
                // 1,h,s,b,c, 5,h,s,b,c] dyes the helm from index 1 and the eyes from index 6. A
                // count of 3 over the same eleven values still stops after two groups, because 11
                // + 4 is not below 11.
                for (int i = 0; i < values[0] && valueIndex + 4 < values.Length; valueIndex += 5, i++) // But set it here
                {
                    ColorAdjustShader_Profile colorAdjust = new ColorAdjustShader_Profile()
                    {
                        _hue = values[valueIndex + 1], // 0 is the type
                        _saturation = values[valueIndex + 2],
                        _brightness = values[valueIndex + 3],
                        _contrast = values[valueIndex + 4]
                    };
                    switch (values[valueIndex])
                    {
                        case 1f:
                            hbCDM.SetSlotDye(Code.Enums.Folder.Helm, colorAdjust);
                            break;
                        case 2f:
                            hbCDM.SetSlotDye(Code.Enums.Folder.Cape, colorAdjust);
                            break;
                        case 3f:
                            hbCDM.SetSlotDye(Code.Enums.Folder.Chestpiece, colorAdjust);
                            break;
                        case 4f:
                            hbCDM.SetSlotDye(Code.Enums.Folder.Leggings, colorAdjust);
                            break;
                        case 5f:
                            hbCDM.RecolourEyes(colorAdjust);
                            break;
                        case 6f:
                            hbCDM.RecolourMouth(colorAdjust);
                            HB.Log($"Mouth: H {colorAdjust._hue}, S {colorAdjust._saturation}, B {colorAdjust._brightness}, C {colorAdjust._contrast}", UnityEngine.LogType.Assert);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// A result shorter than two floats is not sent. Otherwise it goes out unchanged as the
        /// AllDyesIn payload, broadcast with -1 or aimed at one net ID.
        /// </summary>
        private static void AllDyesOut(float recipient = -1f)
        {
            float[] dyes = Code.Component.CharDisplayManager._local.GetDyesIfNotDefault();
            if (dyes.Length < 2) return;

            CodeTalkerNetwork.SendNetworkPacket(new BF(5f, _mainPlayerIndex, dyes, recipient), CompressionType.None, CompressionLevel.Fastest);
        }

        /// <summary>
        /// Only values[0] is read, and it is cast through int to TailMode, so 2.9 becomes 2.
        /// </summary>
        private static void TailModeIn(uint sender, float[] values)
        {
            if (sender == _mainPlayerIndex) { HB.Log("Ignored a TailMode Packet that was ours", UnityEngine.LogType.Warning); return; }
            if (values.Length < 1) { HB.Log("Ignored a TailMode Packet with no values", UnityEngine.LogType.Warning); return; }
            if (!_players.TryGetValue(sender, out Player player)) { HB.Log($"[MissingPlayerNetID] ({sender}) was not in Players Dictionary!", UnityEngine.LogType.Exception); return; }

            if (player._pVisual._playerRaceModel.TryGetComponent(out Code.Component.CharDisplayManager hbCDM))
            {
                HB.Log("Got a TailMode packet from: " + player._nickname, UnityEngine.LogType.Warning);
                hbCDM.SetTailMode((Code.Enums.TailMode)(int)values[0]); // Only the tailmode is recieved
            }
        }

        internal static void TailModeOut(Code.Enums.TailMode tailmode)
        {
            CodeTalkerNetwork.SendNetworkPacket(new BF(7f, _mainPlayerIndex, [(int)tailmode]), CompressionType.None, CompressionLevel.Fastest);
        }

        /// <summary>
        /// Gets V[3] straight from FloatsIn, which has already checked that it exists; the float
        /// truncates through int to a FlipStates value.
        /// </summary>
        private static void FlipStatesIn(uint sender, float value)
        {
            if (sender == _mainPlayerIndex) { HB.Log("Ignored a FlipStates Packet that was ours", UnityEngine.LogType.Warning); return; }
            if (!_players.TryGetValue(sender, out Player player)) { HB.Log($"[MissingPlayerNetID] ({sender}) was not in Players Dictionary!", UnityEngine.LogType.Exception); return; }

            if (player._pVisual._playerRaceModel.TryGetComponent(out Code.Component.CharDisplayManager hbCDM))
            {
                HB.Log("Got a FlipStates packet from: " + player._nickname, UnityEngine.LogType.Warning);
                hbCDM.SetFlipStates((Code.Enums.FlipStates)(int)value);
            }
        }

        /// <summary>
        /// Type 6 pairs with FlipStatesIn and type 7 with TailModeIn; neither Out method takes a
        /// recipient, so both are always broadcast.
        /// </summary>
        internal static void FlipStatesOut(Code.Enums.FlipStates flipState)
        {
            CodeTalkerNetwork.SendNetworkPacket(new BF(6f, _mainPlayerIndex, [(int)flipState]), CompressionType.None, CompressionLevel.Fastest);
        }

        /// <summary>
        /// Only type "0" is handled. P has already guaranteed at least three entries, so V[2]
        /// exists and V[3..] may be empty.
        /// </summary>
        internal static void StringsIn(S s, uint senderNetID)
        {
            string type = s.V[0];
            switch (type)
            {
                case "0":
                    ZPartMarkersIn(senderNetID, s.V[2], s.V[3..]);
                    break;
            }
        }

        /// <summary>
        /// An empty recipient means everyone; any other value must equal our index written with the
        /// invariant culture. The four strings are skin, mouth, eyes and hair, in that order.
        /// </summary>
        internal static void ZPartMarkersIn(uint senderNetID, string recipient, string[] s) // Refers to the netID instead of index
        {
            if (senderNetID == _mainPlayerIndex) { HB.Log("Ignored a ZPartMarkers that was ours", UnityEngine.LogType.Warning); return; }
            if (!string.IsNullOrEmpty(recipient) && !recipient.Equals(_mainPlayerIndex.ToString(CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase)) { HB.Log("Ignored a ZPartMarkers that wasn't for us", UnityEngine.LogType.Warning); return; }
            if (s.Length < 4) { HB.Log("Ignored a ZPartMarkers with too few values", UnityEngine.LogType.Warning); return; }
            if (!_players.TryGetValue(senderNetID, out Player player)) { HB.Log($"[MissingPlayerNetID] ({senderNetID}) was not in Players Dictionary!", UnityEngine.LogType.Exception); return; }

            if (player._pVisual._playerRaceModel.TryGetComponent(out Code.Component.CharDisplayManager hbCDM))
            {
                HB.Log("Got a ZPartMarkers packet from: " + player._nickname, UnityEngine.LogType.Warning);
                // An empty entry leaves that part unchanged; the display is rebuilt once after all
                // four are handled.
                if (!string.IsNullOrEmpty(s[0])) hbCDM.SetPartMarker(Code.Enums.Folder.Skin, s[0]);
                if (!string.IsNullOrEmpty(s[1])) hbCDM.SetPartMarker(Code.Enums.Folder.Mouth, s[1]);
                if (!string.IsNullOrEmpty(s[2])) hbCDM.SetPartMarker(Code.Enums.Folder.Eyes, s[2]);
                if (!string.IsNullOrEmpty(s[3])) hbCDM.SetPartMarker(Code.Enums.Folder.Hair, s[3]);

                hbCDM._playerRaceModel.Apply_CharacterDisplay(); // Need to Update
            }
        }

        /// <summary>
        /// Sends nothing when all four markers are empty. Otherwise the packet V is ["0", our
        /// index, recipient, skin, mouth, eyes, hair], and a recipient of "" broadcasts.
        /// </summary>
        internal static void ZPartMarkersOut(string recipient = "")
        {
            string skin = Code.Component.CharDisplayManager._local.GetPartMarker(Code.Enums.Folder.Skin);
            string mouth = Code.Component.CharDisplayManager._local.GetPartMarker(Code.Enums.Folder.Mouth);
            string eyes = Code.Component.CharDisplayManager._local.GetPartMarker(Code.Enums.Folder.Eyes);
            string hair = Code.Component.CharDisplayManager._local.GetPartMarker(Code.Enums.Folder.Hair);

            if (skin.Length + mouth.Length + eyes.Length + hair.Length == 0) return;

            CodeTalkerNetwork.SendNetworkPacket(new S("0", _mainPlayerIndex.ToString(CultureInfo.InvariantCulture), [skin, mouth, eyes, hair], recipient), CompressionType.None, CompressionLevel.Fastest);
        }
    }
}
