/*
 * Tests for MeuProtocoloMumble that feed Opus packets straight into EncodedVoice, then check the
 * AoReceberAudioPCMUsuario event and the shared Client_Log.txt file. Valid packets must raise one
 * event per user, while empty or corrupt packets must raise none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Concentus.Enums;
using Concentus.Structs;
using MumbleClientGUI;
using MumbleSharp.Audio;
using Xunit;

public class Testes
{
    [Fact]
    public void DecodificaAVozDeCadaUsuario()
    {
        var protocolo = new MeuProtocoloMumble();
        var recebidos = new List<(uint, int)>();
        protocolo.AoReceberAudioPCMUsuario += (usuario, pcm) => recebidos.Add((usuario, pcm.Length));
        var encoder = new OpusEncoder(48000, 1, OpusApplication.OPUS_APPLICATION_VOIP);
        short[] tom = new short[960];
        for (int i = 0; i < tom.Length; i++) tom[i] = (short)(8000 * Math.Sin(i / 20.0));
        byte[] pacote = new byte[1275];
        int tamanho = encoder.Encode(tom, 0, tom.Length, pacote, 0, pacote.Length);
        foreach (uint usuario in new uint[] { 7, 9 })
            protocolo.EncodedVoice(pacote[..tamanho], usuario, 0, new DummyCodec(), SpeechTarget.Normal);
        protocolo.EncodedVoice(new byte[0], 7, 1, new DummyCodec(), SpeechTarget.Normal);
        // 960 mono samples of 16-bit PCM are 1920 bytes. The empty packet for user 7 must add no
        // entry.
        Assert.Equal(new[] { (7u, 1920), (9u, 1920) }, recebidos);
    }

    [Fact]
    public void PacoteCorrompidoVaiParaOLog()
    {
        var protocolo = new MeuProtocoloMumble();
        int chamadas = 0;
        protocolo.AoReceberAudioPCMUsuario += (usuario, pcm) => chamadas++;
        protocolo.EncodedVoice(new byte[] { 0xFF, 0xFF, 0xFF }, 5, 0, new DummyCodec(), SpeechTarget.Normal);
        // A fresh GUID marks this run, so the regex can only match an error line written just
        // before this test's own INFO line.
        string marca = Guid.NewGuid().ToString();
        Logger.Info(marca);
        string log = File.ReadAllText("Client_Log.txt");
        Assert.Equal(0, chamadas);
        Assert.Matches(@"\[ERRO\] \[OPUS INDEPENDENTE\] Erro ao decodificar: .+\r?\n\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}\] \[INFO\] " + marca + "\r?\n", log);
    }
}
