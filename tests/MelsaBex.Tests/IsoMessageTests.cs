using iso8583;

namespace MelsaBex.Tests;

public class IsoMessageTests
{
    [Fact]
    public void PackThenParseGivesBackEveryField()
    {
        var sent = new isoMessage();
        sent.setFieldValue(0, "0200");
        sent.setFieldValue(3, "210000");
        sent.setFieldValue(4, "1250");
        sent.setFieldValue(41, "123");
        sent.setFieldValue(44, "000042");
        sent.setFieldValue(63, "loterias|1|PT\nmensagens|54|OK\n");
        var wire = sent.packForTransmission();
        Assert.Equal(wire.Length - 2, wire[0] << 8 | wire[1]);

        var received = new isoMessage();
        Assert.True(received.Parse(wire.Skip(2).Concat(new byte[20]).ToArray()));
        Assert.Equal("0200", received.getFieldValue(0));
        Assert.Equal("210000", received.getFieldValue(3));
        Assert.Equal("000000001250", received.getFieldValue(4));
        Assert.Equal("123     ", received.getFieldValue(41));
        Assert.Equal("000042", received.getFieldValue(44));
        Assert.Equal("loterias|1|PT\nmensagens|54|OK\n", received.getFieldValue(63));
        Assert.Equal("", received.getFieldValue(39));
    }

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
