/*
 * Replicates a host flag and four appearance strings from the server to clients over Mirror, and
 * lets a client push new strings to the server through a command. The static constructor reads
 * this assembly's own metadata with Cecil to build the command name, then registers the
 * server-side handler under it. On the server that handler assigns through the Network_
 * properties, which mark dirty bits. SerializeSyncVars sends the marked fields, and
 * DeserializeSyncVars applies them on clients and runs the hooks that log each received part. A
 * client only sends the command after the server's host flag has reached it.
 */
using Mono.Cecil;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;
using Mirror;
using Mirror.RemoteCalls;

namespace Homebrewery.Code.Component
{
    public class SyncVarTester : NetworkBehaviour
    {
        public override void OnStartServer()
        {
            base.OnStartServer();
            // Setting through the property marks bit 0x1 dirty so clients receive true;
            // Cmd_SendPartMarkers checks this flag before doing anything.
            Network_hostHasHB = true;
        }

        /// <summary>
        /// Stays false on a client until the server's value arrives, so commands issued before then
        /// are dropped.
        /// </summary>
        [SyncVar]
        internal bool                       _hostHasHB                              = false;

        [SyncVar(hook = nameof(OnSkinChanged))]
        internal string                     _skin                                   = string.Empty;

        [SyncVar(hook = nameof(OnEyesChanged))]
        internal string                     _eyes                                   = string.Empty;

        [SyncVar(hook = nameof(OnMouthChanged))]
        internal string                     _mouth                                  = string.Empty;

        [SyncVar(hook = nameof(OnHairChanged))]
        internal string                     _hair                                   = string.Empty;

        /// <summary>
        /// Bound in the instance constructor and passed to the setter and deserializer so the
        /// matching hook runs when a replicated string changes; _hostHasHB has no hook and passes
        /// null instead.
        /// </summary>
        internal Action<string, string>     _Mirror_SyncVarHookDelegate__skin;
        internal Action<string, string>     _Mirror_SyncVarHookDelegate__eyes;
        internal Action<string, string>     _Mirror_SyncVarHookDelegate__mouth;
        internal Action<string, string>     _Mirror_SyncVarHookDelegate__hair;

        /// <summary>
        /// Computed once in the static constructor; the name and its stable hash identify the
        /// command both when sending and in the registered handler.
        /// </summary>
        private static readonly string      _cmdFullName;
        private static readonly int         _cmdHashCode;

        internal bool                       Network_hostHasHB
        {
            get => _hostHasHB;
            // The mask argument is this field's dirty bit: 0x1 here, then 0x2, 0x4, 0x8 and 0x10
            // for skin, eyes, mouth and hair, matching the bit tests in SerializeSyncVars and
            // DeserializeSyncVars.
            [param: In] set => GeneratedSyncVarSetter(value, ref _hostHasHB, 0x1UL, null);
        }

        internal string                     Network_skin
        {
            get => _skin;
            [param: In] set => GeneratedSyncVarSetter(value, ref _skin, 0x2UL, _Mirror_SyncVarHookDelegate__skin);
        }

        internal string                     Network_eyes
        {
            get => _eyes;
            [param: In] set => GeneratedSyncVarSetter(value, ref _eyes, 0x4UL, _Mirror_SyncVarHookDelegate__eyes);
        }

        internal string                     Network_mouth
        {
            get => _mouth;
            [param: In] set => GeneratedSyncVarSetter(value, ref _mouth, 0x8UL, _Mirror_SyncVarHookDelegate__mouth);
        }

        internal string                     Network_hair
        {
            get => _hair;
            [param: In] set => GeneratedSyncVarSetter(value, ref _hair, 0x10UL, _Mirror_SyncVarHookDelegate__hair);
        }

        internal void OnSkinChanged(string before, string after)
        {
            // Both values empty means there is no part to report, so nothing is logged.
            if ((before.Length == 0) && (after.Length == 0)) { return; }

            HB.Log(this.gameObject.name + " : Skin Part Sync received! '" + after + "'");
        }

        internal void OnEyesChanged(string before, string after)
        {
            if ((before.Length == 0) && (after.Length == 0)) { return; }

            HB.Log(this.gameObject.name + " : Eyes Part Sync received! '" + after + "'");
        }

        internal void OnMouthChanged(string before, string after)
        {
            if ((before.Length == 0) && (after.Length == 0)) { return; }

            HB.Log(this.gameObject.name + " : Mouth Part Sync received! '" + after + "'");
        }

        internal void OnHairChanged(string before, string after)
        {
            if ((before.Length == 0) && (after.Length == 0)) { return; }

            HB.Log(this.gameObject.name + " : Hair Part Sync received! '" + after + "'");
        }

        /// <summary>
        /// A syncInterval of 0.1 limits dirty-field sends to at most ten per second; the hook
        /// delegates are bound here so they exist before any state is deserialized.
        /// </summary>
        internal SyncVarTester(){  syncInterval = 0.1f;  _Mirror_SyncVarHookDelegate__skin = OnSkinChanged;  _Mirror_SyncVarHookDelegate__eyes = OnEyesChanged;  _Mirror_SyncVarHookDelegate__mouth = OnMouthChanged;  _Mirror_SyncVarHookDelegate__hair = OnHairChanged;  }

        /// <summary>
        /// Loads this module's file into memory, reads it with Cecil and resolves the reflected
        /// Cmd_SendPartMarkers metadata token to a Cecil MethodDefinition, whose FullName carries
        /// return type, declaring type and parameter types.
        /// </summary>
        private static string GetMethodFullName()
        {
            MemoryStream     ms     = new MemoryStream(File.ReadAllBytes(typeof(SyncVarTester).Module.FullyQualifiedName));
            ModuleDefinition module = ModuleDefinition.ReadModule(ms);
            MethodDefinition method = (MethodDefinition)module.LookupToken(typeof(SyncVarTester).GetMethod("Cmd_SendPartMarkers", BindingFlags.Instance | BindingFlags.NonPublic).MetadataToken);
            return        method.FullName;
        }

        /// <summary>
        /// Runs once before the type is first used; the trailing true registers the command as
        /// requiring the caller to have authority over the object.
        /// </summary>
        static SyncVarTester()  {  _cmdFullName = GetMethodFullName();  _cmdHashCode = _cmdFullName.GetStableHashCode();  RemoteProcedureCalls.RegisterCommand(typeof(SyncVarTester), _cmdFullName, InvokeUserCode_Cmd_SendPartMarkers__String__String__String__String, true);  }

        protected override void SerializeSyncVars(NetworkWriter writer, bool initialState)
        {
            base.SerializeSyncVars(writer, initialState);
            // Initial state writes every field in a fixed order with no mask, so a newly spawned
            // observer gets the full state.
            if (initialState)
            {
                writer.WriteBool(_hostHasHB);
                writer.WriteString(_skin);
                writer.WriteString(_eyes);
                writer.WriteString(_mouth);
                writer.WriteString(_hair);
                return;
            }
            // Otherwise the mask goes first, then only the dirty fields in bit order; for example,
            // eyes and hair changed gives mask 4 | 16 = 20, followed by the eyes string and then
            // the hair string.
            writer.WriteVarULong(syncVarDirtyBits);
            if ((syncVarDirtyBits & 1UL) != 0UL) { writer.WriteBool(_hostHasHB); }
            if ((syncVarDirtyBits & 2UL) != 0UL) { writer.WriteString(_skin); }
            if ((syncVarDirtyBits & 4UL) != 0UL) { writer.WriteString(_eyes); }
            if ((syncVarDirtyBits & 8UL) != 0UL) { writer.WriteString(_mouth); }
            if ((syncVarDirtyBits & 16UL) != 0UL) { writer.WriteString(_hair); }
        }

        protected override void DeserializeSyncVars(NetworkReader reader, bool initialState)
        {
            base.DeserializeSyncVars(reader, initialState);
            // Reads must follow the exact order SerializeSyncVars writes; reordering either side
            // shifts every later field.
            if (initialState)
            {
                GeneratedSyncVarDeserialize(ref _hostHasHB, null, reader.ReadBool());
                GeneratedSyncVarDeserialize(ref _skin, _Mirror_SyncVarHookDelegate__skin, reader.ReadString());
                GeneratedSyncVarDeserialize(ref _eyes, _Mirror_SyncVarHookDelegate__eyes, reader.ReadString());
                GeneratedSyncVarDeserialize(ref _mouth, _Mirror_SyncVarHookDelegate__mouth, reader.ReadString());
                GeneratedSyncVarDeserialize(ref _hair, _Mirror_SyncVarHookDelegate__hair, reader.ReadString());
                return;
            }
            // For mask 20 this reads eyes then hair and leaves the other fields untouched.
            long num = (long)reader.ReadVarULong();
            if ((num & 1L) != 0L) { GeneratedSyncVarDeserialize(ref _hostHasHB, null, reader.ReadBool()); }
            if ((num & 2L) != 0L) { GeneratedSyncVarDeserialize(ref _skin, _Mirror_SyncVarHookDelegate__skin, reader.ReadString()); }
            if ((num & 4L) != 0L) { GeneratedSyncVarDeserialize(ref _eyes, _Mirror_SyncVarHookDelegate__eyes, reader.ReadString()); }
            if ((num & 8L) != 0L) { GeneratedSyncVarDeserialize(ref _mouth, _Mirror_SyncVarHookDelegate__mouth, reader.ReadString()); }
            if ((num & 16L) != 0L) { GeneratedSyncVarDeserialize(ref _hair, _Mirror_SyncVarHookDelegate__hair, reader.ReadString()); }
        }

        [Command]
        internal void Cmd_SendPartMarkers(string skin, string eyes, string mouth, string hair)
        {
            if (!_hostHasHB) { return; }

            // On a host the server is local, so the user code runs directly and no message is
            // sent.
            if (base.isServer && base.isClient)
            {
                UserCode_Cmd_SendPartMarkers__String__String__String__String(skin, eyes, mouth, hair);
                return;
            }
            // The four strings go out in parameter order on channel 0, and the handler reads them
            // back in that order; the pooled writer is returned after sending.
            NetworkWriterPooled networkWriterPooled = NetworkWriterPool.Get();
            networkWriterPooled.WriteString(skin);
            networkWriterPooled.WriteString(eyes);
            networkWriterPooled.WriteString(mouth);
            networkWriterPooled.WriteString(hair);
            SendCommandInternal(_cmdFullName, _cmdHashCode, networkWriterPooled, 0, true);
            NetworkWriterPool.Return(networkWriterPooled);
        }

        protected static void InvokeUserCode_Cmd_SendPartMarkers__String__String__String__String(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            // Registered handler; it refuses to run unless a server is active.
            if (!NetworkServer.active)
            {
                HB.Log("Command Cmd_SendPartMarkers called on client.", HB.LogType.error);
                return;
            }
            // C# evaluates arguments left to right, so the four reads yield skin, eyes, mouth and
            // hair in the order they were written.
            if (obj is SyncVarTester syncVarTester)  { syncVarTester.UserCode_Cmd_SendPartMarkers__String__String__String__String(reader.ReadString(), reader.ReadString(), reader.ReadString(), reader.ReadString()); }
        }

        internal void UserCode_Cmd_SendPartMarkers__String__String__String__String(string skin, string eyes, string mouth, string hair)
        {
            // Assigning via the properties sets the dirty bits so the values go out on the next
            // sync, and on a host it also runs the hooks.
            Network_skin = skin;
            Network_eyes = eyes;
            Network_mouth = mouth;
            Network_hair = hair;
        }
    }
}
