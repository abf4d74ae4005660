// Stand-in da MumbleSharp (o NuGet não a serve): só os membros que src/Logger.cs usa.
// A conexão com o servidor Mumble não é reconstruída; quem chama EncodedVoice é o programa.
using System;
using System.Collections.Generic;

namespace MumbleSharp.Audio
{
    public enum SpeechTarget { Normal }
}

namespace MumbleSharp.Audio.Codecs
{
    public interface IVoiceCodec
    {
        byte[] Decode(byte[] encodedData);
        byte[] Encode(ArraySegment<byte> pcm);
        IEnumerable<int> PermittedEncodingFrameSizes { get; }
    }
}

namespace MumbleSharp
{
    public class BasicMumbleProtocol
    {
        public BasicMumbleProtocol(int sampleRate, int sampleBits, int channels, int frameSize) { }

        public virtual void EncodedVoice(byte[] data, uint userId, long sequence, Audio.Codecs.IVoiceCodec codec, Audio.SpeechTarget target) { }
    }
}
