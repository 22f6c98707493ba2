namespace MelsaBex
{
	/// <summary>
	/// Exposes the generated Android resource constants under the MelsaBex namespace.
	/// </summary>
	public class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant {

	}
}
