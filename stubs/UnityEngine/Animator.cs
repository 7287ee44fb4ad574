// Stand-in for UnityEngine.Animator (AnimationModule): keeps parameters, layer weights, speed and states; nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public int shortNameHash { get; internal set; }
        public bool IsName(string name) => Animator.StringToHash(name) == shortNameHash || Animator.StringToHash(name) == fullPathHash;
    }

    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<int, object> _params = new();
        private readonly Dictionary<int, float> _layerWeights = new();
        private readonly Dictionary<int, int> _states = new();

        public float speed { get; set; } = 1f;

        /// <summary>A stable hash of a name (CRC-32, as Unity uses).</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            return (int)~crc;
        }

        public void SetBool(string name, bool value) => _params[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => _params[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => _params.TryGetValue(id, out object? v) && v is true;
        public void SetFloat(string name, float value) => _params[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => _params[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => _params.TryGetValue(id, out object? v) && v is float f ? f : 0f;

        public void SetLayerWeight(int layerIndex, float weight) => _layerWeights[layerIndex] = weight;
        public float GetLayerWeight(int layerIndex) => _layerWeights.TryGetValue(layerIndex, out float w) ? w : layerIndex == 0 ? 1f : 0f;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => _states[layer < 0 ? 0 : layer] = stateNameHash;
        /// <summary>
        /// The transition time is ignored and the state switches at once, where Unity blends over
        /// the given duration.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1) => Play(StringToHash(stateName), layer);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1) => Play(stateHashName, layer);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            int h = _states.TryGetValue(layerIndex, out int s) ? s : 0;
            // Both hashes are the hash passed to Play, so after Play("Base Layer.Idle")
            // IsName("Idle") is false here, while Unity would match the short name.
            return new AnimatorStateInfo { fullPathHash = h, shortNameHash = h };
        }
    }
}
