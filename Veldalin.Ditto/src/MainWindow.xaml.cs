/*
 * Hosts the main window and hands its closing event, with the cancelable arguments, to the view
 * model's closing command.
 */
using Veldalin.Ditto.ViewModels;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Veldalin.Ditto
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {
    public MainWindow()
    {
      InitializeComponent();
    }

    /// <summary>
    /// DataContext must be a MainVm: another type throws InvalidCastException, and null throws
    /// NullReferenceException.
    /// </summary>
    private void Window_Closing(object sender, CancelEventArgs e) => ((MainVm)DataContext).WindowClosingCommand.Execute(e);
  }
}
