/*
 * Float packet sent as raw bytes: V holds type, sender net ID and recipient (-1 for everyone),
 * then payload. Serialize copies each float's four bytes in platform byte order. Deserialize
 * reverses this and drops trailing bytes past a multiple of four.
 */
using CodeTalker.Packets;
using System;
using System.Collections.Generic;

namespace Homebrewery
{
    internal sealed class BF : BinaryPacketBase
    {
        public float[] V { get; set; } = [];
        public override string PacketSignature => "HB.BF";

        public BF() { }
        public BF(uint _netId) : this(0f, _netId) { } // HBHello
        public BF(float type, float sender, float[] values = null, float recipient = -1f)
        {
            List<float> packetValues = [type, sender, recipient];
            packetValues.AddRange(values ?? Array.Empty<float>());
            V = packetValues.ToArray();
        }

        public override void Deserialize(byte[] data)
        {
            V = new float[data.Length / 4];
            Buffer.BlockCopy(data, 0, V, 0, V.Length * 4);
        }

        public override byte[] Serialize()
        {
            byte[] data = new byte[V.Length * 4];
            Buffer.BlockCopy(V, 0, data, 0, data.Length);

            return data;
        }
    }
}
