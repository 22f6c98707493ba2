using MelsaBex.Config;
using MelsaBex.Resources.Strings;
using MelsaBex.Services;
using MelsaBex.Shared;
using MelsaBex.ViewModel.KeyBoards;
using iso8583;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;

namespace MelsaBex.Buffer;

public class BufferSender
{
    protected string ISOMessageError = string.Empty;

    /// <summary>
    /// Fills the fields shared by outgoing messages; trnType picks which optional fields are set.
    /// </summary>
    public void SetDefaultBits(isoMessage message, int trnType)
    {
        string strNSUHost;
        string coin = string.Empty;

        // Field 7 uses local device time, not UTC.
        message.setFieldValue(7, DateTime.Now.ToString("MMddHHmmss"));

        if (trnType == 6 || trnType == 1 || trnType == 2 || trnType == 9 || trnType == 15 
            || trnType == 10 || trnType == 19 || trnType == 11)
        {
            message.setFieldValue(12, DateTime.Now.ToString("HHmmss"));
            message.setFieldValue(13, DateTime.Now.ToString("MMdd"));
        }

        switch (trnType)
        {
            case 1:
            case 9:
            case 10:
            case 11:
            case 12:
            case 13:
            case 15:
            case 19: NSUHOST();break;
        }

        void NSUHOST()
        {
            // A null or empty stored NSUHost leaves field 38 unset; a non-numeric value makes
            // int.Parse throw.
            strNSUHost = JsonConvert.DeserializeObject<PuleTempStored>(DependencyService.Get<IFileConfigManager>().GetLastPoule())?.NSUHost;

            if (!string.IsNullOrEmpty(strNSUHost))
            {
                int num = int.Parse(strNSUHost);
                // Zero-padded to field 38's length: NSUHost "42" with a 6-digit field gives
                // "000042".
                Shared.frame.MessageSend.setFieldValue(38, num.ToString("D" + Shared.frame.MessageSend.getFieldLength(38)));
            }
        }

        if (Shared.frame.config.TerminalId != null)
        {
            message.setFieldValue(41, Shared.frame.config.TerminalId.PadLeft(message.getFieldLength(41), '0'));
        }

        if (trnType == 18)
        {
            if (Shared.frame.config.Collector && Shared.frame.config.CashReadSellerCode)
            {
                // For type 18, collector terminals that read the seller code send the typed seller
                // text instead of IdentCode.
                message.setFieldValue(42, ValorCaixaViewModel.vendText.PadLeft(message.getFieldLength(42), '0'));
            }
            else if (Shared.frame.config.IdentCode != null)
            {
                message.setFieldValue(42, Shared.frame.config.IdentCode.PadLeft(message.getFieldLength(42), '0'));
            }
        }
        else if (Shared.frame.config.IdentCode != null)
        {
            message.setFieldValue(42, Shared.frame.config.IdentCode.PadLeft(message.getFieldLength(42), '0'));
        }

        //set sn do terminal
        message.setFieldValue(43, DependencyService.Get<IDeviceInfoService>().GetSerialN());

        coin = DependencyService.Get<IDeviceInfoService>().GetVersion().Replace(".", string.Empty);
        // Version "1.2.3" becomes "123", then "1230", padded to "000001230"; PadLeft never
        // truncates longer values.
        message.setFieldValue(60, (coin + "0").PadLeft(9, '0'));
    }

    public bool SuccessfulBit39Message(isoMessage messageRec)
    {
        string code = messageRec.getFieldValue(39);

        // Needs field 3 to hold at least five characters, or indexing throws.
        if (messageRec.getFieldValue(3)[4] != '0')
            Services.Connection.SocketConnection.FORCE_OPERATION_AUX = messageRec.getFieldValue(3)[4];

        LogMessages.WriteInfo(DebugMessages.Process_End + " | Bit39: " + code);

        if (code != "00")
        {
            // A non-numeric code makes int.Parse throw.
            string? reqError = App.msgErr.GetValueOrDefault(int.Parse(code));
            string? defaultError = App.msgErr.GetValueOrDefault(App.ErrEnumOf(App.ErrMSGS.ERR));
            // Only the fallback text gets the code suffix, e.g. "<default> (51)".
            string msgError = reqError ?? defaultError + " (" + code + ")";

            DependencyService.Get<IUserDialogs>().SnackbarShow(msgError, 3, 0);
            return false;
        }

        return true;
    }

}
