/*
 * Boots the app: it installs process-wide exception logging, forces the light theme and the pt-BR
 * culture, opens the local database and loads the stored configuration before it picks the first
 * page. On the first run the configuration table is dropped and rebuilt around a freshly saved
 * record. On later runs the message and ISO error tables are first cached into the static msg and
 * msgErr dictionaries. A missing configuration or primary host opens the initial code page;
 * otherwise the password keyboard page opens. A startup failure sets the first-run flag again, and
 * the lifecycle callbacks start and stop the ping service.
 */
using MelsaBex.DAO;
using MelsaBex.Model;
using MelsaBex.Resources.Strings;
using MelsaBex.Services;
using MelsaBex.Services.MockServices;
using MelsaBex.Shared;
using MelsaBex.View;
using MelsaBex.View.KeyBoards;
using MelsaBex.View.Sets;

namespace MelsaBex
{
    public partial class App : Application
    {
        /// <summary>
        /// Message texts keyed by MsgId. ProcessMessages fills it only while it is empty, so later
        /// calls keep the first load.
        /// </summary>
        public static Dictionary<int, string> msg = new Dictionary<int, string>();
        /// <summary>
        /// ISO error texts keyed by ErrId, loaded by ProcessMessages in the same way as msg.
        /// </summary>
        public static Dictionary<int, string> msgErr = new Dictionary<int, string>();
        /// <summary>
        /// Captured in UTC once, when the App type is first initialized.
        /// </summary>
        public static readonly DateTime AppStart = DateTime.UtcNow;
        public static bool isPrinterPaired = false;

        public App()
        {
            // Registered first so that exceptions raised later on any thread, outside this
            // constructor's catch, are still logged.
            RegisterGlobalExceptionHandlers();

            try
            {
                Current.UserAppTheme = AppTheme.Light;
                // Formatting culture and resource culture are both pt-BR on the thread running the
                // constructor, so dates, numbers and currency use Brazilian formats there.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("pt-BR");
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("pt-BR");
                InitializeComponent();
                // Opens the connection that ConfigModel and the message models read through, so it
                // must come before every table access below.
                LocalDatabaseAccess.GetConnection();

                if (Settings.FirstRun)
                {
                    // Dropping the table discards any stored configuration; CreateTable then
                    // rebuilds an empty table.
                    LocalDatabaseAccess.SQLiteConn.DropTable<ConfigModel>();
                    ConfigModel.CreateTable();
                    // When no config is held in memory, a default ConfigModel is saved so the
                    // table holds a record before it is read back.
                    if (Shared.frame.config == null)
                    {
                        Shared.frame.config = new ConfigModel();
                        Shared.frame.config.Save(Shared.frame.config);
                    }
                    // Reloads from the table so the in-memory config matches what was stored.
                    Shared.frame.config = Shared.frame.config.Get();
                    // Cleared only after the config is rebuilt; an exception before this point
                    // leaves the flag true, and the catch sets it true in any case.
                    Settings.FirstRun = false;
                }
                else
                {
                    // The return value is ignored; on failure the dictionaries may be partly
                    // filled and the error is only logged.
                    ProcessMessages();
                    Shared.frame.config = new ConfigModel()?.Get();
                }

                Page startPage;
                // Either no config or a config without PrimaryHost means setup is incomplete, so
                // the user starts at the initial code page.
                if (Shared.frame.config == null || Shared.frame.config.PrimaryHost == null)
                {
                    startPage = new InitialCodePage();
                }
                else
                {
                    Helper.TranslateHostIp();
                    startPage = new PasswordKeyboardPage();
                }

                MainPage = new NavigationPage(startPage);
            }
            catch (Exception ex)
            {
                // Forcing the flag makes the next launch drop and rebuild the configuration table.
                Settings.FirstRun = true;
                LogMessages.ReportError(ex, DebugMessages.Error_App);
                // MainPage is assigned on the main thread after the cache clear finishes, so the
                // setup page only appears once the cache clear has completed; until then the window
                // shows a blank page.
                MainPage = new ContentPage();
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    // When no IUserDialogs implementation is returned, the cache clear is skipped
                    // and the setup page is shown at once.
                    var userDialogs = DependencyService.Get<IUserDialogs>();
                    if (userDialogs != null)
                    {
                        await userDialogs.ClearCacheAsync();
                    }
                    MainPage = new NavigationPage(new InitialCodePage());
                });
            }
        }

        /// <summary>
        /// Registers global exception handlers for AppDomain and TaskScheduler.
        /// </summary>
        private void RegisterGlobalExceptionHandlers()
        {
            // Only logs; nothing here keeps the process from terminating after an unhandled
            // exception.
            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                if (args.ExceptionObject is Exception ex)
                {
                    // Log the exception manually.
                    LogMessages.ReportError(ex, "AppDomain Unhandled Exception");
                }
            };

            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (sender, args) =>
            {
                if (args.Exception != null)
                {
                    // Log the unobserved task exception manually.
                    LogMessages.ReportError(args.Exception, "Unobserved Task Exception");
                    // Marks the exception as observed, so the runtime no longer treats it as
                    // unobserved.
                    args.SetObserved();
                }
            };
        }

        /// <summary>
        /// Fills each cache from its table only while that cache is empty, then returns true. Any
        /// exception from a read or from Add, such as a repeated MsgId or ErrId, is logged and
        /// yields false, and whatever was added so far stays in place. If loading msg throws,
        /// msgErr is not loaded in that call.
        /// </summary>
        public static bool ProcessMessages()
        {
            try
            {
                // The null-conditional gives false for a null dictionary, so the load is skipped
                // rather than throwing.
                if (msg?.Count == 0)
                {
                    List<MensagensModel> listMsgs;
                    listMsgs = new MensagensModel().GetAll();
                    foreach (var item in listMsgs)
                    {
                        msg.Add(item.MsgId, item.MsgDesc);
                    }
                }

                if (msgErr.Count == 0)
                {
                    List<IsoErrorsModel> listMsgsIso;
                    listMsgsIso = new IsoErrorsModel().GetAll();
                    foreach (var item in listMsgsIso)
                    {
                        msgErr.Add(item.ErrId, item.ErrMessage);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                LogMessages.WriteError(ex, DebugMessages.Error_App);
                return false;
            }
        }

        /// <summary>
        /// Reuses the first open window instead of creating another one when the app is activated
        /// again.
        /// </summary>
        protected override Window CreateWindow(IActivationState? activationState)
        {
            if (Current != null && Current.Windows.Count > 0)
            {
                return Current.Windows[0];
            }
            return base.CreateWindow(activationState);
        }

        public static class Settings
        {
            /// <summary>
            /// Kept in platform preferences, so it survives restarts. It defaults to true when it
            /// has never been written, which sends a fresh install down the first-run path.
            /// </summary>
            public static bool FirstRun
            {
                get => Preferences.Get("FirstRun", true);
                set => Preferences.Set("FirstRun", value);
            }
        }

        /// <summary>
        /// Named message ids with explicit, non-contiguous values; EnumOf turns one into the int
        /// key type used by msg.
        /// </summary>
        public enum MSGS
        {
            REIMPRESSAO = 11,
            CANCELAMENTO_PULE = 13,
            FECHAMENTO = 14,
            LANCAMENTO = 15,
            TESTE_CONEXAO = 16,
            INICIALIZACAO = 17,
            VERSAO = 18,
            COD_VEND = 19,
            NUM_LOGICO = 20,
            VENDEDOR = 21,
            APP_NAME = 22,
            TESTANDO_CONEXAO = 24,
            IMPRESSORA = 25,
            NUM_SERIE = 26,
            ICCID = 28,
            PULE_PREMIADA = 29,
            MOV_GERAL = 30,
            PULE = 32,
            PAGTO_HAVER = 36,
            COBRANCA_DEVE = 37,
            VENDEDOR2 = 39,
            ATIVAR_CARTAO = 40,
            RECARG_CARTAO = 41,
            RESGATE = 42,
            TROCAR_SENHA = 43,
            DIGITE_VALOR_VALIDO = 44,
            CARTAO_ATIVADO = 45,
            CARTAO_RECARREGADO = 46,
            DESCARGA_OK = 47,
            SENHA_ALTERADA = 48,
            INIC_OK = 54,
            REIMPRESSAO_TICKET = 56,
            ORIGEM = 66,
            DESTINO = 67,
            OK = 69,
            CANCELAR = 70,
            CONFIRA_TICKET = 75,
            AGUARDE_IMPRESSAO = 77,
            ACESSO_REDE_OK = 80,
            ENTRADA = 81,
            LOJA = 82,
            SAIDA = 83,
            LOJA_ORIGEM = 84,
            LOJA_DESTINO = 85,
            GERANDO_COMPROVANTE = 88,
            IMPRIMA_PULE = 89,
            IMPRIMA_WHATSAPP = 90,
            SELECIONE_OPCAO = 91,
            COMPROVANTE = 92,
            VERS_SOFTWARE = 102,
            SIM = 105,
            NAO = 106,
            VALOR = 123,
            SALDO_ATUAL = 124,
            CONCLUIR = 153,
            DATA_PULE = 204,
            INICIALIZANDO = 208,
            PRIM_VIA = 209,
            SEG_VIA = 210,
            COBRADOR = 211,
            IMPRIMINDO = 212,
            AO = 306,
            PREENCH_COLOCACAO = 351,
            PROCESSANDO = 352,
            VALOR_TOTAL = 356,
            DESCONTO = 357,
            A_PAGAR = 358,
            NUM_CARTAO = 359,
            SENHA_CARTAO = 360,
            VALOR_RECARGA = 361,
            TABELAS_ATUALIZADAS = 362,
            MSG_INCONS = 381,
            SAIR = 384,
            SAIR_APP = 385,
            CAIXA = 386,
            COD_COBRADOR = 387,
            SENHA_COBRADOR = 388,
            JOGO = 389,
            ACEITE = 399,
            JOGOS = 400,
            RELATORIOS = 401,
            MANUTENCAO = 402,
            ABREV = 404,
            LOTERIAS = 405,
            EMISSAO_PULE = 410,
            ESTORNO_PULE = 411,
            CARTOES = 412,
            REPETIR_PULE = 413,
            MOD = 414,
            REENVIAR_PULE = 415,
            RESULTADOS = 420,
            MOV_DIARIO = 421,
            LIMIT_MULT = 423,
            MODALIDADES = 424,
            FOLHINHA = 426,
            MULT = 428,
            DESC = 429,
            MAQUINA_TESTE = 430,
            NAO_TEM_VALOR = 431,
            DATA = 443,
            ID = 445,
            DIGITE_COD = 446,
            NSU = 485,
            PULE_PENDENTE = 487,
            JOGO_GRAVADO_OK = 488,
            ATUALIZAR_TABELAS = 489,
            ATUALIZAR_APP = 490,
            AGUARDE_ATUALIZACAO = 491,
            CONFIRMACAO = 500,
            COLOCACAO = 501,
            DIGITE_NSU = 502,
            CONFIRMAR_SENHA = 505,
            CONFIRMANDO_JOGO = 506,
            EXCLUIR_PULE = 507,
            MOEDA_BR = 603,
            DATA_INICIAL = 613,
            DATA_FINAL = 614,
            COBRANCA = 616,
            PAGAMENTO = 617,
            CONFIRMANDO = 619,
            JOGO_CONFIRMADO = 620,
            COLOCACAO_MAIOR_PERMITIDO = 621,
            ARQUIVO_ENVIADO = 652,
            IMPRESSAO_ENVIADA = 653,
            RESUMO_PARCIAL = 754,
            COTADAS = 830,
            MILHAR = 834,
            CENTENA = 835,
            DEZENA = 836,
            GRUPO = 837
        }

        /// <summary>
        /// Named ISO error ids with explicit values; ErrEnumOf turns one into the int key type used
        /// by msgErr.
        /// </summary>
        public enum ErrMSGS
        {
            SEM_LOTERIAS = 31,
            SEM_RESPOSTA = 32,
            ATUALIZAR_TAB = 34,
            ATUALIZAR_APP = 35,
            IMPRIMIR = 38,
            MIN_JOGO = 39,
            DATA_INVALIDA = 47,
            ATENCAO = 50,
            ERR_EXIBIR_PAGINA = 52,
            ORIGEM_INVAL = 53,
            DESTINO_INVAL = 54,
            SENHA_4_DIGIT = 55,
            CONTATE_SUPORTE = 56,
            PROC_RELATORIOS = 59,
            VEND_INVALIDO = 61,
            COBRADOR_INVALIDO = 62,
            INSTALAR_PRINTER_WHATSAPP = 63,
            TERM_NAO_INICIALIZADO = 67,
            VALOR_INVALIDO = 68,
            GRAVACAO_CODIGO = 69,
            VALOR_NAO_PERMITIDO = 70,
            NSU_INVALIDO = 72,
            SEG_INVALIDO = 73,
            SEM_DADOS_IMPRESSAO = 75,
            GRAVAR_DADOS = 76,
            COLOC_INVALIDA = 78,
            SELEC_COLOCACAO = 79,
            SENHA_INVALIDA = 80,
            CONECT_SERVIDOR = 84,
            ENVIAR_DADOS = 85,
            RECEBER_DADOS = 86,
            PROC_DADOS = 87,
            INIT_ENVIO_DADOS = 88,
            PROC_TAB_BACKUP = 90,
            PROC_TAB_VENDEDOR = 91,
            PROC_TAB_LOTERIAS = 92,
            PROC_TAB_COTADAS = 93,
            PROC_TAB_ACEITES = 94,
            PROC_TAB_BETTYPE = 95,
            PROC_TABELAS = 96,
            ERR = 98,
            NENHUM_RESULT = 104,
            ERR_INIT_TERM = 105,
            CONEXAO = 110,
            DADOS_WIFI = 111,
            SELECT_LOTERIA = 112,
            MAX_4_LOT = 113,
            VISUALIZACAO = 115,
            IMPRESSAO = 116,
            NENHUM_JOGO_REENVIAR = 117,
            LIMIT_NUM_ATINGIDOS = 118,
            JOGO_NAO_ENCONTRADO = 119,
            RECEB_PARA_REPETIR = 120,
            CONFIRM_PULE = 121,
            ACESSO_REDE = 122,
            SEM_BUFFER_ENVIO = 123,
            IMPRIMIR_VER_IMPR = 124,
            DOWNLOAD_WIFI = 126,
            PROC_TAB_OPERADORA = 127,
            PROC_TAB_MOD = 720,
            PROC_TAB_VALE = 721,
            CARREGAR_MODS = 722,
            PROC_TAB_FOOTER = 723,
            PROC_TAB_SPECIALMOD = 724,
            PROC_TAB_ISOERR = 725,
            PROC_TAB_MSGS = 726,
            PROC_TAB_LOGO = 727,
            PROC_TAB_DIVTABLES = 728,
            PROC_TAB_CONFIG = 729,
            PROC_TAB_COUNT = 730,
            ERR_UPD_TABLE = 731
        }

        public static int EnumOf(MSGS msg) => (int)msg;

        public static int ErrEnumOf(ErrMSGS errMsg) => (int)errMsg;

        protected override void OnStart()
        {
            DependencyService.Get<IPingService>()?.Start();
            // The cached-ticket cleanup runs on a thread-pool task so it does not delay startup.
            // The task is not awaited, so an exception there can only surface through the
            // UnobservedTaskException handler.
            _ = Task.Run(() =>
            {
                var printerService = DependencyService.Get<IPrinterService>();
                printerService?.ClearAllCachedTickets();
            });
        }

        protected override void OnSleep()
        {
            // Stops pinging while the app is in the background; OnResume starts it again.
            DependencyService.Get<IPingService>()?.Stop();
        }

        protected override void OnResume()
        {
            DependencyService.Get<IPingService>()?.Start();
        }
    }
}
