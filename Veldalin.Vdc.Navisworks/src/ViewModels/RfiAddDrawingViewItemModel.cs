/*
 * Holds one row of a two-level drawing picker. A row built without a drawing is a visible group
 * header at tier 0. A row built with a drawing is a tier-1 child that starts hidden and carries
 * its discipline id.
 */
using Autodesk.Navisworks.Api;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using Veldalin.Vdc.Utilities.Properties;
using System.Windows;
using System.Windows.Controls;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.Settings;
using Veldalin.Vdc.Navisworks.Attributes;

namespace Veldalin.Vdc.Navisworks.ViewModels
{
    public sealed class RfiAddDrawingViewItemModel : BindableBase
    {
        public bool IsGroup { get; }

        private int _tier;
        private string _name;
        private VeldalinDrawing _drawing;
        private bool _isVisible;
        private bool _isChecked;
        private bool _isExpanded;
        private long _discipline;

        public int Tier
        {
            get => _tier;
            set => SetField(ref _tier, value);
        }

        public string Name
        {
            get => _name;
            set => SetField(ref _name, value);
        }

        public VeldalinDrawing Drawing
        {
            get => _drawing;
            set => SetField(ref _drawing, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetField(ref _isVisible, value);
        }

        public bool IsChecked
        {
            get => _isChecked;
            set => SetField(ref _isChecked, value);
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetField(ref _isExpanded, value);
        }

        public long Discipline
        {
            get => _discipline;
            set => SetField(ref _discipline, value);
        }

        public RfiAddDrawingViewItemModel(string name, VeldalinDrawing veldalinDrawing)
        {
            Name = name;

            if (veldalinDrawing != null)
            {
                Drawing = veldalinDrawing;
                // Discipline is read only when a drawing is given, so group rows keep the default
                // 0.
                Discipline = veldalinDrawing.Discipline.Id;
            }

            // Tier and IsGroup both follow from whether Drawing was set above. A null drawing
            // gives tier 0, IsGroup true and IsVisible true; a drawing gives tier 1, IsGroup false
            // and IsVisible false.
            Tier = (Drawing != null) ? 1 : 0;
            IsGroup = (Drawing == null);
            IsVisible = Tier == 0;
        }
    }
}
