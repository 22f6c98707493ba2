/*
 * Holds Portuguese user-facing messages and numeric limits, grouped in regions named after the
 * screens and services that read them. Every member except TICKET_NAME and the nested ButtonTitle
 * enum is a compile-time constant read through the type.
 */
namespace MelsaBex.Shared
{
    class Consts
    {
        #region for BalanceTempState.cs
        /// <summary>
        /// Unlike the constants here, this is a per-instance field. It is null until assigned, each
        /// Consts object carries its own value, and it cannot be read through the type name.
        /// </summary>
        public string TICKET_NAME;
        #endregion

        #region const string for vendorModel
        public const string INCORRECTCOBRADORPASSWORD = "COBRADOR OU SENHA INCORRETOS";
        #endregion

        #region const string for ValCustomKeyboard.cs
        /// <summary>
        /// Several of these messages stop before a count or a range, such as "at least" with no
        /// number after it, so they are not complete sentences on their own.
        /// </summary>
        public const string ENTERATLEASTONENUMBER = "INSIRA AO MENOS UM NUMERO";  
        public const string MINGROUPSHOULDHAVE = "GRUPO DEVE TER NO MÍNIMO";
        public const string NUMBERMUSTHAVE = "NÚMERO DEVE TER NO MÍNIMO";
        public const string ONLYNUMBERSOF = "SOMENTE NÚMEROS DE";
        public const string STRINGNUMBER = "NÚMERO";
        #endregion


        #region const string for Main.cs
        /// <summary>
        /// The file-type values carry no leading dot, so a file name built from them needs the
        /// separator added.
        /// </summary>
        public const string FRAGMENT_TAG = "DynamicAlert_Fragment";
        public const string TYPE_FILE_PDF = "pdf";
        public const string TYPE_FILE_PNG = "png";

        /// <summary>
        /// PROXIMO has the underlying value 0 and IMPRIMIR has 1, taken from declaration order, so
        /// reordering the members changes any stored or compared number.
        /// </summary>
        public enum ButtonTitle
        {
            PROXIMO,
            IMPRIMIR
        }

        #endregion

        #region const for imprimirViewModel
        public const int MAX_COUPON = 18432;

        /// <summary>
        /// The request code of a ticket's print (IPrinterService.ProcessPrint).
        /// </summary>
        public const int PRINT = 2;
        #endregion

        #region consts for ValorModalidadeViewModel.cs
        /// <summary>
        /// This is the maximum digit count of a typed stake, as the stake keypads cap it.
        /// </summary>
        public const int MAX_VALUE_PRICE_LENGTH = 8;

        public const int ADD_UP_TO_540 = 8;
        public const int ADD_FROM_541_TO_720 = 20;
        public const int ADD_FROM_721_TO_1440 = 42;
        public const int ADD_FROM_1441 = 56;

        public const int MAX_NUMBERS_SIZE_TO_DISPLAY = 30;

        public const int THREE_DIGITS_GROUP = 3;
        public const int LAST_DIGIT_NOT_PRESENT = 1;

        public const int QRCODE_LENGTH = 56;
        #endregion

        #region consts for jogo play processing 
        public const string LINK = "https://apps.ticket-service.example/";
        public const int MAX_TIMEOUT = 10000;
        #endregion

        #region consts string for SplashProgressViewModel.cs
        /// <summary>
        /// These splash status texts carry no numbering, so the order they appear in is set by the
        /// code that shows them, not by their order here.
        /// </summary>
        public const string CONNECTIONSERVER = "CONECTANDO COM O SERVIDOR";
        public const string VENDORPROCESS = "PROCESSANDO TABELA VENDEDOR";
        public const string LOTPROCESS = "PROCESSANDO TABELA LOTERIA";
        public const string COTADASPROCESS = "PROCESSANDO TABELA COTADAS";
        public const string ACEITESPROCESS = "PROCESSANDO TABELA ACEITES";
        public const string APOSTATIPOSPROCESS = "PROCESSANDO TABELA TIPOS DE APOSTAS";
        public const string RECEIVINGCONFIG = "RECEBENDO DADOS DE CONFIGURAÇÃO";
        public const string RECEIVINGAUXDATA = "RECEBENDO DADOS AUXILIARES";
        public const string CONFIGPROCESS = "PROCESSANDO DADOS DE CONFIGURAÇÃO";
        public const string AUXDATAPROCESS = "PROCESSANDO DADOS AUXILIARES";
        public const string COMPLETED = "CONCLUINDO...";
    
        public const int MAX_LEN_BET_FIELD = 1998;
        public const int MAX_SEC = 99999999;
        public const int FRAME_MAX_SEND_BIT_LLL = 999;
        #endregion
    }
}
