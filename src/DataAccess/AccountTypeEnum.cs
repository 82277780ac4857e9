namespace TeltaTec.DataAccess
{
    /// <summary>
    /// The kind of a bank account; BankAccount.GetAccounts and GetBankAccountTotal treat type 3 as
    /// the credit card.
    /// </summary>
    public enum AccountTypeEnum
    {
        Unknown = 0,
        Credit = 3
    }
}
