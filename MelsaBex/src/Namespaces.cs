// Namespaces that files import but that hold no type of their own.
namespace MelsaBex.Services.MockServices { }
namespace MelsaBex.Services.Utils { }
namespace MelsaBex.Shared.Services { }
namespace MelsaBex.View.Sets { }
namespace MelsaBex.View.Dynamic { }
namespace MelsaBex.DAL { }
namespace MelsaBex.Data.Transactions { }
namespace MelsaBex.Messages { }
namespace MelsaBex.FONTES.Cambista.Jogos { }
namespace MelsaBex.FONTES.Cambista.Mensagens { }
namespace MelsaBex.FONTES.Cambista.Resultado { }
namespace MelsaBex.FONTES.Cambista.Valecasa { }
