using MelsaBex.DAO;
using MelsaBex.Model;
using MelsaBex.Services;

namespace MelsaBex.Shared
{
    /// <summary>
    /// The set-up tables of an INIT: field 63 of every part is collected, then the records
    /// "tag|v1|v2|...\n" are stored (format in stubs/LotteryHost/Program.cs, "Protocol"). A tag
    /// present replaces its whole table; pos_config records set ConfigModel properties by name.
    /// </summary>
    class Table
    {
        private const int TRN_INIT = (int)frame.TrnTypeEnum.TRN_TYPE_INIT;
        private const int TRN_INIT_COLLECTOR = (int)frame.TrnTypeEnum.TRN_TYPE_INIT_COLLECTOR;

        /// <summary>
        /// Settings that belong to the terminal, the initial-code flow or fields 41/42, never to the table data.
        /// </summary>
        private static readonly string[] LocalSettings =
        {
            "Id", "PrimaryHost", "HostPort", "BackupHost", "InitialCode", "StatusOK",
            "ModelDevice", "BondedDeviceAddress", "TerminalId", "IdentCode"
        };

        /// <summary>
        /// Each table: tag (= table name), model, values after the tag, progress text, row builder.
        /// Processed in this order.
        /// </summary>
        private static readonly (string Tag, Type Model, int Values, string Progress, Func<string[], object> Row)[] Tables =
        {
            ("loterias", typeof(LoteriasModel), 13, Consts.LOTPROCESS, v => new LoteriasModel
            {
                Id = int.Parse(v[1]), Desc = v[2],
                Sun = Flag(v[3]), Mon = Flag(v[4]), Tue = Flag(v[5]), Wed = Flag(v[6]),
                Thu = Flag(v[7]), Fri = Flag(v[8]), Sat = Flag(v[9]),
                Hour = v[10], Minute = v[11], Type = int.Parse(v[12]), MaxPlace = int.Parse(v[13])
            }),
            ("modalidades", typeof(ModalidadesModel), 11, Consts.AUXDATAPROCESS, v => new ModalidadesModel
            {
                Id = int.Parse(v[1]), Abrev = v[2], Desc = v[3], MinGroup = v[4], MaxGroup = v[5], MaxBet = v[6],
                MinLength = int.Parse(v[7]), MaxLength = int.Parse(v[8]),
                AcceptType = v[9], SplitValue = v[10], AllowRepeat = v[11]
            }),
            ("specialmod", typeof(SpecialModModel), 11, Consts.AUXDATAPROCESS, v => new SpecialModModel
            {
                Id = int.Parse(v[1]), ModId = int.Parse(v[2]), Desc = v[3],
                ColIni = int.Parse(v[4]), ColFin = int.Parse(v[5]), ColExt = int.Parse(v[6]),
                ValeColIni = int.Parse(v[7]), ValeColFin = int.Parse(v[8]), ValeColExt = int.Parse(v[9]),
                ValeMod = int.Parse(v[10]), AddVale = v[11]
            }),
            ("aceitos", typeof(AceitosModel), 3, Consts.ACEITESPROCESS, v => new AceitosModel
            {
                IdModality = int.Parse(v[1]), MaxAccepted = int.Parse(v[2]), Multiply = int.Parse(v[3])
            }),
            ("cutvalues", typeof(CutValuesModel), 5, Consts.COTADASPROCESS, v => new CutValuesModel
            {
                Type = v[1], Val_Type = v[2], Value = v[3], Percent = v[4], Lotery_id = int.Parse(v[5])
            }),
            ("betType", typeof(BetTypeModel), 4, Consts.APOSTATIPOSPROCESS, v => new BetTypeModel
            {
                BetTypeId = int.Parse(v[1]), Desc = v[2], Msg01 = v[3], Msg02 = v[4]
            }),
            ("footer", typeof(FooterModel), 1, Consts.AUXDATAPROCESS, v => new FooterModel { FooterDesc = v[1] }),
            ("logo", typeof(LogoModel), 1, Consts.AUXDATAPROCESS, v => new LogoModel { LogoData = v[1] }),
            ("mensagens", typeof(MensagensModel), 2, Consts.AUXDATAPROCESS, v => new MensagensModel
            {
                MsgId = int.Parse(v[1]), MsgDesc = v[2]
            }),
            ("iso_errors", typeof(IsoErrorsModel), 2, Consts.AUXDATAPROCESS, v => new IsoErrorsModel
            {
                ErrId = int.Parse(v[1]), ErrMessage = v[2]
            }),
        };

        /// <summary>
        /// Field 63 of the parts received so far.
        /// </summary>
        public string TableBuffer { get; private set; } = string.Empty;

        /// <summary>
        /// For INIT / INIT_COLLECTOR, appends the reply's field 63; a first request (processing code
        /// ending in 0) starts a new buffer. Other types: nothing to do. False only on an internal error.
        /// </summary>
        public bool TableBufferBit63(int trnType)
        {
            if (trnType != TRN_INIT && trnType != TRN_INIT_COLLECTOR)
                return true;
            try
            {
                if (frame.MessageSend.getFieldValue(3).EndsWith('0'))
                    TableBuffer = string.Empty;
                TableBuffer += frame.MessageRec.getFieldValue(63);
                Progress(Consts.RECEIVINGCONFIG);
                return true;
            }
            catch (Exception e)
            {
                LogMessages.WriteError(e, Resources.Strings.DebugMessages.Error_UpdTable);
                return false;
            }
        }

        /// <summary>
        /// For INIT / INIT_COLLECTOR, stores the collected tables. The listed backup tables are renamed
        /// to &lt;table&gt;_backup (dropped by frame.CheckBackupTables once the init ends, put back by
        /// LocalDatabaseAccess.RestoreFromBackup when it fails); all table changes run in one
        /// transaction. Then frame.config, App.msg/App.msgErr and the print snapshots are refreshed.
        /// Any failure throws. The buffer is emptied in every case.
        /// </summary>
        public async Task TableProcessBit63(string buffer, int trnType)
        {
            if (trnType != TRN_INIT && trnType != TRN_INIT_COLLECTOR)
                return;
            try
            {
                var records = (buffer ?? string.Empty).Split('\n')
                    .Select(line => line.TrimEnd('\r'))
                    .Where(line => line.Length > 0)
                    .Select(line => line.Split('|'))
                    .ToList();

                // Every value is converted before anything is written, so bad data changes nothing.
                var settings = records.Where(r => r[0] == "pos_config").Select(Setting).Where(s => s.Property != null).ToList();
                var tables = Tables
                    .Select(t => (Table: t, Rows: records.Where(r => r[0] == t.Tag).Select(r => Row(t, r)).ToList()))
                    .Where(t => t.Rows.Count > 0)
                    .ToList();

                var db = LocalDatabaseAccess.SQLiteConn;
                db.RunInTransaction(() =>
                {
                    foreach (var (table, rows) in tables)
                    {
                        Progress(table.Progress);
                        Replace(db, table.Tag, table.Model);
                        foreach (var row in rows)
                            db.Insert(row, table.Model);
                    }
                });

                if (settings.Count > 0)
                {
                    Progress(Consts.CONFIGPROCESS);
                    foreach (var (property, value) in settings)
                        property.SetValue(frame.config, value);
                    frame.config.Update(frame.config);
                }

                // ProcessMessages only fills empty dictionaries.
                App.msg.Clear();
                App.msgErr.Clear();
                if (!App.ProcessMessages())
                    throw new InvalidOperationException(Resources.Strings.DebugMessages.Error_ProcessTable);

                RefreshPrintSnapshots();
                Progress(Consts.COMPLETED);
            }
            catch (Exception e)
            {
                LogMessages.WriteError(e, Resources.Strings.DebugMessages.Error_ProcessTable);
                throw;
            }
            finally
            {
                TableBuffer = string.Empty;
            }
        }

        /// <summary>
        /// Empties the table before its rows are inserted. A listed table is kept as &lt;table&gt;_backup;
        /// a backup left by an earlier failed init is the older state, so it is kept and the table dropped.
        /// </summary>
        private static void Replace(SQLite.SQLiteConnection db, string tag, Type model)
        {
            if (LocalDatabaseAccess.BackupTables.Contains(tag))
            {
                if (LocalDatabaseAccess.TableExists(tag + "_backup"))
                    db.Execute($"DROP TABLE IF EXISTS {tag}");
                else if (LocalDatabaseAccess.TableExists(tag))
                    db.Execute($"ALTER TABLE {tag} RENAME TO {tag}_backup");
                db.CreateTable(model);
            }
            else
            {
                db.CreateTable(model);
                db.Execute($"DELETE FROM {tag}");
            }
        }

        private static object Row((string Tag, Type Model, int Values, string Progress, Func<string[], object> Row) table, string[] record)
        {
            if (record.Length - 1 < table.Values)
                throw new FormatException($"{Resources.Strings.DebugMessages.Error_GenerateTable} {string.Join('|', record)}");
            return table.Row(record);
        }

        /// <summary>
        /// pos_config|Name|value: the ConfigModel property and its converted value; Property is null
        /// for unknown or local names, which are ignored. Booleans are 0/1.
        /// </summary>
        private static (System.Reflection.PropertyInfo Property, object Value) Setting(string[] record)
        {
            if (record.Length < 3)
                throw new FormatException($"{Resources.Strings.DebugMessages.Error_GenerateTable} {string.Join('|', record)}");
            var property = typeof(ConfigModel).GetProperty(record[1]);
            if (property == null || !property.CanWrite || LocalSettings.Contains(record[1]))
                return (null, null);
            string value = record[2];
            object converted =
                property.PropertyType == typeof(bool) ? Flag(value) :
                property.PropertyType == typeof(int) ? int.Parse(value) :
                property.PropertyType == typeof(string) ? value :
                throw new FormatException($"{Resources.Strings.DebugMessages.Error_GenerateTable} {record[1]}");
            return (property, converted);
        }

        private static bool Flag(string value) => value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Utils.PVar keeps footer and logo as static snapshots taken on first use.
        /// </summary>
        private static void RefreshPrintSnapshots()
        {
            try
            {
                Utils.PVar.footer = new FooterModel().Get();
                Utils.PVar.logo = new LogoModel().GetLogoData();
            }
            catch (Exception e)
            {
                // The tables are stored; only printing would miss the new footer or logo.
                LogMessages.WriteError(e, Resources.Strings.DebugMessages.Error_UpdTable);
            }
        }

        private static void Progress(string text)
        {
            _ = DependencyService.Get<IDynamicAlertService>()?.Update(text);
        }
    }
}
