/*
 * Contract for an alert shown, updated in place, then dismissed.
 */
using System.Threading.Tasks;

namespace MelsaBex.Services;

public interface IDynamicAlertService
{
    Task Show(string message, bool isMultipleLines = false);
    Task Update(string message);
    void Dismiss();
}
