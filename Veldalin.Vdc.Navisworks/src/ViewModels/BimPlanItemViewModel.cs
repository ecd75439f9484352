/*
 * Holds one BIM plan entry for binding: an Id and its BimModelRevisionPlan as plain properties,
 * plus Title and SnapshotPath, which raise change notifications through SetField.
 */
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.ViewModels
{
    public sealed class BimPlanItemViewModel : BindableBase
    {
        public long Id { get; set; }
        public BimModelRevisionPlan BimModelRevisionPlan { get; set; }

        private string _title;
        public string Title
        {
            get => _title;
            set => SetField(ref _title, value);
        }

        private string _snapshotPath;
        public string SnapshotPath
        {
            get => _snapshotPath;
            set => SetField(ref _snapshotPath, value);
        }
    }
}
