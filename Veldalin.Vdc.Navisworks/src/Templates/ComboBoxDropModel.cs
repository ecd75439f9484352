using System;
using System.Windows;
using System.Windows.Controls;

namespace Veldalin.Vdc.Navisworks.Templates
{
    /// <summary>
    /// Drop-down menu of an issue row; its items find the issue through IssueGuid.
    /// </summary>
    public class ComboBoxDropModel : ComboBox
    {
        public static readonly DependencyProperty IssueGuidProperty =
            DependencyProperty.Register("IssueGuid", typeof(Guid), typeof(ComboBoxDropModel), new FrameworkPropertyMetadata(Guid.Empty));

        public Guid IssueGuid
        {
            get { return (Guid)GetValue(IssueGuidProperty); }
            set { SetValue(IssueGuidProperty, value); }
        }
    }
}
