namespace Veldalin.Vdc.Revit.Views
{
    /// <summary>The pane's page: the current page view model's view above the footer.</summary>
    public partial class MainPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
