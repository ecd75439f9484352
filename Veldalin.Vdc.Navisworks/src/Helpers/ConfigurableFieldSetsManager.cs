using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.ConfigurableFieldSets.FieldSets;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.Helpers
{
    public class ConfigurableFieldSetsManager : BindableBase, IConfigurableFieldSetsManager
    {
        #region Fields

        private readonly IConfigurableFieldSetsMediator _mediator;

        /// <summary>
        /// Starts as a copy of the defaults, so the getter extensions return defaults even before
        /// any load finishes or if it never runs.
        /// </summary>
        private IList<FieldSet> _configurableFieldSets = new List<FieldSet>(_defaultFieldSets);

        #endregion Fields

        #region Constructors

        public ConfigurableFieldSetsManager(IConfigurableFieldSetsMediator mediator)
        {
            _mediator = mediator;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Assigning through this setter raises ConfigurableFieldSetsChanged, which is how both a
        /// successful load and a reset notify listeners.
        /// </summary>
        private IList<FieldSet> ConfigurableFieldSets
        {
            get => _configurableFieldSets;
            set => SetField(ref _configurableFieldSets,
                value,
                nameof(ConfigurableFieldSets),
                _ => OnConfigurableFieldSetsChanged());
        }

        #endregion Properties

        #region Events

        /// <summary>
        /// Initialised with an empty handler so raising the event never needs a null check.
        /// </summary>
        public event EventHandler ConfigurableFieldSetsChanged = (a, b) => { };

        #endregion Events

        #region Methods

        protected void OnConfigurableFieldSetsChanged()
        {
            ConfigurableFieldSetsChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// A failed fetch replaces any previously loaded sets with the defaults instead of keeping
        /// stale ones.
        /// </summary>
        public async Task LoadConfigurableFieldSetsAsync(long companyId, long projectId)
        {
            var result = await _mediator.GetConfigurableFieldSetsAsync(companyId, projectId);
            if (result.Success)
                ConfigurableFieldSets = ConvertToFieldSets(result.Data);
            else
                RestoreDefaults();
        }

        /// <summary>
        /// Only the three known class names are mapped; any other entry is silently dropped. An
        /// empty input yields an empty list, not the defaults.
        /// </summary>
        private List<FieldSet> ConvertToFieldSets(List<ConfigurableFieldSet> configurableFieldSets)
        {
            var fieldSets = new List<FieldSet>();
            foreach (var configurableFieldSet in configurableFieldSets)
            {
                switch (configurableFieldSet.ClassName)
                {
                    case "CoordinationIssue":
                        fieldSets.Add(new CoordinationIssueFieldSet(configurableFieldSet));
                        break;
                    case "Observations::Item":
                        fieldSets.Add(new ObservationFieldSet(configurableFieldSet));
                        break;
                    case "Rfi::Header":
                        fieldSets.Add(new RfiFieldSet(configurableFieldSet));
                        break;
                }
            }

            return fieldSets;
        }

        /// <summary>
        /// The first set of type T whose category matches (any category when none is given).
        /// </summary>
        public T GetFieldSet<T>(string category = null) where T : FieldSet =>
            GetFieldSetOrDefault<T>(category) ?? throw new KeyNotFoundException($"No {typeof(T).Name} for category '{category}'.");

        /// <summary>
        /// As GetFieldSet, falling back to the default set of type T; null when there is none.
        /// </summary>
        public T GetFieldSetOrDefault<T>(string category = null) where T : FieldSet =>
            Find<T>(ConfigurableFieldSets, category) ?? Find<T>(_defaultFieldSets, category);

        private static T Find<T>(IEnumerable<FieldSet> fieldSets, string category) where T : FieldSet
        {
            foreach (var fieldSet in fieldSets)
            {
                if (fieldSet is T match && (category == null || match.Category == null || match.Category == category))
                    return match;
            }

            return null;
        }

        private void RestoreDefaults()
        {
            // A fresh list each time so the shared static defaults list is never handed out for
            // mutation.
            ConfigurableFieldSets = new List<FieldSet>(_defaultFieldSets);
        }

        #endregion Methods

        /// <summary>
        /// Declared after the instance field initialiser but, being static, it is initialised
        /// before any instance is created, so the copy above never sees null.
        /// </summary>
        private static readonly IList<FieldSet> _defaultFieldSets = new List<FieldSet>
        {
            CoordinationIssueFieldSet.Default,
            ObservationFieldSet.Default,
            RfiFieldSet.Default
        };
    }

    public static class ConfigurableFieldSetsManagerExtensions
    {
        #region Methods

        /// <summary>
        /// Get the coordination issue field set. If no field set is configured (or the manager is not initialized), the default will be returned.
        /// </summary>
        public static CoordinationIssueFieldSet GetCoordinationIssueFields(this IConfigurableFieldSetsManager configurableFieldSetsManager) =>
            configurableFieldSetsManager.GetFieldSetOrDefault<CoordinationIssueFieldSet>();

        /// <summary>
        /// Get the observation field set for a specific observation type given by category name.
        /// If no field set is configured (or the manager is not initialized), the default will be returned.
        /// </summary>
        public static ObservationFieldSet GetObservationFields(this IConfigurableFieldSetsManager configurableFieldSetsManager, string category) =>
            configurableFieldSetsManager.GetFieldSetOrDefault<ObservationFieldSet>(category);

        /// <summary>
        /// Get the RFI field set. If no field set is configured (or the manager is not initialized), the default will be returned.
        /// </summary>
        public static RfiFieldSet GetRfiFields(this IConfigurableFieldSetsManager configurableFieldSetsManager) =>
            configurableFieldSetsManager.GetFieldSetOrDefault<RfiFieldSet>();


        #endregion Methods
    }
}
