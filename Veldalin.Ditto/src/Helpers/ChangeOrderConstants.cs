/*
 * Holds the change order page size of 50 and the directory names Prime, Subcontract and Purchase
 * Order.
 */
namespace Veldalin.Ditto.Helpers
{
    internal static class ChangeOrderConstants
    {
        public const int PageSize = 50;

        public const string PrimeDirectory = "Prime";

        public const string SubcontractDirectory = "Subcontract";

        public const string PurchaseOrderDirectory = "Purchase Order";
    }
}
