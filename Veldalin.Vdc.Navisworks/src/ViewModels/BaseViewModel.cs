using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Veldalin.Vdc.Navisworks.Attributes;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.ViewModels
{
    /// <summary>
    ///  DO *NOT* PASS BaseViewModel to child ViewModels (param `lazyLoaderObserver`). Instead inject an `ILazyLoader` singleton.
    ///  This architectural pattern ensures minimal coupling between parent & child ViewModels. As an example, I should be able to move a child ViewModel without moving its parent. This would fail if a parental relationship is embedded in the child by way of typing the dependency BaseViewModel.
    /// </summary>
    public class BaseViewModel : BindableBase
    {
        protected readonly ILazyLoader lazyLoader;
        protected readonly IVeldalinLogger _logger;
        private Dictionary<string, PropertyInfo> _properties { get; } = new Dictionary<string, PropertyInfo>();
        private static Dictionary<string, PropertyInfo> _lazyLoaderTypesDictionary;

        public BaseViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger)
        {
            _logger = logger;
            this.lazyLoader = lazyLoader;
			if (_lazyLoaderTypesDictionary == null)
			{

				// Filled once from the first loader's type and shared by all view models, so every
				// instance is expected to receive a loader of that same type.
				_lazyLoaderTypesDictionary = lazyLoader.GetType().GetProperties().ToDictionary(property => property.Name, property => property);
			}

			// Setup runs before subscribing, so the lookup is complete before any notice can
			// arrive.
			SetupLazyLoaderProperties();
			lazyLoader.PropertyChanged += LazyLoader_PropertyChanged;
		}
		
		private void SetupLazyLoaderProperties()
		{
            foreach(var propInfo in this.GetType().GetProperties())
            {
				var observesLazyLoaderPropertyAttribute = propInfo.GetCustomAttribute<ObservesLazyLoaderPropertyAttribute>();

				// A marked property must have the same name as a loader property. Otherwise
				// construction fails here instead of the property silently never updating.
				if (observesLazyLoaderPropertyAttribute != null && !_lazyLoaderTypesDictionary.ContainsKey(propInfo.Name))
				{
					throw new Exception($"{this.GetType().Name} Property {propInfo.Name} not found in _lazyLoaderTypesDictionary");
				}

				if (observesLazyLoaderPropertyAttribute != null)
				{
					_properties[propInfo.Name] = propInfo;
				}
			}
		}

		private void LazyLoader_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Notices for unmarked names are dropped. Marked ones are raised again under the same
			// name on this view model.
			if (_properties.ContainsKey(e.PropertyName))
			{
				NotifyPropertyChanged(_properties[e.PropertyName].Name);
			}
		}
	}

    public class BimLevelItemViewModel : BindableBase
	{
		private bool _canDelete;

		public bool CanDelete { get => _canDelete; set => SetField(ref _canDelete, value); }
		public string Name { get; set; }
		public double Elevation { get; set; }
		public long Id { get; set; }
		public BimLocation Location { get; set; }
	}
}
