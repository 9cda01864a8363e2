namespace DataModel.Enums
{
    public enum PaymentMethodType
    {
        /// <summary>
        /// The explicit numbers must stay fixed for payloads sent as int, such as
        /// OrderPaymentDto.PaymentType.
        /// </summary>
        BANKNOTE = 0, // gotovinski plaćanja
        CARD = 1, // platna kartica
        BUSINESSCARD = 2, // poslovna kartica
        SVOUCHER = 3, // stedni kupon
        COMPANY = 4,  // bonom
        ORDER = 5, // naloga
        ADVANCE = 6, // predračunom
        ACCOUNT =7, // virmansko plaćanje
        FACTORING = 8, // cesijom i factoringom ili kompenzacijom
        OTHER = 9, // ostaliti beznovčani oblici plaćanja
        /// <summary>
        /// The only member with no comment; the numbers are used as int, so do not renumber.
        /// </summary>
        OTHER_CASH = 10

    }
}
