// Exemplo: faz o papel da conexão da MumbleSharp, entregando pacotes de voz ao protocolo
using System;
using System.IO;
using Concentus.Enums;
using Concentus.Structs;
using MumbleClientGUI;
using MumbleSharp.Audio;

var protocolo = new MeuProtocoloMumble();
protocolo.AoReceberAudioPCMUsuario += (usuario, pcm) => Console.WriteLine($"Usuário {usuario}: {pcm.Length} bytes de PCM");

// Um tom de 440 Hz, 960 amostras (20 ms a 48000 Hz, mono)
var encoder = new OpusEncoder(48000, 1, OpusApplication.OPUS_APPLICATION_VOIP);
short[] tom = new short[960];
// Peak 8000 keeps every sample well inside the short range; 440 Hz at 48000 Hz is about 109
// samples per cycle.
for (int i = 0; i < tom.Length; i++) tom[i] = (short)(8000 * Math.Sin(2 * Math.PI * 440 * i / 48000));
// 1275 bytes is the largest single Opus frame, so the buffer always fits one encoded frame.
byte[] pacote = new byte[1275];
int tamanho = encoder.Encode(tom, 0, tom.Length, pacote, 0, pacote.Length);

foreach (uint usuario in new uint[] { 1, 2 })
    protocolo.EncodedVoice(pacote[..tamanho], usuario, 0, new DummyCodec(), SpeechTarget.Normal);
// An empty packet gives no PCM event, as the tests show.
protocolo.EncodedVoice(new byte[0], 3, 0, new DummyCodec(), SpeechTarget.Normal);
protocolo.EncodedVoice(new byte[] { 0xFF, 0xFF, 0xFF }, 3, 0, new DummyCodec(), SpeechTarget.Normal);

Logger.Info("Exemplo terminado");
Console.Write(File.ReadAllText("Client_Log.txt"));
