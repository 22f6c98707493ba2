/*
 * Packs an 0810 message with a 300-character field 63, drops its first two bytes and its tail, and
 * expects Parse to return false.
 */
using iso8583;

namespace MelsaBex.Tests;

public class IsoMessageTests
{
    [Fact]
    public void ParseRefusesACutMessageWithoutThrowing()
    {
        var sent = new isoMessage();
        sent.setFieldValue(0, "0810");
        sent.setFieldValue(63, new string('x', 300));
        var wire = sent.packForTransmission();
        Assert.False(new isoMessage().Parse(wire.Skip(2).Take(wire.Length - 100).ToArray()));
    }
}
