/*
 * Builds, sends and checks the ISO 8583 exchanges for each terminal transaction type. TrnInit
 * drives a loop. FrameStepCommSend fills the shared MessageSend for the type, sends it through
 * SocketConnection and stores the reply in the shared MessageRec. FrameStepCommReceive checks the
 * reply against what was sent and appends field 63 to Buffer, and each accepted reply also goes to
 * table.TableBufferBit63. The loop repeats while the host's processing code ends in '1', and
 * IsFirstLoop and isFirstSend make later sends of the same transaction ask for the next part.
 * Buffer, MessageSend, MessageRec and config are static, so every frame instance shares them.
 */
using MelsaBex.Config;
using MelsaBex.DAO;
using MelsaBex.Model;
using MelsaBex.Services;
using MelsaBex.Services.Connection;
using MelsaBex.ViewModel;
using MelsaBex.ViewModel.KeyBoards;
using iso8583;
using System.Text;
using static MelsaBex.App;
using static MelsaBex.ViewModel.KeyBoards.ValorCaixaViewModel;
using static MelsaBex.ViewModel.RelatoriosButtonsViewModel;

namespace MelsaBex.Shared
{
    /// <summary>
    /// One frame runs one transaction at a time and is disposable. Instance state (IsFirstLoop,
    /// isFirstSend, table, poule) belongs to that run, while the static members are shared by all
    /// frames and outlive any one of them.
    /// </summary>
    class frame: IDisposable
    {
        /// <summary>
        /// Used only to restore the local database from its backup when TrnInit fails with an
        /// exception.
        /// </summary>
        private LocalDatabaseAccess DAO = new LocalDatabaseAccess();
        /// <summary>
        /// Loaded once for the type. SStepFinishOperation and SCheckFrameConsistency change and
        /// save this same object, so later frames see the new values.
        /// </summary>
        public static ConfigModel config = new ConfigModel().Get();
        protected Table table = new Table();
        private PuleTempStored poule = new PuleTempStored();
        /// <summary>
        /// Field 63 text gathered across the parts of one transaction. TrnInit empties it before
        /// the first send, and SStepProcessResponseData appends to it.
        /// </summary>
        public static string Buffer { get; set; }
        /// <summary>
        /// Points at the send message taken after MsgISOs.Init in each FrameStepCommSend;
        /// SCheckFrameConsistency compares the reply against its fields.
        /// </summary>
        public static isoMessage MessageSend;
        /// <summary>
        /// Replaced by the reply of every SendMessage call; the loop in TrnInit and all the
        /// consistency checks read it.
        /// </summary>
        public static isoMessage MessageRec = AppISO8583._iso8583;

        /// <summary>
        /// True before the first reply of a transaction. FrameStepCommReceive clears it after each
        /// accepted reply, and FrameStepCommSend then ends the processing code in '1' for INIT,
        /// INIT_COLLECTOR, the paged reports and REPEAT_SALE. TrnInit sets it back to true when it
        /// finishes, or when it fails with an exception.
        /// </summary>
        public bool IsFirstLoop = true;

        /// <summary>
        /// Only SALE uses this. The first send carries the start of the bets and sets it false, so
        /// every later send of this frame carries the rest; it stays false for the rest of the
        /// frame's life.
        /// </summary>
        public bool isFirstSend = true;

        /// <summary>
        /// Built by InitTrnList, which replaces it on every call; Dispose clears it.
        /// </summary>
        static List<(TrnTypeEnum, string, string)> frameList;
        /// <summary>
        /// Second result of SendMessage, kept so FrameStepCommSend can return false when
        /// SendMessage reports false.
        /// </summary>
        private bool status;

        /// <summary>
        /// Each value is cast to int before it goes to the send, receive and Table steps, which
        /// compare it against int casts of these same members.
        /// </summary>
        public enum TrnTypeEnum
        {
            TRN_TYPE_UNDEFINED = 0,
            TRN_TYPE_INIT = 1,
            TRN_TYPE_INIT_COLLECTOR = 2,
            TRN_TYPE_OPEN = 3,
            TRN_TYPE_SETTLE = 4,
            TRN_TYPE_SALE = 5,
            TRN_TYPE_REPEAT_SALE = 6,
            TRN_TYPE_SALE_CONFIRM = 7,
            TRN_TYPE_CANCEL = 8,
            TRN_TYPE_REPORT_RESULTS = 9,
            TRN_TYPE_REPORT_FULL_TRANS = 10,
            TRN_TYPE_REPORT_LEAF = 11,
            TRN_TYPE_REPORT_SETTLE = 12,
            TRN_TYPE_PARTIAL_RESUME = 13,
            TRN_TYPE_EXTRACT = 14,
            TRN_TYPE_REPORT_WINNERS = 15,
            TRN_TYPE_REVERSAL = 16,
            TRN_TYPE_REL_TOTAIS = 17,
            TRN_TYPE_RELEASE_CASH = 18,
            TRN_TYPE_REPORT_GENERAL_TRANS = 19,
            TRN_TYPE_RECEIVING_LIST = 20,
            TRN_TYPE_ACTIVATE_CARD = 21,
            TRN_TYPE_RECHARGE_CARD = 22,
            TRN_TYPE_DISCHARGE_CARD = 23,
            TRN_TYPE_CHANGE_PASS_CARD = 24
        }

        /// <summary>
        /// Maps each transaction type to its message type (field 0) and processing code (field 3).
        /// Every member of TrnTypeEnum has exactly one entry, and REVERSAL, REL_TOTAIS and
        /// UNDEFINED get empty strings. The list is rebuilt and the static field replaced on each
        /// call, and SGetFrameCode makes such a call on every lookup.
        /// </summary>
        public static List<(TrnTypeEnum, string, string)> InitTrnList()
        {
            frameList = new()
            {  //              messageType, processingCode
                    (TrnTypeEnum.TRN_TYPE_INIT,             "0800", "810000"),
                    (TrnTypeEnum.TRN_TYPE_INIT_COLLECTOR,   "0800", "820000"),
                    (TrnTypeEnum.TRN_TYPE_OPEN,             "0800", "830000"),
                    (TrnTypeEnum.TRN_TYPE_SETTLE,           "0800", "840000"),
                    (TrnTypeEnum.TRN_TYPE_SALE,             "0200", "210000"),
                    (TrnTypeEnum.TRN_TYPE_REPEAT_SALE,      "0200", "220000"),
                    (TrnTypeEnum.TRN_TYPE_RELEASE_CASH,     "0200", "230000"),
                    (TrnTypeEnum.TRN_TYPE_RECHARGE_CARD,    "0200", "240000"),
                    (TrnTypeEnum.TRN_TYPE_DISCHARGE_CARD,   "0200", "250000"),
                    (TrnTypeEnum.TRN_TYPE_SALE_CONFIRM,     "0202", "310000"),
                    (TrnTypeEnum.TRN_TYPE_CANCEL,           "0400", "410000"),
                    (TrnTypeEnum.TRN_TYPE_REPORT_RESULTS,   "0500", "510000"),
                    (TrnTypeEnum.TRN_TYPE_REPORT_FULL_TRANS,"0500", "520000"),
                    (TrnTypeEnum.TRN_TYPE_REPORT_LEAF,      "0500", "530000"),
                    (TrnTypeEnum.TRN_TYPE_REPORT_SETTLE,    "0500", "540000"),
                    (TrnTypeEnum.TRN_TYPE_PARTIAL_RESUME,   "0500", "550000"),
                    (TrnTypeEnum.TRN_TYPE_EXTRACT,          "0500", "560000"),
                    (TrnTypeEnum.TRN_TYPE_REPORT_WINNERS,   "0500", "570000"),
                    (TrnTypeEnum.TRN_TYPE_RECEIVING_LIST,   "0500", "581000"),
                    (TrnTypeEnum.TRN_TYPE_REPORT_GENERAL_TRANS, "0500", "590000"),
                    (TrnTypeEnum.TRN_TYPE_ACTIVATE_CARD,    "0600", "610000"),
                    (TrnTypeEnum.TRN_TYPE_CHANGE_PASS_CARD, "0600", "620000"),
                    (TrnTypeEnum.TRN_TYPE_REVERSAL,         "", ""),
                    (TrnTypeEnum.TRN_TYPE_REL_TOTAIS,       "", ""),
                    (TrnTypeEnum.TRN_TYPE_UNDEFINED,        "", ""),
            };
            LogMessages.WriteInfo(Resources.Strings.DebugMessages.Process_End);
            return frameList;
        }
        /// <summary>
        /// Runs one transaction to its end and returns true only when every exchange passed and the
        /// data was processed. Each pass sends, checks the reply and hands it to
        /// table.TableBufferBit63, and any false among them returns false at once. On an exception
        /// the local database is restored from backup and an error snackbar shows; a socket error
        /// gets the network message, anything else the init error.
        /// </summary>
        public async Task<bool> TrnInit
        (
            TrnTypeEnum trnType,
            bool showMessage = true
        )
        {
            try
            {
                // A type with no entry yields nulls here rather than an exception, since
                // SGetFrameCode catches its own errors.
                var (messageType, processCode) = SGetFrameCode(trnType);

                try
                {
                    // Buffer is static, so it must be emptied before the first part, or field 63
                    // data from an earlier transaction would be prepended.
                    Buffer = string.Empty;
                    // The loop repeats while the host's processing code, from its sixth character
                    // on, is "1". For example, a reply of 810001 to 810000 starts another pass,
                    // which sends 810001 because IsFirstLoop is then false; a reply of 810000 ends
                    // the loop.
                    do
                    {
                        if (!await this.FrameStepCommSend((int)trnType, messageType, processCode, showMessage))
                        {
                            return false;
                        }

                        if (!FrameStepCommReceive((int)trnType))
                        {
                            return false;
                        }

                        if (!table.TableBufferBit63((int)trnType))
                        {
                            return false;
                        }
                        LogMessages.WriteInfo(Resources.Strings.DebugMessages.Process_Begin+ MessageRec.getFieldValue(3));
                    }
                    while (MessageRec.getFieldValue(3).Substring(5, MessageRec.getFieldValue(3).Length - 5) == "1");
                    LogMessages.WriteInfo(Resources.Strings.DebugMessages.Process_End);
                }
                catch (Exception ex)
                {
                    LogMessages.WriteError(ex, Resources.Strings.DebugMessages.Error_TrnInit);
                    // Rethrown so the outer handlers below also restore the backup, show the error
                    // and reset IsFirstLoop.
                    throw;
                }

                // Runs only after the last part arrived, on the table buffer gathered across all
                // passes.
                await table.TableProcessBit63(table.TableBuffer, (int)trnType);

                if (trnType == TrnTypeEnum.TRN_TYPE_INIT_COLLECTOR || trnType == TrnTypeEnum.TRN_TYPE_INIT)
                {
                    // The non-short-circuit & makes SStepFinishOperation run for every init even
                    // when showMessage is false; showMessage only decides whether the success
                    // snackbar appears.
                    if (SStepFinishOperation() & showMessage)
                    {
                        DependencyService.Get<IUserDialogs>().SnackbarShow(msg.GetValueOrDefault(EnumOf(MSGS.INIC_OK)), 1, 0);
                    }
                }

                // Reset so the next transaction on this frame starts with the processing code from
                // the table, not one ending in '1'.
                IsFirstLoop = true;

                return true;
            }
            catch (Java.Net.SocketException e)
            {
                // Java.Net.SocketException is the Android socket error.
                DAO.RestoreFromBackup();
                DependencyService.Get<IUserDialogs>().SnackbarShow(msgErr.GetValueOrDefault(ErrEnumOf(ErrMSGS.DADOS_WIFI)), 3, 0);
                LogMessages.WriteError(e, Resources.Strings.DebugMessages.Error_SocketExcept);
                IsFirstLoop = true;
                return false;
            }
            catch (Exception e)
            {
                DAO.RestoreFromBackup();
                DependencyService.Get<IUserDialogs>().SnackbarShow(msgErr.GetValueOrDefault(ErrEnumOf(ErrMSGS.ERR_INIT_TERM)), 3, 0);
                LogMessages.WriteError(e, Resources.Strings.DebugMessages.Error_TrnInit);
                IsFirstLoop = true;
                return false;
            }
        }
        /// <summary>
        /// Fills MessageSend for one pass of a transaction and sends it. Returns false when filling
        /// a field throws (after a snackbar and an error report) or when SendMessage reports
        /// failure. mType and pCode come from the caller but may be replaced or get their last
        /// digit changed below; fields 0 and 3 are set last so those changes reach the message.
        /// </summary>
        protected async Task<bool> FrameStepCommSend
        (
            int trnType,
            string mType,
            string pCode,
            bool showMessage = true
        )
        {
            LogMessages.WriteInfo(Resources.Strings.DebugMessages.Process_Begin);

            StringBuilder bfr = new StringBuilder();
            string? aux = null;
            string? messageType = null;
            string? field56 = null;
            string? field61 = null;

            MsgISOs.Init();
            MessageSend = MsgISOs._ISO8583_SEND;

            try
            {
                // For a collector terminal, field 44 gets "0" followed by CollectorCode padded
                // with '0' on the left to the field's length. An unset code leaves only zeros
                // after the leading "0".
                if (config.Collector)
                {
                    bfr.Append("0");
                    MessageSend.setFieldValue
                    (
                        44, 
                        bfr
                        .Append
                        (
                            (config.CollectorCode ?? "")
                            .PadLeft(MessageSend.getFieldLength(44), '0')
                        )
                        .ToString()
                    );

                    // For a collector, INIT_COLLECTOR takes its codes from the table again instead
                    // of the caller's arguments. From the second pass on, the last digit becomes
                    // '1', so "820000" is sent as "820001".
                    if (trnType == (int)TrnTypeEnum.TRN_TYPE_INIT_COLLECTOR)
                    {
                        (messageType, var processCode) = SGetFrameCode(TrnTypeEnum.TRN_TYPE_INIT_COLLECTOR);


                        if (!IsFirstLoop)
                        {
                            processCode = processCode.Substring(0, processCode.Length - 1);
                            bfr?.Clear();
                            processCode = bfr.Append(processCode).Append('1').ToString();
                        }

                        mType = messageType;
                        pCode = processCode;

                        LogMessages.WriteInfo
                        (
                            $"{Resources.Strings.DebugMessages.Set_InitCollec} | mType= {mType} | pCode= {pCode} | IsFirstLoop= {IsFirstLoop}"
                        );
                    }
                }
                else if (trnType == (int)TrnTypeEnum.TRN_TYPE_INIT && !IsFirstLoop)
                {
                    // Only a non-collector terminal reaches this INIT branch; from the second pass
                    // on, "810000" is sent as "810001".
                    aux = pCode.Substring(0, pCode.Length - 1);
                    bfr?.Clear();
                    pCode = bfr.Append(aux).Append('1').ToString();
                }

                // These report types page their results the same way: from the second pass on, the
                // processing code's last digit becomes '1'.
                if (trnType == (int)TrnTypeEnum.TRN_TYPE_PARTIAL_RESUME ||
                    trnType == (int)TrnTypeEnum.TRN_TYPE_REPORT_RESULTS ||
                    trnType == (int)TrnTypeEnum.TRN_TYPE_REPORT_FULL_TRANS ||
                    trnType == (int)TrnTypeEnum.TRN_TYPE_RECEIVING_LIST ||
                    trnType == (int)TrnTypeEnum.TRN_TYPE_REPORT_LEAF)
                {
                    if (!IsFirstLoop)
                    {
                        pCode = pCode.Substring(0, pCode.Length - 1);
                        bfr?.Clear();
                        pCode = bfr.Append(pCode).Append('1').ToString();
                    }
                }

                switch (trnType)
                {
                    case (int)TrnTypeEnum.TRN_TYPE_REPORT_RESULTS:
                    case (int)TrnTypeEnum.TRN_TYPE_PARTIAL_RESUME:
                        // Field 61 becomes the two-digit ids of ResultadoList, joined in order.
                        // field61 starts null, which StringBuilder.Append adds as nothing, so ids
                        // 3 and 12 give "0312".
                        foreach (var lot in ResultadoList)
                        {
                            bfr?.Clear();
                            bfr.Append(field61).Append(lot.Id.ToString("D2"));
                            field61 = bfr.ToString();
                        }
                        // Field 14 is the chosen report date as six digits, year first.
                        MessageSend.setFieldValue(14, ReportData.date14.Date.ToString("yyMMdd"));
                        MessageSend.setFieldValue(61, field61);
                        // Field 62 uses poule.DataHora when it has text, otherwise today's date in
                        // the same six-digit year-first form.
                        if (!string.IsNullOrEmpty(poule.DataHora))
                        {
                            MessageSend.setFieldValue(62, poule.DataHora);
                        }
                        else
                        {
                            MessageSend.setFieldValue(62, DateTime.Now.ToString("yyMMdd"));
                        }

                        break;
                    case (int)TrnTypeEnum.TRN_TYPE_SALE:
                    {
                        // The ticket being sold (Protocol at the top of the LotteryHost): 4 the total, 61 the
                        // two-digit lottery ids, 62 the draw date, 63 the bets, in a second send (code ...1)
                        // with the rest when the host asks for it.
                        var pule = View.JogosMenuPage.DadosTempStored.Pule;
                        // The bets are rebuilt from the ticket on each pass, so the first and the
                        // later sends slice the same string.
                        var bets = SaleBets(pule);
                        // first is the size of the opening slice: the whole bets string when it
                        // fits within FRAME_MAX_SEND_BIT_LLL, otherwise that limit. If the bets
                        // are 200 characters longer than the limit, the second send carries those
                        // 200; if they fit, its slice is empty.
                        var first = Math.Min(bets.Length, Consts.FRAME_MAX_SEND_BIT_LLL);
                        if (!isFirstSend)
                            pCode = pCode[..^1] + "1";
                        // The total is written as twelve digits with leading zeros, so a total of
                        // 1500 becomes "000000001500".
                        MessageSend.setFieldValue(4, pule.Total().ToString("D12"));
                        MessageSend.setFieldValue(61, string.Concat(pule.Loterias.Select(l => l.Id.ToString("D2"))));
                        MessageSend.setFieldValue(62, pule.DataAposta.ToString("yyMMdd"));
                        MessageSend.setFieldValue(63, isFirstSend ? bets[..first] : bets[first..]);
                        isFirstSend = false;
                        break;
                    }
                    case (int)TrnTypeEnum.TRN_TYPE_SALE_CONFIRM:
                        // The sale whose ticket was printed or shared, by its host NSU.
                        MessageSend.setFieldValue(38, int.Parse(View.JogosMenuPage.DadosTempStored.Pule.NSUHost).ToString("D6"));
                        break;
                    case (int)TrnTypeEnum.TRN_TYPE_REPEAT_SALE:
                        // The ticket to repeat: 38 its NSU, 14 the date it was sold; its bets come back in 63,
                        // in parts (code ...1 asks for the next).
                        if (!IsFirstLoop)
                            pCode = pCode[..^1] + "1";
                        // repeatNsu goes out as stored, without the six-digit padding SALE_CONFIRM
                        // applies.
                        MessageSend.setFieldValue(38, RepetirPuleViewModel.repeatNsu);
                        MessageSend.setFieldValue(14, RepetirPuleViewModel.repeatDate.ToString("yyMMdd"));
                        break;
                    case (int)TrnTypeEnum.TRN_TYPE_CANCEL:
                        // The ticket to cancel, by its NSU.
                        MessageSend.setFieldValue(38, View.EstornoPulePage.Nsu);
                        break;
                    case (int)TrnTypeEnum.TRN_TYPE_INIT:
                    case (int)TrnTypeEnum.TRN_TYPE_INIT_COLLECTOR:
                        // Field 52 carries the GetIccid value, padded with '0' on the left to
                        // fifteen characters.
                        MessageSend.setFieldValue(52, DependencyService.Get<IDeviceInfoService>().GetIccid().PadLeft(15, '0'));
                        break;

                    case (int)TrnTypeEnum.TRN_TYPE_RELEASE_CASH:
                        // valorCaixaAux is parsed as an integer and sent as twelve digits. A
                        // non-numeric value throws, and the catch below returns false.
                        MessageSend.setFieldValue(4, int.Parse(valorCaixaAux).ToString("D12"));
                        // Field 61 is the cash type in two digits, then CollectorCode padded with
                        // spaces to six, CollectorPass padded with spaces to four, then 1 for a
                        // collector or 0 otherwise. On a collector, type 2, code "123" and pass
                        // "9" give "02   123   91".
                        if (config.Collector)
                        {
                            bfr?.Clear();
                            bfr.Append(field61).Append(currentCashType.ToString("D2"))
                                    .Append(config.CollectorCode.PadLeft(6)).Append(config.CollectorPass.PadLeft(4)).Append(1);
                            MessageSend.setFieldValue(61, bfr.ToString());
                        }
                        else
                        {
                            // Here a null code or password becomes an empty string, which pads to
                            // six or four spaces.
                            bfr?.Clear();
                            bfr.Append(field61).Append(currentCashType.ToString("D2"))
                                    .Append((config.CollectorCode ?? "").PadLeft(6)).Append((config.CollectorPass ?? "").PadLeft(4)).Append(0);
                            MessageSend.setFieldValue(61, bfr.ToString());
                        }
                        break;
                    case (int)TrnTypeEnum.TRN_TYPE_ACTIVATE_CARD:
                    case (int)TrnTypeEnum.TRN_TYPE_RECHARGE_CARD:
                    case (int)TrnTypeEnum.TRN_TYPE_DISCHARGE_CARD:
                    case (int)TrnTypeEnum.TRN_TYPE_CHANGE_PASS_CARD:
                        // The player's card (Protocol at the top of the LotteryHost): 61 its number, 62 its
                        // password, 4 the amount in cents of a recharge or redemption, 63 the new password.
                        MessageSend.setFieldValue(61, CartoesViewModel.cardNumber);
                        MessageSend.setFieldValue(62, CartoesViewModel.cardPass);
                        if (trnType == (int)TrnTypeEnum.TRN_TYPE_RECHARGE_CARD || trnType == (int)TrnTypeEnum.TRN_TYPE_DISCHARGE_CARD)
                            MessageSend.setFieldValue(4, CartoesViewModel.amount.ToString("D12"));
                        if (trnType == (int)TrnTypeEnum.TRN_TYPE_CHANGE_PASS_CARD)
                            MessageSend.setFieldValue(63, CartoesViewModel.newCardPass);
                        break;
                    case (int)TrnTypeEnum.TRN_TYPE_REPORT_LEAF:
                    case (int)TrnTypeEnum.TRN_TYPE_REPORT_GENERAL_TRANS:
                        // LEAF and GENERAL_TRANS send fields 14 and 62 as the results reports do,
                        // but no field 61.
                        MessageSend.setFieldValue(14, ReportData.date14.Date.ToString("yyMMdd"));
                        if (!string.IsNullOrEmpty(poule.DataHora))
                        {
                            MessageSend.setFieldValue(62, poule.DataHora);
                        }
                        else
                        {
                            MessageSend.setFieldValue(62, DateTime.Now.ToString("yyMMdd"));
                        }
                        break;
                    case (int)TrnTypeEnum.TRN_TYPE_REPORT_FULL_TRANS:
                        // The full report sends a range: the start date in field 62 and the end
                        // date in field 14.
                        MessageSend.setFieldValue(62, ReportData.initDate.Date.ToString("yyMMdd"));
                        MessageSend.setFieldValue(14, ReportData.finalDate.Date.ToString("yyMMdd"));
                        break;
                    case (int)TrnTypeEnum.TRN_TYPE_REPORT_WINNERS:
                        // Field 61 is built exactly as for REPORT_RESULTS.
                        foreach (var lot in ResultadoList)
                        {
                            bfr?.Clear();
                            bfr.Append(field61).Append(lot.Id.ToString("D2"));
                            field61 = bfr.ToString();
                        }
                        MessageSend.setFieldValue(14, ReportData.codDateWinners.ToString("yyMMdd"));
                        // With HoldPrize non-zero, field 11 also carries codNsuWinners zero-padded
                        // to six digits. Field 56 carries "0" plus codSegField and codSegWinners,
                        // padded with '0' on the right to 32 characters.
                        if (config.HoldPrize != 0)
                        {
                            MessageSend.setFieldValue(11, int.Parse(ReportData.codNsuWinners).ToString("D6"));
                            field56 = $"0{ReportData.codSegField}{ReportData.codSegWinners}";
                            MessageSend.setFieldValue(56, field56.PadRight(32, '0').PadLeft(1, '0'));
                        }
                        MessageSend.setFieldValue(61, field61);
                        if (!string.IsNullOrEmpty(poule.DataHora))
                        {
                            MessageSend.setFieldValue(62, poule.DataHora);
                        }
                        else
                        {
                            MessageSend.setFieldValue(62, DateTime.Now.ToString("yyMMdd"));
                        }
                        break;
                }

                // Set after all the type-specific fields so any change made to mType or pCode
                // above is what gets sent.
                MessageSend.setFieldValue(0, mType);
                MessageSend.setFieldValue(3, pCode);
            }
            catch (Exception e)
            {
                // Any exception while filling fields ends this pass with false before anything is
                // sent.
                DependencyService.Get<IUserDialogs>().SnackbarShow(Resources.Strings.DebugMessages.Error_IsoFrame, 3, 0);
                LogMessages.ReportError(e, Resources.Strings.DebugMessages.Error_IsoFrame);
                return false;
            }

            (MessageRec, status) = await new SocketConnection().SendMessage(MessageSend, trnType);
            // The tuple assignment has already replaced MessageRec by the time status is checked,
            // even when status is false.
            if (!status)
            {
                return false;
            }
            LogMessages.WriteInfo(Resources.Strings.DebugMessages.Process_End);
            return true;
        }
        /// <summary>
        /// Accepts a reply only if it exists and SCheckFrameConsistency passes. For the report,
        /// repeat-sale and extract types it then appends field 63 to Buffer. Every accepted reply
        /// clears IsFirstLoop, so the next send asks for the following part.
        /// </summary>
        protected bool FrameStepCommReceive(int trnType)
        {
            LogMessages.WriteInfo(Resources.Strings.DebugMessages.Process_Begin);
            if (MessageRec == null)
            {
                LogMessages.ReportError($"{Resources.Strings.DebugMessages.Error_NullEx} | PrimaryHost: {config.PrimaryHost} | HostPort: {config.HostPort}");
                // The snackbar shows only the last three characters of PrimaryHost, since the
                // length argument works out to 3; the log gets the full host.
                DependencyService.Get<IUserDialogs>().SnackbarShow($"{Resources.Strings.DebugMessages.Error_NullEx} | PrimaryHost: {config.PrimaryHost.Substring(config.PrimaryHost.Length - 3, config.PrimaryHost.Length - config.PrimaryHost.Length + 3)} | HostPort: {config.HostPort}", 3, 0);
                return false;
            }

            if (!SCheckFrameConsistency())
            {
                DependencyService.Get<IUserDialogs>().SnackbarShow(msg.GetValueOrDefault(EnumOf(MSGS.MSG_INCONS)), 3, 0);
                LogMessages.WriteError(Resources.Strings.DebugMessages.Error_FrameConsistency);
                return false;
            }

            // Reports and the repeated ticket collect field 63 here. Init data is read through the table
            // buffer instead.
            switch (trnType)
            {
                case (int)TrnTypeEnum.TRN_TYPE_REPORT_RESULTS:
                case (int)TrnTypeEnum.TRN_TYPE_PARTIAL_RESUME:
                case (int)TrnTypeEnum.TRN_TYPE_REPORT_SETTLE:
                case (int)TrnTypeEnum.TRN_TYPE_REPORT_WINNERS:
                case (int)TrnTypeEnum.TRN_TYPE_REPORT_GENERAL_TRANS:
                case (int)TrnTypeEnum.TRN_TYPE_REPORT_FULL_TRANS:
                case (int)TrnTypeEnum.TRN_TYPE_REPORT_LEAF:
                case (int)TrnTypeEnum.TRN_TYPE_RECEIVING_LIST:
                case (int)TrnTypeEnum.TRN_TYPE_REPEAT_SALE:
                case (int)TrnTypeEnum.TRN_TYPE_EXTRACT:
                    SStepProcessResponseData();
                    break;
            }

            LogMessages.WriteInfo(Resources.Strings.DebugMessages.Process_End);

            IsFirstLoop = false;

            return true;
        }

        /// <summary>
        /// Marks the configuration ready and saves it, then drops the backup tables. A failing save
        /// is only logged, so the result depends on CheckBackupTables alone, and a false from it
        /// also shows an error snackbar.
        /// </summary>
        private bool SStepFinishOperation()
        {
            try
            {
                config.StatusOK = true;
                config.Update(config);
                LogMessages.WriteInfo(Resources.Strings.DebugMessages.Process_End);
            }
            catch (Exception e)
            {
                LogMessages.WriteError(e, Resources.Strings.DebugMessages.Error_Config);
            }
            if (!CheckBackupTables())
            {
                DependencyService.Get<IUserDialogs>().SnackbarShow(msgErr.GetValueOrDefault(89), 3, 0);
                return false;
            }
            return true;
        }
        /// <summary>
        /// An empty or missing field 63 leaves Buffer unchanged.
        /// </summary>
        private void SStepProcessResponseData()
        {
            if (!string.IsNullOrEmpty(MessageRec.getFieldValue(63)))
            {
                Buffer += MessageRec.getFieldValue(63);
                LogMessages.WriteInfo(Resources.Strings.DebugMessages.Process_End);
            }
        }
        /// <summary>
        /// Checks the reply against the sent message: the message type, the first two characters of
        /// the processing code and of field 11, terminal fields 41 and 42, and the first ten
        /// characters of field 43. Any mismatch or exception is logged and returns false.
        /// </summary>
        private bool SCheckFrameConsistency()
        {
            string? terminalId, identCode;
            string messageTypeSend = MessageSend.getFieldValue(0), processingCodeSend = MessageSend.getFieldValue(3), messageTypeRec = MessageRec.getFieldValue(0);

            try
            {
                LogMessages.WriteInfo(Resources.Strings.DebugMessages.Process_Begin);
                // The reply's message type must equal the sent one plus 10 as integers, so 0200
                // expects 0210 and 0800 expects 0810.
                if (int.Parse(messageTypeRec) != (int.Parse(messageTypeSend) + 10))
                {
                    LogMessages.WriteError($"{Resources.Strings.DebugMessages.Error_TypeSend} | TypeSend: {messageTypeSend} | TypeRec: {messageTypeRec}");
                    return false;
                }

                if (string.Compare(MessageRec.getFieldValue(3), 0, processingCodeSend, 0, 2) != 0)
                {
                    LogMessages.WriteError("ProcessingCodeSend: " + processingCodeSend + " | ProcessingCodeRec: " + MessageRec.getFieldValue(3));
                    return false;
                }

                if (string.Compare(MessageRec.getFieldValue(11), 0, MessageSend.getFieldValue(11), 0, 2) != 0)
                {
                    LogMessages.WriteError($"{Resources.Strings.DebugMessages.Error_BitSend} | BitSend: {MessageSend.getFieldValue(11)} | BitRec: {MessageRec.getFieldValue(11)}");
                    return false;
                }

                // Only a non-collector INIT (0800 with a code starting "81") takes its identity
                // from the reply here. Fields 41 and 42, stripped of leading zeros, replace the
                // saved values, and a value that trims to empty keeps the old one. INIT_COLLECTOR
                // starts with "82" and so takes the else branch.
                if (string.Compare(messageTypeSend, 0, "0800", 0, 4) == 0 &&
                    string.Compare(processingCodeSend, 0, "81", 0, 2) == 0)
                {
                    terminalId = MessageRec.getFieldValue(41).TrimStart('0');
                    identCode = MessageRec.getFieldValue(42).TrimStart('0');

                    if (config.TerminalId != terminalId || config.IdentCode != identCode)
                    {
                        config.TerminalId = terminalId == "" ? config.TerminalId : terminalId;
                        config.IdentCode = identCode == "" ? config.IdentCode : identCode;
                        config.Update(config);

                        LogMessages.WriteInfo(Resources.Strings.DebugMessages.Process_End);
                    }
                }
                else
                {
                    // Every other type must get back the first 8 characters of field 41 and the
                    // first 15 of field 42 exactly as sent.
                    if (string.Compare(MessageRec.getFieldValue(41), 0, MessageSend.getFieldValue(41), 0, 8) != 0)
                    {
                        LogMessages.WriteError($"{Resources.Strings.DebugMessages.Error_BitSend} | BitSend: {MessageSend.getFieldValue(41)} | BitRec: {MessageRec.getFieldValue(41)}");
                        return false;
                    }

                    if (string.Compare(MessageRec.getFieldValue(42), 0, MessageSend.getFieldValue(42), 0, 15) != 0)
                    {
                        LogMessages.WriteError($"{Resources.Strings.DebugMessages.Error_BitSend} | BitSend: {MessageSend.getFieldValue(42)} | BitRec: {MessageRec.getFieldValue(42)}");
                        return false;
                    }
                }

                if (string.Compare(MessageRec.getFieldValue(43), 0, MessageSend.getFieldValue(43), 0, 10) != 0)
                {
                    LogMessages.WriteError($"{Resources.Strings.DebugMessages.Error_BitSend} | BitSend: {MessageSend.getFieldValue(43)} | BitRec: {MessageRec.getFieldValue(43)}");
                    return false;
                }

                LogMessages.WriteInfo(Resources.Strings.DebugMessages.Process_End);
                return true;
            }
            catch (Exception e)
            {
                LogMessages.WriteError(e, Resources.Strings.DebugMessages.Error_FrameConsistency);
                return false;
            }
            finally
            {
                LogMessages.WriteInfo(Resources.Strings.DebugMessages.Process_End);
            }
        }

        /// <summary>
        /// Looks up the message type and processing code of trnType. If no entry matches, First
        /// throws, the error is logged and both results are null.
        /// </summary>
        public (string? /*messageType*/, string? /*processCode*/) SGetFrameCode(TrnTypeEnum trnType)
        {
            string? messageType = null;
            string? processCode = null;

            try
            {
                var selcTrn = InitTrnList().Where(x => x.Item1 == trnType).First();
                messageType = selcTrn.Item2;
                processCode = selcTrn.Item3;
                LogMessages.WriteInfo(Resources.Strings.DebugMessages.Process_End);
            }
            catch (Exception e)
            {
                LogMessages.WriteError(e, Resources.Strings.DebugMessages.Error_GetFrame);
            }

            return (messageType, processCode);
        }

        /// <summary>
        /// The bets of a ticket as SALE sends them: per game "J/modality/colIni/colFin/colExt/EMD/value/numbers;"
        /// followed by its vales "V/modality/colIni/colFin/colExt/EMD/value;" (values in cents, numbers joined by
        /// ',' and a group's numbers by '.').
        /// </summary>
        public static string SaleBets(PuleTempStored pule) => string.Concat(pule.Jogos.Select(j =>
            $"J/{j.Modalidade.Id}/{j.SpecialMod.ColIni}/{j.SpecialMod.ColFin}/{j.SpecialMod.ColExt}/{Utils.GetEmd(j.Emd)}/{j.Valor}/{string.Join(",", j.NumberOnGrid)};"
            + string.Concat(j.Vales.Select(v => $"V/{v.ValeMod.Id}/{v.ColIni}/{v.ColFin}/{v.ColExt}/{Utils.GetEmd(v.Emd)}/{v.Valor};"))));

        /// <summary>
        /// Runs a transaction on a new frame while its progress text shows; true when the host accepted it.
        /// </summary>
        public static async Task<bool> TrnWithProgress(TrnTypeEnum trnType, string progress)
        {
            // The alert is dismissed in finally, so it closes even when TrnInit throws; the frame
            // itself is disposed at the end of the try block, before that.
            var alert = DependencyService.Get<IDynamicAlertService>();
            await alert.Show(progress);
            try
            {
                using var trn = new frame();
                return await trn.TrnInit(trnType);
            }
            finally
            {
                alert.Dismiss();
            }
        }

        /// <summary>
        /// Acts on SocketConnection.FORCE_OPERATION_AUX. '2' runs the matching init without
        /// messages, while '4' and '5' show a dialog whose action updates the app or the tables.
        /// Whatever the value, finally resets it to '0' and clears the received message's fields,
        /// so each value is acted on once.
        /// </summary>
        public async Task TrnCheckAutomaticInit()
        {
            try
            {
                if (SocketConnection.FORCE_OPERATION_AUX == '2')
                {
                    // The init type follows the terminal's collector setting, as in
                    // ForceUpdateTables.
                    var trnType = config.Collector ? TrnTypeEnum.TRN_TYPE_INIT_COLLECTOR : TrnTypeEnum.TRN_TYPE_INIT;

                    await TrnInit(trnType, showMessage: false);
                }
                else if (SocketConnection.FORCE_OPERATION_AUX == '4')
                {
                    DependencyService.Get<IUserDialogs>().MessageSuccess(
                        Resources.Strings.DebugMessages.Dialog_UpdApp,
                        Resources.Strings.DebugMessages.Dialog_UpdApp2,
                        () =>
                        {
                            DependencyService.Get<IFileConfigManager>().UpdateApp();
                            return;
                        }
                    );
                }
                else if (SocketConnection.FORCE_OPERATION_AUX == '5')
                {
                    DependencyService.Get<IUserDialogs>().MessageSuccess(
                        Resources.Strings.DebugMessages.Dialog_UpdTables,
                        Resources.Strings.DebugMessages.Dialog_UpdTables2,
                        () =>
                        {
                            ForceUpdateTables();
                            return;
                        }
                    );
                }
            }
            finally
            {
                SocketConnection.FORCE_OPERATION_AUX = '0';
                MessageRec?.ClearFieldList();
            }
        }
        /// <summary>
        /// Drops each of the seven listed backup tables that exists and returns true. The first
        /// failure is logged and returns false, and tables dropped before it stay dropped.
        /// </summary>
        public bool CheckBackupTables()
        {
            try
            {
                string[] tableList = {
                "betType_backup", "cutvalues_backup",
                "aceitos_backup", "loterias_backup",
                "iso_errors_backup", "mensagens_backup",
                "logo_backup"
            };

                foreach (var table in tableList)
                {
                    if (LocalDatabaseAccess.TableExists(table))
                    {
                        LocalDatabaseAccess.SQLiteConn.Execute("DROP TABLE " + table + ";");
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                LogMessages.WriteError(e, Resources.Strings.DebugMessages.Error_BackupTables);
                return false;
            }
        }
        public async Task ForceUpdateTables()
        {
            // CheckCodeExec(true) completes before the init starts; the init then runs without
            // messages.
            await new InitialCodeViewModel().CheckCodeExec(true);

            var trnType = config.Collector ? TrnTypeEnum.TRN_TYPE_INIT_COLLECTOR : TrnTypeEnum.TRN_TYPE_INIT;

            await TrnInit(trnType, showMessage: false);
        }
        /// <summary>
        /// Runs its body once per instance. MessageSend and frameList are static, so disposing any
        /// frame clears them for every frame until FrameStepCommSend and InitTrnList set them
        /// again.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                table = null;

                MessageSend?.ClearFieldList();
                MessageSend = null;

                frameList?.Clear();
                frameList = null;

                poule = null;

                disposedValue = true;
            }
        }
        private bool disposedValue = false;

        public void Dispose()
        {

            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
