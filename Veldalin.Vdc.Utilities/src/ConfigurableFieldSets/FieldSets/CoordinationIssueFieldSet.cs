/*
 * Describes the eight standard fields of a coordination issue, each held as a
 * ConfigurableFieldSetField keyed by its API field name. The parameterless constructor builds
 * hard-coded definitions, and the static Default instance holds them. The other constructor reads
 * each field from a received ConfigurableFieldSet. When the set has no entry of that name, it
 * falls back to the matching Default field. Custom fields, id and category come from the FieldSet
 * base.
 */
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Utilities.ConfigurableFieldSets.FieldSets
{
	public class CoordinationIssueFieldSet : FieldSet
	{
		#region Private Fields

		public const string ClassName = "CoordinationIssue";
		
		private const string AssigneeFieldName = "assignee_id";
		private const string DescriptionFieldName = "description";
		private const string DueDateFieldName = "due_date";
		private const string IssueTypeFieldName = "issue_type";
		private const string LocationFieldName = "location_id";
		private const string PriorityFieldName = "priority";
		private const string TitleFieldName = "title";
		private const string TradeFieldName = "trade_id";

		#endregion

		#region Constructors

		public CoordinationIssueFieldSet()
		{
			Assignee = new ConfigurableFieldSetField(AssigneeFieldName, false, true);
			Description = new ConfigurableFieldSetField(DescriptionFieldName, false, true);
			DueDate = new ConfigurableFieldSetField(DueDateFieldName, false, true);
			IssueType = new ConfigurableFieldSetField(IssueTypeFieldName, false, true);
			Location = new ConfigurableFieldSetField(LocationFieldName, false, true);
			Priority = new ConfigurableFieldSetField(PriorityFieldName, false, true);
			// Title differs from the other defaults only in its second argument, true instead of
			// false.
			Title = new ConfigurableFieldSetField(TitleFieldName, true, true);
			Trade = new ConfigurableFieldSetField(TradeFieldName, false, true);
		}

		public CoordinationIssueFieldSet(ConfigurableFieldSet fieldSet) : base(fieldSet)
		{
			// GetField returns null for a missing name, so the ?? operator substitutes the
			// default. The same Default field object is then referenced by both this set and
			// Default.
			Assignee = fieldSet.GetField(AssigneeFieldName) ?? Default.Assignee;
			Description = fieldSet.GetField(DescriptionFieldName) ?? Default.Description;
			DueDate = fieldSet.GetField(DueDateFieldName) ?? Default.DueDate;
			IssueType = fieldSet.GetField(IssueTypeFieldName) ?? Default.IssueType;
			Location = fieldSet.GetField(LocationFieldName) ?? Default.Location;
			Priority = fieldSet.GetField(PriorityFieldName) ?? Default.Priority;
			Title = fieldSet.GetField(TitleFieldName) ?? Default.Title;
			Trade = fieldSet.GetField(TradeFieldName) ?? Default.Trade;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Created once when the type initializes; the fallback constructor reads its fields.
		/// </summary>
		public static CoordinationIssueFieldSet Default { get; } = new CoordinationIssueFieldSet();
		public ConfigurableFieldSetField Assignee { get; }
		public ConfigurableFieldSetField Description { get; }
		public ConfigurableFieldSetField DueDate { get; }
		public ConfigurableFieldSetField IssueType { get; }
		public ConfigurableFieldSetField Location { get; }
		public ConfigurableFieldSetField Priority { get; }
		public ConfigurableFieldSetField Title { get; }
		public ConfigurableFieldSetField Trade { get; }

		#endregion
	}
}
