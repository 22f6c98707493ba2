using System.Net;
using System.Net.Sockets;
using AndroidHost;
using iso8583;

namespace MelsaBex.Tests;

/// <summary>The set-up against a host whose replies do not match the request.</summary>
[Collection("device")]
public class SetUpRepliesTests
{
    [Fact]
    public void AReplyWithAnotherNsuIsRefusedAndTheTerminalStaysNotSetUp()
    {
        var listener = new TcpListener(IPAddress.Loopback, LotteryHost.Port);
        listener.Start();
        var replies = Task.Run(() => AnswerWithField11(listener, "990000"));
        var dir = Repo.NewDataDir();
        using (var device = new AndroidDevice(dir))
        {
            var screen = device.KeyIn("123456");
            Assert.Contains("== InitialCodePage", screen);
        }
        listener.Stop();
        Assert.NotEmpty(replies.Result);
        using var again = new AndroidDevice(dir);
        Assert.Contains("== InitialCodePage", again.Screen());
    }

    /// <summary>Answers each request as a host would, but with field 11 set to another value.</summary>
    static List<string> AnswerWithField11(TcpListener listener, string nsu)
    {
        var seen = new List<string>();
        try
        {
            while (true)
            {
                using var client = listener.AcceptTcpClient();
                var stream = client.GetStream();
                var head = new byte[2];
                stream.ReadExactly(head);
                var body = new byte[head[0] << 8 | head[1]];
                stream.ReadExactly(body);
                var request = new isoMessage();
                Assert.True(request.Parse(body));
                seen.Add(request.getFieldValue(3));
                var reply = new isoMessage();
                reply.setFieldValue(0, (int.Parse(request.getFieldValue(0)) + 10).ToString("D4"));
                reply.setFieldValue(3, request.getFieldValue(3));
                reply.setFieldValue(11, nsu);
                reply.setFieldValue(39, "00");
                reply.setFieldValue(43, request.getFieldValue(43));
                reply.setFieldValue(63, "footer|X\n");
                stream.Write(reply.packForTransmission());
            }
        }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
        return seen;
    }
}
