using System.Windows;

namespace Veldalin.Vdc.Utilities.Converters
{
	public partial class Converters : ResourceDictionary
	{
	}
}
