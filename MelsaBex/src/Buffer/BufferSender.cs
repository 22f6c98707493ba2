/*
 * Prepares outgoing ISO 8583 messages and checks their replies. SetDefaultBits fills the fields
 * shared by requests: transmission time, local time and date for some types, the host NSU from the
 * last stored poule for init and report types, terminal and merchant identifiers, the device
 * serial and the app version. SuccessfulBit39Message reads a reply's processing and response codes
 * and shows an error snackbar on failure.
 */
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

    public void SetDefaultBits(isoMessage message, int trnType)
    {
        string strNSUHost;
        string version = string.Empty;

        // Field 7 gets the current local time as month, day, hour, minute and second for every
        // transaction type.
        message.setFieldValue(7, DateTime.Now.ToString("MMddHHmmss"));

        // Only these types carry local time (12) and date (13); the other types leave those fields
        // as they are.
        if (trnType == (int)frame.TrnTypeEnum.TRN_TYPE_REPEAT_SALE || trnType == (int)frame.TrnTypeEnum.TRN_TYPE_INIT || trnType == (int)frame.TrnTypeEnum.TRN_TYPE_INIT_COLLECTOR
            || trnType == (int)frame.TrnTypeEnum.TRN_TYPE_REPORT_RESULTS || trnType == (int)frame.TrnTypeEnum.TRN_TYPE_REPORT_WINNERS
            || trnType == (int)frame.TrnTypeEnum.TRN_TYPE_REPORT_FULL_TRANS || trnType == (int)frame.TrnTypeEnum.TRN_TYPE_REPORT_GENERAL_TRANS || trnType == (int)frame.TrnTypeEnum.TRN_TYPE_REPORT_LEAF)
        {
            message.setFieldValue(12, DateTime.Now.ToString("HHmmss"));
            message.setFieldValue(13, DateTime.Now.ToString("MMdd"));
        }

        switch (trnType)
        {
            case (int)frame.TrnTypeEnum.TRN_TYPE_INIT:
            case (int)frame.TrnTypeEnum.TRN_TYPE_REPORT_RESULTS:
            case (int)frame.TrnTypeEnum.TRN_TYPE_REPORT_FULL_TRANS:
            case (int)frame.TrnTypeEnum.TRN_TYPE_REPORT_LEAF:
            case (int)frame.TrnTypeEnum.TRN_TYPE_REPORT_SETTLE:
            case (int)frame.TrnTypeEnum.TRN_TYPE_PARTIAL_RESUME:
            case (int)frame.TrnTypeEnum.TRN_TYPE_REPORT_WINNERS:
            case (int)frame.TrnTypeEnum.TRN_TYPE_REPORT_GENERAL_TRANS: NSUHOST();break;
        }

        // C# lets this local function be called from the switch above its declaration. Field 38 is
        // written on Shared.frame.MessageSend, not on the message argument.
        void NSUHOST()
        {
            strNSUHost = JsonConvert.DeserializeObject<PuleTempStored>(DependencyService.Get<IFileConfigManager>().GetLastPoule())?.NSUHost;

            if (!string.IsNullOrEmpty(strNSUHost))
            {
                // The stored NSU is parsed and zero-padded to field 38's length, so "42" with
                // length 6 becomes "000042".
                int num = int.Parse(strNSUHost);
                Shared.frame.MessageSend.setFieldValue(38, num.ToString("D" + Shared.frame.MessageSend.getFieldLength(38)));
            }
        }

        if (Shared.frame.config.TerminalId != null)
        {
            // PadLeft only pads, so a TerminalId longer than the field passes through unchanged.
            message.setFieldValue(41, Shared.frame.config.TerminalId.PadLeft(message.getFieldLength(41), '0'));
        }

        if (trnType == (int)frame.TrnTypeEnum.TRN_TYPE_RELEASE_CASH)
        {
            if (Shared.frame.config.Collector && Shared.frame.config.CashReadSellerCode)
            {
                // For a cash release, collector terminals that read the seller code send the typed seller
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

        version = DependencyService.Get<IDeviceInfoService>().GetVersion().Replace(".", string.Empty);
        // Dots are removed and a "0" is appended before padding to nine digits, so version "1.2.3"
        // gives "000001230".
        message.setFieldValue(60, (version + "0").PadLeft(9, '0'));
    }

    public bool SuccessfulBit39Message(isoMessage messageRec)
    {
        string code = messageRec.getFieldValue(39);

        // When the fifth character of the processing code (field 3) is not '0', it is stored in a
        // static field on SocketConnection.
        if (messageRec.getFieldValue(3)[4] != '0')
            Services.Connection.SocketConnection.FORCE_OPERATION_AUX = messageRec.getFieldValue(3)[4];

        LogMessages.WriteInfo(DebugMessages.Process_End + " | Bit39: " + code);

        if (code != "00")
        {
            string? reqError = App.msgErr.GetValueOrDefault(int.Parse(code));
            string? defaultError = App.msgErr.GetValueOrDefault(App.ErrEnumOf(App.ErrMSGS.ERR));
            // Since + binds tighter than ??, the code is appended only to the fallback text: an
            // unmapped "51" gives the generic error plus " (51)".
            string msgError = reqError ?? defaultError + " (" + code + ")";

            DependencyService.Get<IUserDialogs>().SnackbarShow(msgError, 3, 0);
            // Any code other than "00" counts as failure once the snackbar has been shown.
            return false;
        }

        return true;
    }

}
