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
    public class StringMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringMessages() {
        }
        
        /// <summary>
        ///   Retorna a instância de ResourceManager armazenada em cache usada por essa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MelsaBex.Resources.Strings.StringMessages", typeof(StringMessages).Assembly);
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
        
        public static string Btn_Claro {
            get {
                return ResourceManager.GetString("Btn_Claro", resourceCulture);
            }
        }
        
        public static string Btn_Concluir {
            get {
                return ResourceManager.GetString("Btn_Concluir", resourceCulture);
            }
        }
        
        public static string Btn_emd {
            get {
                return ResourceManager.GetString("Btn_emd", resourceCulture);
            }
        }
        
        public static string Btn_emdD {
            get {
                return ResourceManager.GetString("Btn_emdD", resourceCulture);
            }
        }
        
        public static string Btn_emdE {
            get {
                return ResourceManager.GetString("Btn_emdE", resourceCulture);
            }
        }
        
        public static string Btn_emdED {
            get {
                return ResourceManager.GetString("Btn_emdED", resourceCulture);
            }
        }
        
        public static string Btn_emdEM {
            get {
                return ResourceManager.GetString("Btn_emdEM", resourceCulture);
            }
        }
        
        public static string Btn_emdM {
            get {
                return ResourceManager.GetString("Btn_emdM", resourceCulture);
            }
        }
        
        public static string Btn_emdMD {
            get {
                return ResourceManager.GetString("Btn_emdMD", resourceCulture);
            }
        }
        
        public static string Btn_Imprimir {
            get {
                return ResourceManager.GetString("Btn_Imprimir", resourceCulture);
            }
        }
        
        public static string Btn_Oi {
            get {
                return ResourceManager.GetString("Btn_Oi", resourceCulture);
            }
        }
        
        public static string Btn_Ok {
            get {
                return ResourceManager.GetString("Btn_Ok", resourceCulture);
            }
        }
        
        public static string Btn_Qrcode {
            get {
                return ResourceManager.GetString("Btn_Qrcode", resourceCulture);
            }
        }
        
        public static string Btn_Tim {
            get {
                return ResourceManager.GetString("Btn_Tim", resourceCulture);
            }
        }
        
        public static string Btn_Vivo {
            get {
                return ResourceManager.GetString("Btn_Vivo", resourceCulture);
            }
        }
        
        public static string Btn_Whatsapp {
            get {
                return ResourceManager.GetString("Btn_Whatsapp", resourceCulture);
            }
        }
        
        public static string Lbl_ActualCollectorCode {
            get {
                return ResourceManager.GetString("Lbl_ActualCollectorCode", resourceCulture);
            }
        }
        
        public static string Lbl_Aposta {
            get {
                return ResourceManager.GetString("Lbl_Aposta", resourceCulture);
            }
        }
        
        public static string Lbl_Brinde {
            get {
                return ResourceManager.GetString("Lbl_Brinde", resourceCulture);
            }
        }
        
        public static string Lbl_Cada {
            get {
                return ResourceManager.GetString("Lbl_Cada", resourceCulture);
            }
        }
        
        public static string Lbl_CodInit {
            get {
                return ResourceManager.GetString("Lbl_CodInit", resourceCulture);
            }
        }
        
        public static string Lbl_CodSec {
            get {
                return ResourceManager.GetString("Lbl_CodSec", resourceCulture);
            }
        }
        
        public static string Lbl_Colocacao {
            get {
                return ResourceManager.GetString("Lbl_Colocacao", resourceCulture);
            }
        }
        
        public static string Lbl_Data {
            get {
                return ResourceManager.GetString("Lbl_Data", resourceCulture);
            }
        }
        
        public static string Lbl_DataInstalacao {
            get {
                return ResourceManager.GetString("Lbl_DataInstalacao", resourceCulture);
            }
        }
        
        public static string Lbl_LotDisponiveis {
            get {
                return ResourceManager.GetString("Lbl_LotDisponiveis", resourceCulture);
            }
        }
        
        public static string Lbl_Nsu {
            get {
                return ResourceManager.GetString("Lbl_Nsu", resourceCulture);
            }
        }
        
        public static string Lbl_Operadora {
            get {
                return ResourceManager.GetString("Lbl_Operadora", resourceCulture);
            }
        }
        
        public static string Lbl_ReportsCopy {
            get {
                return ResourceManager.GetString("Lbl_ReportsCopy", resourceCulture);
            }
        }
        
        public static string Lbl_SemLot {
            get {
                return ResourceManager.GetString("Lbl_SemLot", resourceCulture);
            }
        }
        
        public static string Lbl_SemVales {
            get {
                return ResourceManager.GetString("Lbl_SemVales", resourceCulture);
            }
        }
        
        public static string Lbl_Todos {
            get {
                return ResourceManager.GetString("Lbl_Todos", resourceCulture);
            }
        }
        
        public static string Lbl_Vales {
            get {
                return ResourceManager.GetString("Lbl_Vales", resourceCulture);
            }
        }
        
        public static string Lbl_Valor {
            get {
                return ResourceManager.GetString("Lbl_Valor", resourceCulture);
            }
        }
        
        public static string Title_Impressao {
            get {
                return ResourceManager.GetString("Title_Impressao", resourceCulture);
            }
        }
        
        public static string Title_Jogos {
            get {
                return ResourceManager.GetString("Title_Jogos", resourceCulture);
            }
        }
        
        public static string Title_LancCaixa {
            get {
                return ResourceManager.GetString("Title_LancCaixa", resourceCulture);
            }
        }
        
        public static string Title_Manutencao {
            get {
                return ResourceManager.GetString("Title_Manutencao", resourceCulture);
            }
        }
        
        public static string Title_ManutencaoCollector {
            get {
                return ResourceManager.GetString("Title_ManutencaoCollector", resourceCulture);
            }
        }
        
        public static string Title_Menu {
            get {
                return ResourceManager.GetString("Title_Menu", resourceCulture);
            }
        }
        
        public static string Title_QtyModal {
            get {
                return ResourceManager.GetString("Title_QtyModal", resourceCulture);
            }
        }
        
        public static string Title_Recarga {
            get {
                return ResourceManager.GetString("Title_Recarga", resourceCulture);
            }
        }
        
        public static string Title_Relatorios {
            get {
                return ResourceManager.GetString("Title_Relatorios", resourceCulture);
            }
        }
        
        public static string Title_Versao {
            get {
                return ResourceManager.GetString("Title_Versao", resourceCulture);
            }
        }
        
        public static string Toolbar {
            get {
                return ResourceManager.GetString("Toolbar", resourceCulture);
            }
        }
    }
}
