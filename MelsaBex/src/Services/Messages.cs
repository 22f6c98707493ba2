/*
 * Message types sent through the CommunityToolkit MVVM messenger. ConfirmGame, UpdateLots,
 * AllowedLots and RequestListPrinters each carry one value through ValueChangedMessage. The empty
 * classes carry no data, so only their type tells receivers which event happened.
 */
using Android.App;
using MelsaBex.ViewModel;
using CommunityToolkit.Mvvm.Messaging.Messages;


namespace MelsaBex.Services;

public class ConfirmGame : ValueChangedMessage<Android.App.Result>
{
    public ConfirmGame(Android.App.Result value) : base(value)
    {
    }
}

public class AddNumber
{
}

public class DisableTouch
{
}

public class UpdateLots : ValueChangedMessage<LoteriaJogoViewModel>
{
    public UpdateLots(LoteriaJogoViewModel viewModel) : base(viewModel)
    {
    }
}

public class AllowedLots : ValueChangedMessage<RelatoriosButtonsViewModel>
{
    public AllowedLots(RelatoriosButtonsViewModel viewModel): base(viewModel)
    {
    }
}

public class DisposeLotVM
{
}

public class RequestListPrinters(Result value) : ValueChangedMessage<Result>(value)
{
}

public class DisposeLotVm
{
}
