/*
 * Writes timestamped log lines to a text file and turns incoming Mumble voice packets into PCM.
 * The stub codec returns empty arrays for both encode and decode. The protocol subclass first
 * passes each voice packet to the base class, then decodes the same bytes itself with an Opus
 * decoder kept per user id. It raises an event with the user id and 16-bit PCM bytes, and logs any
 * decode failure through the logger.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using MumbleSharp.Audio;
using MumbleSharp.Audio.Codecs;
using Concentus;
using Concentus.Structs;

namespace MumbleClientGUI
{
    public static class Logger
    {
        private static readonly string LogFile = "Client_Log.txt";
        private static readonly object _lock = new object();

        public static void Info(string message) => Escrever("INFO", message);
        public static void Erro(string message) => Escrever("ERRO", message);

        public static void Debug(string message) => Escrever("DEBUG", message);

        private static void Escrever(string level, string message)
        {
            try
            {
                // Serializes appends from concurrent callers so that lines from different threads
                // do not interleave.
                lock (_lock)
                {
                    // The relative file name resolves against the process's current working
                    // directory.
                    File.AppendAllText(LogFile, $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] [{level}] {message}{Environment.NewLine}");
                }
            }
            catch { /* Silencia erros de escrita para não crashar o app */ }
        }
    }

    // Codec "Falso" para passar pelo Handshake
    public class DummyCodec : IVoiceCodec
    {
        public byte[] Decode(byte[] encodedData) => new byte[0];
        public byte[] Encode(ArraySegment<byte> pcm) => new byte[0];
        public IEnumerable<int> PermittedEncodingFrameSizes => new[] { 480, 960, 1920, 2880 };
        public void Destroy() { }
    }

    // O Protocolo que faz a leitura na Mão
    public class MeuProtocoloMumble : MumbleSharp.BasicMumbleProtocol
    {
        // Funcao para repassar a voz de cada usuário para dentro do programa
        public event Action<uint, byte[]> AoReceberAudioPCMUsuario;

        private Dictionary<uint, OpusDecoder> _decoders = new Dictionary<uint, OpusDecoder>();

        public MeuProtocoloMumble() : base(48000, 16, 1, 960)
        {
        }

        public override void EncodedVoice(byte[] data, uint userId, long sequence, IVoiceCodec codec, SpeechTarget target)
        {
            // Swallows exceptions from the base handling so that the independent decoding below
            // still runs.
            try { base.EncodedVoice(data, userId, sequence, codec, target); } catch { }

            try
            {
                if (data == null || data.Length == 0) return;

                // One decoder per user keeps that user's Opus state across packets; a decoder is
                // created the first time a user id is seen.
                if (!_decoders.TryGetValue(userId, out var decoder))
                {
                    decoder = new OpusDecoder(48000, 1);
                    _decoders[userId] = decoder;
                }

                // 5760 samples is 120 ms at 48 kHz mono, the longest Opus frame.
                short[] pcmBuffer = new short[5760];
                int amostrasDecodificadas = decoder.Decode(data, 0, data.Length, pcmBuffer, 0, pcmBuffer.Length, false);

                if (amostrasDecodificadas > 0)
                {
                    // Uses two bytes per 16-bit sample, so 960 samples give 1920 bytes.
                    byte[] bytesPCM = new byte[amostrasDecodificadas * 2];
                    Buffer.BlockCopy(pcmBuffer, 0, bytesPCM, 0, bytesPCM.Length);
                    AoReceberAudioPCMUsuario?.Invoke(userId, bytesPCM);
                }
            }
            catch (Exception ex)
            {
                Logger.Erro($"[OPUS INDEPENDENTE] Erro ao decodificar: {ex.Message}");
            }
        }
    }
}
