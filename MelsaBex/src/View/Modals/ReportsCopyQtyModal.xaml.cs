/*
 * Modal page whose title shows the reports-copy message filled with the configured maximum result
 * quantity.
 */
namespace MelsaBex.View.Modals;

public partial class ReportsCopyQtyModal : ContentPage
{
	public ReportsCopyQtyModal()
	{
		InitializeComponent();
		// Runs after InitializeComponent, which creates titleLbl from the XAML.
		titleLbl.Text = string.Format(MelsaBex.Resources.Strings.StringMessages.Lbl_ReportsCopy, Shared.frame.config.ResultsMaxQty);
	}
}
