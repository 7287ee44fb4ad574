// Stand-in for Mirror's NetworkIdentity, NetworkBehaviour, NetworkClient, NetworkServer and attributes, on one machine.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mirror
{
    public sealed class NetworkIdentity : MonoBehaviour
    {
        private static uint _nextNetId;

        /// <summary>Given on Awake when nobody set one before; unique in the session.</summary>
        public uint netId { get; set; }
        public bool isLocalPlayer { get; set; }
        /// <summary>
        /// Both flags start true, so every object acts as host from the start; in Mirror they stay
        /// false until the object is spawned on a server or client.
        /// </summary>
        public bool isServer { get; set; } = true;
        public bool isClient { get; set; } = true;
        public bool isOwned { get; set; }
        public bool isServerOnly => isServer && !isClient;
        public bool isClientOnly => isClient && !isServer;
        public NetworkConnectionToClient? connectionToClient { get; set; }
        public NetworkConnection? connectionToServer { get; set; }

        private void Awake()
        {
            // Mirror gives netId when the server spawns the object; here each identity takes the
            // next value of a session counter on Awake, so the first one gets 1.
            if (netId == 0) netId = ++_nextNetId;
        }
    }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        private NetworkIdentity? _netIdentity;

        /// <summary>
        /// Unlike Mirror, whose getter only looks the identity up, this one adds a NetworkIdentity
        /// to the object when none is found.
        /// </summary>
        public NetworkIdentity netIdentity => _netIdentity ? _netIdentity! : (_netIdentity = GetComponent<NetworkIdentity>() ?? gameObject.AddComponent<NetworkIdentity>());
        public uint netId => netIdentity.netId;
        public bool isLocalPlayer => netIdentity.isLocalPlayer;
        public bool isServer => netIdentity.isServer;
        public bool isClient => netIdentity.isClient;
        public bool isOwned => netIdentity.isOwned || netIdentity.isLocalPlayer;
        public bool authority => isOwned;
        public bool isServerOnly => isServer && !isClient;
        public bool isClientOnly => isClient && !isServer;
        public NetworkConnectionToClient? connectionToClient => netIdentity.connectionToClient;
        public NetworkConnection? connectionToServer => netIdentity.connectionToServer;

        public float syncInterval = 0.1f;
        public ulong syncVarDirtyBits { get; set; }

        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStopLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnStopAuthority() { }

        public void SetSyncVarDirtyBit(ulong dirtyBit) => syncVarDirtyBits |= dirtyBit;

        /// <summary>What a woven SyncVar setter does: a changed value is stored, marked dirty and its hook called on the host.</summary>
        public void GeneratedSyncVarSetter<T>(T value, ref T field, ulong dirtyBit, Action<T, T>? OnChanged)
        {
            if (EqualityComparer<T>.Default.Equals(value, field)) return;
            T oldValue = field;
            field = value;
            SetSyncVarDirtyBit(dirtyBit);
            // Mirror also keeps a per-bit hook guard, so a hook that sets the same SyncVar again
            // does not call itself; this stub has no guard.
            if (OnChanged != null && NetworkServer.activeHost) OnChanged(oldValue, value);
        }
        /// <summary>What woven deserialisation does: the value is stored and the hook called if it changed.</summary>
        public void GeneratedSyncVarDeserialize<T>(ref T field, Action<T, T>? OnChanged, T value)
        {
            T previous = field;
            field = value;
            if (OnChanged != null && !EqualityComparer<T>.Default.Equals(previous, field)) OnChanged(previous, field);
        }

        protected virtual void SerializeSyncVars(NetworkWriter writer, bool initialState) { }
        protected virtual void DeserializeSyncVars(NetworkReader reader, bool initialState) { }
        public void OnSerialize(NetworkWriter writer, bool initialState) => SerializeSyncVars(writer, initialState);
        public void OnDeserialize(NetworkReader reader, bool initialState) => DeserializeSyncVars(reader, initialState);

        /// <summary>Sends a command to the server, which is this machine: the registered handler runs at once.</summary>
        protected void SendCommandInternal(string functionFullName, int functionHashCode, NetworkWriter writer, int channelId, bool requiresAuthority = true)
        {
            if (requiresAuthority && !isOwned) { Debug.LogWarning($"Command {functionFullName} called on {name} without authority."); return; }
            RemoteCalls.RemoteProcedureCalls.Invoke(functionHashCode, this, new NetworkReader(writer.ToArray()), connectionToClient);
        }
        public bool IsDirty() => syncVarDirtyBits != 0;
        public void ClearAllDirtyBits() => syncVarDirtyBits = 0;
    }

    public abstract class NetworkConnection
    {
        public int connectionId { get; set; }
        public bool isReady { get; set; } = true;
        public NetworkIdentity? identity { get; set; }
        public virtual string address => "localhost";
        /// <summary>
        /// Only marks the connection not ready; Mirror's Disconnect also closes the transport
        /// connection.
        /// </summary>
        public void Disconnect() { isReady = false; }
    }
    public class NetworkConnectionToClient : NetworkConnection
    {
        public NetworkConnectionToClient(int networkConnectionId) { connectionId = networkConnectionId; }
    }
    public class NetworkConnectionToServer : NetworkConnection { }

    public static class NetworkClient
    {
        public static bool active { get; set; } = true;
        public static bool isConnected => active;
        public static NetworkIdentity? localPlayer { get; set; }
        public static NetworkConnection? connection { get; set; }
        public static bool ready => active;
    }

    public static class NetworkServer
    {
        public static bool active { get; set; } = true;
        public static bool activeHost => active && NetworkClient.active;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SyncVarAttribute : PropertyAttribute
    {
        public string? hook;
    }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandAttribute : Attribute
    {
        public int channel = 0;
        public bool requiresAuthority = true;
    }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ClientRpcAttribute : Attribute
    {
        public int channel = 0;
        public bool includeOwner = true;
    }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class TargetRpcAttribute : Attribute { public int channel = 0; }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ServerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ClientAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ServerCallbackAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ClientCallbackAttribute : Attribute { }
}
