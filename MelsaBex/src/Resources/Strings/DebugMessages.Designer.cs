namespace MelsaBex.Resources.Strings {
    /// <summary>
    ///   Classe de recurso de tipo de cadeia de caracteres fortemente tipada, para pesquisar cadeias de caracteres localizadas etc.
    /// </summary>
    // Essa classe foi gerada automaticamente pela classe StronglyTypedResourceBuilder
    // através de uma ferramenta como ResGen ou Visual Studio.
    // Para acrescentar ou remover um membro, edite o arquivo .ResX e execute ResGen novamente
    // com a opção /str, ou recrie o projeto do VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class DebugMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DebugMessages() {
        }
        
        /// <summary>
        ///   Retorna a instância de ResourceManager armazenada em cache usada por essa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MelsaBex.Resources.Strings.DebugMessages", typeof(DebugMessages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Substitui a propriedade CurrentUICulture do thread atual para todas as
        ///   pesquisas de recursos que usam essa classe de recurso fortemente tipada.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AccessPassword {
            get {
                return ResourceManager.GetString("AccessPassword", resourceCulture);
            }
        }
        
        public static string Dialog_BluetoothPerm {
            get {
                return ResourceManager.GetString("Dialog_BluetoothPerm", resourceCulture);
            }
        }
        
        public static string Dialog_Brinde {
            get {
                return ResourceManager.GetString("Dialog_Brinde", resourceCulture);
            }
        }
        
        public static string Dialog_CheckQty {
            get {
                return ResourceManager.GetString("Dialog_CheckQty", resourceCulture);
            }
        }
        
        public static string Dialog_CodePageConn {
            get {
                return ResourceManager.GetString("Dialog_CodePageConn", resourceCulture);
            }
        }
        
        public static string Dialog_CodField {
            get {
                return ResourceManager.GetString("Dialog_CodField", resourceCulture);
            }
        }
        
        public static string Dialog_CodNotFound {
            get {
                return ResourceManager.GetString("Dialog_CodNotFound", resourceCulture);
            }
        }
        
        public static string Dialog_Confirm {
            get {
                return ResourceManager.GetString("Dialog_Confirm", resourceCulture);
            }
        }
        
        public static string Dialog_ConfirmGame {
            get {
                return ResourceManager.GetString("Dialog_ConfirmGame", resourceCulture);
            }
        }
        
        public static string Dialog_ConnectionError {
            get {
                return ResourceManager.GetString("Dialog_ConnectionError", resourceCulture);
            }
        }
        
        public static string Dialog_ConnectionFailure {
            get {
                return ResourceManager.GetString("Dialog_ConnectionFailure", resourceCulture);
            }
        }
        
        public static string Dialog_ConnectPrinter {
            get {
                return ResourceManager.GetString("Dialog_ConnectPrinter", resourceCulture);
            }
        }
        
        public static string Dialog_ConnExcept {
            get {
                return ResourceManager.GetString("Dialog_ConnExcept", resourceCulture);
            }
        }
        
        public static string Dialog_ConnServer {
            get {
                return ResourceManager.GetString("Dialog_ConnServer", resourceCulture);
            }
        }
        
        public static string Dialog_DataReceptionTimeout {
            get {
                return ResourceManager.GetString("Dialog_DataReceptionTimeout", resourceCulture);
            }
        }
        
        public static string Dialog_DownloadApp {
            get {
                return ResourceManager.GetString("Dialog_DownloadApp", resourceCulture);
            }
        }
        
        public static string Dialog_DownloadError {
            get {
                return ResourceManager.GetString("Dialog_DownloadError", resourceCulture);
            }
        }
        
        public static string Dialog_EntryCode {
            get {
                return ResourceManager.GetString("Dialog_EntryCode", resourceCulture);
            }
        }
        
        public static string Dialog_EntryPass {
            get {
                return ResourceManager.GetString("Dialog_EntryPass", resourceCulture);
            }
        }
        
        public static string Dialog_Error {
            get {
                return ResourceManager.GetString("Dialog_Error", resourceCulture);
            }
        }
        
        public static string Dialog_ErrorPule {
            get {
                return ResourceManager.GetString("Dialog_ErrorPule", resourceCulture);
            }
        }
        
        public static string Dialog_ExcepQrCode {
            get {
                return ResourceManager.GetString("Dialog_ExcepQrCode", resourceCulture);
            }
        }
        
        public static string Dialog_FailureDataReception {
            get {
                return ResourceManager.GetString("Dialog_FailureDataReception", resourceCulture);
            }
        }
        
        public static string Dialog_InsertNumb {
            get {
                return ResourceManager.GetString("Dialog_InsertNumb", resourceCulture);
            }
        }
        
        public static string Dialog_InstallLastVersion {
            get {
                return ResourceManager.GetString("Dialog_InstallLastVersion", resourceCulture);
            }
        }
        
        public static string Dialog_Internal {
            get {
                return ResourceManager.GetString("Dialog_Internal", resourceCulture);
            }
        }
        
        public static string Dialog_InvalidIsoMessage {
            get {
                return ResourceManager.GetString("Dialog_InvalidIsoMessage", resourceCulture);
            }
        }
        
        public static string Dialog_IsoError {
            get {
                return ResourceManager.GetString("Dialog_IsoError", resourceCulture);
            }
        }
        
        public static string Dialog_Loading {
            get {
                return ResourceManager.GetString("Dialog_Loading", resourceCulture);
            }
        }
        
        public static string Dialog_MaxBrinde {
            get {
                return ResourceManager.GetString("Dialog_MaxBrinde", resourceCulture);
            }
        }
        
        public static string Dialog_MaxCopy {
            get {
                return ResourceManager.GetString("Dialog_MaxCopy", resourceCulture);
            }
        }
        
        public static string Dialog_MaxLotteries {
            get {
                return ResourceManager.GetString("Dialog_MaxLotteries", resourceCulture);
            }
        }
        
        public static string Dialog_NetworkError {
            get {
                return ResourceManager.GetString("Dialog_NetworkError", resourceCulture);
            }
        }
        
        public static string Dialog_NotUpdated {
            get {
                return ResourceManager.GetString("Dialog_NotUpdated", resourceCulture);
            }
        }
        
        public static string Dialog_QrCode {
            get {
                return ResourceManager.GetString("Dialog_QrCode", resourceCulture);
            }
        }
        
        public static string Dialog_ReceivedData {
            get {
                return ResourceManager.GetString("Dialog_ReceivedData", resourceCulture);
            }
        }
        
        public static string Dialog_ReconnectPrinter {
            get {
                return ResourceManager.GetString("Dialog_ReconnectPrinter", resourceCulture);
            }
        }
        
        public static string Dialog_SaveCollectorCode {
            get {
                return ResourceManager.GetString("Dialog_SaveCollectorCode", resourceCulture);
            }
        }
        
        public static string Dialog_SendError {
            get {
                return ResourceManager.GetString("Dialog_SendError", resourceCulture);
            }
        }
        
        public static string Dialog_Table {
            get {
                return ResourceManager.GetString("Dialog_Table", resourceCulture);
            }
        }
        
        public static string Dialog_TimeOut {
            get {
                return ResourceManager.GetString("Dialog_TimeOut", resourceCulture);
            }
        }
        
        public static string Dialog_UnexpectedError {
            get {
                return ResourceManager.GetString("Dialog_UnexpectedError", resourceCulture);
            }
        }
        
        public static string Dialog_UpdApp {
            get {
                return ResourceManager.GetString("Dialog_UpdApp", resourceCulture);
            }
        }
        
        public static string Dialog_UpdApp2 {
            get {
                return ResourceManager.GetString("Dialog_UpdApp2", resourceCulture);
            }
        }
        
        public static string Dialog_UpdatedVersion {
            get {
                return ResourceManager.GetString("Dialog_UpdatedVersion", resourceCulture);
            }
        }
        
        public static string Dialog_Updating {
            get {
                return ResourceManager.GetString("Dialog_Updating", resourceCulture);
            }
        }
        
        public static string Dialog_UpdError {
            get {
                return ResourceManager.GetString("Dialog_UpdError", resourceCulture);
            }
        }
        
        public static string Dialog_UpdTables {
            get {
                return ResourceManager.GetString("Dialog_UpdTables", resourceCulture);
            }
        }
        
        public static string Dialog_UpdTables2 {
            get {
                return ResourceManager.GetString("Dialog_UpdTables2", resourceCulture);
            }
        }
        
        public static string Dialog_UriFormat {
            get {
                return ResourceManager.GetString("Dialog_UriFormat", resourceCulture);
            }
        }
        
        public static string Dialog_VerifyVersion {
            get {
                return ResourceManager.GetString("Dialog_VerifyVersion", resourceCulture);
            }
        }
        
        public static string Dialog_Wait {
            get {
                return ResourceManager.GetString("Dialog_Wait", resourceCulture);
            }
        }
        
        public static string Dialog_Warning {
            get {
                return ResourceManager.GetString("Dialog_Warning", resourceCulture);
            }
        }
        
        public static string Error_ActivityNotFound {
            get {
                return ResourceManager.GetString("Error_ActivityNotFound", resourceCulture);
            }
        }
        
        public static string Error_Animation {
            get {
                return ResourceManager.GetString("Error_Animation", resourceCulture);
            }
        }
        
        public static string Error_App {
            get {
                return ResourceManager.GetString("Error_App", resourceCulture);
            }
        }
        
        public static string Error_Arithmetic {
            get {
                return ResourceManager.GetString("Error_Arithmetic", resourceCulture);
            }
        }
        
        public static string Error_BackupTables {
            get {
                return ResourceManager.GetString("Error_BackupTables", resourceCulture);
            }
        }
        
        public static string Error_BetDetail {
            get {
                return ResourceManager.GetString("Error_BetDetail", resourceCulture);
            }
        }
        
        public static string Error_BetType {
            get {
                return ResourceManager.GetString("Error_BetType", resourceCulture);
            }
        }
        
        public static string Error_BitSend {
            get {
                return ResourceManager.GetString("Error_BitSend", resourceCulture);
            }
        }
        
        public static string Error_BtnCancel {
            get {
                return ResourceManager.GetString("Error_BtnCancel", resourceCulture);
            }
        }
        
        public static string Error_BtnLanc {
            get {
                return ResourceManager.GetString("Error_BtnLanc", resourceCulture);
            }
        }
        
        public static string Error_BtnPreview {
            get {
                return ResourceManager.GetString("Error_BtnPreview", resourceCulture);
            }
        }
        
        public static string Error_BtnReports {
            get {
                return ResourceManager.GetString("Error_BtnReports", resourceCulture);
            }
        }
        
        public static string Error_BtnWhats {
            get {
                return ResourceManager.GetString("Error_BtnWhats", resourceCulture);
            }
        }
        
        public static string Error_BtnWhatsCancel {
            get {
                return ResourceManager.GetString("Error_BtnWhatsCancel", resourceCulture);
            }
        }
        
        public static string Error_BtnWhatsLanc {
            get {
                return ResourceManager.GetString("Error_BtnWhatsLanc", resourceCulture);
            }
        }
        
        public static string Error_BtnWhatsReports {
            get {
                return ResourceManager.GetString("Error_BtnWhatsReports", resourceCulture);
            }
        }
        
        public static string Error_CancelGame {
            get {
                return ResourceManager.GetString("Error_CancelGame", resourceCulture);
            }
        }
        
        public static string Error_CancelPreview {
            get {
                return ResourceManager.GetString("Error_CancelPreview", resourceCulture);
            }
        }
        
        public static string Error_CancelRun {
            get {
                return ResourceManager.GetString("Error_CancelRun", resourceCulture);
            }
        }
        
        public static string Error_ChangeCollec {
            get {
                return ResourceManager.GetString("Error_ChangeCollec", resourceCulture);
            }
        }
        
        public static string Error_CheckPermission {
            get {
                return ResourceManager.GetString("Error_CheckPermission", resourceCulture);
            }
        }
        
        public static string Error_ClearCache {
            get {
                return ResourceManager.GetString("Error_ClearCache", resourceCulture);
            }
        }
        
        public static string Error_ClearPule {
            get {
                return ResourceManager.GetString("Error_ClearPule", resourceCulture);
            }
        }
        
        public static string Error_CodeNotFound {
            get {
                return ResourceManager.GetString("Error_CodeNotFound", resourceCulture);
            }
        }
        
        public static string Error_CodePage {
            get {
                return ResourceManager.GetString("Error_CodePage", resourceCulture);
            }
        }
        
        public static string Error_Config {
            get {
                return ResourceManager.GetString("Error_Config", resourceCulture);
            }
        }
        
        public static string Error_ConfirmComm {
            get {
                return ResourceManager.GetString("Error_ConfirmComm", resourceCulture);
            }
        }
        
        public static string Error_ConfirmGame {
            get {
                return ResourceManager.GetString("Error_ConfirmGame", resourceCulture);
            }
        }
        
        public static string Error_DeleteAppFile {
            get {
                return ResourceManager.GetString("Error_DeleteAppFile", resourceCulture);
            }
        }
        
        public static string Error_DeleteTicket {
            get {
                return ResourceManager.GetString("Error_DeleteTicket", resourceCulture);
            }
        }
        
        public static string Error_Dispose {
            get {
                return ResourceManager.GetString("Error_Dispose", resourceCulture);
            }
        }
        
        public static string Error_FrameConsistency {
            get {
                return ResourceManager.GetString("Error_FrameConsistency", resourceCulture);
            }
        }
        
        public static string Error_GameConf {
            get {
                return ResourceManager.GetString("Error_GameConf", resourceCulture);
            }
        }
        
        public static string Error_GamePreview {
            get {
                return ResourceManager.GetString("Error_GamePreview", resourceCulture);
            }
        }
        
        public static string Error_GenerateTable {
            get {
                return ResourceManager.GetString("Error_GenerateTable", resourceCulture);
            }
        }
        
        public static string Error_GetFrame {
            get {
                return ResourceManager.GetString("Error_GetFrame", resourceCulture);
            }
        }
        
        public static string Error_GetSerial {
            get {
                return ResourceManager.GetString("Error_GetSerial", resourceCulture);
            }
        }
        
        public static string Error_HandleBitmap {
            get {
                return ResourceManager.GetString("Error_HandleBitmap", resourceCulture);
            }
        }
        
        public static string Error_ImageWpp {
            get {
                return ResourceManager.GetString("Error_ImageWpp", resourceCulture);
            }
        }
        
        public static string Error_Inflate {
            get {
                return ResourceManager.GetString("Error_Inflate", resourceCulture);
            }
        }
        
        public static string Error_InflateGames {
            get {
                return ResourceManager.GetString("Error_InflateGames", resourceCulture);
            }
        }
        
        public static string Error_Init {
            get {
                return ResourceManager.GetString("Error_Init", resourceCulture);
            }
        }
        
        public static string Error_IsoFrame {
            get {
                return ResourceManager.GetString("Error_IsoFrame", resourceCulture);
            }
        }
        
        public static string Error_LancPreview {
            get {
                return ResourceManager.GetString("Error_LancPreview", resourceCulture);
            }
        }
        
        public static string Error_LotConf {
            get {
                return ResourceManager.GetString("Error_LotConf", resourceCulture);
            }
        }
        
        public static string Error_LotEnv {
            get {
                return ResourceManager.GetString("Error_LotEnv", resourceCulture);
            }
        }
        
        public static string Error_LotProc {
            get {
                return ResourceManager.GetString("Error_LotProc", resourceCulture);
            }
        }
        
        public static string Error_MainActivity {
            get {
                return ResourceManager.GetString("Error_MainActivity", resourceCulture);
            }
        }
        
        public static string Error_MainMenu {
            get {
                return ResourceManager.GetString("Error_MainMenu", resourceCulture);
            }
        }
        
        public static string Error_Manutencao {
            get {
                return ResourceManager.GetString("Error_Manutencao", resourceCulture);
            }
        }
        
        public static string Error_MegaLoto17 {
            get {
                return ResourceManager.GetString("Error_MegaLoto17", resourceCulture);
            }
        }
        
        public static string Error_MessageRec {
            get {
                return ResourceManager.GetString("Error_MessageRec", resourceCulture);
            }
        }
        
        public static string Error_ModSelect {
            get {
                return ResourceManager.GetString("Error_ModSelect", resourceCulture);
            }
        }
        
        public static string Error_MountConfirm {
            get {
                return ResourceManager.GetString("Error_MountConfirm", resourceCulture);
            }
        }
        
        public static string Error_MountNSend {
            get {
                return ResourceManager.GetString("Error_MountNSend", resourceCulture);
            }
        }
        
        public static string Error_NavigationAsync {
            get {
                return ResourceManager.GetString("Error_NavigationAsync", resourceCulture);
            }
        }
        
        public static string Error_NullConfig {
            get {
                return ResourceManager.GetString("Error_NullConfig", resourceCulture);
            }
        }
        
        public static string Error_NullCounters {
            get {
                return ResourceManager.GetString("Error_NullCounters", resourceCulture);
            }
        }
        
        public static string Error_NullEx {
            get {
                return ResourceManager.GetString("Error_NullEx", resourceCulture);
            }
        }
        
        public static string Error_NullPule {
            get {
                return ResourceManager.GetString("Error_NullPule", resourceCulture);
            }
        }
        
        public static string Error_NullPuleJogos {
            get {
                return ResourceManager.GetString("Error_NullPuleJogos", resourceCulture);
            }
        }
        
        public static string Error_NumericComm {
            get {
                return ResourceManager.GetString("Error_NumericComm", resourceCulture);
            }
        }
        
        public static string Error_Parse {
            get {
                return ResourceManager.GetString("Error_Parse", resourceCulture);
            }
        }
        
        public static string Error_PassPage {
            get {
                return ResourceManager.GetString("Error_PassPage", resourceCulture);
            }
        }
        
        public static string Error_Password {
            get {
                return ResourceManager.GetString("Error_Password", resourceCulture);
            }
        }
        
        public static string Error_Ping {
            get {
                return ResourceManager.GetString("Error_Ping", resourceCulture);
            }
        }
        
        public static string Error_PreparePrint {
            get {
                return ResourceManager.GetString("Error_PreparePrint", resourceCulture);
            }
        }
        
        public static string Error_ProcessEditGame {
            get {
                return ResourceManager.GetString("Error_ProcessEditGame", resourceCulture);
            }
        }
        
        public static string Error_ProcessGames {
            get {
                return ResourceManager.GetString("Error_ProcessGames", resourceCulture);
            }
        }
        
        public static string Error_ProcessOper {
            get {
                return ResourceManager.GetString("Error_ProcessOper", resourceCulture);
            }
        }
        
        public static string Error_ProcessTable {
            get {
                return ResourceManager.GetString("Error_ProcessTable", resourceCulture);
            }
        }
        
        public static string Error_ProcessType {
            get {
                return ResourceManager.GetString("Error_ProcessType", resourceCulture);
            }
        }
        
        public static string Error_ProcessVales {
            get {
                return ResourceManager.GetString("Error_ProcessVales", resourceCulture);
            }
        }
        
        public static string Error_ProcessWpp {
            get {
                return ResourceManager.GetString("Error_ProcessWpp", resourceCulture);
            }
        }
        
        public static string Error_RepeatGame {
            get {
                return ResourceManager.GetString("Error_RepeatGame", resourceCulture);
            }
        }
        
        public static string Error_Reports {
            get {
                return ResourceManager.GetString("Error_Reports", resourceCulture);
            }
        }
        
        public static string Error_ResultsPreview {
            get {
                return ResourceManager.GetString("Error_ResultsPreview", resourceCulture);
            }
        }
        
        public static string Error_SaveAccepted {
            get {
                return ResourceManager.GetString("Error_SaveAccepted", resourceCulture);
            }
        }
        
        public static string Error_SaveCod {
            get {
                return ResourceManager.GetString("Error_SaveCod", resourceCulture);
            }
        }
        
        public static string Error_SaveComm {
            get {
                return ResourceManager.GetString("Error_SaveComm", resourceCulture);
            }
        }
        
        public static string Error_SaveCut {
            get {
                return ResourceManager.GetString("Error_SaveCut", resourceCulture);
            }
        }
        
        public static string Error_SaveLanc {
            get {
                return ResourceManager.GetString("Error_SaveLanc", resourceCulture);
            }
        }
        
        public static string Error_SaveLot {
            get {
                return ResourceManager.GetString("Error_SaveLot", resourceCulture);
            }
        }
        
        public static string Error_SaveModId {
            get {
                return ResourceManager.GetString("Error_SaveModId", resourceCulture);
            }
        }
        
        public static string Error_ScanQrCode {
            get {
                return ResourceManager.GetString("Error_ScanQrCode", resourceCulture);
            }
        }
        
        public static string Error_SendGame {
            get {
                return ResourceManager.GetString("Error_SendGame", resourceCulture);
            }
        }
        
        public static string Error_SendMessage {
            get {
                return ResourceManager.GetString("Error_SendMessage", resourceCulture);
            }
        }
        
        public static string Error_SetEMD {
            get {
                return ResourceManager.GetString("Error_SetEMD", resourceCulture);
            }
        }
        
        public static string Error_ShareWpp {
            get {
                return ResourceManager.GetString("Error_ShareWpp", resourceCulture);
            }
        }
        
        public static string Error_ShowReport {
            get {
                return ResourceManager.GetString("Error_ShowReport", resourceCulture);
            }
        }
        
        public static string Error_SocketExcept {
            get {
                return ResourceManager.GetString("Error_SocketExcept", resourceCulture);
            }
        }
        
        public static string Error_SqlEx {
            get {
                return ResourceManager.GetString("Error_SqlEx", resourceCulture);
            }
        }
        
        public static string Error_Switch {
            get {
                return ResourceManager.GetString("Error_Switch", resourceCulture);
            }
        }
        
        public static string Error_TestConn {
            get {
                return ResourceManager.GetString("Error_TestConn", resourceCulture);
            }
        }
        
        public static string Error_TextChanged {
            get {
                return ResourceManager.GetString("Error_TextChanged", resourceCulture);
            }
        }
        
        public static string Error_ToastModal {
            get {
                return ResourceManager.GetString("Error_ToastModal", resourceCulture);
            }
        }
        
        public static string Error_TrnInit {
            get {
                return ResourceManager.GetString("Error_TrnInit", resourceCulture);
            }
        }
        
        public static string Error_TrySend {
            get {
                return ResourceManager.GetString("Error_TrySend", resourceCulture);
            }
        }
        
        public static string Error_TypeSend {
            get {
                return ResourceManager.GetString("Error_TypeSend", resourceCulture);
            }
        }
        
        public static string Error_UnpackBuffer {
            get {
                return ResourceManager.GetString("Error_UnpackBuffer", resourceCulture);
            }
        }
        
        public static string Error_UpdApp {
            get {
                return ResourceManager.GetString("Error_UpdApp", resourceCulture);
            }
        }
        
        public static string Error_UpdTable {
            get {
                return ResourceManager.GetString("Error_UpdTable", resourceCulture);
            }
        }
        
        public static string Error_UriFormat {
            get {
                return ResourceManager.GetString("Error_UriFormat", resourceCulture);
            }
        }
        
        public static string Error_ValeMod {
            get {
                return ResourceManager.GetString("Error_ValeMod", resourceCulture);
            }
        }
        
        public static string Error_ValeValor {
            get {
                return ResourceManager.GetString("Error_ValeValor", resourceCulture);
            }
        }
        
        public static string Error_VerifyMax {
            get {
                return ResourceManager.GetString("Error_VerifyMax", resourceCulture);
            }
        }
        
        public static string Error_Versao {
            get {
                return ResourceManager.GetString("Error_Versao", resourceCulture);
            }
        }
        
        public static string Ok_Vendedor {
            get {
                return ResourceManager.GetString("Ok_Vendedor", resourceCulture);
            }
        }
        
        public static string Process_Begin {
            get {
                return ResourceManager.GetString("Process_Begin", resourceCulture);
            }
        }
        
        public static string Process_Dispose {
            get {
                return ResourceManager.GetString("Process_Dispose", resourceCulture);
            }
        }
        
        public static string Process_End {
            get {
                return ResourceManager.GetString("Process_End", resourceCulture);
            }
        }
        
        public static string Set_FieldValue {
            get {
                return ResourceManager.GetString("Set_FieldValue", resourceCulture);
            }
        }
        
        public static string Set_InitCollec {
            get {
                return ResourceManager.GetString("Set_InitCollec", resourceCulture);
            }
        }
        
        public static string Throw_Bit {
            get {
                return ResourceManager.GetString("Throw_Bit", resourceCulture);
            }
        }
        
        public static string TimeOut {
            get {
                return ResourceManager.GetString("TimeOut", resourceCulture);
            }
        }
    }
}
