/*
 * Puts a bare TcpListener on the host port in place of LotteryHost, so the terminal's requests get
 * replies built from themselves and then altered in one field. The check is that the terminal
 * refuses replies that do not match. Answer runs on a pool thread, records each request's
 * processing code, and ends when listener.Stop makes the blocked accept throw. The tests stop the
 * listener only after the device work, so replies.Result can return and prove a request was made.
 */
using System.Net;
using System.Net.Sockets;
using AndroidHost;
using iso8583;

namespace MelsaBex.Tests;

/// <summary>Replies that do not match the request: at set-up, and for a set-up terminal.</summary>
[Collection("device")]
public class SetUpRepliesTests
{
    [Fact]
    public void AReplyWithAnotherCodeNsuOrSerialIsRefusedAndTheTerminalStaysNotSetUp()
    {
        // Fields 3 (processing code), 11 (NSU) and 43 (serial number) each checked on their own.
        foreach (var (field, value) in new[] { (3, "990000"), (11, "990000"), (43, "ZZZZZZZZZZ") })
        {
            using var listener = new TcpListener(IPAddress.Loopback, LotteryHost.Port);
            listener.Start();
            var replies = Task.Run(() => Answer(listener, reply => reply.setFieldValue(field, value)));
            var dir = Repo.NewDataDir();
            using (var device = new AndroidDevice(dir))
            {
                // The set-up code is entered; after a mismatched reply the screen stays on the
                // set-up code page.
                var screen = device.KeyIn("123456");
                Assert.Contains("== InitialCodePage", screen);
            }
            listener.Stop();
            Assert.NotEmpty(replies.Result);
            // A new process on the same dir still opens on the set-up page, so nothing from the
            // refused reply was saved.
            using var again = new AndroidDevice(dir);
            Assert.Contains("== InitialCodePage", again.Screen());
        }
    }

    [Fact]
    public void AReplyForAnotherTerminalIsRefusedAndKeepsTheTerminalId()
    {
        AndroidDevice device;
        using (new LotteryHost())
            device = DeviceScreen.SetUp(Repo.NewDataDir());
        using (device)
        {
            device.KeyIn("1234");
            // The TerminalId saved at set-up; it must be unchanged after the reply that carries
            // another field 41.
            var terminal = new Model.ConfigModel().Get().TerminalId;
            using var listener = new TcpListener(IPAddress.Loopback, LotteryHost.Port);
            listener.Start();
            var replies = Task.Run(() => Answer(listener, reply => reply.setFieldValue(41, "99999999")));
            device.Tap("[button] RELATORIOS");
            device.Tap("[button] FOLHINHA");
            device.Tap("[button] CONCLUIR");
            // The copy count sends the leaf request; a reply for another terminal must not open
            // the print page.
            var screen = device.KeyIn("1");
            listener.Stop();
            Assert.NotEmpty(replies.Result);
            Assert.DoesNotContain("== ImprimirPage", screen);
            Assert.Equal(terminal, new Model.ConfigModel().Get().TerminalId);
        }
    }

    /// <summary>Answers each request as a host would (fields 3, 11, 41, 42 and 43 echoed), then changed.</summary>
    static List<string> Answer(TcpListener listener, Action<isoMessage> change)
    {
        var seen = new List<string>();
        try
        {
            while (true)
            {
                using var client = listener.AcceptTcpClient();
                var stream = client.GetStream();
                // A two-byte big-endian length comes before each message: 0x01 0x2C means 300 body
                // bytes.
                var head = new byte[2];
                stream.ReadExactly(head);
                var body = new byte[head[0] << 8 | head[1]];
                stream.ReadExactly(body);
                var request = new isoMessage();
                Assert.True(request.Parse(body));
                seen.Add(request.getFieldValue(3));
                var reply = new isoMessage();
                // The reply type is the request type plus 10, for example 0200 becomes 0210 and
                // 0500 becomes 0510.
                reply.setFieldValue(0, (int.Parse(request.getFieldValue(0)) + 10).ToString("D4"));
                foreach (var field in new[] { 3, 11, 41, 42, 43 })
                    reply.setFieldValue(field, request.getFieldValue(field));
                reply.setFieldValue(39, "00");
                reply.setFieldValue(63, "footer|X\n");
                // The change is applied last, so it overrides the echoed fields; field 41 or 43
                // set here no longer matches the request.
                change(reply);
                stream.Write(reply.packForTransmission());
            }
        }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
        // Reached once Stop makes AcceptTcpClient throw; the caught exception ends the loop and
        // the codes seen so far are returned.
        return seen;
    }
}
