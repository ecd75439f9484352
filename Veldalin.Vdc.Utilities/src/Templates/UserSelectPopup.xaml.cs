using System.Windows;

// ReSharper disable once CheckNamespace
namespace Veldalin.Vdc.Utilities.Templates
{
	public class UserSelectPopup : ResourceDictionary
	{
		/// <summary>
		/// Code-behind class for the user selection popup resource dictionary, with no extra setup.
		/// </summary>
		public UserSelectPopup()
		{
		}
	}
}
