using Android.App;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MelsaBex.Services;

/// <summary>
/// Carries a Result to whoever handles printer-list requests through the toolkit messenger.
/// </summary>
public class RequestListPrinters(Result value) : ValueChangedMessage<Result>(value)
{
}

public class DisposeLotVm
{
}
