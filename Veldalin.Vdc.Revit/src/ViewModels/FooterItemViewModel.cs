/*
 * Plain data holder pairing an icon, message and button text with a callback and timeout flag.
 */
using System;

namespace Veldalin.Vdc.Revit.ViewModels
{
  public class FooterItemViewModel
  {
    public FooterItemIcon Icon { get; set; }
    public string        Message { get; set; }
    public string        ButtonText { get; set; }
    public Action        Action;
    public bool          Timeout;
  }
}
