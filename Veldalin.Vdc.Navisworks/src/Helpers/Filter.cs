/*
 * Holds one set of coordination-issue filter criteria: four optional date bounds and eight
 * selection lists, all set once through the constructor and exposed read-only. Count reports how
 * many filter groups are active, and FilterAssignee reports whether either assignee list has
 * entries.
 */
using System;
using System.Collections.Generic;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.Helpers
{
    public class Filter
    {
        public DateTime? CreatedAtStart { get; }
        public DateTime? CreatedAtEnd { get; }
        public DateTime? DueDateStart { get; }
        public DateTime? DueDateEnd { get; }

        public List<CoordinationIssueFilterItem> Assignees { get; }
        public List<VeldalinCompany> AssigneeCompanies { get; }
        public List<string> IssueTypes { get; }
        public List<CoordinationIssueFilterItem> Locations { get; }
        public List<string> Priorities { get; }
        public List<CoordinationIssueFilterItem> Sources { get; }
        public List<string> Statuses { get; }
        public List<VeldalinTrade> Trades { get; }
        /// <summary>
        /// Person and company assignees are merged here, while Count still counts the two lists
        /// separately, so one selected assignee plus one selected company makes FilterAssignee true
        /// and adds 2 to Count.
        /// </summary>
        public bool FilterAssignee => Assignees.Count > 0 || AssigneeCompanies.Count > 0;

        /// <summary>
        /// Counts filter groups, not values: a date range counts once when either end is set, and
        /// each list counts once when it is non-empty. Three selected statuses plus a created-after
        /// date gives 2.
        /// </summary>
        public int Count
        {
            get
            {
                var numberOfSelectedFilters = 0;

                // Only whether each bound is null is checked; their order plays no part, so a
                // range with only CreatedAtEnd set still counts once.
                if (CreatedAtStart != null || CreatedAtEnd != null)
                {
                    numberOfSelectedFilters++;
                }

                if (DueDateStart != null || DueDateEnd != null)
                {
                    numberOfSelectedFilters++;
                }

                // The lists are stored as passed and not null-checked, so a null list throws here.
                if (IssueTypes.Count > 0)
                {
                    numberOfSelectedFilters++;
                }

                if (Priorities.Count > 0)
                {
                    numberOfSelectedFilters++;
                }

                if (Sources.Count > 0)
                {
                    numberOfSelectedFilters++;
                }

                if (Statuses.Count > 0)
                {
                    numberOfSelectedFilters++;
                }

                if (Locations.Count > 0)
                {
                    numberOfSelectedFilters++;
                }

                if (Assignees.Count > 0)
                {
                    numberOfSelectedFilters++;
                }

                if (AssigneeCompanies.Count > 0)
                {
                    numberOfSelectedFilters++;
                }

                if (Trades.Count > 0)
                {
                    numberOfSelectedFilters++;
                }

                // The result ranges from 0, when nothing is selected, to 10: two date groups plus
                // eight lists.
                return numberOfSelectedFilters;
            }
        }

        /// <summary>
        /// Every property is getter-only, so after construction a Filter's selections can change
        /// only through the list objects the caller passed in and still holds.
        /// </summary>
        public Filter(DateTime? createdAtStart, DateTime? createdAtEnd, DateTime? dueDateStart, DateTime? dueDateEnd,
            List<CoordinationIssueFilterItem> assignees, List<VeldalinCompany> assigneeCompanies,
            List<string> issueTypes, List<CoordinationIssueFilterItem> locations, List<string> priorities,
            List<CoordinationIssueFilterItem> sources, List<string> statuses, List<VeldalinTrade> trades)
        {
            CreatedAtStart = createdAtStart;
            CreatedAtEnd = createdAtEnd;
            DueDateStart = dueDateStart;
            DueDateEnd = dueDateEnd;

            Assignees = assignees;
            AssigneeCompanies = assigneeCompanies;
            IssueTypes = issueTypes;
            Locations = locations;
            Priorities = priorities;
            Sources = sources;
            Statuses = statuses;
            Trades = trades;
        }
    }
}
