/*
 * Wraps one saved item from the Navisworks document as a checkable, expandable tree row. It
 * records the item's depth and a freshly generated id, and only top-level rows start visible.
 */
using Autodesk.Navisworks.Api;
using System;
using Veldalin.Vdc.Utilities;

namespace Veldalin.Vdc.Navisworks.ViewModels
{
    public sealed class ImportViewItemModel : BindableBase
    {
        public Guid Guid { get; }
        public bool IsGroup { get; }
        public Guid ParentGuid { get; }
        public int Tier { get; set; }
        public string Title { get; }

        private bool _isChecked;
        private bool _isExpanded;
        private bool _isVisible;
        private bool _isDuplicate;
        private bool _isEmptyGroup;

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

        public bool IsVisible
        {
            get => _isVisible;
            set => SetField(ref _isVisible, value);
        }

        public bool IsDuplicate
        {
            get => _isDuplicate;
            set => SetField(ref _isDuplicate, value);
        }

        public bool IsEmptyGroup
        {
            get => _isEmptyGroup;
            set => SetField(ref _isEmptyGroup, value);
        }

        public ImportViewItemModel(SavedItem item, Guid parentGuid)
        {
            Title = item.DisplayName;
            // A new Guid is made on each construction, so two wrappers of the same saved item get
            // different ids.
            Guid = Guid.NewGuid();
            IsGroup = item.IsGroup;
            ParentGuid = parentGuid;
            Tier = GetTier(item);
            IsVisible = (Tier == 0);
        }

        /// <summary>
        /// Counts the item's ancestors and subtracts one to get its depth below the root. Example:
        /// an item whose parent is the root (whose own parent is null) gets tier 0, and one level
        /// deeper gets 1.
        /// </summary>
        private int GetTier(SavedItem item)
        {
            var tier = -1;
            var current = item.Parent;

            while (current != null)
            {
                tier++;
                current = current.Parent;
            }

            return tier;
        }
    }
}
