namespace DataModel
{
    /// <summary>
    /// Deposit type and amount passed from a popup.
    /// </summary>
    public class PopupDepositInfo
    {
        public DepositType DepositType { get; set; }

        public float Amount { get; set; } // koji iznos je u pitanju
    }
}
