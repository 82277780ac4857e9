namespace TeltaTec.DataAccess
{
    /// <summary>
    /// The kind of a financial transaction. BudgetCategory.GetCalculatedWeeklyAllocation counts
    /// types 0, 1 and 4 as spending, so none of the types below but Unknown takes those numbers.
    /// </summary>
    public enum TransactionTypeEnum
    {
        Unknown = 0,
        System = 2,
        Transfer = 3,
        CashAdvance = 5,
        SpecialTransfer = 6,
        HiddenForRebalancing = 7
    }
}
